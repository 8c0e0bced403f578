/*
 * Carries a DeletedModel reference, which is null until set, and a CanDelete flag.
 */
using System;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Event parameter for event VALVARIADeleteViewModelEvent.
    /// </summary>
    public class VALVARIADeleteViewModelEventArgs : EventArgs
    {
        /// <summary>
        /// Begins as true, so deletion counts as allowed unless some code sets it to false.
        /// </summary>
        private bool _canDelete = true;              

        public IValvariaViewModel DeletedModel { get; set; }

        public bool CanDelete
        {
            get { return _canDelete; }
            set { _canDelete = value; }
        }

        public VALVARIADeleteViewModelEventArgs() :base()
	    {
	    }
    }   
}
