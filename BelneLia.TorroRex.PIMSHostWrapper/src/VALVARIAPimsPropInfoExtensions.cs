using BelneLia.TorroRex.Infrastructure;
using static BelneLia.TorroRex.PIMSHostWrapper.VALVARIAPimsPropertyMapSupport;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The VALVARIA PIMS cut crudes property information extensions
    /// </summary>
    public static class VALVARIAPimsPropInfoExtensions
    {
        /// <summary>
        /// Gets the excel formula.
        /// </summary>
        /// <param name="propInfo">The property information.</param>
        /// <returns>Based on the formula use type and get the excel formula string.</returns>
        public static string GetExcelFormulaString(this IValvariaCutCrudesPropertyInfo propInfo)
        {
            if (propInfo == null)
            {
                return string.Empty;
            }

            // Both Yes and Star are formula types, each with its own text; any other type gives an
            // empty string.
            if (propInfo.ExcelFormulaUseType == Infrastructure.VALVARIACutCrudesPropertyExcelFormulaUseType.Yes)
            {
                return TextExcelFormula;
            }

            if (propInfo.ExcelFormulaUseType == Infrastructure.VALVARIACutCrudesPropertyExcelFormulaUseType.Star)
            {
                return TextExcelFormulaStar;
            }

            return string.Empty;
        }

        /// <summary>
        /// Determines whether [is excel formula yes] [the specified property information].
        /// </summary>
        /// <param name="propInfo">The property information.</param>
        /// <returns><c>true</c> if [is excel formula yes] [the specified property information]; otherwise, <c>false</c>.</returns>
        public static bool FormulaUseTypeIncludeYes(this IValvariaCutCrudesPropertyInfo propInfo)
        {
            if (propInfo == null)
            {
                return false;
            }

            // Star counts as Yes here, so this returns true whenever GetExcelFormulaString returns
            // non-empty text.
            if (propInfo.ExcelFormulaUseType == Infrastructure.VALVARIACutCrudesPropertyExcelFormulaUseType.Yes)
            {
                return true;
            }

            if (propInfo.ExcelFormulaUseType == Infrastructure.VALVARIACutCrudesPropertyExcelFormulaUseType.Star)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the specified target property information.
        /// </summary>
        /// <param name="sourcePropInfo">The source property information.</param>
        /// <param name="destPropInfo">The dest property information.</param>
        public static void Copy(this IValvariaCutCrudesPropertyInfo sourcePropInfo, IValvariaCutCrudesPropertyInfo destPropInfo)
        {
            if (sourcePropInfo == null)
            {
                return;
            }

            if (destPropInfo == null)
            {
                return;
            }

            // Null source or destination is ignored silently; the copy itself is done by the
            // utility class.
            VALVARIAPimsHostWrapperUtility.CopyCutCrudesPropInfo(sourcePropInfo, destPropInfo);
        }
    }
}
