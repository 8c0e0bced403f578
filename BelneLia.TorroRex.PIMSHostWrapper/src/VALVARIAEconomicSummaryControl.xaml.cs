/*
 * Shows an economic summary as a fixed set of labels rather than a grid. Row header text goes into
 * caption labels, and cells of the bound EconomicSummaryTable go into value labels.
 * IsPositiveResult colours two of those value labels green or red and switches between their true
 * and false indicator elements.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Carries the previous and new assay for a selected-crude change, plus a free-form string.
    /// </summary>
    public class selectedCrudeChangedHandlerArgs
    {
        public BelneLia.TorroRex.Infrastructure.IValvariaAssay OldValue { get; set; }
        public BelneLia.TorroRex.Infrastructure.IValvariaAssay NewValue { get; set; }
        public string AdditionalString { get; set; }
    }

    /// <summary>
    /// Interaction logic for VALVARIAEconomicSummaryControl.xaml
    /// </summary>
    public partial class VALVARIAEconomicSummaryControl : UserControl
    {
        /// <summary>
        /// Starts as an empty list, so the getter returns null only if null is assigned.
        /// </summary>
        private List<string> _rowHeaders = new List<string>();

        public VALVARIAEconomicSummaryControl()
        {
            InitializeComponent();
            // The change callback runs only when the value changes, so this call applies the
            // default false state (red, false indicators) from the start.
            UpdateStatus(IsPositiveResult);
        }

        public List<string> RowHeaders
        {
            get { return _rowHeaders; }
            set
            {
                _rowHeaders = value;
                // Any other count, or null, is still stored but leaves the labels unchanged.
                // Entries 3 and 4 go to Lable5 and Lable4, crossed, to match the row order used in
                // OnTableChanged.
                if ((_rowHeaders != null) && _rowHeaders.Count == 5) //First row is like an column header which is not real column header for this table. Hence only 5 but not 6
                {
                    Lable2.Content = _rowHeaders[1];
                    Lable3.Content = _rowHeaders[2];
                    Lable5.Content = _rowHeaders[3];
                    Lable4.Content = _rowHeaders[4];
                }
            }
        }

        /// <summary>
        /// Defaults to null. Each new value is pushed into the labels by OnTablePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty EconomicSummaryTableProperty = DependencyProperty.Register(
            "EconomicSummaryTable",
            typeof(DataTable),
            typeof(VALVARIAEconomicSummaryControl),
            new UIPropertyMetadata(null, OnTablePropertyChanged));
        public DataTable EconomicSummaryTable
        {
            get { return (DataTable)GetValue(EconomicSummaryTableProperty); }
            set { SetValue(EconomicSummaryTableProperty, value); }
        }

        /// <summary>
        /// Values that are not a DataTable reach OnTableChanged as null.
        /// </summary>
        private static void OnTablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as VALVARIAEconomicSummaryControl).OnTableChanged(args.OldValue as DataTable, args.NewValue as DataTable);
        }

        /// <summary>
        /// Defaults to false, which matches the state set up in the constructor.
        /// </summary>
        public static readonly DependencyProperty IsPositiveResultProperty = DependencyProperty.Register(
                "IsPositiveResult", typeof(bool), typeof(VALVARIAEconomicSummaryControl),
                new UIPropertyMetadata(false, OnIsPositiveResultPropertyChanged));
        public bool IsPositiveResult
        {
            get
            {
                return (bool)GetValue(IsPositiveResultProperty);
            }
            set
            {
                SetValue(IsPositiveResultProperty, value);
            }
        }
        
        private static void OnIsPositiveResultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as VALVARIAEconomicSummaryControl).OnIsPositiveResultProperty(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Virtual, so a subclass can change how the result state is shown. newValue is always a
        /// bool here because of the property's registered type.
        /// </summary>
        public virtual void OnIsPositiveResultProperty(object oldValue, object newValue)
        {
            UpdateStatus((bool)newValue);
        }

        /// <summary>
        /// Hidden rather than Collapsed, so swapping the indicators keeps the layout the same.
        /// </summary>
        private void UpdateStatus(bool bValidAssay)
        {
            if (bValidAssay)
            {
                Lable14.Foreground = Brushes.Green;
                Lable14False.Visibility = Visibility.Hidden;
                Lable14True.Visibility = Visibility.Visible;
                Lable15.Foreground = Brushes.Green;
                Lable15False.Visibility = Visibility.Hidden;
                Lable15True.Visibility = Visibility.Visible;
            }
            else
            {
                Lable14.Foreground = Brushes.Red;
                Lable14True.Visibility = Visibility.Hidden;
                Lable14False.Visibility = Visibility.Visible;
                Lable15.Foreground = Brushes.Red;
                Lable15True.Visibility = Visibility.Hidden;
                Lable15False.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A null table leaves the previous values shown. The table needs at least 5 rows and 2
        /// columns, and row 0 is skipped. Column 1 fills the value labels, with rows 3 and 4 going
        /// to Lable15 and Lable14. Row 4, column 1 therefore lands in Lable14, which UpdateStatus
        /// colours.
        /// </summary>
        public virtual void OnTableChanged(DataTable oldValue, DataTable newValue)
        {
            if (newValue != null)
            {
                // If a later row lookup throws, these labels stay empty instead of keeping the old
                // table's values.
                Lable12.Content = null;
                Lable13.Content = null;
                Lable14.Content = null;
                Lable15.Content = null;
                Lable12.Content = newValue.Rows[1][1].ValueAsString;
                Lable13.Content = newValue.Rows[2][1].ValueAsString;
                Lable14.Content = newValue.Rows[4][1].ValueAsString;
                Lable15.Content = newValue.Rows[3][1].ValueAsString;

                Lable002.Content = null;
                Lable003.Content = null;
                Lable004.Content = null;
                Lable005.Content = null;
                // Column 0 fills these labels in plain row order, 1 to 4, unlike the crossed order
                // used for the value labels.
                Lable002.Content = newValue.Rows[1][0].ValueAsString;
                Lable003.Content = newValue.Rows[2][0].ValueAsString;
                Lable004.Content = newValue.Rows[3][0].ValueAsString;
                Lable005.Content = newValue.Rows[4][0].ValueAsString;
            }
        }
    }
}
