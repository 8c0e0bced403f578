using System;
using System.Collections.Generic;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Asks the navigator to select the node at Path (view model DataIds from the top down) and,
    /// unless ShowScreen is false, to open its screen.
    /// </summary>
    public class VALVARIANavigatorToEvent : RoutedCompositePresentationEvent<VALVARIANavigatorToEventArgs>
    {
    }

    public class VALVARIANavigatorToEventArgs : EventArgs
    {
        private List<string> _path = new List<string>();

        public VALVARIANavigatorToEventArgs()
        {
            ShowScreen = true;
        }

        public List<string> Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public bool ShowScreen { get; set; }
    }
}
