/*
 * Places an adorner next to a control inside a DataGrid, using coordinates relative to the grid's
 * top-left corner. The adorner goes to the control's right unless it would cross the grid's right
 * edge, in which case it goes to the left. It is then moved up if its bottom would fall below the
 * grid. Before any size is read, the adorner is added to the grid's adorner layer if it has no
 * parent, made visible and laid out, so its ActualWidth and ActualHeight are current.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public class HorizontalAdorning : ICalculatePosition
    {
        public Point CalculateAdornerLocation(AFAMUIElementAdorner<Control> adorner, DataGrid xamDataGrid, Control cvp)
        {
            // The control's top-left corner, translated into the grid's coordinate space.
            Point relativeLocation = cvp.TransformToAncestor(xamDataGrid).Transform(new Point(0, 0));           
           
            // Must run before ActualWidth or ActualHeight is read, because a collapsed or
            // never-measured adorner reports zero size.
            VerifyAdornerMetrics(adorner, xamDataGrid);

            double scrollWidth = (0 != 0) ? SystemParameters.ScrollWidth : 0;
            // Example: control at X=300 with width 100, adorner width 150, grid width 500 gives
            // 300+100+150-500=50, so the adorner moves to X=150 and its right edge meets the
            // control's left edge.
            double amountBoundsExceed = (relativeLocation.X + cvp.ActualWidth + adorner.ActualWidth) - (xamDataGrid.ActualWidth - scrollWidth);
            if (0 < amountBoundsExceed)
            {
                relativeLocation.Offset(-adorner.ActualWidth, 0);
            }
            else
            {
                relativeLocation.Offset(cvp.ActualWidth, 0);
            }          

            double scorllHeight = (0 != 0) ? SystemParameters.ScrollHeight : 0;
            // Example: Y=380, adorner height 80, grid height 400 gives 60, so Y becomes 320. There
            // is no clamp at the top, so an adorner taller than the grid ends up with a negative
            // Y.
            double minourBoundsExceed = (relativeLocation.Y + adorner.ActualHeight) - (xamDataGrid.ActualHeight - scorllHeight);
            if (0 < minourBoundsExceed)
            {
                relativeLocation.Offset(0, -minourBoundsExceed);
            }
            return relativeLocation;
        }

        private void VerifyAdornerMetrics(AFAMUIElementAdorner<Control> adorner, DataGrid xamDataGrid)
        {
            VerifyAdornerLayer(adorner, xamDataGrid);

            if (adorner.Visibility != Visibility.Visible)
            {
                adorner.Visibility = Visibility.Visible;
            }

            adorner.InvalidateMeasure();
            adorner.UpdateLayout();
        }

        /// <summary>
        /// Returns false when the grid has no adorner layer. The caller ignores the result and
        /// still lays the adorner out.
        /// </summary>
        private bool VerifyAdornerLayer(AFAMUIElementAdorner<Control> adorner, DataGrid xamDataGrid)
        {
            if (null != adorner.Parent)
                return true;

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(xamDataGrid);
            if (null == adornerLayer)
                return false;

            adornerLayer.Add(adorner);
            return true;
        }
    }
}
