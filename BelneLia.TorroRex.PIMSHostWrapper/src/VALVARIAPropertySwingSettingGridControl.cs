namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.EventArgs;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using System.Windows;
    using System.Windows.Controls;
    using DataColumn = BelneLia.TorroRex.GridControls.DataColumn;

    public class VALVARIAPropertySwingSettingGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAPropertySwingSettingGridControl()
        {
            SetGridBinding("ViewModel.Table");
            MainGrid.AllowRecordFiltering = false;
            MainGrid.DataPasting += MainGrid_DataPasting;
        }

        /// <summary>
        /// Headers are set per column, so they are reapplied each time the data source is replaced.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        private void MainGrid_DataPasting(object sender, GridControlPastingEventArgs e)
        {
            // Every paste is rejected.
            e.Cancel = true;
        }

        private void SetColumnsTemplate()
        {
            if (MainGrid != null && MainGrid.DataSource != null)
            {
                foreach (DataColumn columnLayout in MainGrid.DataSource.Columns)
                {
                    var result = new VALVARIACommandGeneralResult { Parameter = columnLayout };
                    ViewModel.RunCommand("IsOptionColumn", result);
                    // Only a bool true result marks an option column; an unset or non-bool result
                    // leaves the default header.
                    if (result.Result is bool)
                        if ((bool)result.Result)
                            columnLayout.HeaderContentTemplate = FindResource("TextBlockRadioButtonColumnHeaderTemplate") as DataTemplate;
                }
            }
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                // The template is handed over before BuildData, so it is already set on the view
                // model when the data is built.
                newValue.RunCommand("SetControlTemplate", FindResource("radioButtonTemplate") as ControlTemplate);
                newValue.BuildData();
            }
        }
    }
}
