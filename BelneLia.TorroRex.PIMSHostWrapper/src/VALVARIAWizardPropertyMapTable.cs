/*
 * Builds the grid table that pairs each PIMS property code and description with an assay manager
 * property, and checks the mappings typed into it. FromPropInfos turns the PIMS table's property
 * infos into UI properties. Build clears the shared data collection, adds one record per UI
 * property and binds a three-column table to those records, so the table and the collection share
 * one list. GetPropertyInvalidType and its command form RunGetPropertyInvalidType read that same
 * collection to flag empty or repeated mappings, so they need Build to have filled it first.
 * GetAvailableProperties gathers the property choices by group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The PIMS property to assay manager property table of the setup wizard's map properties
    /// step and the micro cut wizard's select properties step, in the columns of
    /// VALVARIACutCrudesWzdMapPropertiesIndexes. Each row's tag holds its UI property and the
    /// mapped property instance, the way the property grids read them.
    /// </summary>
    internal static class VALVARIAWizardPropertyMapTable
    {
        public static BindingDataTable Build(VALVARIADataCollection rawData, IEnumerable<AFAMUIProperty> uiProperties, IValvariaCase valvariaCase)
        {
            // valvariaCase may be null; the unit set passed on is then null too. rawData is
            // cleared first, so calling Build again replaces its records rather than appending to
            // them.
            IValvariaUnitSet unitSet = valvariaCase == null ? null : valvariaCase.CurrentUnits;
            rawData.Clear();
            foreach (AFAMUIProperty uiProperty in uiProperties)
            {
                // The tag carries the property instance, its parameter resolved in the case's
                // current units, the case and the UI property itself, so code reading the row can
                // reach the source object.
                VALVARIADataTag tag = new VALVARIADataTag
                {
                    DataType = VALVARIADataColumnType.ValueAndLabUOM,
                    PropertyInstance = uiProperty.PropertyInstance,
                    PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(uiProperty.PropertyInstance, unitSet),
                    Case = valvariaCase,
                    CustomizedObject = uiProperty
                };
                // Column order must follow VALVARIACutCrudesWzdMapPropertiesIndexes: code, then
                // description, then the mapping text. The mapping text is empty when the UI
                // property has no instance.
                VALVARIADataRecord record = new VALVARIADataRecord()
                {
                    DataColumns =
                    {
                        uiProperty.Tag,
                        uiProperty.Descrption,
                        uiProperty.PropertyInstance == null ? string.Empty : VALVARIAUtility.GetDescriptionStringFromParameter(tag.PropertyParameter, unitSet)
                    },
                    Tag = tag
                };
                // Gives the parameter its row, so the parameter and the record refer to each
                // other.
                tag.PropertyParameter.Record = record;
                rawData.DataRecords.Add(record);
            }

            // Only the mapping column is editable. Its tag marks it as a property column; the two
            // read-only columns have no tag.
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>
            {
                CreateColumn(VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyCode, VALVARIABasicScreensResource.TextPropertyTagColumn, true, null),
                CreateColumn(VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyDescription, VALVARIABasicScreensResource.TextPropertyDescriptionColumn, true, null),
                CreateColumn(VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty, VALVARIABasicScreensResource.TextAssayManagerPropertyColumn, false,
                    new VALVARIADataTag { DataType = VALVARIADataColumnType.Property })
            });
            // The table binds to the very record list held by rawData, so the later duplicate
            // checks on rawData see the grid's rows.
            table.ItemsSource = rawData.DataRecords;
            return table;
        }

        /// <summary>
        /// Empty for an empty mapping, Duplicated when another row (not rowIndex) already shows
        /// the same mapping, Valid otherwise.
        /// </summary>
        public static PropertyInvalidType GetPropertyInvalidType(VALVARIADataCollection rawData, string mapping, int rowIndex)
        {
            // A null mapping counts as empty, the same as an empty string.
            if (string.IsNullOrEmpty(mapping))
            {
                return PropertyInvalidType.Empty;
            }
            int index = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
            // Scans every row but rowIndex itself, so a row is never a duplicate of its own value;
            // the comparison is ordinal and case-sensitive. Example: with row 0 mapped to A and
            // row 1 to B, checking B for row 0 returns Duplicated, and for row 1 returns Valid.
            for (int i = 0; i < rawData.DataRecords.Count; i++)
            {
                if (i != rowIndex && string.Equals(rawData.DataRecords[i][index] as string, mapping))
                {
                    return PropertyInvalidType.Duplicated;
                }
            }
            return PropertyInvalidType.Valid;
        }

        /// <summary>
        /// Answers the grid's "GetPropertyInvalidType" command: Parameters hold the new mapping
        /// text and the row index, the type goes into Results.
        /// </summary>
        public static void RunGetPropertyInvalidType(VALVARIADataCollection rawData, object args)
        {
            VALVARIACommandComplexResult result = args as VALVARIACommandComplexResult;
            // The command needs at least two parameters, the second an int; otherwise nothing is
            // added to Results. A first parameter that is not a string becomes null and yields
            // Empty.
            if (result != null && result.Parameters.Count > 1 && result.Parameters[1] is int)
            {
                result.Results.Add(GetPropertyInvalidType(rawData, result.Parameters[0] as string, (int)result.Parameters[1]));
            }
        }

        /// <summary>
        /// Every property by group, without the curve fit data.
        /// </summary>
        public static Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties(IValvariaPropertyList propertyList)
        {
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> result = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();
            foreach (IValvariaPropertyGroup group in propertyList.GroupList.Groups)
            {
                // Drops only the properties named exactly CurveFitData. A group left with none is
                // not added, so every key maps to a non-empty list.
                List<IValvariaProperty> properties = group.Properties.Where(p => !string.Equals(p.Name, "CurveFitData")).ToList();
                if (properties.Count > 0)
                {
                    result.Add(group, properties);
                }
            }
            return result;
        }

        /// <summary>
        /// The UI properties of the PIMS table's property infos, with their mapped instances.
        /// </summary>
        public static List<AFAMUIProperty> FromPropInfos(IValvariaPIMSTables pimsTable)
        {
            List<AFAMUIProperty> uiProperties = new List<AFAMUIProperty>();
            // A missing table or info list gives an empty list rather than an exception.
            if (pimsTable == null || pimsTable.PropInfoList == null)
            {
                return uiProperties;
            }
            foreach (IValvariaCutCrudesPropertyInfo propInfo in pimsTable.PropInfoList)
            {
                // Adds one UI property per info, in list order. The PIMS code becomes Tag; the
                // assay manager name and instance carry the mapping.
                uiProperties.Add(new AFAMUIProperty
                {
                    Tag = propInfo.PIMSPropertyCode,
                    Descrption = propInfo.PIMSPropertyDesc,
                    PropertyName = propInfo.AssayManagerPropName,
                    PropertyInstance = propInfo.AssayManagerPropInstance
                });
            }
            return uiProperties;
        }

        private static BindingDataColumn CreateColumn(int index, string header, bool isReadOnly, VALVARIADataTag tag)
        {
            // The binding path is an indexer such as "[0]", which reads the record's column by
            // number. The mapping column is 300 wide and the others 150; no column sorts.
            return new VALVARIADataColumnWithSetting("[" + index + "]")
            {
                Header = header,
                DefaultDataType = DataRow.StringType,
                Width = index == VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty ? 300 : 150,
                CanSorting = false,
                IsReadOnly = isReadOnly,
                BindingMode = BindingMode.TwoWay,
                Tag = tag
            };
        }
    }
}
