/*
 * Helpers for assay cases, unit-aware property values, grid data cells and file checks, all static
 * on the shared utility class. Assay naming helpers probe the case with FindAssay until a name is
 * free. The value helpers choose a unit by the same fallback order: the instance's own unit, then
 * the property default, then the case's current unit set. Those values are checked against limits
 * in SI after conversion. The HYSYS export paths build a "Crudes" XML document. The library path
 * copies assays into the current case, records them in the static Valvaria2Hysys.LibraryAssays
 * list, and removes them again after saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.Utility
{
    public partial class VALVARIAUtility
    {
        /// <summary>
        /// Returns the first key of the manager's user libraries whose path is the file named
        /// filenamewithoutextension in folder, or null when no key matches.
        /// </summary>
        public static string GetCustomAssayLibraryKeyByFilePath(IValvariaAssayLibraryManager manager, string folder, string filenamewithoutextension)
        {

            foreach (string item in manager.UserLibraries.Keys)
            {
                if (IsConfigFile(item, folder, filenamewithoutextension))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// True only when filepath sits directly in folder and its name without extension equals
        /// filename; both tests ignore case. For example, "C:\Lib\Crude.xml" with folder "c:\lib"
        /// and filename "crude" gives true.
        /// </summary>
        public static bool IsConfigFile(string filepath, string folder, string filename)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(filepath);

            string uidir = fi.DirectoryName.ToLowerInvariant();
            // A null or empty folder never matches, so no DirectoryInfo is built for it.
            if (string.IsNullOrEmpty(folder))
            {
                return false;
            }
            // FullName resolves a relative folder against the process's current directory before
            // comparing it with the file's directory.
            string engdir = (new System.IO.DirectoryInfo(folder)).FullName.ToLowerInvariant();
            if (!string.Equals(uidir, engdir, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            string name = System.IO.Path.GetFileNameWithoutExtension(fi.Name);
            // A file name such as ".xml" has an empty name without extension and is rejected here.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            name = name.ToLowerInvariant();
            if (!string.Equals(name, filename, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;

        }


        /// <summary>
        /// Appends or increments a " - n" suffix until FindAssay finds no assay of that name. Trace
        /// for "Crude" when "Crude" and "Crude - 1" exist: the first pass gives "Crude - 1". The
        /// next pass sees that suffix, strips it, raises the counter to 2, and returns "Crude - 2".
        /// </summary>
        public static string GetCorrectAssayName(string origName, IValvariaCase valvariaCase)
        {
            string newName = origName;
            int nameSufix = 1;
            while (null != valvariaCase.FindAssay(newName))
            {
                if (!newName.EndsWith(" - " + nameSufix))
                {
                    newName = newName + " - " + nameSufix;
                }
                else
                {
                    // Replace strips every occurrence of the current suffix, not only the trailing
                    // one, before the next number is appended.
                    newName = newName.Replace(" - " + nameSufix, "");
                    nameSufix = nameSufix + 1;
                    newName = newName + " - " + nameSufix;
                }
            }

            return newName;

        }

        #region File Time Check

        /// <summary>
        /// Collects the names of PIMS assay branches whose recorded Excel source files are missing
        /// or have a different last-write time. When allBranch is false, only the branch named by
        /// option.CurrentPimsBranch is checked. Each branch name appears at most once in the
        /// result.
        /// </summary>
        public static List<string> GetBranchLstNeedToBeRefreshed(IValvariaCase curcase, IValvariaOptions option, bool allBranch, bool ShowMsg)
        {
            List<string> refreshedFileLst = new List<string>();
            List<string> refreshedBranchLst = new List<string>();
            foreach (IValvariaPIMSTableAssays oneAssayTable in curcase.PIMSTables.PIMSTableAssays)
            {
                if (!allBranch && !(string.Equals(option.CurrentPimsBranch, oneAssayTable.PIMSTableAssayName)))
                {
                    continue;
                }
                foreach (KeyValuePair<string, DateTime> pair in oneAssayTable.PIMSTableExcelTime)
                {
                    string filepath = pair.Key;

                    if (System.IO.File.Exists(filepath))
                    {
                        System.IO.FileInfo finfo = new System.IO.FileInfo(filepath);

                        // Times are compared as culture-formatted strings, so differences finer
                        // than that format's resolution, such as milliseconds, do not mark a file
                        // as changed.
                        if (string.CompareOrdinal(finfo.LastWriteTime.ToString(), pair.Value.ToString()) != 0)
                        {
                            refreshedFileLst.Add(pair.Key);
                            if (!refreshedBranchLst.Contains(oneAssayTable.PIMSTableAssayName))
                            {
                                refreshedBranchLst.Add(oneAssayTable.PIMSTableAssayName);
                            }
                        }
                    }
                    else
                    {
                        // A recorded file that no longer exists counts as changed, and its branch
                        // is added just as for a newer file.
                        refreshedFileLst.Add(pair.Key);
                        if (!refreshedBranchLst.Contains(oneAssayTable.PIMSTableAssayName))
                        {
                            refreshedBranchLst.Add(oneAssayTable.PIMSTableAssayName);
                        }
                    }

                }
            }
            // The message lists one branch per line after the localized inconsistency text. It
            // appears only when the caller asks for it and something changed.
            if (ShowMsg && refreshedFileLst.Count > 0 && refreshedBranchLst.Count > 0)
            {
                string inconsistencyLst = string.Empty;
                foreach (string item in refreshedBranchLst)
                {
                    inconsistencyLst = inconsistencyLst + "\n" + item + string.Empty;
                }
                System.Windows.MessageBox.Show(Localization.VALVARIAShellResource.Message_PIMSInconsistencyFound + inconsistencyLst, Localization.VALVARIAShellResource.Shell_ProductName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            return refreshedBranchLst;
        }

        /// <summary>
        /// True when no refresh is needed: for the current branch only, or for every branch when
        /// allBranch is set. The same flags are passed on, so ShowMsg also controls the message box
        /// here.
        /// </summary>
        public static bool CheckFileTime(IValvariaCase curcase, IValvariaOptions option, bool allBranch, bool ShowMsg)
        {
            List<string> refreshedBranchLst = GetBranchLstNeedToBeRefreshed(curcase, option, allBranch, ShowMsg);

            if (!allBranch)
            {
                return !refreshedBranchLst.Contains(option.CurrentPimsBranch);
            }
            else
            {
                return refreshedBranchLst.Count == 0;
            }
        }

        #endregion
        /// <summary>
        /// Compares two property instances by property name, parameter type, method and value. Two
        /// null instances count as different. Value types not listed in the switch leave the result
        /// false.
        /// </summary>
        public static bool ComparePropertyInstance(IValvariaPropertyInstance ins1, IValvariaPropertyInstance ins2)
        {
            bool ret = false;
            if (ins1 == null && ins2 != null)
            {
                return false;
            }

            if (ins1 != null && ins2 == null)
            {
                return false;
            }
            if (ins1 == null && ins2 == null)
            {
                return false;
            }

            if (!ins1.Property.Name.Equals(ins2.Property.Name))
            {
                return false;
            }

            if (ins1.Property.ParameterType != ins2.Property.ParameterType)
            {
                return false;
            }

            if (!string.Equals(ins1.Method, ins2.Method))
            {
                return false;
            }
            switch (ins1.Property.ParameterType)
            {
                case ValvariaValueType.Empty:
                    ret = true;
                    break;
                case ValvariaValueType.Double:
                case ValvariaValueType.Interpolation:
                    {
                        // Doubles and interpolation values match only when both are non-empty and
                        // their SI values differ by less than TOL. An empty value on either side
                        // gives false.
                        if (ins1.Parameter.VType != ValvariaValueType.Empty && ins2.Parameter.VType != ValvariaValueType.Empty)
                        {
                            if (Math.Abs(ins2.Parameter.ValueSI - ins1.Parameter.ValueSI) < VALVARIAPreDefineValue.TOL)
                            {
                                ret = true;
                            }
                        }
                        break;
                    }
                case ValvariaValueType.RelativeValue:
                    {
                        // Relative values need the same relationship and an exactly equal SI
                        // relative value; no tolerance applies here.
                        if (ins1.Parameter.Relationship == ins2.Parameter.Relationship && ins1.Parameter.RelativeValueSI == ins2.Parameter.RelativeValueSI)
                        {
                            ret = true;
                        }

                    }
                    break;
                case ValvariaValueType.String:
                    {
                        if (ins1.Parameter.StringValue.Equals(ins2.Parameter.StringValue))
                        {
                            ret = true;
                        }
                    }
                    break;
                case ValvariaValueType.Bool:
                    {
                        if (ins1.Parameter.BooleanValue == ins2.Parameter.BooleanValue)
                        {
                            ret = true;
                        }
                    }
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Adds a unit-name check after ComparePropertyInstance. The unit names are compared only
        /// when both instances carry a unit, so a null unit on either side does not cause a
        /// mismatch.
        /// </summary>
        public static bool ComparePropertyInstanceWithUnit(IValvariaPropertyInstance ins1, IValvariaPropertyInstance ins2)
        {
            if (ins1 == null || ins2 == null)
            {
                return false;
            }
            bool ret = ComparePropertyInstance(ins1, ins2);

            if (!ret)
            {
                return ret;
            }

            if (ins1.UnitValue != null && ins2.UnitValue != null && ins1.UnitValue.Name != ins2.UnitValue.Name)
            {
                return false;
            }

            return true;

        }


        /// <summary>
        /// Rejects NaN, infinity and values whose magnitude is within TOL of the FEMPTY marker. It
        /// then checks the value against the property's SI limits. The unit used for conversion
        /// comes from the instance, then the property default, then the current unit set, but only
        /// when the instance has a unit dimension.
        /// </summary>
        public static bool ValidateValue(double val, IValvariaPropertyInstance propIns, IValvariaUnitSet CurrentUnits)
        {
            if (double.IsNaN(val) || double.IsInfinity(val))
            {
                return false;
            }
            if (Math.Abs(Math.Abs(val) - Math.Abs(VALVARIAPreDefineValue.FEMPTY)) <= VALVARIAPreDefineValue.TOL)
            {
                return false;
            }
            IValvariaUnitValue unit = propIns.UnitValue;
            if (unit == null)
            {
                unit = propIns.Property.DefaultUnit;
            }
            if (unit == null && propIns.UnitDimension != null)
            {
                unit = CurrentUnits.GetUnitValueForDimension(propIns.Property.UnitDimensionName);
            }
            // With no unit found, the raw value is compared with the limits unconverted.
            if (unit == null)
            {
                if (val > propIns.Property.UpperLimit || val < propIns.Property.LowerLimit)
                {
                    return false;
                }
            }
            else if (unit.ConvertToSI(val) > propIns.Property.UpperLimit
                    || unit.ConvertToSI(val) < propIns.Property.LowerLimit)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same checks as ValidateValue, but the caller supplies the unit. A null unit means val is
        /// compared with the limits as given.
        /// </summary>
        public static bool ValidateValueByUnit(double val, IValvariaPropertyInstance propIns, IValvariaUnitValue unit)
        {
            if (double.IsNaN(val) || double.IsInfinity(val))
            {
                return false;
            }
            if (Math.Abs(Math.Abs(val) - Math.Abs(VALVARIAPreDefineValue.FEMPTY)) <= VALVARIAPreDefineValue.TOL)
            {
                return false;
            }
            if (unit == null)
            {
                if (val > propIns.Property.UpperLimit || val < propIns.Property.LowerLimit)
                {
                    return false;
                }
            }
            else if (unit.ConvertToSI(val) > propIns.Property.UpperLimit
                     || unit.ConvertToSI(val) < propIns.Property.LowerLimit)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the value in the unit a user would see, or null when it is missing, empty or out
        /// of range. Dimensionless properties use the SI value. Otherwise the instance unit or the
        /// property default unit converts from SI. When neither exists, the value's own
        /// current-units reading is kept. ValidateValue then converts back to SI for the limit
        /// test.
        /// </summary>
        public static double? GetValidateValue(IValvariaPropertyValue val, IValvariaPropertyInstance propIns, IValvariaUnitSet CurrentUnits)
        {
            if (val == null || val.VType == ValvariaValueType.Empty)
            {
                return null;
            }

            double pval = double.NaN;
            if (string.IsNullOrEmpty(propIns.Property.UnitDimensionName))
            {
                pval = val.ValueSI;
            }
            else
            {
                pval = val.ValueInCurrentUnits;
                if (propIns.UnitValue != null)
                {
                    pval = propIns.UnitValue.ConvertSIToThis(val.ValueSI);
                }
                else if (null != propIns.Property.DefaultUnit)
                {
                    pval = propIns.Property.DefaultUnit.ConvertSIToThis(val.ValueSI);
                }
            }

            if (!ValidateValue(pval, propIns, CurrentUnits))
            {
                return null;
            }

            return pval;
        }

        /// <summary>
        /// Like GetValidateValue, but with an explicit unit. For a property with a dimension and a
        /// null unit, the SI value is returned, which matches ValidateValueByUnit comparing a
        /// null-unit value directly with the limits.
        /// </summary>
        public static double? GetValidateValueByUnit(IValvariaPropertyValue val, IValvariaPropertyInstance propIns, IValvariaUnitValue unit)
        {
            if (val == null || val.VType == ValvariaValueType.Empty)
            {
                return null;
            }

            double pval = double.NaN;
            if (string.IsNullOrEmpty(propIns.Property.UnitDimensionName))
            {
                pval = val.ValueSI;
            }
            else
            {
                pval = val.ValueInCurrentUnits;
                if (unit != null)
                {
                    pval = unit.ConvertSIToThis(val.ValueSI);
                }
                else
                { pval = val.ValueSI; }
            }

            if (!ValidateValueByUnit(pval, propIns, unit))
            {
                return null;
            }

            return pval;
        }

        /// <summary>
        /// Converts the temperature from the named unit to SI and then to the "F" unit of the unit
        /// table. It returns true when the result lies inside these inclusive bounds. The
        /// "Temperature" dimension and both units must exist in the table.
        /// </summary>
        public static bool IsTemperatureInsideValidRange(IValvariaUnitTable unitTable, double tmperature, string temperatureUnit)
        {

            double LimitedDll = 1652d;
            double LimitedDul = -75d;

            IValvariaUnitValue inputUnit = unitTable.FindDimension("Temperature").FindValue(temperatureUnit);
            IValvariaUnitValue unitF = unitTable.FindDimension("Temperature").FindValue("F");

            var tval = inputUnit.ConvertToSI(tmperature);
            var ftemperature = unitF.ConvertSIToThis(tval);
            if ((ftemperature >= LimitedDul) && (ftemperature <= LimitedDll))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Linear search over the case's assays; returns the first one with this uuid, or null.
        /// </summary>
        public static IValvariaAssay FindAssayByGuid(IValvariaCase valvariaCase, Guid id)
        {
            IValvariaAssay assay = null;

            foreach (IValvariaAssay oneAssay in valvariaCase.Assays)
            {
                if (oneAssay.uuid == id)
                {
                    assay = oneAssay;
                    break;
                }
            }
            return assay;
        }


        /// <summary>
        /// Tries to open the file for read and write with no sharing. Any IOException means the
        /// file is reported as in use. The stream is closed in finally, so a successful probe
        /// leaves no handle open.
        /// </summary>
        public static bool CheckFileAlreadyInUsing(string filePath)
        {
            System.IO.FileStream stream = null;
            try
            {
                stream = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
            }
            catch (System.IO.IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }


        /// <summary>
        /// Searches groups in order and returns the first property whose name matches exactly
        /// (case-sensitive), or null.
        /// </summary>
        public static IValvariaProperty GetPropertyByName(string propName, IEnumerable<IValvariaPropertyGroup> grouplist)
        {
            foreach (IValvariaPropertyGroup oneGroup in grouplist)
            {
                foreach (IValvariaProperty prop in oneGroup.Properties)
                {
                    if (prop.Name.Equals(propName))
                    {
                        return prop;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first group with the given name is searched. If the property is not there, the
        /// result is null even when a later group of the same name holds it.
        /// </summary>
        public static IValvariaProperty GetPropertyByGroupAndName(string group, string propName, IEnumerable<IValvariaPropertyGroup> grouplist)
        {
            IList<IValvariaProperty> groupprops = null;
            foreach (IValvariaPropertyGroup oneGroup in grouplist)
            {
                if (oneGroup.Name.Equals(group))
                {
                    groupprops = oneGroup.Properties;
                    break;
                }
            }
            if (null == groupprops)
            {
                return null;
            }
            foreach (IValvariaProperty prop in groupprops)
            {
                if (prop.Name.Equals(propName))
                {
                    return prop;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps the localized SI, Metric and English unit-set titles to the engine names "SI",
        /// "EuroSI" and "Field". Any other text is returned unchanged, so engine names pass through
        /// as they are.
        /// </summary>
        public static string GetEngineDimensionName(string uiDimension)
        {
            string dim = string.Empty;
            if (uiDimension.Equals(Localization.VALVARIABasicScreensResource.TextUnitSetSI))
            {
                dim = "SI";
            }
            else if (uiDimension.Equals(Localization.VALVARIABasicScreensResource.TextUnitSetMetric))
            {
                dim = "EuroSI";
            }
            else if (uiDimension.Equals(Localization.VALVARIABasicScreensResource.TextUnitSetEnglish))
            {
                dim = "Field";
            }

            if (!string.IsNullOrEmpty(dim))
            {
                return dim;
            }

            return uiDimension;
        }

        /// <summary>
        /// Sets the background and then moves keyboard focus to the cell's host control when there
        /// is one.
        /// </summary>
        public static void SetDataCellBackground(GridControls.IDataCell cell, System.Windows.Media.Brush color)
        {
            if (null != cell)
            {
                cell.Background = color;
            }
            if (null != cell && null != cell.HostControl)
            {
                cell.HostControl.Focus();
            }
        }

        /// <summary>
        /// Zero or one name leaves a plain text box, and ItemsSource is not assigned. Two or more
        /// names turn the cell into an editable combo box listing them. A null list throws on
        /// Count.
        /// </summary>
        public static void SetAssayNamesToDataCell(GridControls.IDataCell cell, List<string> assayNames)
        {
            switch (assayNames.Count)
            {
                case 0: cell.UIType = GridControls.CellUIType.TextBox; break;
                case 1: cell.UIType = GridControls.CellUIType.TextBox; break;
                default:
                    cell.ItemsSource = assayNames;
                    cell.UIType = GridControls.CellUIType.ComboBox;
                    cell.IsReadOnly = false;
                    break;
            }

        }

        /// <summary>
        /// Set list of items to DataCell according to the count of items
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="assayNames"></param>
        public static void SetItemsToDataCell(GridControls.IDataCell cell, List<string> assayNames)
        {
            // Unlike SetAssayNamesToDataCell, a null cell or list is ignored here.
            if (cell != null && assayNames != null)
            {
                switch (assayNames.Count)
                {
                    case 0:
                        cell.UIType = GridControls.CellUIType.TextBox; break;
                    case 1:
                        cell.UIType = GridControls.CellUIType.TextBox; break;
                    default:
                        cell.ItemsSource = assayNames;
                        cell.UIType = GridControls.CellUIType.ComboBox;
                        cell.IsReadOnly = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Put the items to cell before move the cell to item
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static List<string> GetItemsToDataCell(GridControls.IDataCell cell)
        {
            // Reads back what SetItemsToDataCell put in: combo box items, or the single text box
            // value. Default cells give an empty list.
            var items = new List<string>();

            if (cell != null)
            {
                var cellType = cell.UIType;
                switch (cellType)
                {
                    case GridControls.CellUIType.Default:
                        {
                            break;
                        }
                    case GridControls.CellUIType.ComboBox:
                        {
                            if (cell.ItemsSource != null)
                            {
                                var itemsSource = cell.ItemsSource as List<string>;
                                // Only a List<string> source is copied; any other collection type
                                // yields no items.
                                if (itemsSource == null) break;
                                itemsSource.ForEach(x => items.Add(x));
                            }
                            break;
                        }
                    case GridControls.CellUIType.TextBox:
                        {
                            // A value that is not a string is added as null, because the as cast
                            // fails.
                            if (cell.Value != null)
                                items.Add(cell.Value as string);
                            break;
                        }
                }
            }
            return items;
        }

        public static void FocusDataCell(GridControls.IDataCell cell)
        {
            if (null != cell.HostControl)
            {
                cell.HostControl.Focus();
            }
        }

        /// <summary>
        /// Appends the unit name in parentheses to the display name for properties with a unit
        /// dimension. The default unit is preferred over the current unit set. For example, display
        /// name "Temp" with default unit "C" gives "Temp(C)". Unknown or dimensionless properties
        /// keep the plain display name.
        /// </summary>
        public static string GetPropertyHeaderName(string propName, string propDisplayName, IEnumerable<IValvariaPropertyGroup> grouplist, IValvariaUnitSet currentUnits)
        {
            string propHeaderName = propDisplayName;
            IValvariaProperty prop = GetPropertyByName(propName, grouplist);
            if (prop != null && !string.IsNullOrEmpty(prop.UnitDimensionName))
            {
                if (prop.DefaultUnit != null)
                {
                    propHeaderName += "(" + prop.DefaultUnit.Name + ")";
                }
                else
                {
                    propHeaderName += "(" + currentUnits.GetUnitValueForDimension(prop.UnitDimensionName).Name + ")";
                }
            }
            return propHeaderName;
        }

        /// <summary>
        /// Null for dimensionless instances. Otherwise it uses the same fallback order as the value
        /// helpers: instance unit, property default unit, then the current unit set.
        /// </summary>
        public static IValvariaUnitValue GetDisplayUnitValue(IValvariaPropertyInstance propIns, IValvariaUnitSet currentUnits)
        {
            if (string.IsNullOrEmpty(propIns.UnitDimensionName))
            {
                return null;
            }
            if (null != propIns.UnitValue)
            {
                return propIns.UnitValue;
            }
            if (null != propIns.Property.DefaultUnit)
            {
                return propIns.Property.DefaultUnit;
            }

            return currentUnits.GetUnitValueForDimension(propIns.UnitDimensionName);

        }

        /// <summary>
        /// Fallback order: the instance's own unit, then the default unit of the same-named
        /// property in the container's property list, then the case's current unit for the instance
        /// dimension. The result can still be null.
        /// </summary>
        public static IValvariaUnitValue GetUnitValueFromPropertyInstance(IValvariaPropertyInstance ins, IUnityContainer container, IValvariaCase valvariaCase)
        {
            IValvariaUnitValue ret = ins.UnitValue;
            if (ret == null && container != null)
            {
                var property = container.Resolve<IValvariaPropertyList>().Properties.FirstOrDefault(x => x.Name.Equals(ins.Property.Name));
                if (property != null)
                {
                    ret = property.DefaultUnit;
                }
            }
            if (ret == null && valvariaCase != null && valvariaCase.CurrentUnits != null)
            {

                ret = valvariaCase.CurrentUnits.GetUnitValueForDimension(ins.UnitDimensionName);
            }
            return ret;
        }

        /// <summary>
        /// Tries the plain name first, then "name(1)", "name(2)" and so on until no assay of the
        /// case has it. For example, "Crude" taken once gives "Crude(1)".
        /// </summary>
        public static string GetUnrepeatedAssayName(IValvariaCase valvariaCase, string assayName)
        {
            string assayNameTemp = assayName;
            int index = 0;
            while (valvariaCase.FindAssay(assayNameTemp) != null)
            {
                index++;
                assayNameTemp = string.Format("{0}({1})", assayName, index);
            }
            return assayNameTemp;
        }

        /// <summary>
        /// Builds a diagnostic grid with a "Cut" column and one column per property instance. The
        /// column names are prefixed with a running number so repeated property names stay unique.
        /// Row one holds descriptions; each later row is one cut.
        /// </summary>
        public static System.Data.DataTable ViewDataInAssayTable(IValvariaPropertiesForCutsTable table)
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            dt.Columns.Add("Cut", typeof(string));
            int index = 0;
            foreach (IValvariaPropertyInstance oneProp in table.Properties.PropertyInstances)
            {
                index++;
                dt.Columns.Add(string.Format("{0}-{1}", index, oneProp.Property.Name), typeof(object));
            }
            System.Data.DataRow row = dt.NewRow();
            foreach (IValvariaPropertyInstance oneProp in table.Properties.PropertyInstances)
            {
                // The cell position comes from IndexOf plus one for the Cut column. This relies on
                // IndexOf returning the same position as the enumeration order used for the
                // columns.
                int colindex = table.Properties.IndexOf(oneProp) + 1;
                row[colindex] = oneProp.Description;
            }
            dt.Rows.Add(row);
            foreach (IValvariaCutDescription cutdescrip in table.Cuts.Cuts)
            {
                System.Data.DataRow seRow = dt.NewRow();
                seRow[0] = cutdescrip.Name;
                foreach (IValvariaPropertyInstance oneProp in table.Properties.PropertyInstances)
                {
                    int colindex = table.Properties.IndexOf(oneProp) + 1;
                    IValvariaPropertyValue val = table[cutdescrip, oneProp];
                    object oval = null;
                    // Missing and empty values are shown as marker text rather than numbers, so
                    // the columns are typed as object.
                    if (val == null)
                    {
                        oval = "Null v";
                    }
                    else
                    {
                        if (val.VType == ValvariaValueType.Empty)
                        {
                            oval = "no value";
                        }
                        else
                        {
                            if (oneProp.UnitValue != null)
                            {
                                // Values are shown in the instance unit when it has one, otherwise
                                // in SI.
                                oval = val.GetValueInUnits(oneProp.UnitValue);
                            }
                            else
                            {
                                oval = val.ValueSI;
                            }
                        }
                    }
                    seRow[colindex] = oval;
                }
                dt.Rows.Add(seRow);
            }
            return dt;
        }

        /// <summary>
        /// X goes to column "T" and Y to "Vol%", one row per point in list order.
        /// </summary>
        public static System.Data.DataTable ViewDataInCurvePoints(List<System.Windows.Point> curveDataPoints)
        {
            System.Data.DataTable ret = new System.Data.DataTable();
            ret.Columns.Add("T");
            ret.Columns.Add("Vol%");
            foreach (var item in curveDataPoints)
            {
                System.Data.DataRow row = ret.NewRow();
                row[0] = item.X;
                row[1] = item.Y;
                ret.Rows.Add(row);
            }
            return ret;
        }

        /// <summary>
        /// Writes every assay of the named library to a HYSYS "Crudes" XML file. It returns
        /// silently on an empty name, a missing directory, a declined overwrite or an unknown
        /// library. Each library assay is copied into the current case under a free name so
        /// AddAssayToRoot can read it. After saving, the copies are removed from the case again.
        /// </summary>
        public static void ExportLibraryToHysysAssay(string libraryname, IUnityContainer container, string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fileName)))
            {
                return;
            }

            if (System.IO.File.Exists(fileName) && System.Windows.MessageBoxResult.OK != System.Windows.MessageBox.Show(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.TextFileExist, Localization.VALVARIAShellResource.Shell_ProductName, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question))
            {
                return;
            }

            System.Xml.Linq.XDocument xDoc = new System.Xml.Linq.XDocument();
            // The declaration is written as Windows-1252, standalone "yes".
            xDoc.Declaration = new System.Xml.Linq.XDeclaration("1.0", "Windows-1252", "yes");
            System.Xml.Linq.XElement xRoot = new System.Xml.Linq.XElement("Crudes");
            xDoc.AddFirst(xRoot);
           
            IValvariaAssayLibrary engineLibrary = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(container.Resolve<IValvariaAssayLibraryManager>(), libraryname);
            
            if (null == engineLibrary)
            {
                return;
            }
            IEnumerable<string> assayNames = engineLibrary.AssayNames;

            IValvariaCase valvariaCase = GetCase(container);
            // The static list is reset on every export. It is the only record RemoveAssaysInList
            // uses to find the temporary copies.
            Valvaria2Hysys.LibraryAssays = new List<IValvariaAssay>();
            foreach (string assayName in assayNames)
            {
                var newAssayName = GetUnrepeatedAssayName(valvariaCase, assayName);
                var assayCreated = engineLibrary.CopyValidMicroCutTableToCase(assayName, valvariaCase, newAssayName);
                // The copied assay is written under its original library name, not the unique name
                // it has in the case.
                AddAssayToRoot(assayCreated, assayName, xRoot);
                if (!Valvaria2Hysys.LibraryAssays.Contains(assayCreated))
                {
                    Valvaria2Hysys.LibraryAssays.Add(assayCreated);
                }               
            }

            xDoc.Save(fileName);
            // Removal happens only after Save returns. If saving throws, the copies stay in the
            // case.
            RemoveAssaysInList(valvariaCase);
            System.Windows.MessageBox.Show(string.Format(Localization.VALVARIABasicScreensResource.TextHysysAssaySaved, fileName), Localization.VALVARIAShellResource.Shell_ProductName, System.Windows.MessageBoxButton.OK);
        }

        /// <summary>
        /// Returns the document's current case, creating one with an empty name when there is none.
        /// In automation mode it also refreshes the case for the configured PIMS model.
        /// </summary>
        private static IValvariaCase GetCase(IUnityContainer container)
        {
            IValvariaCase valvariaCase = null;
            IValvariaDocument afamdoc = container.Resolve<IValvariaDocument>();
            if (afamdoc != null)
            {
                // Get the current VALVARIA Case
                valvariaCase = afamdoc.GetCurrentCase();
                // If the current VALVARIA Case is null - create a new case
                if (valvariaCase == null && afamdoc.CreateNewCase(string.Empty))
                {
                    valvariaCase = afamdoc.GetCurrentCase();
                }
            }

            var valvariaOption = container.Resolve<IValvariaOptions>();
            if (valvariaCase != null && valvariaOption.IsAutoMation)
            {
                afamdoc.RefreshCurrentCaseCreatedForPims(valvariaCase, valvariaOption.PimsModelName);
            }
            return valvariaCase;
        }

        /// <summary>
        /// Removes from the case each assay recorded in Valvaria2Hysys.LibraryAssays by the last
        /// library export.
        /// </summary>
        private static void RemoveAssaysInList(IValvariaCase valvariaCase)
        {
            foreach (IValvariaAssay assay in Valvaria2Hysys.LibraryAssays)
            {
                valvariaCase.RemoveAssay(assay);
            }
        }

        /// <summary>
        /// GetCase can create a new case before the document refreshes it.
        /// </summary>
        public static void RefreshCase(IUnityContainer container)
        {
            IValvariaCase valvariaCase = GetCase(container);

            IValvariaDocument afamdoc = container.Resolve<IValvariaDocument>();
            afamdoc.RefreshCase(valvariaCase);
        }

        /// <summary>
        /// Exports every assay of the given case under its description name. A null case still
        /// writes a file holding only the empty "Crudes" root.
        /// </summary>
        public static void ExportCaseToHysysAssay(IValvariaCase valvariaCase, string fileName)
        {
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fileName)))
            {
                return;
            }

            if (System.IO.File.Exists(fileName) && System.Windows.MessageBoxResult.OK != System.Windows.MessageBox.Show(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.TextFileExist, Localization.VALVARIAShellResource.Shell_ProductName, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question))
            {
                return;
            }

            System.Xml.Linq.XDocument xDoc = new System.Xml.Linq.XDocument();
            xDoc.Declaration = new System.Xml.Linq.XDeclaration("1.0", "Windows-1252", "yes");
            System.Xml.Linq.XElement xRoot = new System.Xml.Linq.XElement("Crudes");
            xDoc.AddFirst(xRoot);

            if (valvariaCase != null)
            {
                foreach (IValvariaAssay assay in valvariaCase.Assays)
                {
                    AddAssayToRoot(assay, assay.Description.Name, xRoot);
                }
            }

            xDoc.Save(fileName);
            System.Windows.MessageBox.Show(string.Format(Localization.VALVARIABasicScreensResource.TextHysysAssaySaved, fileName), Localization.VALVARIAShellResource.Shell_ProductName, System.Windows.MessageBoxButton.OK);
        }
    }
}
