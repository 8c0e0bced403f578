using System.Collections.Generic;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// What the per-tower tables of the SCD calibration wizard share: the calibration settings
    /// (the wizard's data object, found above a step or its child) and their plain columns.
    /// </summary>
    internal static class VALVARIACalibrationTowerTable
    {
        /// <summary>
        /// The calibration settings of the wizard the view model belongs to, or null.
        /// </summary>
        public static VALVARIACalibrationSettingViewModel Settings(IValvariaViewModel viewModel)
        {
            for (IValvariaViewModel vm = viewModel; vm != null; vm = vm.Parent)
            {
                VALVARIACalibrationSettingViewModel settings = vm.GetDataObject() as VALVARIACalibrationSettingViewModel;
                if (settings != null)
                {
                    return settings;
                }
            }
            return null;
        }

        /// <summary>
        /// Asks the settings with the tower as parameter and gives the answer.
        /// </summary>
        public static object Ask(IValvariaViewModel viewModel, string command, string tower)
        {
            VALVARIACalibrationSettingViewModel settings = Settings(viewModel);
            if (settings == null || string.IsNullOrEmpty(tower))
            {
                return null;
            }
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult { Parameter = tower };
            settings.RunCommand(command, result);
            return result.Result;
        }

        /// <summary>
        /// The tower commands the steps share: the tower list comes from the settings, and the
        /// current tower is set ("UpdateContext" builds the data again). False for other commands.
        /// </summary>
        public static bool RunTowerCommand(VALVARIACalibrationStepBasicViewModel step, string commandname, object args)
        {
            switch (commandname)
            {
                case "GetTowers":
                    VALVARIACalibrationSettingViewModel settings = Settings(step);
                    if (settings != null)
                    {
                        settings.RunCommand(commandname, args);
                    }
                    return true;
                case "SetCurrentTower":
                    step.CurrentTower = args as string;
                    return true;
                case "UpdateContext":
                    step.CurrentTower = args as string;
                    step.BuildData();
                    return true;
            }
            return false;
        }

        public static BindingDataTable Build(VALVARIADataCollection rawData, IEnumerable<string> headers, IEnumerable<bool> readOnly)
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            IEnumerator<bool> isReadOnly = readOnly.GetEnumerator();
            foreach (string header in headers)
            {
                isReadOnly.MoveNext();
                columns.Add(new VALVARIADataColumnWithSetting("[" + columns.Count + "]")
                {
                    Header = header,
                    DefaultDataType = DataRow.StringType,
                    Width = columns.Count == 0 ? 150 : 90,
                    CanSorting = false,
                    IsReadOnly = isReadOnly.Current,
                    BindingMode = BindingMode.TwoWay
                });
            }
            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = rawData.DataRecords;
            return table;
        }

        public static string Text(double value)
        {
            return double.IsNaN(value) ? string.Empty : value.ToString();
        }

        public static double Parse(object text)
        {
            double value;
            return text != null && double.TryParse(text.ToString(), out value) ? value : double.NaN;
        }
    }
}
