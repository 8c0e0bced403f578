/*
 * Holds the PIMS bulk-property codes, each shaped as an asterisk, a three-letter code and the
 * suffix "CRD", and answers questions about them. GetBulkPropertyName turns a light-end component
 * name plus a weight-or-volume flag into one of these codes, and GetPropertyPimsCode cuts the
 * three-letter code back out of any string of that shape. Three static lists are built lazily the
 * first time their properties are read and then reused for membership checks: a header subset, a
 * pure-component subset and the full set. Nothing needs to be initialised before any method is
 * called.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// VALVARIAReCutBulkPropertyName
    /// </summary>
    public class VALVARIAReCutBulkPropertyName
    {
        #region Bulk Property Names

        /// <summary>
        /// Left 3 characters from bulk properties names means PIMS bulk property code:
        /// 1)"*" is in front of the code. as long as they are all like "*XXXCRD"
        /// 2)Last 3 characters are "CRD"
        /// </summary>
        public const string Name = "*NAMCRD";

        /// <summary>
        /// *AIDCRD
        /// </summary>
        public const string ID = "*AIDCRD";

        /// <summary>
        /// *CTYCRD
        /// </summary>
        public const string Country = "*CTYCRD";

        /// <summary>
        /// *SYRCRD
        /// </summary>
        public const string SampleYear = "*SYRCRD";

        /// <summary>
        /// *ADTCRD
        /// </summary>
        public const string AssayDate = "*ADTCRD";

        /// <summary>
        /// *SIDCRD
        /// </summary>
        public const string SampleID = "*SIDCRD";

        /// <summary>
        /// *SRFCRD
        /// </summary>
        public const string SourceReference = "*SRFCRD";

        /// <summary>
        /// *APICRD
        /// </summary>
        public const string APIGravity = "*APICRD";

        /// <summary>
        /// *SPGCRD
        /// </summary>
        public const string SpecificGravity = "*SPGCRD";

        /// <summary>
        /// *SULCRD
        /// </summary>
        public const string SulfurWt = "*SULCRD";

        /// <summary>
        /// *HYDCRD
        /// </summary>
        public const string HydrogenPpm = "*HYDCRD";

        /// <summary>
        /// *N2WCRD
        /// </summary>
        public const string N2Wt = "*N2WCRD";

        /// <summary>
        /// *N3WCRD
        /// </summary>
        public const string N3Wt = "*N3WCRD";

        /// <summary>
        /// *I4WCRD
        /// </summary>
        public const string I4Wt = "*I4WCRD";

        /// <summary>
        /// *N4WCRD
        /// </summary>
        public const string N4Wt = "*N4WCRD";

        /// <summary>
        /// *I5WCRD
        /// </summary>
        public const string I5Wt = "*I5WCRD";

        /// <summary>
        /// *N5WCRD
        /// </summary>
        public const string N5Wt = "*N5WCRD";

        /// <summary>
        /// *C5WCRD
        /// </summary>
        public const string C5Wt = "*C5WCRD";

        /// <summary>
        /// *N2VCRD
        /// </summary>
        public const string N2Vol = "*N2VCRD";

        /// <summary>
        /// *N3VCRD
        /// </summary>
        public const string N3Vol = "*N3VCRD";

        /// <summary>
        /// *I4VCRD
        /// </summary>
        public const string I4Vol = "*I4VCRD";

        /// <summary>
        /// *N4VCRD
        /// </summary>
        public const string N4Vol = "*N4VCRD";

        /// <summary>
        /// *I5VCRD
        /// </summary>
        public const string I5Vol = "*I5VCRD";

        /// <summary>
        /// *N5VCRD
        /// </summary>
        public const string N5Vol = "*N5VCRD";

        /// <summary>
        /// *C5VCRD
        /// </summary>
        public const string C5Vol = "*C5VCRD";

        /// <summary>
        /// *TANCRD
        /// </summary>
        public const string TAN = "*TANCRD";

        #endregion

        /// <summary>
        /// Cache behind HeaderBulkPropertyNames. It stays null until that getter first runs, then
        /// holds the same list for the life of the process.
        /// </summary>
        private static List<string> _headerBulkPropertyNames;

        /// <summary>
        /// Cache behind PureCompBulkPropertyNames, filled on first read with the fourteen weight
        /// and volume codes.
        /// </summary>
        private static List<string> _pureCompBulkPropertyNames;

        /// <summary>
        /// Cache behind BulkPropertyNames, filled on first read with every code declared above, in
        /// declaration order.
        /// </summary>
        private static List<string> _bulkPropertyNames;

        /// <summary>
        /// GetBulkPropertyName
        /// </summary>
        /// <param name="componentName">component name</param>
        /// <param name="isByWt">is by wt</param>
        /// <returns>bulk property name</returns>
        public static string GetBulkPropertyName(string componentName, bool isByWt)
        {
            // string.Equals with two strings is ordinal and case-sensitive, so only the exact
            // upper-case spellings below are recognised; "Ethane" or "ETHANE " fall through to the
            // empty result.
            if (string.Equals(componentName, "ETHANE"))
            {
                // isByWt chooses between the W and V variant of the same component: ("ETHANE",
                // true) returns "*N2WCRD" and ("ETHANE", false) returns "*N2VCRD".
                if (isByWt)
                {
                    return VALVARIAReCutBulkPropertyName.N2Wt;
                }
                else
                {
                    return VALVARIAReCutBulkPropertyName.N2Vol;
                }
            }
            else if (string.Equals(componentName, "PROPANE"))
            {
                if (isByWt)
                {
                    return VALVARIAReCutBulkPropertyName.N3Wt;
                }
                else
                {
                    return VALVARIAReCutBulkPropertyName.N3Vol;
                }
            }
            else if (string.Equals(componentName, "ISOBUTANE"))
            {
                if (isByWt)
                {
                    return VALVARIAReCutBulkPropertyName.I4Wt;
                }
                else
                {
                    return VALVARIAReCutBulkPropertyName.I4Vol;
                }
            }
            else if (string.Equals(componentName, "N-BUTANE"))
            {
                // The hyphen is part of the key, so "NBUTANE" or "N BUTANE" will not match this
                // branch.
                if (isByWt)
                {
                    return VALVARIAReCutBulkPropertyName.N4Wt;
                }
                else
                {
                    return VALVARIAReCutBulkPropertyName.N4Vol;
                }
            }
            else if (string.Equals(componentName, "ISOPENTANE"))
            {
                if (isByWt)
                {
                    return VALVARIAReCutBulkPropertyName.I5Wt;
                }
                else
                {
                    return VALVARIAReCutBulkPropertyName.I5Vol;
                }
            }
            else if (string.Equals(componentName, "N-PENTANE"))
            {
                if (isByWt)
                {
                    return VALVARIAReCutBulkPropertyName.N5Wt;
                }
                else
                {
                    return VALVARIAReCutBulkPropertyName.N5Vol;
                }
            }
            else if (string.Equals(componentName, "CYCLOPENTANE"))
            {
                if (isByWt)
                {
                    return VALVARIAReCutBulkPropertyName.C5Wt;
                }
                else
                {
                    return VALVARIAReCutBulkPropertyName.C5Vol;
                }
            }
            else
            {
                // Any other name, including null and empty, returns an empty string rather than
                // null, so callers testing the result must check for empty.
                return string.Empty;
            }
        }

        /// <summary>
        /// HeaderBulkPropertyNames
        /// </summary>
        public static IEnumerable<string> HeaderBulkPropertyNames
        {
            get
            {
                // Built on first access and reused afterwards, so all callers share the one list
                // instance.
                if (_headerBulkPropertyNames == null)
                {
                    _headerBulkPropertyNames = new List<string>();
                    // Header codes are the identity and headline crude qualities: name, assay id,
                    // API gravity, specific gravity, sulfur and TAN. Country, sample year, dates,
                    // hydrogen and the pure-component codes are left out, so
                    // IsHeaderBulkPropertyName returns false for them.
                    _headerBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.Name);
                    _headerBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.ID);
                    _headerBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.APIGravity);
                    _headerBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.SpecificGravity);
                    _headerBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.SulfurWt);
                    _headerBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.TAN);
                }

                return _headerBulkPropertyNames;
            }
        }

        /// <summary>
        /// PureCompBulkPropertyNames
        /// </summary>
        public static IEnumerable<string> PureCompBulkPropertyNames
        {
            get
            {
                if (_pureCompBulkPropertyNames == null)
                {
                    // Adds all weight codes first, then all volume codes, for the seven components
                    // handled by GetBulkPropertyName. Every non-empty result of that method is
                    // therefore a member of this list.
                    _pureCompBulkPropertyNames = new List<string>();
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N2Wt);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N3Wt);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.I4Wt);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N4Wt);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.I5Wt);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N5Wt);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.C5Wt);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N2Vol);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N3Vol);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.I4Vol);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N4Vol);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.I5Vol);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N5Vol);
                    _pureCompBulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.C5Vol);
                }

                return _pureCompBulkPropertyNames;
            }
        }

        /// <summary>
        /// IsHeaderBulkPropertyName
        /// </summary>
        /// <param name="bulkPropertyName">bulk property name</param>
        /// <returns>is header bp</returns>
        public static bool IsHeaderBulkPropertyName(string bulkPropertyName)
        {
            // Enumerable.Contains on the cached list uses default string equality, so the check is
            // ordinal and case-sensitive: "*namcrd" is not a header code.
            return HeaderBulkPropertyNames.Contains<string>(bulkPropertyName);
        }

        /// <summary>
        /// IsPureCompBulkPropertyName
        /// </summary>
        /// <param name="bulkPropertyName">bulk property name</param>
        /// <returns>is pure component bp</returns>
        public static bool IsPureCompBulkPropertyName(string bulkPropertyName)
        {
            // Returns true for exactly the fourteen codes GetBulkPropertyName can produce; header
            // codes such as "*APICRD" give false.
            return PureCompBulkPropertyNames.Contains<string>(bulkPropertyName);
        }

        /// <summary>
        /// GetPropertyPimsCode
        /// </summary>
        /// <param name="bulkPropName">bulkPropName</param>
        /// <returns>pims code</returns>
        public static string GetPropertyPimsCode(string bulkPropName)
        {
            //check length
            if (string.IsNullOrEmpty(bulkPropName) || bulkPropName.Length != 7)
            {
                // A null or empty string, or any length other than seven, cannot have the shape
                // "*" plus three characters plus "CRD", so it is rejected with null.
                return null;
            }

            //check begin with *
            if (bulkPropName.Substring(0, 1) != "*")
            {
                // Position 0 must be the asterisk, so "XAPICRD" is rejected here.
                return null;
            }

            //check end with CRD
            if (bulkPropName.Substring(4, 3) != "CRD")
            {
                // Characters 4 to 6 must be "CRD" exactly; "*APIcrd" is rejected because the
                // compare is case-sensitive.
                return null;
            }

            // Only the shape is checked, not membership in the lists above, so any "*???CRD"
            // string yields its middle three characters. For example, "*APICRD" gives "API", and
            // "*XYZCRD" gives "XYZ" even though no such code is declared.
            return bulkPropName.Substring(1, 3);
        }

        /// <summary>
        /// BulkPropertyNames
        /// </summary>
        /// <returns>List of bulk property names</returns>
        public static List<string> BulkPropertyNames
        {
            get
            {
                // Built lazily like the other two lists. Unlike them, this property is typed as
                // List<string>, so callers receive the cached list itself and share it with
                // ContainsBulkPropertyName.
                if (_bulkPropertyNames == null)
                {
                    _bulkPropertyNames = new List<string>();
                    // The order follows the constant declarations: descriptive and header codes,
                    // hydrogen, seven weight codes, seven volume codes, and TAN last. That makes
                    // 26 entries: the header and pure-component lists together plus Country,
                    // SampleYear, AssayDate, SampleID, SourceReference and HydrogenPpm.
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.Name);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.ID);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.Country);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.SampleYear);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.AssayDate);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.SampleID);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.SourceReference);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.APIGravity);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.SpecificGravity);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.SulfurWt);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.HydrogenPpm);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N2Wt);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N3Wt);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.I4Wt);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N4Wt);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.I5Wt);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N5Wt);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.C5Wt);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N2Vol);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N3Vol);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.I4Vol);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N4Vol);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.I5Vol);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.N5Vol);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.C5Vol);
                    _bulkPropertyNames.Add(VALVARIAReCutBulkPropertyName.TAN);
                }

                return _bulkPropertyNames;
            }
        }

        /// <summary>
        /// Property names contain Bulk Properties
        /// </summary>
        /// <param name="bulkPropName">bulk property name</param>
        /// <returns>whether property names contain bulk properties</returns>
        public static bool ContainsBulkPropertyName(string bulkPropName)
        {
            // List.Contains uses default equality, so this is an exact, case-sensitive membership
            // test; null returns false rather than throwing.
            return BulkPropertyNames.Contains(bulkPropName);
        }
    }
}
