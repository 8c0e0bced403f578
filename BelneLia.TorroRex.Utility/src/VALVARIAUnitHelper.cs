/*
 * Normalizes weight-percent and volume-percent unit spellings to "%", and checks whether a unit
 * name appears in a unit table's Percent dimension.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// If the unit is unsupported, we should convert it to supported one.
    /// </summary>
    public static class VALVARIAUnitHelper
    {
        #region Private members

        /// <summary>
        /// These lists are compared with input that has been lowercased and had its spaces removed,
        /// so only entries already in that form can match; "Wt %" becomes "wt%" and matches.
        /// </summary>
        private static List<string> _weightSigns = new List<string>()
        {
            { "Wt %" }, {"wt %"}, {"Wt%"}, {"wt%"}, {"w%"}
        };

        private static List<string> _volSigns = new List<string>()
        {
            { "Vol%" }, {"vol%"}, {"Vol %"}, {"vol %"}, {"v%"}
        };

        #endregion

        #region Methods

        /// <summary>
        /// Convert to supported unit.
        /// </summary>
        /// <param name="originalUnit"></param>
        /// <returns></returns>
        public static string ConvertToSupportedUnit(string originalUnit)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(originalUnit))
            {
                return originalUnit;
            }

            var testedUnit = originalUnit.ToLowerInvariant().Replace(" ", string.Empty);

            if (_weightSigns.Contains(testedUnit))
            {
                return "%";
            }

            if (_volSigns.Contains(testedUnit))
            {
                return "%";
            }

            // Anything unmatched comes back with its original spelling and case.
            return originalUnit;
        }

        /// <summary>
        /// Returns true only when the unit's lowercase form equals the lowercased name of a value
        /// in a dimension named exactly "Percent"; other dimensions are ignored, and a null table
        /// or an empty unit gives false.
        /// </summary>
        public static bool CanSupport(string unit, IValvariaUnitTable unitTable)
        {
            if (unitTable == null || string.IsNullOrEmpty(unit))
            {
                return false;
            }

            var supportedUnits = new List<string>();
            unitTable.Dimensions.ToList().ForEach(d =>
            {
                if (d.Name != "Percent")
                {
                    return;
                }

                if (d.Values == null)
                {
                    return;
                }

                d.Values.ToList().ForEach(v =>
                {
                    supportedUnits.Add(v.Name.ToLowerInvariant());
                });
            });

            return supportedUnits.Contains(unit.ToLowerInvariant());
        }

        #endregion
    }
}
