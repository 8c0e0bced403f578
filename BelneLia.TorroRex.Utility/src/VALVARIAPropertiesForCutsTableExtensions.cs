/*
 * Flattens a properties-for-cuts table into a System.Data DataTable for display, with a "Cut"
 * column followed by one object column per property instance. The first row holds each instance's
 * description. Each later row holds one cut's name and its values, converted to the instance's
 * unit when one is set.
 */
using System;
using System.Data;

using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Convert to data table
    /// </summary>
    public static class VALVARIAPropertiesForCutsTableExtensions
    {
        /// <summary>
        /// Convert IValvariaPropertiesForCutsTable to a DataTable
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static DataTable ViewDataInAssayTable(this IValvariaPropertiesForCutsTable table)
        {
            var dt = new DataTable();

            dt.Columns.Add("Cut", typeof(string));

            var colIndex = 0;
            foreach (var item in table.Properties.PropertyInstances)
            {
                colIndex++;
                // Names are numbered from 1, which keeps them distinct even when two instances
                // share a property name; properties Density and Sulfur give the columns 1-Density
                // and 2-Sulfur.
                dt.Columns.Add(string.Format("{0}-{1}", colIndex, item.Property.Name), typeof(object));
            }

            // The description row leaves the Cut column unset.
            var instanceRow = dt.NewRow();
            foreach (var item in table.Properties.PropertyInstances)
            {
                int i = table.Properties.IndexOf(item);
                // Adding 1 skips the Cut column; the position comes from Properties.IndexOf, not
                // from a loop counter.
                instanceRow[i + 1] = item.Description;
            }

            dt.Rows.Add(instanceRow);

            foreach (var cut in table.Cuts.Cuts)
            {
                var row = dt.NewRow();
                row[0] = cut.Name;
                foreach (var item in table.Properties.PropertyInstances)
                {
                    int i = table.Properties.IndexOf(item);
                    var value = table[cut, item];
                    object data = null;
                    // Missing values are shown as text markers: a null value gives "Null v" and an
                    // empty one "no value". The object column type lets this text sit beside
                    // numbers.
                    if (value == null)
                    {
                        data = "Null v";
                    }
                    else if (value.VType == ValvariaValueType.Empty)
                    {
                        data = "no value";
                    }
                    else if (item.UnitValue != null)
                    {
                        data = value.GetValueInUnits(item.UnitValue);
                    }
                    else
                    {
                        // When the instance has no unit, the SI value is shown.
                        data = value.ValueSI;
                    }
                    row[i + 1] = data;
                }

                dt.Rows.Add(row);
            }

            return dt;
        }
    }
}
