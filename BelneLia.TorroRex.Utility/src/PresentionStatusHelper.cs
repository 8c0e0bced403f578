/*
 * Shows a validation status on any WPF FrameworkElement by setting its Effect to one of five
 * shared drop shadows, chosen by the attached Status property. Setting Status through SetStatus or
 * XAML runs the change callback, which maps the new PresentionStatus value to a static effect.
 */
using System.Windows.Media.Effects;

//WPF UI validation is weak, I need provide some control to indicate status, such as error, warning, optional
namespace BelneLia.TorroRex.Utility
{
    using System.Windows;
    using System.Windows.Media;

    public class PresentionStatusHelper
    {
        /// <summary>
        /// Red glow, blur 10, cast to the left (Direction 180).
        /// </summary>
        private static DropShadowEffect _PresentionStatusErrorEffect = new DropShadowEffect()
        {
            Color = Colors.Red, BlurRadius = 10, ShadowDepth = 1, Direction = 180
        };
        //If none, I use default input highlights
        private static DropShadowEffect _PresentionStatusNoneEffect = new DropShadowEffect()
            { Color = Colors.Black, BlurRadius = 0, ShadowDepth = 0 };
        /// <summary>
        /// Same values as the None effect: zero blur and depth, so no visible shadow.
        /// </summary>
        private static DropShadowEffect _PresentionStatusCompleteEffect = new DropShadowEffect()
        {
            Color = Colors.Black, BlurRadius = 0, ShadowDepth = 0
        };
        private static DropShadowEffect _PresentionStatusWarningEffect = new DropShadowEffect()
        {
            Color = Colors.Yellow, BlurRadius = 20, ShadowDepth = 1, Direction = 80
        };
 

        private static DropShadowEffect _PresentionStatusRequiredEffect = new DropShadowEffect()
        {
            Color = Colors.Gray, BlurRadius = 10, ShadowDepth = 1, Direction = 80
        };
            


        /// <summary>
        /// The callback runs only when the value changes, and the default is None, so an element
        /// never given a status keeps whatever Effect it already had.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.RegisterAttached("Status", typeof(PresentionStatus), typeof(PresentionStatusHelper),
                new UIPropertyMetadata(PresentionStatus.None, (d, args) =>
                {
                    // Elements that are not FrameworkElements are ignored.
                    if (d is FrameworkElement && args.NewValue is PresentionStatus)
                    {
                        var panel = (d as FrameworkElement);
                        // Each status maps to one static instance shared by every element, so
                        // changing that effect's properties changes all elements showing that
                        // status.
                        switch ((PresentionStatus)args.NewValue)
                        {
                            case PresentionStatus.Required:
                                panel.Effect = _PresentionStatusRequiredEffect;
                                break;
                            case PresentionStatus.Error:
                                panel.Effect = _PresentionStatusErrorEffect;
                                break;
                            case PresentionStatus.Warning:
                                panel.Effect = _PresentionStatusWarningEffect;
                                break;
                            case PresentionStatus.Complete:
                                panel.Effect = _PresentionStatusCompleteEffect;
                                break;
                            case PresentionStatus.None:
                                panel.Effect = _PresentionStatusNoneEffect;
                                break;
                            // Any value outside the five named statuses leaves the current Effect
                            // untouched.
                            default:
                                break;
                        }
                    }
                }));

        public static PresentionStatus GetStatus(DependencyObject obj)
        {
            return (PresentionStatus)obj.GetValue(StatusProperty);
        }

        public static void SetStatus(DependencyObject obj, PresentionStatus value)
        {
            obj.SetValue(StatusProperty, value);
        }
    }
}
