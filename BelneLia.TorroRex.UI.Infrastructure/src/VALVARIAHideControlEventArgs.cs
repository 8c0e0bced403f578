using System;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Raised by a composite control that asks to be hidden; isCommitChange tells whether its edit
    /// is kept.
    /// </summary>
    public class VALVARIAHideControlEventArgs : EventArgs
    {
        public GridControlCell AdorningCell { get; set; }

        public bool isCommitChange { get; set; }

        public System.Windows.Controls.Control AdorningControl { get; set; }
    }
}
