using System;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Asks the shell to make the pane PaneName the active one.
    /// </summary>
    public class VALVARIAActiveScreenEvent : RoutedCompositePresentationEvent<VALVARIAActiveScreenEventArgs>
    {
    }

    public class VALVARIAActiveScreenEventArgs : EventArgs
    {
        public string PaneName { get; set; }
    }
}
