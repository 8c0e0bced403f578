// Stand-in for the host's grid-control library (assembly AAM.GridControls), which is not available.
// The event arguments the grid raises, and its clipboard object.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>Asks whether a new value may go into a cell; Result false refuses it.</summary>
    public class CellValueValidateEventArgs : System.EventArgs
    {
        public CellValueValidateEventArgs(IDataCell cell, object value)
        {
            Cell = cell;
            Value = value;
            Result = true;
        }

        public IDataCell Cell { get; private set; }

        public object Value { get; private set; }

        public bool Result { get; set; }

        /// <summary>True when the value is missing or only white space.</summary>
        public bool IsBlankEntry()
        {
            return Value == null || string.IsNullOrWhiteSpace(Value.ToString());
        }
    }

    /// <summary>One clipboard value about to be pasted into a cell; Result false refuses it.</summary>
    public class CellPastingEventArgs : System.EventArgs
    {
        public CellPastingEventArgs(IDataCell cell, object value, int clipboardRowIndex, int clipboardColumnIndex)
        {
            Cell = cell;
            Value = value;
            ClipboardRowIndex = clipboardRowIndex;
            ClipboardColumnIndex = clipboardColumnIndex;
            Result = true;
        }

        public IDataCell Cell { get; private set; }

        public object Value { get; set; }

        /// <summary>Row of the value in the pasted block.</summary>
        public int ClipboardRowIndex { get; private set; }

        /// <summary>Column of the value in the pasted block.</summary>
        public int ClipboardColumnIndex { get; private set; }

        public bool Result { get; set; }
    }

    /// <summary>Whether the grid sorts when a column header is clicked.</summary>
    public enum SortingMode
    {
        None,
        Single,
        Multiple
    }

    /// <summary>Builds the grid's default context menu.</summary>
    public interface IGenericCntxMnuBuilder
    {
        void BuildMainGridDefaultContextMenu(object sender, EventArgs.DefaultContextMenuEventArgs e);
    }
}

namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>The grid's data source changed.</summary>
    public class DataSourceChangedEventArgs : System.EventArgs
    {
        public DataSourceChangedEventArgs(DataTable oldValue, DataTable newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DataTable OldValue { get; private set; }

        public DataTable NewValue { get; private set; }
    }

    /// <summary>The grid is about to show its context menu; handlers fill DefaultContextMenu.</summary>
    public class DefaultContextMenuEventArgs : System.EventArgs
    {
        public GridControl GridControl { get; set; }

        public ContextMenu DefaultContextMenu { get; set; }

        /// <summary>The cell the menu was opened on, if any.</summary>
        public DataGridCell SourceCell { get; set; }

        /// <summary>The column header the menu was opened on, if any.</summary>
        public DataGridColumnHeader SourceColumnHeader { get; set; }

        public bool IsOpenFromGridCell { get; set; }

        public bool IsOpenFromRowHeader { get; set; }

        public bool IsOpenFromColumnHeader { get; set; }
    }

    /// <summary>A cell control changed its edit mode.</summary>
    public class GridControlCellEventArgs : System.EventArgs
    {
        public GridControlCellEventArgs(GridControlCell cell)
        {
            Cell = cell;
        }

        public GridControlCell Cell { get; private set; }
    }

    /// <summary>A block of clipboard text is about to be pasted at the current cell.</summary>
    public class GridControlPastingEventArgs : System.EventArgs
    {
        public GridControlPastingEventArgs(IList<IList<string>> pastingData, int startRowIndex, int startColumnIndex)
        {
            PastingData = pastingData;
            StartRowIndex = startRowIndex;
            StartColumnIndex = startColumnIndex;
        }

        public IList<IList<string>> PastingData { get; private set; }

        public int StartRowIndex { get; private set; }

        public int StartColumnIndex { get; private set; }

        /// <summary>True stops the grid from pasting the block itself.</summary>
        public bool Cancel { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>Asks whether the grid may paste now.</summary>
    public class GridControlCanPasteEventArgs : System.EventArgs
    {
        public bool CanPaste { get; set; }
    }

    /// <summary>What the grid puts on the clipboard: the copied cells as text.</summary>
    [Serializable]
    public class GridClipboardObject
    {
        public string Content { get; set; }
    }
}
