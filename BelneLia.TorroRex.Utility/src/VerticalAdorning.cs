/*
 * Places an adorner below a control inside a DataGrid, or above it when there is no room below,
 * using the grid's coordinates. It then moves the adorner left if its right edge would pass the
 * grid's right edge. Before any size is read, the adorner is added to the grid's adorner layer if
 * it has no parent, made visible and laid out.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public class VerticalAdorning : ICalculatePosition
    {
        public Point CalculateAdornerLocation(AFAMUIElementAdorner<Control> adorner, DataGrid xamDataGrid, Control cvp)
        {
            Point relativeLocation = cvp.TransformToAncestor(xamDataGrid).Transform(new Point(0, 0)); ;
           
            // Must run before ActualHeight or ActualWidth is read, or an unmeasured adorner counts
            // as zero size.
            VerifyAdornerMetrics(adorner, xamDataGrid);

            double scorllHeight = (0 != 0) ? SystemParameters.ScrollHeight : 0;
            // This is the adorner's bottom if it were placed below the control. Example: Y=350,
            // control height 30, adorner height 60 gives 440, which exceeds a grid height of 400,
            // so the adorner goes to Y=290 above the control.
            double minourBoundsExceed = (relativeLocation.Y + cvp.ActualHeight + adorner.ActualHeight);
            if (xamDataGrid.ActualHeight - scorllHeight < minourBoundsExceed)
            {

                relativeLocation.Offset(0, -adorner.ActualHeight);
            }
            else
            {
                relativeLocation.Offset(0, cvp.ActualHeight);
            }

            double scrollWidth = (0 != 0) ? SystemParameters.ScrollWidth : 0;
            // Example: X=420, adorner width 120, grid width 500 gives 40, so X becomes 380. There
            // is no clamp at the left edge.
            double amountBoundsExceed = (relativeLocation.X + adorner.ActualWidth) - (xamDataGrid.ActualWidth - scrollWidth);
            if (0 < amountBoundsExceed)
            {
                relativeLocation.Offset(-amountBoundsExceed, 0);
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
