using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for SpinnerInput.xaml
    /// </summary>
    public partial class SpinnerInput : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// Step added or subtracted per button press; defaults to 1.
        /// </summary>
        public int Interval
        {
            get { return (int)this.GetValue(IntervalProperty); }
            set { this.SetValue(IntervalProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for Interval.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(int), typeof(SpinnerInput), new UIPropertyMetadata(1));

        /// <summary>
        /// This property is used to get the minimal value.
        /// </summary>
        public int MinValue
        {
            get { return (int)this.GetValue(MinValueProperty); }
            set { this.SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for MinValue.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            System.Windows.DependencyProperty.Register("MinValue", typeof(int), typeof(SpinnerInput),
            new System.Windows.UIPropertyMetadata(int.MinValue));

        /// <summary>
        /// This property is used to get the maximal value.
        /// </summary>
        public int MaxValue
        {
            get { return (int)this.GetValue(MaxValueProperty); }
            set { this.SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for MaxValue.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            System.Windows.DependencyProperty.Register("MaxValue", typeof(int), typeof(SpinnerInput),
            new System.Windows.UIPropertyMetadata(int.MaxValue));

        /// <summary>
        /// This property is used to get the value.
        /// </summary>
        public int Value
        {
            get { return (int)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            System.Windows.DependencyProperty.Register(
            "Value", typeof(int), typeof(SpinnerInput),
            new System.Windows.UIPropertyMetadata(0,
            new System.Windows.PropertyChangedCallback(ValueChangedCallback),
            new System.Windows.CoerceValueCallback(CoerceValueChangedCallback)));

        /// <summary>
        /// Every change of Value is written to the text box, which keeps the two in step when Value
        /// is set by code or binding.
        /// </summary>
        private static void ValueChangedCallback(
DependencyObject obj, DependencyPropertyChangedEventArgs arg)
        {
            SpinnerInput spinner = obj as SpinnerInput;
            if (spinner != null)
            {
                spinner.tb_NumberInput.Text = spinner.Value.ToString();
            }
        }

        /// <summary>
        /// Returns the value unchanged, so Value set from outside is not limited to
        /// MinValue/MaxValue; only the buttons clamp.
        /// </summary>
        private static object CoerceValueChangedCallback(DependencyObject obj, object newValue)
        {
            return newValue;
        }

        #endregion DependencyProperty

        /// <summary>
        /// Constructor of <see cref="SpinnerInput"/>.
        /// </summary>
        public SpinnerInput()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SpinnerInput_Loaded);
            this.Unloaded += new RoutedEventHandler(SpinnerInput_Unloaded);
        }

        /// <summary>
        /// Detaches both handlers, so if the control is loaded again the sizing in
        /// SpinnerInput_Loaded does not rerun.
        /// </summary>
        private void SpinnerInput_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(SpinnerInput_Loaded);
            this.Unloaded -= new RoutedEventHandler(SpinnerInput_Unloaded);
        }

        /// <summary>
        /// Sizes the parts from this control's own Height and Width. For example, Height 30 and
        /// Width 100 give two 15-high buttons and an 85-wide, 30-high text box, leaving 15 for the
        /// buttons.
        /// </summary>
        private void SpinnerInput_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnUp.Height = this.Height / 2.0;
            this.btnDown.Height = this.Height / 2.0;
            this.tb_NumberInput.Height = this.Height;
            this.tb_NumberInput.Width = this.Width - 15.0;
            this.tb_NumberInput.Text = this.Value.ToString();
        }

        private void btnUpDown_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            int tmp;
            // Steps from the text shown rather than from Value. If the text is not an integer, the
            // press does nothing.
            if (int.TryParse(this.tb_NumberInput.Text, out tmp))
            {
                if ((string)btn.Tag == "up")
                {
                    tmp += this.Interval;
                    // Clamps to the upper limit, e.g. text 9, Interval 5, MaxValue 10 gives 10.
                    this.Value = (tmp > this.MaxValue) ? this.MaxValue : tmp;
                }
                else
                {
                    tmp -= this.Interval;
                    this.Value = (tmp < this.MinValue) ? this.MinValue : tmp;
                }

                // Runs only after a successful step.
                VALVARIAUtility.SetUserModifiableFontStyle(tb_NumberInput);
            }
        }

        /// <summary>
        /// Swallows every key, so the text box cannot be edited by keyboard and the number changes
        /// only through the buttons or Value.
        /// </summary>
        private void tb_NumberInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

    }
}
