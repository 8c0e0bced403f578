/*
 * Hosts a grid bound to the view model's single table and customizes how it pastes data and what
 * its context menu offers. If a cell is being edited, a paste writes only the first number found
 * into that cell. Otherwise, numeric values aimed at the first two columns make the view model's
 * InsertSingleTableRow command add rows until the target row exists, and then set that cell's
 * value to null. The context menu offers insert and remove items, except on the first two rows,
 * and these run lazily created commands that pass selected row indexes to the view model. A static
 * helper turns clipboard text into rows of trimmed, tab-separated values.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls.EventArgs;
using System.Linq;
using Microsoft.Practices.Composite.Presentation.Commands;
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Grid editor whose handlers are wired in the constructor; row inserts and removals go through
    /// ViewModel.RunCommand rather than editing the data source directly.
    /// </summary>
    public class InitializeAssayGrid : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Created on the first read of CommandOnDeleteRow and reused afterwards; the insert
        /// command field below works the same way.
        /// </summary>
        private DelegateCommand<object> _commandOnDeleteRow;
        private DelegateCommand<object> _commandOnInsertRow;

        /// <summary>
        /// Binds the grid to the view model's single table, hooks the context-menu, paste-check and
        /// paste handlers, and turns off record filtering.
        /// </summary>
        public InitializeAssayGrid()
        {
            SetGridBinding("ViewModel.SingleTable");
            this.MainGrid.DefaultContextMenuOpening += new System.EventHandler<GridControls.EventArgs.DefaultContextMenuEventArgs>(MainGrid_DefaultContextMenuOpening);
            MainGrid.CanPasteChecking += new System.EventHandler<GridControlCanPasteEventArgs>(MainGrid_CanPasteChecking);
            MainGrid.AllowRecordFiltering = false;
            MainGrid.DataPasting += new System.EventHandler<GridControlPastingEventArgs>(MainGrid_DataPasting);
        }

        /// <summary>
        /// Does nothing unless some cell is selected. The pasted block is laid over the grid
        /// starting at StartRowIndex and StartColumnIndex.
        /// </summary>
        void MainGrid_DataPasting(object sender, GridControlPastingEventArgs e)
        {
            if (MainGrid.SelectedCells.Count() > 0)
            {
                IList<IList<string>> pastedData = e.PastingData;
                int rowCounts = pastedData.Count;

                // In edit mode, the first value in row-major order that parses as a double is
                // written to the current cell, and the paste is cancelled and marked handled, so
                // at most one number is taken.
                if (this.MainGrid.CurrentCell.Data != null && this.MainGrid.CurrentCell.Data.HostControl != null && this.MainGrid.CurrentCell.Data.HostControl.IsInEditMode)
                {
                    
                    for (int i = 0; i < rowCounts; i++)
                    {
                        IList<string> cells = pastedData[i];
                        int cellCounts = cells.Count;
                        for (int j = 0; j < cellCounts; j++)
                        {
                            double singlevalue;
                            if (double.TryParse(cells[j], out singlevalue))
                            {
                                this.MainGrid.CurrentCell.Data.Value = singlevalue;
                                e.Cancel = true;
                                e.Handled = true;
                                return;
                            }
                        }
                    }
                }

                // Each pasted value maps to row i + StartRowIndex and column j + StartColumnIndex;
                // values that do not parse as a double are passed over.
                for (int i = 0; i < rowCounts; i++)
                {
                    IList<string> cells = pastedData[i];
                    int cellCounts = cells.Count;
                    for (int j = 0; j < cellCounts; j++)
                    {
                        double singlevalue;
                        if (double.TryParse(cells[j], out singlevalue))
                        {
                            // Column 0 accepts numbers from 0 up to but not including 100, so 99.5
                            // qualifies but 100 or -1 do not; column 1 accepts any number, and
                            // other columns are not touched here.
                            if ((j + e.StartColumnIndex == 0 && singlevalue < 100 && singlevalue >= 0))
                            {
                                // Grows the table one insert at a time at its current end: with
                                // StartRowIndex 3, i = 1 and four bound rows, InsertSingleTableRow
                                // runs with index 4 until BoundRows.Count exceeds 4.
                                while (i + e.StartRowIndex >= this.MainGrid.BoundRows.Count())
                                {
                                    ViewModel.RunCommand("InsertSingleTableRow", this.MainGrid.BoundRows.Count());
                                }

                                // The event is not cancelled on this path.
                                this.MainGrid.BoundRows.ElementAt(i + e.StartRowIndex)[j + e.StartColumnIndex].Value = null;
                            }
                            else if (j + e.StartColumnIndex == 1)
                            {
                                while (i + e.StartRowIndex >= this.MainGrid.BoundRows.Count())
                                {
                                    ViewModel.RunCommand("InsertSingleTableRow", this.MainGrid.BoundRows.Count());
                                }

                                this.MainGrid.BoundRows.ElementAt(i + e.StartRowIndex)[j + e.StartColumnIndex].Value = null;
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Clears the default items each time the menu opens, so only the items added here can
        /// appear.
        /// </summary>
        void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            e.DefaultContextMenu.Items.Clear();

            if (e.IsOpenFromRowHeader || e.IsOpenFromGridCell)
            {
                // Uses the row of the first selected cell; for rows 0 and 1 no items are added,
                // which leaves the menu empty.
                int index = e.GridControl.DataSource.Rows.IndexOf(e.GridControl.SelectedCells.First().Row);
                if (index == 0 || index == 1)
                    return;

                MenuItem contextMenuItem1 = new MenuItem();
                contextMenuItem1.Header = VALVARIABasicScreensResource.MenuItem_InsertDistillationPercent;
                contextMenuItem1.Command = this.CommandOnInsertRow;
                // CommandTarget is null when the sender is not an IInputElement.
                contextMenuItem1.CommandTarget = sender as IInputElement;
                e.DefaultContextMenu.Items.Add(contextMenuItem1);

                MenuItem contextMenuItem2 = new MenuItem();
                contextMenuItem2.Header = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent;
                contextMenuItem2.Command = this.CommandOnDeleteRow;
                contextMenuItem2.CommandTarget = sender as IInputElement;
                e.DefaultContextMenu.Items.Add(contextMenuItem2);
            }
        }

        /// <summary>
        /// Accepts every paste; which values are kept is decided in MainGrid_DataPasting.
        /// </summary>
        private void MainGrid_CanPasteChecking(object sender, GridControlCanPasteEventArgs e)
        {
            e.CanPaste = true;
        }

        #region Delete Row
        public ICommand CommandOnDeleteRow
        {
            get
            {
                if (_commandOnDeleteRow == null)
                {
                    _commandOnDeleteRow = new DelegateCommand<object>(this.ExecuteCommandOnDeleteRow, this.CanExecuteCommandOnDeleteRow);
                }
                return _commandOnDeleteRow;
            }
        }
        /// <summary>
        /// Collects the distinct data-source indexes of the selected cells' rows in selection order
        /// and sends them in one RemoveSingleTableRow call, so a selection covering two cells of
        /// one row yields that row once.
        /// </summary>
        protected void ExecuteCommandOnDeleteRow(object arg)
        {
            List<int> rowIndex = new List<int>();
            foreach (var cell in this.MainGrid.SelectedCells)
            {
                int index = this.MainGrid.DataSource.Rows.IndexOf(cell.Row);
                if (!rowIndex.Contains(index))
                    rowIndex.Add(index);
            }

            ViewModel.RunCommand("RemoveSingleTableRow", rowIndex);
        }

        /// <summary>
        /// Always enabled; rows 0 and 1 are kept out only because the context menu adds no items
        /// there.
        /// </summary>
        protected bool CanExecuteCommandOnDeleteRow(object arg)
        {
            return true;
        }
        #endregion

        #region Insert Row
        public ICommand CommandOnInsertRow
        {
            get
            {
                if (_commandOnInsertRow == null)
                {
                    _commandOnInsertRow = new DelegateCommand<object>(this.ExecuteCommandOnInsertRow, this.CanExecuteCommandOnInsertRow);
                }
                return _commandOnInsertRow;
            }
        }
        /// <summary>
        /// Inserts at the index of the first selected cell's row; First() requires a non-empty
        /// selection.
        /// </summary>
        protected void ExecuteCommandOnInsertRow(object arg)
        {
            int index = MainGrid.DataSource.Rows.IndexOf(MainGrid.SelectedCells.First().Row);

            ViewModel.RunCommand("InsertSingleTableRow", index);
        }

        protected bool CanExecuteCommandOnInsertRow(object arg)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Get Paste Texts From Clipboard
        /// </summary>
        public static IList<IList<string>> GetPlainTextsFromClipboard()
        {
            // Returns an empty table when the clipboard holds no usable text or any clipboard call
            // throws, since exceptions are swallowed.
            IList<IList<string>> textTable = new List<IList<string>>();
            string content = null;
            try
            {
                // First of all , check the internal data in clip board.
                if (System.Windows.Clipboard.ContainsData("ClipboardGridCellData"))
                {//The data in the clipboard is only from VALVARIA gridControl.
                    System.Windows.Clipboard.GetDataObject().GetFormats();
                    // The grid's own clipboard format is read first; if its payload is not a
                    // GridClipboardObject, plain text is used instead.
                    if (System.Windows.Clipboard.GetData("ClipboardGridCellData") as GridClipboardObject != null)
                        content = (System.Windows.Clipboard.GetData("ClipboardGridCellData") as GridClipboardObject).Content;
                    else if (System.Windows.Clipboard.ContainsText(System.Windows.TextDataFormat.Text))
                    {
                        content = System.Windows.Clipboard.GetText(System.Windows.TextDataFormat.Text);
                    }
                }
                else if (System.Windows.Clipboard.ContainsText(System.Windows.TextDataFormat.Text))
                {//The data in the clipboard not from VALVARIA gridControl.
                    content = System.Windows.Clipboard.GetText(System.Windows.TextDataFormat.Text);
                }
            }
            catch
            {
            }
            if (!string.IsNullOrWhiteSpace(content))
            {//if find item from clipboard

                // Splitting on '\n' leaves a trailing '\r' on CRLF lines, which Trim() later
                // removes: "1\t2\r\n3\t4\r\n" gives rows "1\t2\r", "3\t4\r" and "", and the result
                // is [["1","2"],["3","4"]], with the empty last row skipped.
                string[] rows = content.Split('\n');
                foreach (var row in rows)
                {
                    if (!string.IsNullOrEmpty(row))
                    {
                        IList<string> rowValues = new List<string>();
                        string[] columns = row.Split('\t');
                        foreach (var column in columns)
                        {
                            if (column == null)
                            {
                                rowValues.Add(column);
                            }
                            else
                            {
                                // Trim also drops surrounding spaces, so " 5 " becomes "5" before
                                // any later double parsing.
                                rowValues.Add(column.Trim());
                            }
                        }
                        textTable.Add(rowValues);
                    }
                }
            }
            return textTable;
        }
    }
}
