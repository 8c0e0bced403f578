/*
 * Displays two numbers taken from a JSON string placed in DataContext: MainValue and MinorValue,
 * shown in the MainValue and MinValue text blocks. Both numbers are formatted with the Format
 * string. When both parse, a tooltip gives their absolute difference and, where possible, their
 * relative difference. SetData rebuilds everything and runs whenever either DataContext or Format
 * changes, so the two can be set in any order.
 */
namespace BelneLia.TorroRex.Utility
{
    using System.Globalization;
    using System.Json;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;

    using BelneLia.TorroRex.Localization;

    /// <summary>
    /// Interaction logic for ResultCell.xaml
    /// </summary>
    public partial class ResultCell : UserControl
    {
        /// <summary>
        /// Numeric format string applied to both values and to both differences; it defaults to
        /// empty, which gives the default number formatting. Changing it re-renders the cell
        /// through OnFormatChanged.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            "Format",
            typeof(string),
            typeof(ResultCell),
            new PropertyMetadata(string.Empty, OnFormatChanged));

        public ResultCell()
        {
            this.InitializeComponent();
            // Re-renders on every DataContext change, because the cell content depends entirely on
            // that JSON text.
            this.DataContextChanged += this.ResultCell_DataContextChanged;
        }

        public string Format
        {
            get
            {
                return (string)this.GetValue(FormatProperty);
            }
            set
            {
                this.SetValue(FormatProperty, value);
            }
        }

        private static void OnFormatChanged(
            DependencyObject d, 
            DependencyPropertyChangedEventArgs args)
        {
            ResultCell cell = d as ResultCell;
            if (cell != null)
            {
                SetData(cell);
            }
        }

        /// <summary>
        /// A DataContext that is not a non-empty string clears both texts but leaves any earlier
        /// tooltip in place.
        /// </summary>
        private static void SetData(ResultCell cell)
        {
            string jsonText = cell.DataContext as string;
            if (!string.IsNullOrEmpty(jsonText))
            {
                // JSON that is not an object, for example an array or a number, blanks both texts
                // and returns before the tooltip is touched.
                JsonObject resultData = JsonValue.Parse(jsonText) as JsonObject;
                if (resultData == null)
                {
                    cell.MainValue.Text = string.Empty;
                    cell.MinValue.Text = string.Empty;
                    return;
                }

                JsonValue mainValue = resultData["MainValue"];
                JsonValue minorValue = resultData["MinorValue"];

                double newValue = 0d;
                double oldValue = 0d;

                // Parsing uses the invariant culture with float style, so "1.5e3" becomes 1500
                // while "1,5" fails and leaves the text blank.
                bool isNewValueParsed = double.TryParse(
                    mainValue == null ? string.Empty : mainValue.ToString(),
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out newValue);
                bool isOldValueParsed = double.TryParse(
                    minorValue == null ? string.Empty : minorValue.ToString(),
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out oldValue);

                if (isNewValueParsed)
                {
                    if (!string.IsNullOrEmpty(cell.Format))
                    {
                        cell.MainValue.Text = newValue.ToString(cell.Format);
                    }
                    else
                    {
                        cell.MainValue.Text = newValue.ToString();
                    }
                }
                else
                {
                    cell.MainValue.Text = string.Empty;
                }

                if (isOldValueParsed)
                {
                    if (!string.IsNullOrEmpty(cell.Format))
                    {
                        cell.MinValue.Text = oldValue.ToString(cell.Format);
                    }
                    else
                    {
                        cell.MinValue.Text = oldValue.ToString();
                    }
                }
                else
                {
                    cell.MinValue.Text = string.Empty;
                }

                // The relative difference needs a nonzero old value. For example, main 150 and
                // minor 100 give (150-100)/100*100 = 50 percent, while the absolute difference is
                // 50.
                if (isNewValueParsed && isOldValueParsed && oldValue != 0d)
                {
                    string percentStr = string.Empty;
                    double percent = ((newValue - oldValue) / oldValue) * 100;
                    
                    // Only large positive percentages switch to exponential notation. The
                    // precision comes from the first digit in Format: "F2" gives "E2", so 2500
                    // percent shows as "2.50E+003". A Format with no digit gives "E", which uses
                    // the default precision of six digits.
                    if (percent > 1000d)
                    {
                        if (!string.IsNullOrEmpty(cell.Format))
                        {
                            Regex numberReg = new Regex("[0-9]");
                            Match match = numberReg.Match(cell.Format);
                            string exponent = "E" + match.ToString();
                            
                            percentStr = percent.ToString(exponent);
                        }
                        else
                        {
                            percentStr = percent.ToString("E");
                        }
                    }
                    else
                    {
                        // An empty Format gives the default number formatting here.
                        percentStr = percent.ToString(cell.Format);
                    }
                    
                    cell.ToolTip = string.Format(VALVARIABasicScreensResource.Msg_AbsDiff, (newValue - oldValue).ToString(cell.Format))
                                    + "\n" + string.Format(VALVARIABasicScreensResource.Msg_RelDiff, percentStr);
                }
                else if (isNewValueParsed && isOldValueParsed && newValue != oldValue && oldValue == 0d)
                {
                    cell.ToolTip = string.Format(VALVARIABasicScreensResource.Msg_AbsDiff, (newValue - oldValue).ToString(cell.Format));
                }
                else
                {
                    // Clears a tooltip left from earlier data when either value fails to parse or
                    // the two values are equal zeros.
                    cell.ToolTip = null;
                }
            }
            else
            {
                cell.MainValue.Text = string.Empty;
                cell.MinValue.Text = string.Empty;
            }
        }

        private void ResultCell_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetData(this);
        }
    }
}
