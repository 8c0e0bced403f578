/*
 * Validates edits to the Min, Max and Cost columns of a grid whose data source is bound to the
 * view model's Table. The constructor merges a template resource dictionary, binds the grid, turns
 * off column chooser and record filtering, and hooks MainGrid_GridCellValidation. That handler
 * rejects a bad entry by showing a warning box and setting e.Result to false. Each of the three
 * columns accepts a blank and otherwise needs a non-negative number, converted through
 * GetDoubleValueFromObj; Min and Max are also checked against the other bound stored in the same
 * row's record. OnViewModelChanged gives the view model a template from the merged resources and
 * then asks it to build its data.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;

using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    internal class VALVARIAPimsBuyTableGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Format templates for the warnings: in the numeric and sign messages {0} takes the
        /// localized column header, and in the two bound messages {0} is the entered value and {1}
        /// the stored opposite bound.
        /// </summary>
        private string MessageNumericInputRequired
        {
            get
            {
                return "Numeric value is required for {0}.";
            }
        }

        private string MessageNonNegativeInputRequired
        {
            get
            {
                return "Non-negative value is required for {0}.";
            }
        }

        private string MessageMinLessThanOrEqualToMax
        {
            get
            {
                return "Min vlaue({0}) must be less than or equal to Max value({1}).";
            }
        }

        private string MessageMaxMoreThanOrEqualToMin
        {
            get
            {
                return "Max vlaue({0}) must be more than or equal to Min value({1}).";
            }
        }

        public VALVARIAPimsBuyTableGridControl()
        {
            // Merging this dictionary is what lets OnViewModelChanged find the ButtonWithEditBox
            // template; FindResource throws when a key is not found, so without it that call would
            // fail.
            ResourceDictionary rd = new ResourceDictionary();
            rd.Source = new Uri("pack://application:,,,/VALVARIA.PIMSHostWrapper;Component/ReCut/Common/CustomizeTemplate.xaml");
            this.Resources.MergedDictionaries.Add(rd);

            // The grid's data source is bound to this control's ViewModel.Table path instead of
            // being assigned once.
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });

            MainGrid.AllowColumnChooser = false;
            MainGrid.AllowRecordFiltering = false;
            MainGrid.GridCellValidation += new EventHandler<CellValueValidateEventArgs>(MainGrid_GridCellValidation);
        }

        /// <summary>
        /// Picks a branch by the edited column's display position, then applies the checks in
        /// order: blank passes, non-numeric fails, negative fails, and for Min or Max a value on
        /// the wrong side of the stored opposite bound fails. Any other column, a missing cell or a
        /// missing column returns without touching e.Result.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            if (e.Cell == null)
            {
                return;
            }
            if (e.Cell.Column == null)
            {
                return;
            }
            // Columns are matched by DisplayIndex, so these branches depend on the grid showing
            // Min, Max and Cost at the positions held in VALVARIAPimsBuyTableColIndexes.
            if (e.Cell.Column.DisplayIndex == VALVARIAPimsBuyTableColIndexes.Min)
            {
                // A blank cell returns without a warning and without setting e.Result, so clearing
                // a bound is not checked here.
                if (e.IsBlankEntry())
                {
                    return;
                }

                double dValue = GetDoubleValueFromObj(e.Value);
                // Equals is used because NaN == NaN is false, while double.Equals treats NaN as
                // equal to itself. NaN here covers any value that is neither a string nor a
                // double, plus whatever the string parser gives back as NaN.
                if (double.NaN.Equals(dValue))
                {
                    MessageBox.Show(
                        string.Format(MessageNumericInputRequired, VALVARIABasicScreensResource.ColumnHeaderBuyMin),
                        VALVARIAShellResource.Shell_ProductName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    e.Result = false;
                    return;
                }
                if (dValue < 0)
                {
                    MessageBox.Show(
                        string.Format(MessageNonNegativeInputRequired, VALVARIABasicScreensResource.ColumnHeaderBuyMin),
                        VALVARIAShellResource.Shell_ProductName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    e.Result = false;
                    return;
                }

                //validate min must be less than or equal to max
                if (e.Cell.Row == null)
                {
                    return;
                }

                // The cross-check reads the stored Max from the row's underlying record. If the
                // row or its data item is not of the expected type, the entry passes with only the
                // numeric and sign checks.
                BindingDataRow row = e.Cell.Row as BindingDataRow;
                if (row == null)
                {
                    return;
                }

                VALVARIADataRecord record = row.DataItem as VALVARIADataRecord;

                if (record == null)
                {
                    return;
                }

                object oMaxValue = record.DataColumns[VALVARIAPimsBuyTableColIndexes.Max];
                // dMax is filled from a plain double, so when the stored Max is blank or
                // non-numeric it holds NaN, dValue > NaN is false, and the Min is accepted.
                // Example: Min 5 against a stored Max of 3 is rejected, and Min 5 against 5 is
                // accepted.
                double? dMax = GetDoubleValueFromObj(oMaxValue);
                if (dMax != null)
                {
                    if (dValue > dMax)
                    {
                        MessageBox.Show(
                            string.Format(MessageMinLessThanOrEqualToMax, dValue, dMax),
                            VALVARIAShellResource.Shell_ProductName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                }
            }
            else if (e.Cell.Column.DisplayIndex == VALVARIAPimsBuyTableColIndexes.Max)
            {
                // Mirrors the Min branch with the same blank, numeric and sign checks, then
                // compares against the stored Min. For example, Max 2 against a stored Min of 4 is
                // rejected.
                if (e.IsBlankEntry())
                {
                    return;
                }

                double dValue = GetDoubleValueFromObj(e.Value);
                if (double.NaN.Equals(dValue))
                {
                    MessageBox.Show(
                        string.Format(MessageNumericInputRequired, VALVARIABasicScreensResource.ColumnHeaderBuyMax),
                        VALVARIAShellResource.Shell_ProductName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    e.Result = false;
                    return;
                }
                if (dValue < 0)
                {
                    MessageBox.Show(
                        string.Format(MessageNonNegativeInputRequired, VALVARIABasicScreensResource.ColumnHeaderBuyMax),
                        VALVARIAShellResource.Shell_ProductName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    e.Result = false;
                    return;
                }

                //validate max must be more than or equal to min
                if (e.Cell.Row == null)
                {
                    return;
                }

                BindingDataRow row = e.Cell.Row as BindingDataRow;
                if (row == null)
                {
                    return;
                }

                VALVARIADataRecord record = row.DataItem as VALVARIADataRecord;

                if (record == null)
                {
                    return;
                }

                object oMinValue = record.DataColumns[VALVARIAPimsBuyTableColIndexes.Min];
                // A stored Min that converts to NaN makes dValue < dMin false, so the Max is
                // accepted.
                double? dMin = GetDoubleValueFromObj(oMinValue);
                if (dMin != null)
                {
                    if (dValue < dMin)
                    {
                        MessageBox.Show(
                            string.Format(MessageMaxMoreThanOrEqualToMin, dValue, dMin),
                            VALVARIAShellResource.Shell_ProductName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                }
            }
            else if (e.Cell.Column.DisplayIndex == VALVARIAPimsBuyTableColIndexes.Cost)
            {
                // Cost has only the numeric and non-negative checks because it has no partner
                // bound to compare against.
                if (e.IsBlankEntry())
                {
                    return;
                }

                double dValue = GetDoubleValueFromObj(e.Value);
                if (double.NaN.Equals(dValue))
                {
                    MessageBox.Show(
                        string.Format(MessageNumericInputRequired, VALVARIABasicScreensResource.ColumnHeaderBuyCost),
                        VALVARIAShellResource.Shell_ProductName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    e.Result = false;
                    return;
                }
                if (dValue < 0)
                {
                    MessageBox.Show(
                        string.Format(MessageNonNegativeInputRequired, VALVARIABasicScreensResource.ColumnHeaderBuyCost),
                        VALVARIAShellResource.Shell_ProductName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    e.Result = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Strings go through ParseDoubleByGalvara and boxed doubles are unboxed. Anything else,
        /// such as null or a boxed int, is returned as the NaN the result starts with.
        /// </summary>
        private static double GetDoubleValueFromObj(object objValue)
        {
            double val = double.NaN;
            if (objValue is string)
            {
                val = (objValue as string).ParseDoubleByGalvara();
            }
            else if (objValue is double)
            {
                val = (double)objValue;
            }
            return val;
        }


        public ControlTemplate CellTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// A null new view model is ignored. Otherwise newValue must be a
        /// VALVARIAPimsBuyTableViewModel, since the cast result is used without a check; its
        /// ColumnTemplate is set from the merged resources before BuildData runs.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue == null)
            {
                return;
            }

            (newValue as VALVARIAPimsBuyTableViewModel).ColumnTemplate = this.FindResource("ButtonWithEditBox") as ControlTemplate;
            newValue.BuildData();
        }
    }
}
