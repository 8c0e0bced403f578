/*
 * Serializes a grid DataTable into a System.Json object shaped as {"Table": {"Columns": [...],
 * "Rows": [...]}}, or into its text through ConvertToJsonString. ConvertToJson builds the wrapper
 * and passes the inner object first to AddColumnsJson and then to AddRowsJson, and each adds one
 * array under its key. A column may carry a temperature tag built from its VALVARIADataTag. Rows
 * are taken only from bound rows whose item is a VALVARIADataRecord, and each such row may carry a
 * RowTag built from the record's tag. Every cell value is written as a string.
 */
using System;
using System.Json;

using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Grid data table extensions.
    /// </summary>
    public static class VALVARIAGridDataTableExtensions
    {
        /// <summary>
        /// Convert to json object
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static JsonObject ConvertToJson(this DataTable table)
        {
            // A null table yields null, not an empty wrapper.
            if (table == null)
            {
                return null;
            }

            var resultJson = new JsonObject();
            var datatableJson = new JsonObject();
            // The inner object is attached to the wrapper first, and the two helpers below fill it
            // afterwards.
            resultJson.Add("Table", datatableJson);

            // Add column json
            AddColumnsJson(table, datatableJson);

            // Add Row Json
            AddRowsJson(table, datatableJson);

            return resultJson;
        }

        /// <summary>
        /// Add column json
        /// </summary>
        /// <param name="table"></param>
        /// <param name="tableData"></param>
        static void AddColumnsJson(DataTable table, JsonObject tableData)
        {
            // Each column produces one entry, in the table's column order; a table with no columns
            // still gets an empty "Columns" array.
            var collectionJson = new JsonArray();
            tableData.Add("Columns", collectionJson);
            foreach (DataColumn item in table.Columns)
            {
                // The header text is written twice, under "Header" and under "Field"; "Type" holds
                // the ToString text of the column's DefaultDataType.
                var jod = new JsonObject
                {
                    { "Name", new JsonPrimitive("Column") },

                    { "Header", new JsonPrimitive(item.Header) },
                    { "Type", new JsonPrimitive(item.DefaultDataType.ToString()) },
                    { "Field", item.Header },
                };

                // IndexOf gives the column's position, so only the first column (index 0) is
                // flagged as key, while every column is marked visible.
                var colIndex = table.Columns.IndexOf(item);
                jod.Add("IsKey", colIndex == 0);
                jod.Add("IsVisible", true);

                collectionJson.Add(jod);

                // A column whose Tag is not a VALVARIADataTag gets no "Tag" key.
                var tag = item.Tag as VALVARIADataTag;
                if (tag != null)
                {
                    AddColTagJson(jod, tag);
                }
            }
        }

        /// <summary>
        /// Add Column Tag Json.
        /// </summary>
        /// <param name="colJson"></param>
        /// <param name="tag"></param>
        static void AddColTagJson(JsonObject colJson, VALVARIADataTag tag)
        {
            if (tag == null)
            {
                return;
            }

            // Only two tag kinds produce output: Data columns with a CutDescription get their
            // cut's upper and lower temperatures, and PropDes columns get fixed labels; any other
            // DataType, or a Data tag without a CutDescription, adds nothing.
            if (tag.DataType == VALVARIADataColumnType.Data && tag.CutDescription != null)
            {
                // An empty temperature becomes an empty string; otherwise the value is converted
                // to the cut description's own TemperatureUnit and written as text, so the
                // number's unit follows the cut.
                var upperText = tag.CutDescription.UpperTemperature.VType == ValvariaValueType.Empty
                    ? string.Empty
                    : tag.CutDescription.UpperTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit)
                        .ToString();
                var lowerText = tag.CutDescription.LowerTemperature.VType == ValvariaValueType.Empty
                    ? string.Empty
                    : tag.CutDescription.LowerTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit)
                        .ToString();

                // The tag object holds a TagDatas array with two entries, Upper first and Lower
                // second; the PropDes branch below builds the same shape.
                var tagJson = new JsonObject { { "Name", new JsonPrimitive("Tag") } };
                var tagData = new JsonArray();
                tagJson.Add("TagDatas", tagData);

                var tdUpper = new JsonObject { { "Name", new JsonPrimitive("TagData") } };
                tdUpper.Add("DataName", new JsonPrimitive("Upper"));
                tdUpper.Add("DataValue", new JsonPrimitive(upperText));
                tagData.Add(tdUpper);

                var tdLower = new JsonObject { { "Name", new JsonPrimitive("TagData") } };
                tdLower.Add("DataName", new JsonPrimitive("Lower"));
                tdLower.Add("DataValue", new JsonPrimitive(lowerText));
                tagData.Add(tdLower);

                colJson.Add("Tag", tagJson);
            }
            else if (tag.DataType == VALVARIADataColumnType.PropDes)
            {
                var tagJson = new JsonObject { { "Name", new JsonPrimitive("Tag") } };
                var tagData = new JsonArray();
                tagJson.Add("TagDatas", tagData);

                var tdUpper = new JsonObject { { "Name", new JsonPrimitive("TagData") } };
                tdUpper.Add("DataName", new JsonPrimitive("Upper"));
                // PropDes columns carry labels instead of numbers: Upper maps to the final
                // temperature and Lower to the initial temperature.
                tdUpper.Add("DataValue", new JsonPrimitive("Final Temperature"));
                tagData.Add(tdUpper);

                var tdLower = new JsonObject { { "Name", new JsonPrimitive("TagData") } };
                tdLower.Add("DataName", new JsonPrimitive("Lower"));
                tdLower.Add("DataValue", new JsonPrimitive("Initial Temperature"));
                tagData.Add(tdLower);

                colJson.Add("Tag", tagJson);
            }
        }

        /// <summary>
        /// Add Row Json
        /// </summary>
        /// <param name="table"></param>
        /// <param name="tableData"></param>
        static void AddRowsJson(DataTable table, JsonObject tableData)
        {
            var collectionJson = new JsonArray();
            // The "Rows" array is attached even when no row qualifies, so an empty or unbound
            // table gives an empty array.
            tableData.Add("Rows", collectionJson);

            // Rows that are not bound rows or whose item is not a VALVARIADataRecord are skipped,
            // so row count and order can differ from the grid.
            foreach (DataRow item in table.Rows)
            {
                // GetDataRecord returns null for anything but a bound row that holds a
                // VALVARIADataRecord.
                var dataRecord = GetDataRecord(item);
                if (dataRecord != null)
                {

                    var jod = new JsonObject { { "Name", new JsonPrimitive("Row") } };
                    var row = new JsonArray();
                    jod.Add("RowData", row);

                    // One string is written for each entry in the record's DataColumns; a null
                    // cell becomes an empty string, so positions in RowData stay aligned with the
                    // record's columns.
                    foreach (var cell in dataRecord.DataColumns)
                    {
                        if (cell != null)
                        {
                            row.Add(cell.ToString());
                        }
                        else
                        {
                            row.Add(string.Empty);
                        }
                    }

                    // Row tag
                    AddRowTagJson(dataRecord, jod);

                    collectionJson.Add(jod);
                }
            }
        }

        /// <summary>
        /// Add row Tag json
        /// </summary>
        /// <param name="record"></param>
        /// <param name="rowJson"></param>
        static void AddRowTagJson(VALVARIADataRecord record, JsonObject rowJson)
        {
            // A record without a VALVARIADataTag gets no "RowTag" key at all.
            var tag = record.Tag as VALVARIADataTag;

            if (tag == null)
            {
                return;
            }

            // The overload that takes the row object and the tag builds the "RowTag" entry.
            AddRowTagJson(rowJson, tag);
        }

        /// <summary>
        /// Get data record
        /// </summary>
        /// <param name="dataRow"></param>
        /// <returns></returns>
        static VALVARIADataRecord GetDataRecord(DataRow dataRow)
        {
            var bDataRow = dataRow as BindingDataRow;
            if (bDataRow == null)
            {
                return null;
            }

            if (bDataRow.DataItem == null)
            {
                return null;
            }

            // An item of any other type gives null through the as cast, the same as a missing
            // item.
            return bDataRow.DataItem as VALVARIADataRecord;
        }

        /// <summary>
        /// Add row tag json
        /// </summary>
        /// <param name="rowJson"></param>
        /// <param name="tag"></param>
        static void AddRowTagJson(JsonObject rowJson, VALVARIADataTag tag)
        {
            // Once this overload is called a "RowTag" entry is always added; its "DataValue" holds
            // the PropertyParameter's own JSON only when that parameter is set, otherwise the tag
            // has just its Name.
            var rowTagJson = new JsonObject { { "Name", new JsonPrimitive("RowTag") } };
            if (tag != null && tag.PropertyParameter != null)
            {
                var tagParaJson = tag.PropertyParameter.ConvertToJson();
                rowTagJson.Add("DataValue", tagParaJson);
            }

            rowJson.Add("RowTag", rowTagJson);
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string ConvertToJsonString(this DataTable table)
        {
            if (table == null)
            {
                return null;
            }

            var tableJson = table.ConvertToJson();
            // System.Json's ToString writes the object out as JSON text.
            return tableJson.ToString();
        }
    }
}
