namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Linq;

    using PSCAssayContract;

    /// <summary>
    /// PscCutEntensions
    /// </summary>
    public static class PscCutExtensions
    {
        /// <summary>
        /// Find Prop from Cut using the Prop Tag
        /// </summary>
        /// <param name="cut"></param>
        /// <param name="propTag"></param>
        /// <returns></returns>
        public static Property FindProp(this Cut cut, string propTag)
        {
            if (cut == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(propTag))
            {
                return null;
            }

            if (cut.Properties == null)
            {
                return null;
            }

            // The caller's tag is mapped to its PIMS tag before matching, so raw property names
            // passed in will not match unless they map to themselves.
            string valvariaPimsPropTag = VALVARIAPimsHostWrapperUtility.GetPimsPropertyTag(propTag);

            // Returns only the first match; use FindProps when a cut may carry duplicates.
            return cut.Properties.FirstOrDefault(x => x.Name == valvariaPimsPropTag);
        }

        /// <summary>
        /// Find Props from Cut using the Prop Tag
        /// </summary>
        /// <param name="cut"></param>
        /// <param name="propTag"></param>
        /// <returns></returns>
        public static List<Property> FindProps(this Cut cut, string propTag)
        {
            if (cut == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(propTag))
            {
                return null;
            }

            if (cut.Properties == null)
            {
                return null;
            }

            // Uses the same tag mapping as FindProp but returns all duplicates; an empty list
            // means the tag is absent.
            string valvariaPimsPropTag = VALVARIAPimsHostWrapperUtility.GetPimsPropertyTag(propTag);

            return cut.Properties.Where(x => x.Name == valvariaPimsPropTag).ToList();
        }

        /// <summary>
        /// Find IFTVT properties
        /// </summary>
        /// <param name="cut">PSC Cut object</param>
        /// <param name="starIFVT">Prop tag for *IFVT</param>
        /// <param name="IFVT">Prop tag for IFVT</param>
        /// <returns></returns>
        public static List<Property> FindIFVTProps(this Cut cut, string starIFVT, string IFVT)
        {
            if (cut == null)
            {
                return null;
            }

            // Null is returned only when both tags are empty; one empty tag still searches with
            // the other.
            if (string.IsNullOrEmpty(starIFVT) && string.IsNullOrEmpty(IFVT))
            {
                return null;
            }

            if (cut.Properties == null)
            {
                return null;
            }

            // Names here are compared as given, with no tag mapping, unlike FindProp.
            return cut.Properties.Where(x => x.Name == starIFVT || x.Name == IFVT).ToList();
        }

        /// <summary>
        /// Add Property to Cut
        /// </summary>
        /// <param name="cut"></param>
        /// <param name="property"></param>
        public static void AddProperty(this Cut cut, Property property)
        {
            // Null cut or property is ignored before delegating.
            if (cut == null)
            {
                return;
            }

            if (property == null)
            {
                return;
            }

            VALVARIAPimsHostWrapperUtility.AddPropertyToCut(cut, property);
        }
    }
}
