/*
 * Carries a case ID, an assay ID and the old and new cut names for a cut name change.
 */
using System;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAInputCutNameChangedEventArgs : EventArgs
    {
        /// <summary>
        /// These fields have no initializers, so until set the Guids would be Guid.Empty and the
        /// strings null, but the only constructor assigns all four.
        /// </summary>
        private Guid _caseID;
        private Guid _assayID;
        private String _oldCutName;
        private String _newCutName;

        public Guid CaseID
        {
            get { return _caseID; }
            set { _caseID = value; }
        }

        public Guid AssayID
        {
            get { return _assayID; }
            set { _assayID = value; }
        }

        public String OldCutName
        {
            get { return _oldCutName; }
            set { _oldCutName = value; }
        }

        public String NewCutName
        {
            get { return _newCutName; }
            set { _newCutName = value; }
        }

        /// <summary>
        /// Assigns through the properties rather than the fields; the setters are plain, so the
        /// effect is the same, and null names are stored as given.
        /// </summary>
        public VALVARIAInputCutNameChangedEventArgs(Guid caseID, Guid assayID, String oldCutName, String newCutName)
        {
			CaseID      = caseID;
            AssayID     = assayID;
            OldCutName  = oldCutName;
            NewCutName  = newCutName;
        }
    }
}
