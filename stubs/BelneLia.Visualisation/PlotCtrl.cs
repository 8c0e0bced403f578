// Stand-in for the shell's plot screen control (BelneLia.Visualisation.Controls.Plot.PlotCtrl):
// a plain white, framed plot area with the plot's title, which renders itself into a bitmap.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelneLia.Visualisation.Controls.Plot
{
    public class PlotCtrl : Border
    {
        private readonly TextBlock _title = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(8) };

        public PlotCtrl()
        {
            Background = Brushes.White;
            BorderBrush = Brushes.Black;
            BorderThickness = new Thickness(1);
            Child = _title;
        }

        public string Title
        {
            get { return _title.Text; }
            set { _title.Text = value; }
        }

        /// <summary>Lays the control out at the given size and draws it into a bitmap of that size.</summary>
        public BitmapSource RenderPlotToBitmap(int width, int height)
        {
            Measure(new Size(width, height));
            Arrange(new Rect(0, 0, width, height));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            return bitmap;
        }
    }
}
