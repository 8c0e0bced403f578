// Stand-in for the vendor's WPF dock manager (Infragistics.Windows.DockManager), which no package
// registry serves. A content pane is a plain content control that remembers how it closes.
using System.Windows.Controls;

namespace Infragistics.Windows.DockManager
{
    /// <summary>What closing a pane does.</summary>
    public enum PaneCloseAction
    {
        HidePane,
        RemovePane
    }

    /// <summary>A docked pane holding one screen.</summary>
    public class ContentPane : HeaderedContentControl
    {
        public PaneCloseAction CloseAction { get; set; }
    }
}
