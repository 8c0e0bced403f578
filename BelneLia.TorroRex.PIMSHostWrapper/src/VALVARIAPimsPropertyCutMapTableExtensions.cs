/*
 * Turns a map of cut tag to property code to check flag into a DataTable for display: one "Cut
 * Tag" column plus one column per property code of the first cut, then one row per cut holding
 * each property's IsChecked value. Returns null for a null or empty map, or when the first cut has
 * no property dictionary.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// VALVARIAPimsPropertyCutMapTableExtensions
    /// </summary>
    public static class VALVARIAPimsPropertyCutMapTableExtensions
    {
        /// <summary>
        /// Views the specified pcm.
        /// </summary>
        /// <param name="pcm">The property cut map.</param>
        /// <returns>Get the data table of property cut information.</returns>
        public static DataTable View(this Dictionary<string, Dictionary<string, IValvariaPropertyCutTableInfo>> pcm)
        {
            if (pcm == null || pcm.Count == 0)
            {
                return null;
            }

            KeyValuePair<string, Dictionary<string, IValvariaPropertyCutTableInfo>> first = pcm.FirstOrDefault();
            if (first.Value == null)
            {
                return null;
            }

            // Columns come only from the first cut's keys, so every other cut's property codes
            // must be among them; a property a cut lacks leaves its cell DBNull.
            List<string> propCodeList = first.Value.Keys.ToList();
            DataTable dt = new DataTable();
            dt.Columns.Add("Cut Tag");
            propCodeList.ForEach(p =>
            {
                dt.Columns.Add(p);
            });

            foreach (KeyValuePair<string, Dictionary<string, IValvariaPropertyCutTableInfo>> kvpcut in pcm)
            {
                DataRow row = dt.NewRow();
                // Column 0 is "Cut Tag", added before the property columns.
                row[0] = kvpcut.Key;
                foreach (KeyValuePair<string, IValvariaPropertyCutTableInfo> kvpprop in kvpcut.Value)
                {
                    row[kvpprop.Key] = kvpprop.Value.IsChecked;
                }

                dt.Rows.Add(row);
            }

            return dt;
        }
    }
}
