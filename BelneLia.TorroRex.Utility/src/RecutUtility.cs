/*
 * Static helpers for an assay-editing UI. They convert between unit systems, between external and
 * internal property tags, and between property instances and their flat string descriptions. A
 * property instance is built from an info object by creating it on the case by name, then applying
 * tag, unit, parameter unit, method and parameter in that order. Copying between two instances
 * follows the same order, so the parameter's unit is in place before its value is written in that
 * unit. Other helpers turn an assay table into a DataTable for a grid, classify blank records,
 * choose grid cell editors and publish a navigation event. The class keeps no state apart from one
 * constant.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Localization;


namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Every member is static and the class has no fields besides the constant below, so calls do
    /// not depend on one another and need no set-up order.
    /// </summary>
    public class RecutUtility
    {
        /// <summary>
        /// Value returned by BlockMinus32766 in place of any input at or below -32766.
        /// </summary>
        private const double d1E30 = 1.0E30;

        /// <summary>
        /// Get the assay tag, i.e. the first three characters of the assay name.
        /// </summary>
        /// <param name="assay">Current assay.</param>
        /// <returns>Assay tag.</returns>
        public static string GetAssayTagFromAssay(IValvariaAssay assay)
        {
            // Requires a non-null assay whose Name has at least three characters, since
            // Substring(0, 3) throws ArgumentOutOfRangeException on a shorter name. A name "ABCDE"
            // gives "ABC".
            return (assay.Name).Substring(0, 3);
        }

        /// <summary>
        /// Parse double from string.
        /// </summary>
        /// <param name="stringValue">string value</param>
        public static double ParseDoubleFromString(string stringValue)
        {
            // NaN marks failure: a null, empty or unparsable string, parsed with the current
            // culture, leaves ret as NaN. Callers must therefore test with double.IsNaN rather
            // than comparing to a number.
            double ret = double.NaN;
            if (double.TryParse(stringValue, out double result))
            {
                ret = result;
            }

            return ret;
        }

        /// <summary>
        /// Get pre-defined FBP according to unit type
        /// </summary>
        /// <param name="currentUnit">current unit</param>
        /// <param name="unitTable">unit table</param>
        /// <returns>FBP value</returns>
        public static string GetPreDefinedFBP(string currentUnit, IValvariaUnitTable unitTable)
        {
            // The predefined value is held in degrees Celsius. It is converted to SI first and
            // then from SI into currentUnit, so any temperature unit in the table works as long as
            // both lookups succeed. With currentUnit "C" the result is the predefined value
            // itself, formatted as text in the current culture.
            double fbpPreDefinedValue = VALVARIAPreDefineValue.FBP;
            IValvariaUnitValue sourceUnit = GetUnitValue("Temperature", "C", unitTable);
            IValvariaUnitValue targetUnit = GetUnitValue("Temperature", currentUnit, unitTable);
            double fbpSI = sourceUnit.ConvertToSI(fbpPreDefinedValue);

            return targetUnit.ConvertSIToThis(fbpSI).ToString();
        }

        /// <summary>
        /// Get pre-defined IBP according to unit type
        /// </summary>
        /// <param name="currentUnit">current unit</param>
        /// <param name="unitTable">unit table</param>
        /// <returns>IBP value</returns>
        public static string GetPreDefinedIBP(string currentUnit, IValvariaUnitTable unitTable)
        {
            // Same two-step conversion as GetPreDefinedFBP, applied to the predefined initial
            // value: Celsius to SI, then SI to currentUnit, returned as text.
            double ibpPreDefinedValue = VALVARIAPreDefineValue.IBP;

            IValvariaUnitValue sourceUnit = GetUnitValue("Temperature", "C", unitTable);
            IValvariaUnitValue targetUnit = GetUnitValue("Temperature", currentUnit, unitTable);

            double ibpSI = sourceUnit.ConvertToSI(ibpPreDefinedValue);

            return targetUnit.ConvertSIToThis(ibpSI).ToString();
        }

        /// <summary>
        /// Get the unit value from the dimension name and value name.
        /// </summary>
        /// <param name="dimensionName">Dimension name.</param>
        /// <param name="unit">Value name.</param>
        /// <param name="unitTable">The unit table.</param>
        /// <returns>The unit value.</returns>
        public static IValvariaUnitValue GetUnitValue(string dimensionName, string unit, IValvariaUnitTable unitTable)
        {
            // The result of FindDimension is used directly, so the dimension name must exist in
            // the table. For example, dimension "Temperature" with unit "C" finds the Celsius
            // unit, and what FindValue gives for an unknown unit name decides the result.
            return unitTable.FindDimension(dimensionName).FindValue(unit);
        }

        /// <summary>
        /// Create a dataTable based on a assay objects properties for the given cut ranges to be displayed in grid control.
        /// Note - This is a utility function for grid display of assay objects data at stream level.
        /// </summary>
        /// <param name="table">Assay IValvariaPropertiesForCutsTable object</param>
        /// <returns>A datatable based on a assay objects properties for the given cut ranges.</returns>
        public static DataTable ViewDataInAssayTable(IValvariaPropertiesForCutsTable table)
        {
            // Create a table
            DataTable tableForDisplay = new DataTable();
            // Layout: column 0 holds cut names, and each following column belongs to one property
            // instance, in the order of table.Properties.PropertyInstances. Row 0 is a header row,
            // followed by one row per cut.
            tableForDisplay.Columns.Add("Cut", typeof(string));

            // New cell information 
            DataRow cellInformation = null;

            // Add a column
            foreach (IValvariaPropertyInstance prop in table.Properties.PropertyInstances)
            {
                // Column names carry a 0-based position prefix, so two properties with the same
                // description still get distinct names: a property at position 0 with description
                // "D" becomes column "0-D". The list is rebuilt on every pass, so the work grows
                // with the square of the property count.
                int index = table.Properties.PropertyInstances.ToList().IndexOf(prop);
                string propertyIndexWithDescription = string.Format("{0}-{1}", index, prop.Description);
                tableForDisplay.Columns.Add(propertyIndexWithDescription, typeof(string));
            }

            // The first row repeats the headers as data so they show inside the grid, but numbers
            // them from 1. The property at position 0 with description "D" shows "1-D" in the
            // column named "0-D". The cell index is position + 1 because column 0 is "Cut".
            cellInformation = tableForDisplay.NewRow();
            cellInformation[0] = "Cut";
            foreach (IValvariaPropertyInstance prop in table.Properties.PropertyInstances)
            {
                int propertyColumnIndex = (table.Properties.PropertyInstances.ToList().IndexOf(prop)) + 1;
                string propertyIndexWithDescription = string.Format("{0}-{1}", propertyColumnIndex, prop.Description);
                cellInformation[propertyColumnIndex] = propertyIndexWithDescription;
            }

            tableForDisplay.Rows.Add(cellInformation);

            // One row per cut. Every cell is text, so a single column can mix numbers, their value
            // types and status words.
            foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
            {
                cellInformation = tableForDisplay.NewRow();

                cellInformation[0] = cut.Name;

                // Add rows
                foreach (IValvariaPropertyInstance prop in table.Properties.PropertyInstances)
                {
                    // Here the position comes from table.Properties.IndexOf rather than from the
                    // enumerated list, and the + 1 again skips the "Cut" column.
                    int propertyColumnIndex = table.Properties.IndexOf(prop) + 1;
                    IValvariaPropertyValue propertyValue = table[cut, prop];
                    string tableCellValue = string.Empty;
                    // Cell text is chosen in this order: "Null v" when the table has no value
                    // object for the cut and property pair, "no value" when the value exists but
                    // its VType is None, otherwise the number followed by a comma and its VType,
                    // such as "value,Double".
                    if (propertyValue == null)
                    {
                        tableCellValue = "Null v";
                    }
                    else if (propertyValue.VType == ValvariaValueType.None)
                    {
                        // Value is not assigned.
                        tableCellValue = "no value";
                    }
                    else if (prop.UnitDimension != null)
                    {
                        // A property with a unit dimension shows its value converted into the
                        // instance's chosen unit, and any other property shows the raw SI value.
                        // Both are formatted with the current culture, whose decimal separator may
                        // itself be a comma.
                        tableCellValue = propertyValue.GetValueInUnits(prop.UnitValue) + "," + propertyValue.VType.ToString();
                    }
                    else
                    {
                        tableCellValue = propertyValue.ValueSI.ToString() + "," + propertyValue.VType.ToString();
                    }

                    cellInformation[propertyColumnIndex] = tableCellValue;
                }

                tableForDisplay.Rows.Add(cellInformation);
            }
            return tableForDisplay;
        }

        /// <summary>
        /// Get the valvaria property tag from pims property tag.
        /// </summary>
        /// <param name="pimsPropertyTag">pims property tag</param>
        /// <returns>valvaria property tag</returns>
        public static string GetValvariaPropertyTagFromPimsPropertyTag(string pimsPropertyTag)
        {
            // Only four-character tags that begin with "I" are changed, by dropping that first
            // character: "IXYZ" becomes "XYZ". Any other tag, such as "ABCD" or "XY", is returned
            // as it is. The prefix test is case-sensitive, and a null tag throws when Length is
            // read.
            string valvariaPropertyTag = string.Empty;

            // pims physical property tag start with "I"
            string physucalPropertyPrefix = "I";

            if (pimsPropertyTag.Length == 4)
            {
                if (!pimsPropertyTag.StartsWith(physucalPropertyPrefix))
                {
                    valvariaPropertyTag = pimsPropertyTag;
                }
                else
                {
                    valvariaPropertyTag = pimsPropertyTag.Substring(1, 3);
                }
            }
            else
            {
                valvariaPropertyTag = pimsPropertyTag;
            }

            return valvariaPropertyTag;
        }

        /// <summary>
        /// Get pims property tag from valvaria property tag.
        /// </summary>
        /// <param name="valvariaPropertyTag">Property tag in VALVARIA</param>
        /// <returns>Property tag in PIMS</returns>
        public static string GetPimsPropertyTagFromValvariaPropertyTag(string valvariaPropertyTag)
        {
            // Reverses GetValvariaPropertyTagFromPimsPropertyTag for the lengths it handles. A
            // three-character tag gets the "I" prefix ("XYZ" becomes "IXYZ"), a four-character tag
            // is kept, and any other length yields an empty string. Thus "XYZ" goes to "IXYZ" and
            // back to "XYZ".
            string result = string.Empty;

            // All VALVARIA properties predefined use 3 digit. 
            // Physical properties also have corresponding tag for PIMS.
            string physucalPropertyPrefix = "I";

            if (valvariaPropertyTag.Length == 4)
            {
                result = valvariaPropertyTag;
            }
            else if (valvariaPropertyTag.Length == 3)
            {
                result = physucalPropertyPrefix + valvariaPropertyTag;
            }

            return result;
        }

        /// <summary>
        /// Get Digit value from Valvaria property.
        /// </summary>
        /// <param name="property">Valvaria Property.</param>
        /// <returns>Digit value. i.e. %10.2f will return 10</returns>
        public static string GetDigitValueFromValvariaProperty(IValvariaProperty property)
        {
            // A null property gives an empty string. A non-null property must have a non-null
            // OutputFormat, which is read directly below.
            if (property == null)
            {
                return string.Empty;
            }

            // OutputFormat is stripped of "%" and of every "f" and "e", and the part before the
            // first "." is returned as the width. Trace: "%10.2f" becomes "10.2f", then "10.2",
            // giving "10". "%8e" gives "8", and "%.3f" gives an empty string because nothing
            // precedes the dot.
            string accuracyValue = "0";
            string value = property.OutputFormat.Replace("%", "").Trim();
            value = value.Replace("f", "").Trim();
            value = value.Replace("e", "").Trim();
            if (value.Contains("."))
            {
                int index = value.IndexOf(".");
                accuracyValue = value.Substring(0, index);
            }
            else
            {
                accuracyValue = value;
            }

            return accuracyValue;
        }

        /// <summary>
        /// Get Accuracy value from VALVARIA Property.
        /// </summary>
        /// <param name="property">Valvaria Property.</param>
        /// <returns>Accuracy value. i.e. if the format is %.2f, will return 2</returns>
        public static string GetAccuracyValueFromValvariaProperty(IValvariaProperty property)
        {
            if (property == null)
            {
                return string.Empty;
            }

            // Uses the same stripping as GetDigitValueFromValvariaProperty but keeps the text
            // after the first ".". "%.2f" becomes ".2" and gives "2", and "%10.4e" gives "4". A
            // format with no dot keeps the default "0".
            string accuracyValue = "0";
            string value = property.OutputFormat.Replace("%", "").Trim();
            value = value.Replace("f", "").Trim();
            value = value.Replace("e", "").Trim();
            if (value.Contains("."))
            {
                int index = value.IndexOf(".");
                accuracyValue = value.Substring(index + 1);
            }

            return accuracyValue;
        }

        /// <summary>
        /// Check whether the row is a blank row.
        /// </summary>
        /// <param name="record">Data record.</param>
        /// <returns>True if the row is blank.</returns>
        public static bool IsBlankRow(VALVARIADataRecord record)
        {
            // A record starts as blank and becomes non-blank at the first column holding a
            // non-empty string or a bool that is true. Values of other types, including numbers,
            // false and null, leave it blank, so a record holding only numbers and false values
            // counts as blank.
            bool isBlankRow = true;

            for (int i = 0; i < record.DataColumns.Count; ++i)
            {
                if (!string.IsNullOrEmpty(record[i] as string))
                {
                    isBlankRow = false;
                    break;
                }

                // The as-cast yields null for anything that is not a boxed bool, so HasValue
                // guards the read of Value.
                if ((record[i] as bool?).HasValue && (record[i] as bool?).Value)
                {
                    isBlankRow = false;
                    break;
                }
            }

            return isBlankRow;
        }

        //Hysys always sets a property to remove value by setting it to a very large negative value
        //Device as making a very liberal assumption that anything below this threshold is considered as will-do
        public static double BlockMinus32766(double dv)
        {
            // Example: -32766 and -50000 both become 1.0E30, while -32765.9 and every larger value
            // pass through unchanged. NaN fails the comparison and is also returned unchanged.
            if (dv <= -32766)
            {
                dv = d1E30;
            }

            return dv;
        }

        /// <summary>
        /// Set Image sources according to input status.
        /// </summary>
        /// <param name="bInputStatus">indicate whether all the input are complete</param>
        /// <returns>Image source</returns>
        public static ImageSource SetImageSource(bool bInputStatus)
        {
            // False picks the incomplete-input image and true picks the complete-input image. Both
            // come from ImageResources.
            if (!bInputStatus)
            {
                return ImageResources.FormInputInComplete;
            }
            else
            {
                return ImageResources.FormInputComplete;
            }
        }

        /// <summary>
        /// Get Boiling point(temperature) by pureComponent and temperature uv.
        /// </summary>
        /// <param name="pureComponent">Component from Pure Component Table.</param>
        /// <param name="uv">Temperature uv.</param>
        /// <returns>Boiling point value.</returns>
        public static double GetBoilingPoint(IValvariaComponent pureComponent, IValvariaUnitValue uv)
        {
            // NaN signals that either argument was null. Otherwise the component's boiling point
            // is converted into the requested temperature unit.
            double result = double.NaN;
            if (pureComponent != null && uv != null)
            {
                result = pureComponent.BoilingPoint.GetValueInUnits(uv);
            }

            return result;
        }

        /// <summary>
        /// Resolves the document from the container at call time. When the current case model has
        /// at least one child, it publishes a navigation event whose path is only the first child's
        /// DataId as text, with ShowScreen false. With no case model or no children nothing is
        /// published.
        /// </summary>
        public static void NavigateToAssaysSummary(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            IValvariaDocument valvariaDoc = unityContainer.Resolve<IValvariaDocument>();
            IValvariaViewModel assaysFolderViewModel = valvariaDoc.GetCurrentCaseModel();
            if (assaysFolderViewModel != null && assaysFolderViewModel.Children.Count > 0)
            {
                eventAggregator.GetEvent<VALVARIANavigatorToEvent>()
                               .Publish(new VALVARIANavigatorToEventArgs
                               {
                                   Path = new List<string> { assaysFolderViewModel.Children[0].DataId.ToString() },
                                   ShowScreen = false
                               });
            }
        }

        /// <summary>
        /// Check whether the record set is only have a blank record.
        /// </summary>
        /// <param name="dataCollection">Record sets</param>
        /// <returns>True if the record set only have a blank dara record.</returns>
        public static bool IsOnlyBlankRecordExist(VALVARIADataCollection dataCollection)
        {
            // True only when the collection is non-null, holds exactly one record and that record
            // passes IsBlankRow. Null, empty and multi-record collections all give false.
            bool isOnlyBalnkRecordExist = true;
            if (dataCollection != null && dataCollection.DataRecords.Count == 1)
            {
                return IsBlankRow(dataCollection.DataRecords[0]);
            }

            isOnlyBalnkRecordExist = false;
            return isOnlyBalnkRecordExist;
        }

        #region Create property/Copy property
        /// <summary>
        /// Create property instance by PropertyInstanceInfo
        /// </summary>
        /// <param name="valvariaCase">Current valvaria case.</param>
        /// <param name="valvariaUnitTable">Valvaria unit table.</param>
        /// <param name="pii">Property instance info.</param>
        /// <returns>Property instance.</returns>
        public static IValvariaPropertyInstance CreatePropertyInstanceByInfo(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropertyInstanceInfo pii)
        {
            // Returns null on any failure: a null info, no instance created for the property name,
            // or a unit that the instance needs but the info leaves empty.
            if (pii == null)
            {
                return null;
            }

            IValvariaPropertyInstance ins = valvariaCase.CreatePropertyInstance(pii.PropertyName);

            if (ins == null)
            {
                return null;
            }

            // Order matters. The parameter unit must be set before SetPropertyInstanceParameter,
            // whose Double branch writes the value in ParameterUnitValue when one is present.
            // Setting the parameter first would read whatever unit the instance held before.
            SetPropertyInstancePropertyPIMSTag(pii, ins);

            // On an early return here the instance from CreatePropertyInstance is dropped, and its
            // method and parameter are never applied.
            if (!SetPropertyInstanceUnitValue(valvariaUnitTable, ins, pii))
            {
                return null;
            }

            if (!SetPropertyInstanceParameterUnitValue(valvariaUnitTable, ins, pii))
            {
                return null;
            }

            SetPropertyInstanceMethod(ins, pii);
            SetPropertyInstanceParameter(ins, pii);
            return ins;
        }

        private static void SetPropertyInstancePropertyPIMSTag(VALVARIAPropertyInstanceInfo pii, IValvariaPropertyInstance ins)
        {
            // A null or empty tag in the info keeps the tag the property already has. The tag is
            // written on ins.Property rather than on the instance itself.
            if (!string.IsNullOrEmpty(pii.PIMSTag))
            {
                ins.Property.PIMSTag = pii.PIMSTag;
            }
        }

        private static bool SetPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInfo pii)
        {
            // There are three outcomes. With no unit dimension there is nothing to set, and the
            // result is true. A dimension named exactly "Unitless" (case-sensitive) needs no unit,
            // so the result is true with UnitValue left as it is. Any other dimension requires a
            // non-empty PropertyUnit, and false makes the caller return null.
            if (ins.UnitDimension != null)
            {
                string unitDimensionName = ins.UnitDimensionName;
                if (string.Equals(unitDimensionName, "Unitless"))
                {
                    return true;
                }

                string unit = pii.PropertyUnit;
                if (string.IsNullOrEmpty(unit))
                {
                    return false;
                }

                // The unit is looked up by dimension and unit name, so the info only has to carry
                // names, such as dimension "Temperature" with unit "C".
                ins.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unit);
            }

            return true;
        }

        private static bool SetPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInfo pii)
        {
            // Applies the SetPropertyInstanceUnitValue rules to the parameter. No parameter type
            // or no parameter dimension name means success with nothing set. "Unitless" succeeds
            // without a unit, and any other dimension fails on an empty ParameterUnit.
            if (ins.Property.ParameterType != ValvariaValueType.None)
            {
                if (!string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
                {
                    string unitDimensionName = ins.Property.ParameterUnitDimensionName;

                    if (string.Equals(unitDimensionName, "Unitless"))
                    {
                        return true;
                    }

                    string unit = pii.ParameterUnit;

                    if (string.IsNullOrEmpty(unit))
                    {
                        return false;
                    }

                    ins.ParameterUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unit);
                }
            }

            return true;
        }

        private static void SetPropertyInstanceMethod(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInfo pii)
        {
            if (!string.IsNullOrEmpty(pii.Method))
            {
                ins.Method = pii.Method;
            }
        }

        private static void SetPropertyInstanceParameter(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInfo pii)
        {
            // Each branch parses ParameterValue for the parameter's type and marks the parameter
            // Specified only when parsing succeeds, so bad or empty text leaves both the value and
            // State as they were. Parsing uses the current culture. String is the exception: it
            // always assigns, even null or empty text, and always marks Specified.
            switch (ins.Property.ParameterType)
            {
                case ValvariaValueType.None:
                    break;
                case ValvariaValueType.Integer:
                    int iVal = int.MinValue;
                    if (int.TryParse(pii.ParameterValue, out iVal))
                    {
                        ins.Parameter.IntegerValue = iVal;
                        ins.Parameter.State = ValvariaValueState.Specified;
                    }

                    break;
                case ValvariaValueType.Double:
                    double dVal = double.NaN;

                    // ParameterUnitValue was set just before, or left as it was for a "Unitless"
                    // dimension. With a unit, the text "10" is stored as 10 in that unit; without
                    // one, 10 is stored directly as the SI value.
                    if (double.TryParse(pii.ParameterValue, out dVal))
                    {
                        // A few properties always as Double type. Therefore,we will use property
                        // search to confirm that whether current property is a Unitless property with Unitless dimension.
                        if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                        {
                            ins.Parameter.SetValueInUnits(dVal, ins.ParameterUnitValue);
                        }
                        else
                        {
                            ins.Parameter.ValueSI = dVal;
                        }

                        ins.Parameter.State = ValvariaValueState.Specified;
                    }

                    break;
                case ValvariaValueType.String:
                    ins.Parameter.StringValue = pii.ParameterValue;
                    ins.Parameter.State = ValvariaValueState.Specified;
                    break;
                case ValvariaValueType.Boolean:
                    bool boolValue = false;
                    if (bool.TryParse(pii.ParameterValue, out boolValue))
                    {
                        ins.Parameter.BooleanValue = boolValue;
                        ins.Parameter.State = ValvariaValueState.Specified;
                    }

                    break;
                case ValvariaValueType.DateTime:
                    DateTime dateTimeValue = DateTime.Now;
                    // Parsing follows current-culture date formats, so text written by
                    // ToShortDateString in GetPropertyValueFromPropertyInstance under the same
                    // culture parses back as that date at midnight.
                    if (DateTime.TryParse(pii.ParameterValue, out dateTimeValue))
                    {
                        ins.Parameter.DateTimeValue = dateTimeValue;
                        ins.Parameter.State = ValvariaValueState.Specified;
                    }

                    break;
            }
        }

        /// <summary>
        /// Copies units, method and parameter but not the PIMS tag, and does nothing when either
        /// instance is null. The steps run in the same order as creation, so the destination's
        /// parameter unit exists before the parameter value is written.
        /// </summary>
        public static void CopyPropertyInstance(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            if (insSource == null || insDestination == null)
            {
                return;
            }

            CopyPropertyInstanceUnitValue(valvariaUnitTable, insSource, insDestination);
            CopyPropertyInstanceParameterUnitValue(valvariaUnitTable, insSource, insDestination);
            CopyPropertyInstanceMethod(insSource, insDestination);
            CopyPropertyInstanceParameter(insSource, insDestination);
        }

        /// <summary>
        /// Same as the four-argument overload, except that when isCopyTag is true the source
        /// property's PIMS tag is written to the destination property first. It is written even
        /// when null or empty, whereas the creation path skips empty tags.
        /// </summary>
        public static void CopyPropertyInstance(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination, bool isCopyTag)
        {
            if (insSource == null || insDestination == null)
            {
                return;
            }

            if (isCopyTag)
            {
                CopyPropertyInstancePropertyPIMSTag(insSource, insDestination);
            }

            CopyPropertyInstanceUnitValue(valvariaUnitTable, insSource, insDestination);
            CopyPropertyInstanceParameterUnitValue(valvariaUnitTable, insSource, insDestination);
            CopyPropertyInstanceMethod(insSource, insDestination);
            CopyPropertyInstanceParameter(insSource, insDestination);
        }

        private static void CopyPropertyInstancePropertyPIMSTag(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            insDestination.Property.PIMSTag = insSource.Property.PIMSTag;
        }

        private static void CopyPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            if (insSource.UnitDimension != null)
            {
                string unitDimensionName = insSource.UnitDimensionName;
                // The code expects the source to have a UnitValue whenever it has a UnitDimension.
                // The unit is looked up by name in valvariaUnitTable, so the destination gets the
                // table's instance.
                string unitValueName = insSource.UnitValue.Name;
                insDestination.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unitValueName);
            }
        }

        private static void CopyPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // Runs only when the parameter has a type and a named unit dimension. The source must
            // then hold a ParameterUnitValue, because its Name is read without a check, and this
            // includes a "Unitless" dimension. The destination gets the unit table's unit with
            // that name.
            if (insSource.Property.ParameterType != ValvariaValueType.None)
            {
                if (!string.IsNullOrEmpty(insSource.Property.ParameterUnitDimensionName))
                {
                    string unitDimensionName = insSource.Property.ParameterUnitDimensionName;
                    string unitValueName = insSource.ParameterUnitValue.Name;
                    insDestination.ParameterUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unitValueName);
                }
            }
        }

        private static void CopyPropertyInstanceMethod(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // An empty source method leaves the destination's method unchanged rather than
            // clearing it.
            if (!string.IsNullOrEmpty(insSource.Method))
            {
                insDestination.Method = insSource.Method;
            }
        }

        private static void CopyPropertyInstanceParameter(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // The switch uses the source property's parameter type, and the destination is written
            // with that same type. Every typed branch marks the destination Specified, whatever
            // the source's own state.
            ValvariaValueType valueType = insSource.Property.ParameterType;

            switch (valueType)
            {
                case ValvariaValueType.None:
                    break;
                case ValvariaValueType.Integer:
                    int iVal = insSource.Parameter.IntegerValue;
                    insDestination.Parameter.IntegerValue = iVal;
                    insDestination.Parameter.State = ValvariaValueState.Specified;
                    break;
                case ValvariaValueType.Double:
                    double dVal = double.NaN;
                    // The value is read in the source's parameter unit when it has a dimension
                    // name, or else as SI when the source holds a value; if neither applies, dVal
                    // stays NaN and NaN is written. Because CopyPropertyInstanceParameterUnitValue
                    // ran first, the destination unit has the source's unit name, so 5 read in
                    // unit U is written back as 5 in U.
                    if (!string.IsNullOrEmpty(insSource.Property.ParameterUnitDimensionName))
                    {
                        dVal = insSource.Parameter.GetValueInUnits(insSource.ParameterUnitValue);
                    }
                    else if (insSource.Parameter.VType != ValvariaValueType.None)
                    {
                        dVal = insSource.Parameter.ValueSI;
                    }

                    if (insDestination.Property.ParameterUnitDimensionName != null && insDestination.ParameterUnitValue != null)
                    {
                        insDestination.Parameter.SetValueInUnits(dVal, insDestination.ParameterUnitValue);
                    }
                    else
                    {
                        // A few properties always as Double type. Therefore,we will use property
                        // search to confirm that whether current property is a Unitless property with Unitless dimension.
                        insDestination.Parameter.ValueSI = dVal;
                    }

                    insDestination.Parameter.State = ValvariaValueState.Specified;
                    break;
                case ValvariaValueType.String:
                    insDestination.Parameter.StringValue = insSource.Parameter.StringValue;
                    insDestination.Parameter.State = ValvariaValueState.Specified;
                    break;
                case ValvariaValueType.Boolean:
                    bool bVal = insSource.Parameter.BooleanValue;
                    insDestination.Parameter.BooleanValue = bVal;
                    insDestination.Parameter.State = ValvariaValueState.Specified;
                    break;
                case ValvariaValueType.DateTime:
                    DateTime dtVal = insSource.Parameter.DateTimeValue;
                    insDestination.Parameter.DateTimeValue = dtVal;
                    insDestination.Parameter.State = ValvariaValueState.Specified;
                    break;
            }
        }
        #endregion

        #region Assay Editor Related.(Assay Properties- Pure Component Table)
        /// <summary>
        /// Sets the content to data cell. Content type should be list.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="itemsSource">The items source.</param>
        public static void SetContentToDataCell(IDataCell cell, List<string> itemsSource)
        {
            // A cell with no list, or with a list of zero or one item, becomes read-only text; a
            // single allowed value such as ["A"] leaves nothing to choose. Two or more items make
            // an editable combo box over that list.
            if (itemsSource == null)
            {
                // Read only plain text
                SetDataCellToPlainText(cell);
                return;
            }

            int itemCount = itemsSource.Count;

            if (itemCount <= 1)
            {
                // Read only plain text
                SetDataCellToPlainText(cell);
                return;
            }

            // Read Write it is  a  combo box
            SetDataCellToComboBox(cell, itemsSource);
        }

        /// <summary>
        /// Sets datacell to plain text.
        /// </summary>
        /// <param name="cell">Data cell object.</param>
        private static void SetDataCellToPlainText(IDataCell cell)
        {
            // Plain cells pass a null background to SetDataCellBackground, while the combo-box
            // path passes LightYellow, so editable cells look different from read-only ones.
            cell.IsReadOnly = true;
            cell.UIType = CellUIType.TextBlock;
            VALVARIAUtility.SetDataCellBackground(cell, null);
        }

        private static void SetDataCellToComboBox(IDataCell cell, List<string> itemsSource)
        {
            cell.IsReadOnly = false;
            cell.UIType = CellUIType.ComboBox;
            cell.ItemsSource = itemsSource;
            VALVARIAUtility.SetDataCellBackground(cell, Brushes.LightYellow);
        }
        #endregion

        #region Assay Editor Related.(Assay Porperties - Bulk /Physical Properties Table)
        /// <summary>
        /// Get VALVARIAPropertyInstanceInfo from the PropertyInstance object
        /// </summary>
        /// <param name="ins">PropertyInstance object.</param>
        /// <returns>Property instance info object.</returns>
        public static VALVARIAPropertyInstanceInfo GetPropertyInstanceInfoByPropertyInstance(IValvariaPropertyInstance ins)
        {
            // Every field defaults to an empty string, so a null instance yields an info object
            // with all fields empty rather than null. A non-null instance still needs a non-null
            // Property, which is read without a check.
            string pimsTag = string.Empty;
            string propertyName = string.Empty;
            string propertyUnit = string.Empty;
            string parameterValue = string.Empty;
            string parameterUnit = string.Empty;
            string method = string.Empty;

            if (ins != null)
            {
                pimsTag = ins.Property.PIMSTag;
                propertyName = ins.Property.Name;

                if (ins.UnitValue != null)
                {
                    propertyUnit = ins.UnitValue.Name;
                }

                // The empty default is passed in and returned unchanged when the instance has no
                // Parameter or its type is None.
                parameterValue = GetPropertyValueFromPropertyInstance(ins, parameterValue);

                if (ins.ParameterUnitValue != null)
                {
                    parameterUnit = ins.ParameterUnitValue.Name;
                }

                // Method is copied as it stands and may be null, unlike the empty-string defaults
                // above.
                method = ins.Method;
            }

            return new VALVARIAPropertyInstanceInfo
            {
                PIMSTag = pimsTag,
                PropertyName = propertyName,
                PropertyUnit = propertyUnit,
                ParameterValue = parameterValue,
                ParameterUnit = parameterUnit,
                Method = method
            };
        }

        /// <summary>
        /// Get property value from PropertyInstance object.
        /// </summary>
        /// <param name="ins">PropertyInstance object.</param>
        /// <param name="parameterValue">Default parameterValue.</param>
        /// <returns>The value of the given PropertyInstance object.</returns>
        private static string GetPropertyValueFromPropertyInstance(IValvariaPropertyInstance ins, string parameterValue)
        {
            // SetPropertyInstanceParameter parses these text forms on the way back. Double is
            // written in the parameter unit when a dimension name exists, and as SI otherwise.
            // Integer and Boolean use ToString, which int.TryParse and bool.TryParse read back.
            // DateTime keeps only the short date, so a time of day is lost on a round trip.
            if (ins.Parameter != null)
            {
                switch (ins.Property.ParameterType)
                {
                    case ValvariaValueType.None:
                        break;
                    case ValvariaValueType.Double:
                        if (!string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
                        {
                            parameterValue = ins.Parameter.GetValueInUnits(ins.ParameterUnitValue).ToString();
                        }
                        else
                        {
                            parameterValue = ins.Parameter.ValueSI.ToString();
                        }

                        break;
                    case ValvariaValueType.String:
                        parameterValue = ins.Parameter.StringValue;
                        break;
                    case ValvariaValueType.Integer:
                        parameterValue = ins.Parameter.IntegerValue.ToString();
                        break;
                    case ValvariaValueType.Boolean:
                        parameterValue = ins.Parameter.BooleanValue.ToString();
                        break;
                    case ValvariaValueType.DateTime:
                        parameterValue = ins.Parameter.DateTimeValue.ToShortDateString();
                        break;
                }
            }

            return parameterValue;
        }

        /// <summary>
        /// Add PropertyInstance to IValvariaPropertiesForCutsTable instance.
        /// </summary>
        /// <param name="assayTable">IValvariaPropertiesForCutsTable instance.</param>
        /// <param name="valvariaCase">Current valvaria case.</param>
        /// <param name="valvariaUnitTable">Valvaria unit table.</param>
        /// <param name="piInformation">VALVARIAPropertyInstanceInformation instance.</param>
        public static void AddPropertyInstanceToTable(IValvariaPropertiesForCutsTable assayTable, IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropertyInstanceInformation piInformation)
        {
            // Builds a standalone source instance from the case with GetPropertyInstance, creates
            // the destination in the table's property set under the same name, then copies the
            // settings across. If the source comes back null, the destination is still created but
            // receives nothing, and the PIMS tag is never copied on this path.
            if (piInformation != null)
            {
                string propertyName = piInformation.PropertyName;
                IValvariaPropertyInstance insSource = GetPropertyInstance(valvariaCase, valvariaUnitTable, piInformation);
                IValvariaPropertyInstance insDest = assayTable.Properties.CreatePropertyInstance(propertyName);
                CopyPropertyInstance(valvariaUnitTable, insSource, insDest);
            }
        }

        /// <summary>
        /// Parse PropertyInstance object to VALVARIAPropertyInstanceInformation object.
        /// </summary>
        /// <param name="ins">PropertyInstance object.</param>
        /// <returns>VALVARIAPropertyInstanceInformation object.</returns>
        public static VALVARIAPropertyInstanceInformation GetPropertyInstanceInformation(IValvariaPropertyInstance ins)
        {
            // A null instance or a null Property gives null. Only PropertyName, PropertyUnit,
            // Method and, for Double and String parameters, ParameterValue are filled. The PIMS
            // tag is not set here, and other parameter types leave ParameterValue and
            // ParameterUnit unset.
            if (ins == null)
            {
                return null;
            }

            if (ins.Property == null)
            {
                return null;
            }

            VALVARIAPropertyInstanceInformation propInsInfo = new VALVARIAPropertyInstanceInformation()
            {
                PropertyName = ins.Property.Name,
                PropertyUnit = ins.UnitValue != null ? ins.UnitValue.Name : string.Empty,
            };

            switch (ins.Property.ParameterType)
            {
                case ValvariaValueType.Double:
                    // A Double carries a unit only when both a dimension name and a unit are
                    // present. Otherwise the SI value goes out with an empty unit, which
                    // SetPropertyInstanceParameterUnitValue accepts back only for an unnamed or
                    // "Unitless" dimension.
                    if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                    {
                        propInsInfo.ParameterValue = ins.Parameter.GetValueInUnits(ins.ParameterUnitValue).ToString();
                        propInsInfo.ParameterUnit = ins.ParameterUnitValue.Name;
                    }
                    else
                    {
                        propInsInfo.ParameterValue = ins.Parameter.ValueSI.ToString();
                        propInsInfo.ParameterUnit = string.Empty;
                    }

                    break;
                case ValvariaValueType.String:
                    propInsInfo.ParameterValue = ins.Parameter.StringValue;
                    break;
            }
            propInsInfo.Method = ins.Method;

            return propInsInfo;
        }

        /// <summary>
        /// Get PropertyInstance object by VALVARIAPropertyInstanceInformation instance.
        /// </summary>
        /// <param name="valvariaCase">Current valvaria case.</param>
        /// <param name="valvariaUnitTable">Valvaria unit table.</param>
        /// <param name="propInsInfo">VALVARIAPropertyInstanceInformation.</param>
        /// <returns>PropertyInstance object.</returns>
        public static IValvariaPropertyInstance GetPropertyInstance(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            IValvariaPropertyInstance ins = null;

            if (propInsInfo == null)
            {
                return ins;
            }

            // This mirrors CreatePropertyInstanceByInfo but reads from
            // VALVARIAPropertyInstanceInformation. Its null and unit-failure rules are the same.
            ins = valvariaCase.CreatePropertyInstance(propInsInfo.PropertyName);

            if (ins == null)
            {
                return ins;
            }

            SetPropertyInstancePropertyPIMSTag(propInsInfo, ins);
            if (!SetPropertyInstanceUnitValue(valvariaUnitTable, ins, propInsInfo))
            {
                return null;
            }

            if (!SetPropertyInstanceParameterUnitValue(valvariaUnitTable, ins, propInsInfo))
            {
                return null;
            }

            SetPropertyInstanceMethod(ins, propInsInfo);
            SetPropertyInstanceParameter(ins, propInsInfo);
            return ins;
        }

        /// <summary>
        /// Reads the PimsTag property of the information object. As in the info overload, an empty
        /// tag leaves the property's existing tag untouched.
        /// </summary>
        private static void SetPropertyInstancePropertyPIMSTag(VALVARIAPropertyInstanceInformation propInsInfo, IValvariaPropertyInstance ins)
        {
            if (!string.IsNullOrEmpty(propInsInfo.PimsTag))
            {
                ins.Property.PIMSTag = propInsInfo.PimsTag;
            }
        }

        /// <summary>
        /// Same rules as the info overload: no dimension or a "Unitless" one succeeds, and any
        /// other dimension needs a non-empty PropertyUnit, or GetPropertyInstance returns null.
        /// </summary>
        private static bool SetPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            if (ins.UnitDimension != null)
            {
                string unitDimensionName = ins.UnitDimensionName;
                if (string.Equals(unitDimensionName, "Unitless"))
                {
                    return true;
                }

                string unit = propInsInfo.PropertyUnit;
                if (string.IsNullOrEmpty(unit))
                {
                    return false;
                }

                ins.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unit);
            }

            return true;
        }

        /// <summary>
        /// Same rules for the parameter unit. An empty ParameterUnit, as
        /// GetPropertyInstanceInformation produces for a Double without a unit, fails here unless
        /// the dimension is unnamed or "Unitless".
        /// </summary>
        private static bool SetPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            if (ins.Property.ParameterType != ValvariaValueType.None)
            {
                if (!string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
                {
                    string unitDimensionName = ins.Property.ParameterUnitDimensionName;

                    if (string.Equals(unitDimensionName, "Unitless"))
                    {
                        return true;
                    }

                    string unit = propInsInfo.ParameterUnit;

                    if (string.IsNullOrEmpty(unit))
                    {
                        return false;
                    }

                    ins.ParameterUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unit);
                }
            }

            return true;
        }

        private static void SetPropertyInstanceMethod(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            // An empty method keeps whatever method CreatePropertyInstance gave the instance.
            if (!string.IsNullOrEmpty(propInsInfo.Method))
            {
                ins.Method = propInsInfo.Method;
            }
        }

        private static void SetPropertyInstanceParameter(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            // Same parsing rules as the info overload: only a successful parse sets the value and
            // marks it Specified, while String always assigns. GetPropertyInstanceInformation
            // fills no text for Integer, Boolean or DateTime, so for those types the outcome
            // depends on whatever text the information object already holds.
            switch (ins.Property.ParameterType)
            {
                case ValvariaValueType.None:
                    break;
                case ValvariaValueType.Integer:
                    int iVal = int.MinValue;
                    if (int.TryParse(propInsInfo.ParameterValue, out iVal))
                    {
                        ins.Parameter.IntegerValue = iVal;
                        ins.Parameter.State = ValvariaValueState.Specified;
                    }

                    break;
                case ValvariaValueType.Double:
                    double dVal = double.NaN;

                    // The parsed number is read in the parameter unit when one is set and is
                    // otherwise stored directly as SI. For example, "10" with unit U becomes 10 U.
                    if (double.TryParse(propInsInfo.ParameterValue, out dVal))
                    {
                        // A few properties always as Double type. Therefore,we will use property
                        // search to confirm that whether current property is a Unitless property with Unitless dimension.
                        if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                        {
                            ins.Parameter.SetValueInUnits(dVal, ins.ParameterUnitValue);
                        }
                        else
                        {
                            ins.Parameter.ValueSI = dVal;
                        }

                        ins.Parameter.State = ValvariaValueState.Specified;
                    }

                    break;
                case ValvariaValueType.String:
                    ins.Parameter.StringValue = propInsInfo.ParameterValue;
                    ins.Parameter.State = ValvariaValueState.Specified;
                    break;
                case ValvariaValueType.Boolean:
                    bool boolValue = false;
                    if (bool.TryParse(propInsInfo.ParameterValue, out boolValue))
                    {
                        ins.Parameter.BooleanValue = boolValue;
                        ins.Parameter.State = ValvariaValueState.Specified;
                    }

                    break;
                case ValvariaValueType.DateTime:
                    DateTime dateTimeValue = DateTime.Now;
                    if (DateTime.TryParse(propInsInfo.ParameterValue, out dateTimeValue))
                    {
                        ins.Parameter.DateTimeValue = dateTimeValue;
                        ins.Parameter.State = ValvariaValueState.Specified;
                    }

                    break;
            }
        }
        #endregion
    }
}
