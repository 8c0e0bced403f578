/*
 * Defines the three-letter codes that mark whole-crude description fields, and a check for whether
 * a string is one of them. The eleven codes are exposed as static properties.
 * IsWholeCrudeDescriptonTag compares its input against each of these properties.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAWholeCrudeDescriptionTags
    {
        /// <summary>
        /// Each property returns a constant code. The check below reads these same getters, so
        /// changing a value here also changes what it accepts.
        /// </summary>
        public static string Name
        {
            get { return "NAM"; }
        }

        public static string Id
        {
            get { return "AID"; }
        }

        public static string Country
        {
            get { return "CTY"; }
        }

        public static string SulfurLevel
        {
            get { return "SLV"; }
        }

        public static string WeightLevel
        {
            get { return "WLV"; }
        }
        
        public static string ChemicalClass
        {
            get { return "CCL"; }
        }

        public static string SampleYear
        {
            get { return "SYR"; }
        }

        public static string AssayDate
        {
            get { return "ADT"; }
        }

        public static string SampleId
        {
            get { return "SID"; }
        }

        public static string SourceReference
        {
            get { return "SRF"; }
        }

        public static string Reference
        {
            get { return "REF"; }
        }
        
        /// <summary>
        /// String == is an ordinal, case-sensitive comparison, so "CTY" matches at the third test
        /// and returns true, while "cty" fails every test. A new tag property is recognised only if
        /// a matching test is added here.
        /// </summary>
        public static bool IsWholeCrudeDescriptonTag(string wholeCrudeDescriptionTag)
        {
            if(wholeCrudeDescriptionTag == Name)
            {
                return true;
            }

            if(wholeCrudeDescriptionTag == Id)
            {
                return true;
            }

            if (wholeCrudeDescriptionTag == Country)
            {
                return true;
            }

            if (wholeCrudeDescriptionTag == SulfurLevel)
            {
                return true;
            }

            if (wholeCrudeDescriptionTag == WeightLevel)
            {
                return true;
            }

            if (wholeCrudeDescriptionTag == ChemicalClass)
            {
                return true;
            }

            if (wholeCrudeDescriptionTag == SampleYear)
            {
                return true;
            }

            if (wholeCrudeDescriptionTag == AssayDate)
            {
                return true;
            }

            if (wholeCrudeDescriptionTag == SampleId)
            {
                return true;
            }

            if (wholeCrudeDescriptionTag == SourceReference)
            {
                return true;
            }

            if (wholeCrudeDescriptionTag == Reference)
            {
                return true;
            }

            // Reached when no code matched, including for null or empty input.
            return false;
        }
    }
}
