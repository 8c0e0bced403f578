// Stand-in for the vendor's WPF pie chart (Infragistics.Controls.Charts) and its brush list, which no
// package registry serves. A plain WPF control that draws one slice per item and reports slice clicks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics
{
    /// <summary>The brushes of a chart's slices, in order.</summary>
    public class BrushCollection : ObservableCollection<Brush>
    {
    }
}

namespace Infragistics.Controls.Charts
{
    /// <summary>Indexes of the exploded slices.</summary>
    public class IndexCollection : ObservableCollection<int>
    {
    }

    /// <summary>A slice was clicked; setting IsExploded pulls the slice out or puts it back.</summary>
    public class SliceClickEventArgs : System.EventArgs
    {
        private readonly XamPieChart _chart;

        public SliceClickEventArgs(XamPieChart chart, int index)
        {
            _chart = chart;
            Index = index;
        }

        public int Index { get; private set; }

        public bool IsExploded
        {
            get { return _chart.ExplodedSlices.Contains(Index); }
            set
            {
                if (value && !IsExploded)
                {
                    _chart.ExplodedSlices.Add(Index);
                }
                else if (!value)
                {
                    _chart.ExplodedSlices.Remove(Index);
                }
                _chart.InvalidateVisual();
            }
        }
    }

    public delegate void SliceClickEventHandler(object sender, SliceClickEventArgs e);

    /// <summary>A pie chart of the values at ValueMemberPath of the items.</summary>
    public class XamPieChart : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(XamPieChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BrushesProperty = DependencyProperty.Register(
            "Brushes", typeof(BrushCollection), typeof(XamPieChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private IndexCollection _explodedSlices = new IndexCollection();

        public event SliceClickEventHandler SliceClick;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public BrushCollection Brushes
        {
            get { return (BrushCollection)GetValue(BrushesProperty); }
            set { SetValue(BrushesProperty, value); }
        }

        public string ValueMemberPath { get; set; }

        /// <summary>
        /// LabelMemberPath is stored but never read, so no slice labels are drawn, unlike the
        /// Infragistics chart, which labels its slices.
        /// </summary>
        public string LabelMemberPath { get; set; }

        public IndexCollection ExplodedSlices
        {
            get { return _explodedSlices; }
            set { _explodedSlices = value ?? new IndexCollection(); InvalidateVisual(); }
        }

        private List<double> Values()
        {
            List<double> values = new List<double>();
            if (ItemsSource == null)
            {
                return values;
            }
            foreach (object item in ItemsSource)
            {
                object value = Member(item, ValueMemberPath);
                double number;
                values.Add(value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number > 0 ? number : 0);
            }
            return values;
        }

        private static object Member(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return item;
            }
            System.Reflection.PropertyInfo property = item.GetType().GetProperty(path);
            return property == null ? null : property.GetValue(item, null);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            List<double> values = Values();
            double total = values.Sum();
            if (total <= 0)
            {
                return;
            }
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 * 0.85;
            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            double start = 0;
            int brushIndex = 0;
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i] <= 0)
                {
                    continue;
                }
                double sweep = values[i] / total * 360;
                double middle = (start + sweep / 2) * Math.PI / 180;
                Point c = ExplodedSlices.Contains(i) ? new Point(center.X + Math.Cos(middle) * radius * 0.1, center.Y + Math.Sin(middle) * radius * 0.1) : center;
                // Once Brushes runs out, each further slice gets a colour computed from its item
                // index here, whereas the Infragistics chart starts over from the first brush.
                Brush brush = Brushes != null && brushIndex < Brushes.Count ? Brushes[brushIndex] : new SolidColorBrush(Color.FromRgb((byte)(60 * i % 256), (byte)(120 + 40 * i % 136), (byte)(200 - 30 * i % 200)));
                brushIndex++;
                dc.DrawGeometry(brush, new Pen(System.Windows.Media.Brushes.White, 1), Slice(c, radius, start, sweep));
                start += sweep;
            }
        }

        private static Geometry Slice(Point center, double radius, double start, double sweep)
        {
            if (sweep >= 360)
            {
                return new EllipseGeometry(center, radius, radius);
            }
            double a0 = start * Math.PI / 180, a1 = (start + sweep) * Math.PI / 180;
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(center, true, true);
                ctx.LineTo(new Point(center.X + Math.Cos(a0) * radius, center.Y + Math.Sin(a0) * radius), true, false);
                ctx.ArcTo(new Point(center.X + Math.Cos(a1) * radius, center.Y + Math.Sin(a1) * radius), new Size(radius, radius), 0, sweep > 180, SweepDirection.Clockwise, true, false);
            }
            return geometry;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point p = e.GetPosition(this);
            // Only the click's angle about the control's centre is tested, so a click outside the
            // pie still reports the slice in that direction. A click in the gap an exploded slice
            // leaves does the same. The Infragistics chart reports only clicks that land on a
            // slice.
            double angle = Math.Atan2(p.Y - ActualHeight / 2, p.X - ActualWidth / 2) * 180 / Math.PI;
            if (angle < 0)
            {
                angle += 360;
            }
            List<double> values = Values();
            double total = values.Sum(), start = 0;
            for (int i = 0; i < values.Count && total > 0; i++)
            {
                double sweep = values[i] / total * 360;
                if (values[i] > 0 && angle >= start && angle < start + sweep)
                {
                    SliceClickEventHandler handler = SliceClick;
                    if (handler != null)
                    {
                        handler(this, new SliceClickEventArgs(this, i));
                    }
                    return;
                }
                start += sweep;
            }
        }
    }
}
