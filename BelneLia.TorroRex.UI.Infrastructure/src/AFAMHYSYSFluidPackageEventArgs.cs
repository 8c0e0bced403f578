/*
 * Holds a fluid package change notification made of the change type, package ID, sending object
 * and old and new names. The only constructor takes all five values, and plain setters let any of
 * them be replaced later.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class AFAMHYSYSFluidPackageEventArgs : VALVARIABasicEventArgs
    {
        private HYSYSFluidPackageChangeType _changeType = HYSYSFluidPackageChangeType.None;
        private Guid _fluidPackageID = Guid.Empty;
        /// <summary>
        /// The originating object travels inside the payload as an untyped Object, so subscribers
        /// must cast it themselves.
        /// </summary>
        private Object _sender = null;
        private String _oldFluidPackageName = String.Empty;
        private String _newFluidPackageName = String.Empty;

        public HYSYSFluidPackageChangeType ChangeType
        {
            get { return _changeType; }
            set { _changeType = value; }
        }

        public Guid FluidPackageID
        {
            get { return _fluidPackageID; }
            set { _fluidPackageID = value; }
        }

        public Object Sender
        {
            get { return _sender; }
            set { _sender = value; }
        }

        public String OldFluidPackageName
        {
            get { return _oldFluidPackageName; }
            set { _oldFluidPackageName = value; }
        }

        public String NewFluidPackageName
        {
            get { return _newFluidPackageName; }
            set { _newFluidPackageName = value; }
        }

        /// <summary>
        /// Copies the arguments without validation, so passing null for oldName or newName stores
        /// null rather than keeping the String.Empty default.
        /// </summary>
        public AFAMHYSYSFluidPackageEventArgs(HYSYSFluidPackageChangeType type, Guid id, Object sender, String oldName, String newName)
            : base()
        {
            _changeType = type;
            _fluidPackageID = id;
            _sender = sender;
            _oldFluidPackageName = oldName;
            _newFluidPackageName = newName;
        }
    }
}
