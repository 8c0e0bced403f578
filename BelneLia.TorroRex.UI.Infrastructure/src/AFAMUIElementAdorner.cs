/*
 * Draws a single child element as the adorner's only visual, placed at Location over the adorned
 * element. The constructor attaches the child as a visual child. Layout measures the child at its
 * natural size and arranges it at Location; setting Location re-runs arrangement, so the child
 * moves.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// An adorner that shows one element (an editor control) over the adorned element, at
    /// Location relative to the adorned element's top-left corner.
    /// </summary>
    public class AFAMUIElementAdorner<T> : Adorner where T : UIElement
    {
        private readonly T _child;
        private Point _location;

        public AFAMUIElementAdorner(UIElement adornedElement, T child)
            : base(adornedElement)
        {
            _child = child;
            AddVisualChild(child);
        }

        public T Child
        {
            get { return _child; }
        }

        public Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                InvalidateArrange();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // An infinite constraint lets the child take its natural size, without being limited
            // by the adorned element.
            _child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The child is placed at Location and keeps its desired size; the adorner itself still
            // reports the full final size.
            _child.Arrange(new Rect(_location, _child.DesiredSize));
            return finalSize;
        }
    }
}
