/*
 * Pairs a bidirectionally routed event with its payload for a fluid package validity check. The
 * constructor fixes the package ID and name, while IsValid, ErrorMessage and AssayID stay settable
 * and begin as true, String.Empty and Guid.Empty.
 */
using System;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAConfirmFluidPackageIsValidEvent : RoutedCompositePresentationEvent<VALVARIAConfirmFluidPackageIsValidEventArgs>
    {
        public VALVARIAConfirmFluidPackageIsValidEvent()
            : base()
        {
            RoutingStrategy = CompositeEventRoutingStrategy.Bidirectional;
        }
    }

    public class VALVARIAConfirmFluidPackageIsValidEventArgs : EventArgs
    {
        private Guid _fluidPackageID = Guid.Empty;
        /// <summary>
        /// FludiPackageName keeps this spelling in the public property too, so callers must use it
        /// exactly as written.
        /// </summary>
        private String _fludiPackageName = String.Empty;
        /// <summary>
        /// Because this starts at true, the package counts as valid unless some code sets it to
        /// false explicitly.
        /// </summary>
        private Boolean _isValid = true;
        private String _errorMessage = String.Empty;
        private Guid _assayID = Guid.Empty;

        public Guid FluidPackageID
        {
            get { return _fluidPackageID; }
            set { _fluidPackageID = value; }
        }

        public String FludiPackageName
        {
            get { return _fludiPackageName; }
            set { _fludiPackageName = value; }
        }

        public Boolean IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }

        public String ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public Guid AssayID
        {
            get { return _assayID; }
            set { _assayID = value; }
        }

        /// <summary>
        /// Sets only the ID and name; the other three fields keep their initial values.
        /// </summary>
        public VALVARIAConfirmFluidPackageIsValidEventArgs(Guid fpID, string fpName)
        {
            _fluidPackageID = fpID;
            _fludiPackageName = fpName;
        }
    }
}
