/*
 * A WPF grid editor for property-cut adjustments whose data source is bound to the view model's
 * Table. Context-menu commands set or clear every boolean cell in the current selection. The
 * constructor merges a template dictionary, configures the grid, and wires the binding and menu.
 * When the view model changes, a template is handed to it, and each data source change puts a
 * header template on every column. Closing undoes this in order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAReCutPropertyCutAdjustmentGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAReCutPropertyCutAdjustmentGridControl()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // The merged dictionary joins the resources FindResource searches for the
            // ButtonWithEditBox and header templates, and FindResource throws if a key is not
            // found.
            resourceDictionary.Source = new Uri("pack://application:,,,/VALVARIA.PIMSHostWrapper;Component/ReCut/Common/CustomizeTemplate.xaml");
            this.Resources.MergedDictionaries.Add(resourceDictionary);
            // Init Grid
            MainGrid.AllowRecordFiltering = false;
            MainGrid.FilterHeaderVisibility = Visibility.Collapsed;
            // Column reordering and sorting are off and only column headers show, so columns stay
            // in the order the table defines.
            MainGrid.AllowColumnReorder = false;
            MainGrid.SortingMode = GridControls.SortingMode.None;
            MainGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.Column;

            // The source is the control itself with path ViewModel.Table, so the grid follows both
            // a replaced view model and a replaced Table when their changes are notified.
            Binding sourceBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ViewModel.Table")
            };
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, sourceBinding);
            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            InitializeCommands();
        }

        #region initialize commands

        private void InitializeCommands()
        {
            this.CheckSelectionCommand = new DelegateCommand<object>(ExecuteCheckSelectionCommand, CanExecuteCheckSelectionCommand);
            this.UnCheckSelectionCommand = new DelegateCommand<object>(ExecuteUnCheckSelectionCommand, CanExecuteUnCheckSelectionCommand);
        }

        /// <summary>
        /// Runs each time the default context menu opens, appending the check and uncheck items to
        /// that menu instance.
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs e)
        {
            MenuItem checkItem = new MenuItem()
            {
                Command = this.CheckSelectionCommand,
                Header = "Check Selection"
            };

            e.DefaultContextMenu.Items.Add(checkItem);

            MenuItem unCheckItem = new MenuItem()
            {
                Command = this.UnCheckSelectionCommand,
                Header = "UnCheck Selection"
            };

            e.DefaultContextMenu.Items.Add(unCheckItem);
        }

        #region CheckSelection

        public ICommand CheckSelectionCommand { get; set; }
        private void ExecuteCheckSelectionCommand(object args)
        {
            CheckSelection(true);
        }
        /// <summary>
        /// Always enabled, so the menu item is never greyed out whatever is selected.
        /// </summary>
        private bool CanExecuteCheckSelectionCommand(object args)
        {
            return true;
        }
        #endregion

        #region UnCheckSelection

        public ICommand UnCheckSelectionCommand { get; set; }
        private void ExecuteUnCheckSelectionCommand(object args)
        {
            CheckSelection(false);
        }
        private bool CanExecuteUnCheckSelectionCommand(object args)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Sets every boolean cell in the selection to ischeck and leaves cells of other types
        /// alone. Selected cells are handled first, then every bound row of each selected column,
        /// then every column of each selected row. A cell covered by more than one kind of
        /// selection is simply set to the same value again.
        /// </summary>
        private void CheckSelection(bool ischeck)
        {
            if (MainGrid.SelectedCells.Count() > 0)
            {
                foreach (var cell in MainGrid.SelectedCells)
                {
                    if (cell.Data.Value is bool)
                    {
                        cell.Data.Value = ischeck;
                    }
                }
            }

            if (MainGrid.SelectedColumns.Count() > 0)
            {
                foreach (var column in MainGrid.SelectedColumns)
                {
                    foreach (var row in MainGrid.BoundRows)
                    {
                        if (row[column].Value is bool)
                        {
                            row[column].Value = ischeck;
                        }
                    }
                }
            }
            if (MainGrid.SelectedRows.Count() > 0)
            {
                foreach (var row in MainGrid.SelectedRows)
                {
                    for (int index = 0; index < row.ColumnCount; index++)
                    {
                        if (row[index].Value is bool)
                        {
                            row[index].Value = ischeck;
                        }
                    }
                }
            }
        }

        #endregion

        public ControlTemplate CellTemplate { get; set; }

        /// <summary>
        /// A null new view model is ignored. Otherwise the template is passed through the
        /// SetControlTemplate command, and a resource of another type arrives as null because of
        /// the as cast.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue == null)
                return;
            newValue.RunCommand("SetControlTemplate", FindResource("ButtonWithEditBox") as ControlTemplate);
        }

        public override void MainGrid_DataSourceChanged(object sender, BelneLia.TorroRex.GridControls.EventArgs.DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }
        /// <summary>
        /// Applies the header template to every column, but only when both a view model and a data
        /// source exist. It is called on each data source change, for example when Table is
        /// replaced.
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            if (ViewModel != null && MainGrid.DataSource != null)
            {
                foreach (var column in MainGrid.DataSource.Columns)
                {
                    column.HeaderContentTemplate = FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
                }
            }
        }

        /// <summary>
        /// Clears header templates and selection, then empties and resets the data source. It then
        /// detaches the data source, view model, content and data context, and finally runs the
        /// base close.
        /// </summary>
        public override void Closing()
        {
            if (MainGrid.DataSource != null && MainGrid.DataSource.Columns.Count != 0)
            {
                foreach (var column in MainGrid.DataSource.Columns)
                {
                    column.HeaderContentTemplate = null;
                }
            }
            MainGrid.DeselectAll();

            if (MainGrid.DataSource != null && MainGrid.DataSource.Rows != null)
                MainGrid.DataSource.Rows.Clear();
            if (MainGrid.DataSource != null && MainGrid.DataSource.Columns != null)
                MainGrid.DataSource.Reset();
            MainGrid.DataSource = null;
            ViewModel = null;
            this.Content = null;
            this.DataContext = null;
            base.Closing();
        }
    }
}
