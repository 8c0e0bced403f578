/*
 * Builds a calculator-style keypad in code and reports every key press as one routed event. The
 * constructor loads the XAML and then adds digit, decimal-separator, operator, function and
 * parenthesis buttons into cells of MainGrid. Each button's Click goes to one shared handler,
 * which re-raises it as the bubbling ButtonClick event with the pressed button as its original
 * source, so listeners read that button's Tag to learn which key was pressed. SetUpdateStatus
 * disables or re-enables every button in the grid, and swaps the image on any button tagged "Del".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for NumberAndOperatorPad.xaml
    /// </summary>
    public partial class NumberAndOperatorPad : UserControl
    {
        #region ButtonDefinitions
        /// <summary>
        /// Indexed by digit, so index i holds the button showing i and tagged with the int i.
        /// </summary>
        Button[] numberButtons = new Button[10];
        private Button bDot;
        private Button bPlus;
        private Button bSub;
        private Button bMul;
        private Button bDiv;
        private Button bSqrt;
        private Button bAbs;
        private Button bLn;
        private Button bLog;
        private Button bExp;
        private Button bPower;
        private Button bLeftParenthesis;
        private Button bRightParenthesis;

        #endregion ButtonDefinitions

        public NumberAndOperatorPad()
        {
            // Must run before addButtons, because MainGrid only exists once the XAML has been
            // loaded.
            InitializeComponent();
            addButtons();
        }

        private void addButtons()
        {
            for (int i = 0; i <= 9; i++)
            {
                numberButtons[i] = new Button();
                numberButtons[i].Content = Convert.ToString(i);
                // Digit Tags are ints while all other Tags are strings, so code reading a Tag has
                // to accept both types.
                numberButtons[i].Tag = i;
                numberButtons[i].Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
                MainGrid.Children.Add(numberButtons[i]);
            }
            // Sets a numeric-keypad layout: 7 to 9 on row 0, 4 to 6 on row 1, 1 to 3 on row 2, and
            // 0 on row 3 spanning columns 0 and 1.
            numberButtons[0].SetValue(Grid.RowProperty, 3); numberButtons[0].SetValue(Grid.ColumnProperty, 0); numberButtons[0].SetValue(Grid.ColumnSpanProperty, 2);
            numberButtons[1].SetValue(Grid.RowProperty, 2); numberButtons[1].SetValue(Grid.ColumnProperty, 0);
            numberButtons[2].SetValue(Grid.RowProperty, 2); numberButtons[2].SetValue(Grid.ColumnProperty, 1);
            numberButtons[3].SetValue(Grid.RowProperty, 2); numberButtons[3].SetValue(Grid.ColumnProperty, 2);
            numberButtons[4].SetValue(Grid.RowProperty, 1); numberButtons[4].SetValue(Grid.ColumnProperty, 0);
            numberButtons[5].SetValue(Grid.RowProperty, 1); numberButtons[5].SetValue(Grid.ColumnProperty, 1);
            numberButtons[6].SetValue(Grid.RowProperty, 1); numberButtons[6].SetValue(Grid.ColumnProperty, 2);
            numberButtons[7].SetValue(Grid.RowProperty, 0); numberButtons[7].SetValue(Grid.ColumnProperty, 0);
            numberButtons[8].SetValue(Grid.RowProperty, 0); numberButtons[8].SetValue(Grid.ColumnProperty, 1);
            numberButtons[9].SetValue(Grid.RowProperty, 0); numberButtons[9].SetValue(Grid.ColumnProperty, 2);
            // The separator comes from the current culture's CurrencyDecimalSeparator, read once
            // here, for example "." under en-US or "," under de-DE; a later culture change does
            // not update it. It sits at row 3, column 2, next to 0.
            bDot = new Button(); MainGrid.Children.Add(bDot); NumberFormatInfo numberFormatInfo = NumberFormatInfo.CurrentInfo; bDot.Content = numberFormatInfo.CurrencyDecimalSeparator; bDot.Tag = numberFormatInfo.CurrencyDecimalSeparator; bDot.Click += new RoutedEventHandler(NumberAndOperatorPad_Click); bDot.SetValue(Grid.RowProperty, 3); bDot.SetValue(Grid.ColumnProperty, 2);
            // Column 3 holds the operators from top to bottom, "/" then "*" then "-" then "+";
            // each Tag equals the text shown on the button.
            bPlus = new Button(); MainGrid.Children.Add(bPlus); bPlus.SetValue(Grid.RowProperty, 3); bPlus.SetValue(Grid.ColumnProperty, 3); bPlus.Content = "+"; bPlus.Tag = "+"; bPlus.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bSub = new Button(); MainGrid.Children.Add(bSub); bSub.SetValue(Grid.RowProperty, 2); bSub.SetValue(Grid.ColumnProperty, 3); bSub.Content = "-"; bSub.Tag = "-"; bSub.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bMul = new Button(); MainGrid.Children.Add(bMul); bMul.SetValue(Grid.RowProperty, 1); bMul.SetValue(Grid.ColumnProperty, 3); bMul.Content = "*"; bMul.Tag = "*"; bMul.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bDiv = new Button(); MainGrid.Children.Add(bDiv); bDiv.SetValue(Grid.RowProperty, 0); bDiv.SetValue(Grid.ColumnProperty, 3); bDiv.Content = "/"; bDiv.Tag = "/"; bDiv.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            // Column 4 holds sqrt, abs, ln and lg on rows 0 to 3, and column 5 holds exp, ^, ( and
            // ).
            bSqrt = new Button(); MainGrid.Children.Add(bSqrt); bSqrt.SetValue(Grid.RowProperty, 0); bSqrt.SetValue(Grid.ColumnProperty, 4); bSqrt.Content = "sqrt"; bSqrt.Tag = "sqrt"; bSqrt.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bAbs = new Button(); MainGrid.Children.Add(bAbs); bAbs.SetValue(Grid.RowProperty, 1); bAbs.SetValue(Grid.ColumnProperty, 4); bAbs.Content = "abs"; bAbs.Tag = "abs"; bAbs.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bLn = new Button(); MainGrid.Children.Add(bLn); bLn.SetValue(Grid.RowProperty, 2); bLn.SetValue(Grid.ColumnProperty, 4); bLn.Content = "ln"; bLn.Tag = "ln"; bLn.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bLog = new Button(); MainGrid.Children.Add(bLog); bLog.SetValue(Grid.RowProperty, 3); bLog.SetValue(Grid.ColumnProperty, 4); bLog.Content = "lg"; bLog.Tag = "lg"; bLog.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bExp = new Button(); MainGrid.Children.Add(bExp); bExp.SetValue(Grid.RowProperty, 0); bExp.SetValue(Grid.ColumnProperty, 5); bExp.Content = "exp"; bExp.Tag = "exp"; bExp.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bPower = new Button(); MainGrid.Children.Add(bPower); bPower.SetValue(Grid.RowProperty, 1); bPower.SetValue(Grid.ColumnProperty, 5); bPower.Content = "^"; bPower.Tag = "^"; bPower.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bLeftParenthesis = new Button(); MainGrid.Children.Add(bLeftParenthesis); bLeftParenthesis.SetValue(Grid.RowProperty, 2); bLeftParenthesis.SetValue(Grid.ColumnProperty, 5); bLeftParenthesis.Content = "("; bLeftParenthesis.Tag = "("; bLeftParenthesis.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
            bRightParenthesis = new Button(); MainGrid.Children.Add(bRightParenthesis); bRightParenthesis.SetValue(Grid.RowProperty, 3); bRightParenthesis.SetValue(Grid.ColumnProperty, 5); bRightParenthesis.Content = ")"; bRightParenthesis.Tag = ")"; bRightParenthesis.Click += new RoutedEventHandler(NumberAndOperatorPad_Click);
        }

        /// <summary>
        /// Shared by every button, so the pad exposes one event instead of one per key.
        /// </summary>
        private void NumberAndOperatorPad_Click(object sender, RoutedEventArgs e)
        {
            // The inner Click's original source is passed on, so handlers of ButtonClick find the
            // pressed button in e.OriginalSource.
            var routedEventArgs = new RoutedEventArgs(ButtonClickEvent, e.OriginalSource);
            RaiseEvent(routedEventArgs);
            // Marking the inner Click handled stops it from bubbling further, so ancestors are
            // notified only through ButtonClick.
            e.Handled = true;
        }

        /// <summary>
        /// Bubbles from the pad up through its ancestors, so a parent element can also attach a
        /// handler through AddHandler with this field.
        /// </summary>
        public static readonly RoutedEvent ButtonClickEvent = EventManager.RegisterRoutedEvent(
            "ButtonClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NumberAndOperatorPad));

        /// <summary>
        /// CLR wrapper that lets XAML and code subscribe with ButtonClick instead of calling
        /// AddHandler directly.
        /// </summary>
        public event RoutedEventHandler ButtonClick
        {
            add { AddHandler(ButtonClickEvent, value); }
            remove { RemoveHandler(ButtonClickEvent, value); }
        }

        /// <summary>
        /// Passing true disables the keys and false enables them; only Buttons that are direct
        /// children of MainGrid are affected.
        /// </summary>
        public void SetUpdateStatus(bool b) 
        {
            if (b)
            {
                foreach (var c in MainGrid.Children)
                {
                    if (c is Button)
                    {
                        var btn = c as Button;
                        // Convert.ToString accepts both the int Tags of the digit buttons and
                        // string Tags, and returns an empty string for a null Tag.
                        if (Convert.ToString(btn.Tag) == "Del")
                        {
                            // FindResource throws if no resource with this key can be found from
                            // this control.
                            btn.Content = this.FindResource("leftArrowGray");
                        }
                        btn.IsEnabled = false;
                    }
                }
            }
            else
            {
                foreach (var c in MainGrid.Children)
                {
                    if (c is Button)
                    {
                        var btn = c as Button;
                        if (Convert.ToString(btn.Tag) == "Del")
                        {
                            // Restores the normal arrow image while the button is re-enabled.
                            btn.Content = this.FindResource("leftArrow");
                        }
                        btn.IsEnabled = true;
                    }
                }
            }           
        }
    }

}
