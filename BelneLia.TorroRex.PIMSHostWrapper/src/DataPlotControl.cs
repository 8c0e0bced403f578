/*
 * Draws the curves of a ResultPlotViewModel as polylines on a canvas, with a colored legend of
 * their names above. Refresh clears and redraws everything, and runs whenever the view model is
 * set or the canvas is resized. All curves share one scale taken from the minimum and maximum over
 * all their points, so they stay comparable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The plot of the calibration result step: each curve of its ResultPlotViewModel as a line,
    /// scaled together into the control, with the curve names listed above.
    /// </summary>
    public class DataPlotControl : UserControl
    {
        /// <summary>
        /// Curves take these colors in order and start again from the first after the fourth.
        /// </summary>
        private static readonly Brush[] Brushes = { System.Windows.Media.Brushes.Blue, System.Windows.Media.Brushes.Red, System.Windows.Media.Brushes.Green, System.Windows.Media.Brushes.Orange };
        private readonly Canvas _canvas = new Canvas { ClipToBounds = true };
        private readonly StackPanel _legend = new StackPanel { Orientation = Orientation.Horizontal };
        private IValvariaViewModel _viewModel;

        public DataPlotControl()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(_legend, Dock.Top);
            panel.Children.Add(_legend);
            panel.Children.Add(_canvas);
            Content = panel;
            _canvas.SizeChanged += (s, e) => Refresh();
        }

        public IValvariaViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            _canvas.Children.Clear();
            _legend.Children.Clear();
            ResultPlotViewModel plot = ViewModel as ResultPlotViewModel;
            List<Point> all = plot == null ? new List<Point>() : plot.Curves.Values.SelectMany(c => c).ToList();
            // Nothing is drawn for another view model type, for no points, or before layout gives
            // the canvas a size.
            if (all.Count == 0 || _canvas.ActualWidth <= 0 || _canvas.ActualHeight <= 0)
            {
                return;
            }
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X), minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            // A zero range divides by 1, so a flat or single-point curve does not give infinity;
            // with X from 2 to 6 and width 400, scaleX is 100 and X = 3 lands at 100.
            double scaleX = _canvas.ActualWidth / (maxX > minX ? maxX - minX : 1);
            double scaleY = _canvas.ActualHeight / (maxY > minY ? maxY - minY : 1);
            int n = 0;
            foreach (KeyValuePair<string, List<Point>> curve in plot.Curves)
            {
                Brush brush = Brushes[n++ % Brushes.Length];
                _legend.Children.Add(new TextBlock { Text = curve.Key, Foreground = brush, Margin = new Thickness(4) });
                Polyline line = new Polyline { Stroke = brush, StrokeThickness = 2 };
                foreach (Point p in curve.Value)
                {
                    // Canvas Y grows downward, so the scaled Y is subtracted from the height to
                    // put minY at the bottom and maxY at the top.
                    line.Points.Add(new Point((p.X - minX) * scaleX, _canvas.ActualHeight - (p.Y - minY) * scaleY));
                }
                _canvas.Children.Add(line);
            }
        }
    }
}
