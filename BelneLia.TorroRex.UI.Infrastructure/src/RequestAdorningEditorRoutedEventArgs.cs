using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Asks the handler for the editor to show over a grid cell; a null AdorningEditor means the
    /// cell gets none.
    /// </summary>
    public class RequestAdorningEditorRoutedEventArgs : RoutedEventArgs
    {
        public RequestAdorningEditorRoutedEventArgs(RoutedEvent routedEvent, IDataCell adornedCell)
            : base(routedEvent)
        {
            AdornedCell = adornedCell;
        }

        public IDataCell AdornedCell { get; private set; }

        public Control AdorningEditor { get; set; }
    }
}
