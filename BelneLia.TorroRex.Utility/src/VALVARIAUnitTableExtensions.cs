using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Unit table extension.
    /// </summary>
    public static class VALVARIAUnitTableExtensions
    {
        /// <summary>
        /// Check whether a unit exist or not in a unit table.
        /// </summary>
        /// <param name="unitTable">Data base unit table.</param>
        /// <param name="unitDimensionName">Unit dimension name.</param>
        /// <param name="unitValueName">Unit value name.</param>
        /// <returns>True exists, or false not exist.</returns>
        public static bool Exists(this IValvariaUnitTable unitTable, string unitDimensionName, string unitValueName)
        {
            // Empty names return false without a lookup. The unit name match is ordinal and
            // case-sensitive, so "kg" and "KG" count as different units.
            if (unitTable == null || string.IsNullOrEmpty(unitDimensionName) || string.IsNullOrEmpty(unitValueName))
            {
                return false;
            }

            var dimension = unitTable.FindDimension(unitDimensionName);
            if (dimension == null)
            {
                return false;
            }

            var unit = dimension.Values.FirstOrDefault(x => x.Name == unitValueName);
            return unit != null;
        }
    }
}
