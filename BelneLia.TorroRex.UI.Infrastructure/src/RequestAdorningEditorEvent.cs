/*
 * Declares the handler signature for RequestAdorningEditorRoutedEventArgs events.
 */
using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure {
    public delegate void RequestAdorningEditorRoutedEventHandler(object sender, RequestAdorningEditorRoutedEventArgs e);
}
