using System;
using System.Collections.Generic;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIACloseScreenType
    {
        /// <summary>
        /// The shell closes the panes named in PaneNames.
        /// </summary>
        ClosePanes,

        /// <summary>
        /// Each open VALVARIA screen closes itself when it is the active screen.
        /// </summary>
        CloseCurrent
    }

    /// <summary>
    /// Asks for screens to be closed.
    /// </summary>
    public class VALVARIACloseScreensEvent : RoutedCompositePresentationEvent<VALVARIACloseScreensEventArgs>
    {
    }

    public class VALVARIACloseScreensEventArgs : EventArgs
    {
        private List<string> _paneNames = new List<string>();

        public VALVARIACloseScreenType CloseType { get; set; }

        public List<string> PaneNames
        {
            get { return _paneNames; }
            set { _paneNames = value; }
        }
    }
}
