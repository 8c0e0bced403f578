using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public partial class VALVARIAUtility
    {
        /// <summary>
        /// Creates a property instance in the case from the stored instance information (see
        /// RecutUtility).
        /// </summary>
        public static IValvariaPropertyInstance CreatePropertyInstanceByInfo(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropertyInstanceInfo pii)
        {
            return RecutUtility.CreatePropertyInstanceByInfo(valvariaCase, valvariaUnitTable, pii);
        }

        /// <summary>
        /// The information that describes a property instance (see RecutUtility).
        /// </summary>
        public static VALVARIAPropertyInstanceInformation GetPropertyInstanceInformation(IValvariaPropertyInstance ins)
        {
            return RecutUtility.GetPropertyInstanceInformation(ins);
        }

        /// <summary>
        /// The recut view models under the assay branches of the planning-table tree, each once.
        /// </summary>
        public static List<IValvariaViewModel> FindAllRecutViewModels(IUnityContainer container)
        {
            var recutVMs = new List<IValvariaViewModel>();
            var pimsTableModel = container.Resolve<IValvariaDocument>().GetPimsTableModel();
            if (pimsTableModel == null || pimsTableModel.Children == null)
            {
                return recutVMs;
            }

            var assaysModel = pimsTableModel.Children.FirstOrDefault(x => string.Equals(x.Type, "VALVARIAPimsAssayBranchesViewModel"));
            if (assaysModel != null && assaysModel.Children != null)
            {
                foreach (var branch in assaysModel.Children.Where(b => b.Children != null))
                {
                    foreach (var vm in branch.Children)
                    {
                        if (string.Equals(vm.Type, "VALVARIAReCutViewModel") && !recutVMs.Contains(vm))
                        {
                            recutVMs.Add(vm);
                        }
                    }
                }
            }
            return recutVMs;
        }

        /// <summary>
        /// Command parameter for removing rows: the property instances of the selected rows, else
        /// of the rows of the selected cells, else of the row clicked. False when there is none.
        /// </summary>
        public static bool GetCmdParamForRemoveEntireRowFunc(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            GridControl grid = e.GridControl ?? sender as GridControl;
            List<DataRow> rows = new List<DataRow>();
            if (grid != null)
            {
                rows.AddRange(grid.SelectedRows);
                if (rows.Count == 0)
                {
                    rows.AddRange(grid.SelectedCells.Select(c => c.Row).Where(r => r != null).Distinct());
                }
            }
            if (rows.Count == 0 && e.SourceCell != null && e.SourceCell.DataContext is DataRow)
            {
                rows.Add((DataRow)e.SourceCell.DataContext);
            }
            return ToCmdParam(rows.Select(VALVARIAGridCellHelp.GetTagFromRow).Where(tag => tag != null).Select(tag => (object)tag.PropertyInstance), out param);
        }

        /// <summary>
        /// Command parameter for removing columns: the cut descriptions of the selected columns,
        /// else of the column clicked. False when there is none.
        /// </summary>
        public static bool GetCmdParamForRemoveEntireClmFunc(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            GridControl grid = e.GridControl ?? sender as GridControl;
            List<DataColumn> columns = grid == null ? new List<DataColumn>() : grid.SelectedColumns.ToList();
            if (columns.Count == 0)
            {
                DataGridColumn clicked = e.SourceColumnHeader != null ? e.SourceColumnHeader.Column : e.SourceCell != null ? e.SourceCell.Column : null;
                DataColumn column = clicked == null ? null : clicked.Header as DataColumn;
                if (column != null)
                {
                    columns.Add(column);
                }
            }
            return ToCmdParam(columns.Select(VALVARIAGridCellHelp.GetTagFromColumn).Where(tag => tag != null).Select(tag => (object)tag.CutDescription), out param);
        }

        /// <summary>
        /// The items that are set, each once, as a command parameter; false when there is none.
        /// </summary>
        private static bool ToCmdParam(IEnumerable<object> items, out object param)
        {
            List<object> distinct = items.Where(x => x != null).Distinct().ToList();
            param = distinct.Count == 0 ? null : distinct;
            return distinct.Count > 0;
        }

        /// <summary>
        /// The cursor set over the whole application, or null.
        /// </summary>
        public static Cursor GetCurrentCursor()
        {
            return OnUIThread(() => Mouse.OverrideCursor);
        }

        /// <summary>
        /// Sets the cursor over the whole application (null gives each control its own); may be
        /// called from a work thread.
        /// </summary>
        public static void SetCurrentCursor(Cursor cursor)
        {
            OnUIThread(() => Mouse.OverrideCursor = cursor);
        }

        /// <summary>
        /// The value as text in English (en-US) number format, e.g. 1234.5 gives "1234.5"
        /// whatever the user's culture. Null gives an empty string.
        /// </summary>
        public static string GetEnglishCultureString(object value)
        {
            return Convert.ToString(value, CultureInfo.GetCultureInfo("en-US")) ?? string.Empty;
        }

        /// <summary>
        /// The exact bits of a double as 16 hexadecimal digits, e.g. 1.0 gives "3FF0000000000000".
        /// </summary>
        public static string DoubleToHexString(double value)
        {
            return BitConverter.DoubleToInt64Bits(value).ToString("X16", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The double whose bits DoubleToHexString wrote; NaN when the text is not such a value.
        /// </summary>
        public static double HexStringToDouble(string value)
        {
            long bits;
            if (string.IsNullOrEmpty(value) || !long.TryParse(value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bits))
            {
                return double.NaN;
            }
            return BitConverter.Int64BitsToDouble(bits);
        }

        /// <summary>
        /// Shows text the user has changed in the style of user input: bold blue.
        /// </summary>
        public static void SetUserModifiableFontStyle(TextBox textBox)
        {
            textBox.FontStyle = FontStyles.Normal;
            textBox.FontWeight = FontWeights.Bold;
            textBox.Foreground = Brushes.Blue;
        }

        public static void SetUserModifiableFontStyle(IDataCell cell)
        {
            cell.FontWeight = FontWeights.Bold;
            cell.Foreground = Brushes.Blue;
        }

        /// <summary>
        /// A property's PIMS code is three letters or digits, e.g. "SPG". With showMessage an
        /// invalid code is reported to the user.
        /// </summary>
        public static bool isValidPropertyPIMSCode(string code, bool showMessage)
        {
            bool isValid = code != null && Regex.IsMatch(code, "^[a-zA-Z0-9]{3}$");
            if (!isValid && showMessage)
            {
                MessageBox.Show(VALVARIAShellResource.ErrorMessageInvalidPimsCode, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return isValid;
        }

        private static T OnUIThread<T>(Func<T> func)
        {
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                return func();
            }
            return Application.Current.Dispatcher.Invoke(func);
        }
    }
}
