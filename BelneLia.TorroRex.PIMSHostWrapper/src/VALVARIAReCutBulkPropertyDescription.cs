namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// VALVARIAReCutBulkPropertyDescription
    /// </summary>
    public class VALVARIAReCutBulkPropertyDescription
    {
        /// <summary>
        /// Crude Name
        /// </summary>
        public const string Name = "Crude Name";

        /// <summary>
        /// Assay I.D.
        /// </summary>
        public const string ID = "Assay I.D.";

        /// <summary>
        /// Country
        /// </summary>
        public const string Country = "Country";

        /// <summary>
        /// Sample Year
        /// </summary>
        public const string SampleYear = "Sample Year";

        /// <summary>
        /// Assay Date
        /// </summary>
        public const string AssayDate = "Assay Date";

        /// <summary>
        /// Sample I.D.
        /// </summary>
        public const string SampleID = "Sample I.D.";

        /// <summary>
        /// Source Reference
        /// </summary>
        public const string SourceReference = "Source Reference";

        /// <summary>
        /// API Gravity
        /// </summary>
        public const string APIGravity = "API Gravity";

        /// <summary>
        /// Specific Gravity
        /// </summary>
        public const string SpecificGravity = "Specific Gravity";

        /// <summary>
        /// Sulfur wt%
        /// </summary>
        public const string SulfurWt = "Sulfur wt%";

        /// <summary>
        /// Hydrogen ppm
        /// </summary>
        public const string HydrogenPpm = "Hydrogen ppm";

        /// <summary>
        /// Ethane wt%
        /// </summary>
        public const string N2Wt = "Ethane wt%";

        /// <summary>
        /// Propane wt%
        /// </summary>
        public const string N3Wt = "Propane wt%";

        /// <summary>
        /// IsoButane wt%
        /// </summary>
        public const string I4Wt = "IsoButane wt%";

        /// <summary>
        /// Normal Butane wt%
        /// </summary>
        public const string N4Wt = "Normal Butane wt%";

        /// <summary>
        /// Isopentane wt%
        /// </summary>
        public const string I5Wt = "Isopentane wt%";

        /// <summary>
        /// Normal Pentane wt%
        /// </summary>
        public const string N5Wt = "Normal Pentane wt%";

        /// <summary>
        /// Cyclopentane wt%
        /// </summary>
        public const string C5Wt = "Cyclopentane wt%";

        /// <summary>
        /// Ethane LV%
        /// </summary>
        public const string N2Vol = "Ethane LV%";

        /// <summary>
        /// Propane LV%
        /// </summary>
        public const string N3Vol = "Propane LV%";

        /// <summary>
        /// IsoButane LV%
        /// </summary>
        public const string I4Vol = "IsoButane LV%";

        /// <summary>
        /// nButane LV%
        /// </summary>
        public const string N4Vol = "nButane LV%";

        /// <summary>
        /// Isopentane LV%
        /// </summary>
        public const string I5Vol = "Isopentane LV%";

        /// <summary>
        /// Npentane LV%
        /// </summary>
        public const string N5Vol = "Npentane LV%";

        /// <summary>
        /// Cyclopentane LV%
        /// </summary>
        public const string C5Vol = "Cyclopentane LV%";

        /// <summary>
        /// TAN
        /// </summary>
        public const string TAN = "TAN (Total Acid Number)";

        /// <summary>
        /// GetBulkPropertyDescription
        /// </summary>
        /// <param name="componentName"> component name </param>
        /// <param name="isByWt"> is by wt </param>
        /// <returns> bulk property name </returns>
        public static string GetBulkPropertyDescription(string componentName, bool isByWt)
        {
            // Same component names and branching as
            // VALVARIAReCutBulkPropertyName.GetBulkPropertyName, so the two must change together
            // to keep each code paired with its description.
            if (string.Equals(componentName, "ETHANE"))
            {
                if (isByWt)
                {
                    return N2Wt;
                }
                else
                {
                    return N2Vol;
                }
            }
            else if (string.Equals(componentName, "PROPANE"))
            {
                if (isByWt)
                {
                    return N3Wt;
                }
                else
                {
                    return N3Vol;
                }
            }
            else if (string.Equals(componentName, "ISOBUTANE"))
            {
                if (isByWt)
                {
                    return I4Wt;
                }
                else
                {
                    return I4Vol;
                }
            }
            else if (string.Equals(componentName, "N-BUTANE"))
            {
                if (isByWt)
                {
                    return N4Wt;
                }
                else
                {
                    return N4Vol;
                }
            }
            else if (string.Equals(componentName, "ISOPENTANE"))
            {
                if (isByWt)
                {
                    return I5Wt;
                }
                else
                {
                    return I5Vol;
                }
            }
            else if (string.Equals(componentName, "N-PENTANE"))
            {
                if (isByWt)
                {
                    return N5Wt;
                }
                else
                {
                    return N5Vol;
                }
            }
            else if (string.Equals(componentName, "CYCLOPENTANE"))
            {
                if (isByWt)
                {
                    return C5Wt;
                }
                else
                {
                    return C5Vol;
                }
            }
            else
            {
                // Unknown or differently cased component names give an empty string, not null.
                return string.Empty;
            }
        }
    }
}
