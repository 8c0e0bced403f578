using System.Globalization; // for CultureInfo
using System.Windows.Controls;
using System.Windows.Data; // for data binding
using System.Windows.Media;
using BelneLia.Visualisation.CommonShell;
using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Various helper methods that help to connect VALVARIA stuff to Common Shell stuff.
    /// </summary>
    public static class VALVARIAShellHelpers
    {

        /// <summary>
        /// Bind a screen's Zoom property to a ScaleTransform applied to the screen's content.
        /// 
        /// The binding is two-way, so changes to the transform's scale are written back to the
        /// screen's Zoom, and changes to Zoom update the transform.
        /// </summary>
        /// <param name="screen">The screen whose content receives the bound ScaleTransform.</param>
        public static void BindScreenZoomToScaleTransform(ScreenContentControl screen)
        {

            // Create a new ScaleTransform
            ScaleTransform zoomTransform = new ScaleTransform();

            // Bind the ScaleX and ScaleY properties of ScaleTransform to the Zoom property
            // of the ScreenContentControl.

            Binding zoomBinding = new Binding
            {
                Source = screen,
                Mode = BindingMode.TwoWay, // Enable bidirectional binding
                Path = new PropertyPath(ScreenContentControl.ZoomProperty.Name)
            };

            

            // One binding drives both axes, so the zoom always scales width and height equally.
            BindingOperations.SetBinding(zoomTransform, ScaleTransform.ScaleXProperty, zoomBinding);
            BindingOperations.SetBinding(zoomTransform, ScaleTransform.ScaleYProperty, zoomBinding);

            // Apply the transform only when the screen's content is a FrameworkElement.
            if (screen.Content is FrameworkElement)
                (screen.Content as FrameworkElement).LayoutTransform = zoomTransform;

        }

    }
}
