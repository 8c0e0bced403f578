using System;
using System.Collections.Generic;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The grid of property filter conditions (minimum, maximum, unit per property) over a
    /// VALVARIAPropertyFilterViewModel. Leaving the edit of a cell raises ConditionChanged.
    /// </summary>
    public class FilterConditionGridControl : VALVARIACompositeEditorControl
    {
        public FilterConditionGridControl()
        {
            MainGrid.CellControlEditModeChanged += MainGrid_EditModeChanged;
        }

        public event EventHandler ConditionChanged;

        /// <summary>
        /// Adds a property row; info holds the row name, the property name, the unit and the
        /// position.
        /// </summary>
        public void AddProperty(List<string> info)
        {
            ViewModel.RunCommand("AddProperty", new VALVARIACommandGeneralResult { Parameter = info });
        }

        public void RemoveProperty(List<string> info)
        {
            ViewModel.RunCommand("RemoveProperty", new VALVARIACommandGeneralResult { Parameter = info });
        }

        public void SetUnit(string name, string unit)
        {
            VALVARIACommandComplexResult result = new VALVARIACommandComplexResult();
            result.Parameters.Add(name);
            result.Parameters.Add(unit);
            ViewModel.RunCommand("SetUnit", result);
        }

        /// <summary>
        /// Empties every minimum and maximum.
        /// </summary>
        public void ClearConditions()
        {
            ViewModel.RunCommand("Clear", null);
        }

        private void MainGrid_EditModeChanged(object sender, GridControlCellEventArgs e)
        {
            if (!e.Cell.IsInEditMode && ConditionChanged != null)
            {
                ConditionChanged(this, EventArgs.Empty);
            }
        }
    }
}
