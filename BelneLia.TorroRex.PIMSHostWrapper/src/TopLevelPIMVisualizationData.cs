/*
 * Holds named values and turns a collection of them into a matching BrushCollection of fill
 * colors. CrudeComponent rounds its values to two decimals. PieChartBrushesConverter walks the
 * collection and asks GetColorBrush for a brush for each positive entry's name. That method caches
 * one brush per name in a dictionary kept across calls, so a name keeps its color on every later
 * conversion, and new names take the next predefined color.
 */
using System;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Media;
using Infragistics;
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class CrudeComponent
    {
        public CrudeComponent(string name, double value, double realVal)
        {
            this.Name = name;
            double result;
            // Formatting with "#.##" and parsing back rounds to two decimals, e.g. 0.12345 becomes
            // 0.12; if the parse fails, the unrounded value is kept.
            if (double.TryParse(value.ToString("#.##"), out result))
            {
                this.Value = result;
            }
            else
            {
                this.Value = value;
            }
            this.AbsoluteValue = Math.Round(realVal, 2);
        }
        public string Name { get; set; }
        public double Value { get; set; }
        public double AbsoluteValue { get; set; }
        /// <summary>
        /// Value is shown as a percentage by multiplying it by 100.
        /// </summary>
        public string DisplayNameString { get { return this.Name + " " + this.Value * 100 + "%"; } }
    }



    public class PieChartBrushesConverter : IValueConverter
    {
        private int colorNumber = 0;
        public object Convert(object value, Type targetType,
                                     object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableCollection<CrudeComponent> availableTiles = value as ObservableCollection<CrudeComponent>;
            if (availableTiles is null)
            {
                return null;
            }

            BrushCollection Brushes = new BrushCollection();
            // Entries with zero or negative Value get no brush, so the result can hold fewer
            // brushes than the collection has entries.
            availableTiles.ToList().ForEach(x =>
            {
                if (x.Value > 0) Brushes.Add(GetColorBrush(x.Name));
            });

            return Brushes;
        }

        private Dictionary<string, SolidColorBrush> BrushDict = new Dictionary<string, SolidColorBrush>();//keep the part name and the color we use.
        private ObservableCollection<Color> PredefinedFillBrushs = new ObservableCollection<Color>
        {
            Colors.Salmon, Colors.Aquamarine, Colors.Bisque, Colors.CadetBlue, Colors.Tomato,Colors.LightSkyBlue,Colors.GreenYellow,Colors.MediumPurple,Colors.SeaGreen,Colors.DarkGray,Colors.DarkSeaGreen,Colors.DarkOrchid,Colors.HotPink,Colors.LimeGreen,Colors.Blue,Colors.MediumSpringGreen,Colors.DarkSalmon,Colors.Cyan,Colors.Tomato,Colors.RoyalBlue,Colors.Coral,Colors.Firebrick,Colors.BlueViolet,Colors.Chocolate,new Color { R = 255, G = 180, B = 170, A=255 }
        };
        public SolidColorBrush GetColorBrush(string PartName)
        {
            Color color = Colors.AliceBlue; //unknow color
            // A name seen before gets its cached brush back without advancing colorNumber.
            if (BrushDict != null && BrushDict.Count > 0 && BrushDict.ContainsKey(PartName))
            {
                return BrushDict[PartName];
            }
            // colorNumber indexes the predefined colors in order; once the condition fails, each
            // new name gets a random RGB color instead.
            if (colorNumber < (PredefinedFillBrushs.Count - 1))
            {
                color = PredefinedFillBrushs[colorNumber];
                colorNumber += 1;
            }
            else
            {
                Random rnd = new Random();
                color = Color.FromRgb(System.Convert.ToByte(rnd.Next(0, 255)), System.Convert.ToByte(rnd.Next(0, 255)), System.Convert.ToByte(rnd.Next(0, 255)));
            }

            SolidColorBrush scb = new SolidColorBrush(color);
            // Caching here keeps the name's color stable across conversions.
            BrushDict.Add(PartName, scb);
            return scb;
        }
        public object ConvertBack(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
