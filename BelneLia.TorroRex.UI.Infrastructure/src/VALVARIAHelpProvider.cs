using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Attaches the help topic id that F1 opens for an element.
    /// </summary>
    public static class VALVARIAHelpProvider
    {
        public static readonly DependencyProperty HelpIdProperty =
            DependencyProperty.RegisterAttached("HelpId", typeof(string), typeof(VALVARIAHelpProvider),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetHelpId(DependencyObject element, string value)
        {
            element.SetValue(HelpIdProperty, value);
        }
    }
}
