/*
 * Flattens property lookups over an assay set and turns the result into an Excel formula string.
 * GetProperties walks every mode, each mode walks its crudes, and each crude asks each of its cuts
 * for the first property whose name matches the mapped PIMS tag, so the list holds at most one
 * property per cut. GetPropExcelFormulaString builds on that list and picks a formula constant by
 * how many of the found properties carry text values.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Linq;

    using PSCAssayContract;

    /// <summary>
    /// Pscassays Extension
    /// </summary>
    public static class PscAssaysExtensions
    {
        /// <summary>
        /// Get Psc properties
        /// </summary>
        /// <param name="pscAssays"></param>
        /// <param name="propTag"></param>
        /// <returns></returns>
        public static List<Property> GetProperties(this Assays pscAssays, string propTag)
        {
            if (pscAssays == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(propTag))
            {
                return null;
            }

            if (pscAssays.Count == 0)
            {
                return null;
            }

            List<Property> props = new List<Property>();

            foreach (Mode m in pscAssays)
            {
                // A mode with no crude list yields null here and is skipped by the
                // null-conditional call, so one empty mode does not stop the others.
                List<Property> modeProperties = m.GetProperties(propTag);
                modeProperties?.ForEach(p =>
                {
                    props.Add(p);
                });
            }

            return props;
        }

        /// <summary>
        /// Get Excel Formula  string
        /// </summary>
        /// <param name="pscAssays"></param>
        /// <param name="propTag"></param>
        /// <returns></returns>
        public static string GetPropExcelFormulaString(this Assays pscAssays, string propTag)
        {
            if (pscAssays == null)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(propTag))
            {
                return string.Empty;
            }

            string valvariaPimsPropTag = VALVARIAPimsHostWrapperUtility.GetPimsPropertyTag(propTag);

            if (pscAssays.Count == 0)
            {
                return string.Empty;
            }

            List<Property> props = pscAssays.GetProperties(propTag);

            if (props == null)
            {
                return string.Empty;
            }

            List<Property> nonEmptyStringValueCrudeProps = props.Where(x => !string.IsNullOrEmpty(x.StringValue)).ToList();

            // Every found property holds text, which includes an empty list, since 0 equals 0. For
            // example, 3 of 3 gives TextExcelFormula, 1 of 3 falls through to
            // TextExcelFormulaStar, and 0 of 3 returns empty at the next check.
            if (nonEmptyStringValueCrudeProps.Count == props.Count)
            {
                return VALVARIAPimsPropertyMapSupport.TextExcelFormula;
            }

            if (nonEmptyStringValueCrudeProps.Count == 0)
            {
                return string.Empty;
            }
            
            return VALVARIAPimsPropertyMapSupport.TextExcelFormulaStar;
        }
    }
}
