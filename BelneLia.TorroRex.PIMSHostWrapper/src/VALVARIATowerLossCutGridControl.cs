/*
 * A WPF grid editor for tower loss cuts. The constructor binds the grid's data source to a Table
 * path and derives the control's visibility from that data source through a converter. It also
 * checks each edited cell with a loss-fraction validator. When the data source changes, every
 * column tagged as a Tower column gets a radio-button cell template bound two-way to an entry in
 * the row item's Selections. Closing undoes the constructor's bindings and handlers and clears
 * view model, data context and content before the base cleanup.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Linq;
using System.Collections;
using static BelneLia.TorroRex.GridControls.GridControl;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIATowerLossCutGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIATowerLossCutGridControl()
        {
            // The binding has no explicit source, so "Table" resolves against the grid's
            // DataContext, and a new data context brings a new table.
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding() { Path = new PropertyPath("Table") });

            this.DataContextChanged += VALVARIATowerLossCutGridControl_DataContextChanged;

            MainGrid.AllowRecordFiltering = false;
            MainGrid.AllowColumnReorder = false;
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.Column;

            // Binds to the control's own MainGrid.DataSource, so the converter decides visibility
            // from whatever table is currently loaded.
            BindingOperations.SetBinding(this, VisibilityProperty, new Binding()
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                Path = new PropertyPath("MainGrid.DataSource"),
                Mode = BindingMode.OneWay,
                Converter = new VALVARIADataSourceToMyGridCtrlVisibilityConverter(),
            });

            MainGrid.GridCellValidation += MainGrid_GridCellValidation;
        }

        /// <summary>
        /// Each binding and subscription made in the constructor is removed here so the grid's
        /// handlers stop referring to this control. The base Closing runs last, after the
        /// references are cleared.
        /// </summary>
        public override void Closing()
        {
            BindingOperations.ClearBinding(MainGrid, GridControl.DataSourceProperty);

            BindingOperations.ClearBinding(this, VisibilityProperty);

            this.DataContextChanged -= VALVARIATowerLossCutGridControl_DataContextChanged;

            MainGrid.GridCellValidation -= MainGrid_GridCellValidation;

            ViewModel = null;
            DataContext = null;
            Content = null;

            base.Closing();
        }


        /// <summary>
        /// Runs for each edited cell value. On an invalid value, a modal warning titled with the
        /// product name is shown and e.Result is set false. A valid value leaves e.Result as it
        /// was.
        /// </summary>
        private void MainGrid_GridCellValidation(object? sender, CellValueValidateEventArgs e)
        {
            VALVARIALossFractionValidation validator = new VALVARIALossFractionValidation(e.Value);

            VALVARIALossFractionValidationResult validationResult = validator.Validate();

            if (validationResult.IsValid == false)
            {
                System.Windows.MessageBox.Show(validationResult.InvalidMessage,
                                   VALVARIAShellResource.Shell_ProductName,
                                   MessageBoxButton.OK, MessageBoxImage.Exclamation);

                e.Result = false;
            }
        }

        private void VALVARIATowerLossCutGridControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the Tower column templates each time a table arrives. It returns early if the
        /// sender is not a GridControl or the table is null.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object? sender, DataSourceChangedEventArgs e)
        {
            GridControl? gridControl = sender as GridControl;
            if (gridControl == null) return;

            DataTable? table = gridControl.DataSource;
            if (table == null) return;

            ControlTemplate cellTemplate = new ControlTemplate();

            FrameworkElementFactory stackPanelFactory = new FrameworkElementFactory(typeof(TextBox));
            stackPanelFactory.SetBinding(TextBox.TextProperty, new Binding("DataItem.NewFraction"));
            stackPanelFactory.SetValue(TextBox.BackgroundProperty, Brushes.Red);

            cellTemplate.VisualTree = stackPanelFactory;

            // Tower columns are collected first so that each column's position in this list, not
            // in the full column list, picks its Selections entry. Example: for columns Name, T1,
            // Loss and T2, with T1 and T2 tagged Tower, T1 binds Selections[0] and T2 binds
            // Selections[1].
            List<DataColumn> towerColumns = table.Columns.Where(x =>
            {
                VALVARIATowerLossCutColTag? tag = x.Tag as VALVARIATowerLossCutColTag;
                if (tag == null) return false;
                return (tag.Type == VALVARIATowerLossCutColType.Tower);
            }).ToList();

            foreach (DataColumn column in table.Columns)
            {
                VALVARIATowerLossCutColTag? tag = column.Tag as VALVARIATowerLossCutColTag;
                if (tag != null && tag.Type == VALVARIATowerLossCutColType.Tower)
                {
                    ControlTemplate myCellTemplate = new ControlTemplate();
                    FrameworkElementFactory radioButtonFactory = new FrameworkElementFactory(typeof(MyRadioButton));

                    // The path starts from the templated parent cell and walks to its row's data
                    // item. TwoWay mode lets a checked radio button write back to IsSelected.
                    var s = $"Cell.Row.DataItem.Selections[{towerColumns.IndexOf(column)}].IsSelected";
                    Binding b = new Binding(s)
                    {
                        RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent),
                        Mode = BindingMode.TwoWay,
                    };

                    radioButtonFactory.SetBinding(RadioButton.IsCheckedProperty, b);
                    radioButtonFactory.SetValue(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
                    radioButtonFactory.SetValue(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
                    myCellTemplate.VisualTree = radioButtonFactory;

                    // Only Tower columns get this template; every other column keeps its existing
                    // NormalTemplate.
                    column.NormalTemplate = myCellTemplate;
                }
            }
        }
    }

    /// <summary>
    /// Holds an attached column-widths sequence for a GridControl, read and written through
    /// GetMyColWidths and SetMyColWidths.
    /// </summary>
    public class GridCtrlBehavior
    {
        public static readonly DependencyProperty BackupColWidthsProperty =
            DependencyProperty.RegisterAttached("MyColWidthsProperty", typeof(IEnumerable<double>), typeof(GridControl),
                new PropertyMetadata(null, OnBackupColWidthsPropertyChanged));

        public static IEnumerable<double> GetMyColWidths(DependencyObject obj)
        {
            return (IEnumerable<double>)obj.GetValue(BackupColWidthsProperty);
        }

        public static void SetMyColWidths(DependencyObject obj, IEnumerable<double> value)
        {
            obj.SetValue(BackupColWidthsProperty, value);
        }

        /// <summary>
        /// Ignores the change unless the target is a GridControl and the new value is a non-null
        /// double sequence with at least eight entries.
        /// </summary>
        private static void OnBackupColWidthsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridControl? grid = d as GridControl;
            if (grid == null) return;

            if (e.NewValue == null) return;

            IEnumerable<double> widths = e.NewValue as IEnumerable<double>;
            if (widths == null) return;

            if (widths.Count() < 8) return;

            int count = grid._dataGrid.Columns.Count;

            DataTable? table = grid.DataSource;
        }
    }

    /// <summary>
    /// Radio button placed in Tower column cells; its checked handling is passed on to the base
    /// RadioButton.
    /// </summary>
    public class MyRadioButton : RadioButton
    {
        protected override void OnChecked(RoutedEventArgs e)
        {
            Binding? binding = BindingOperations.GetBinding(this, RadioButton.IsCheckedProperty);

            base.OnChecked(e);
        }
    }
}
