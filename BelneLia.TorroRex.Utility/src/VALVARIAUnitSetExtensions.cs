/*
 * Maps a unit set's engine name to its display name, using localized resource strings.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Unit set extensions
    /// </summary>
    public static class VALVARIAUnitSetExtensions
    {
        /// <summary>
        /// Get the VALVARIA unit set UI name
        /// </summary>
        /// <param name="unitSet"></param>
        /// <returns></returns>
        public static string GetUnitSetUiName(this IValvariaUnitSet unitSet)
        {
            // A null set, and any name other than the three known engine names, both give an empty
            // string.
            if (unitSet == null)
            {
                return string.Empty;
            }

            // Names are compared with string ==, so the match is exact and case-sensitive.
            if (unitSet.Name == VALVARIABasicScreensResource.TextUnitSetEngineSI)
            {
                return VALVARIABasicScreensResource.TextUnitSetSI;
            }

            if (unitSet.Name == VALVARIABasicScreensResource.TextUnitSetEngineEnglish)
            {
                return VALVARIABasicScreensResource.TextUnitSetEnglish;
            }

            if (unitSet.Name == VALVARIABasicScreensResource.TextUnitSetEngineMetric)
            {
                return VALVARIABasicScreensResource.TextUnitSetMetric;
            }

            return string.Empty;
        }
    }
}
