namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Row-name prefixes of the crude distillation table: EST + crude tag for an estimated crude,
    /// ATM or VAC + utility name for a tower utility.
    /// </summary>
    public static class VALVARIAPimsCrdDistlSupprot
    {
        public const string ATM = "ATM";
        public const string VAC = "VAC";
        public const string EST = "EST";

        /// <summary>
        /// The crude tag of an estimated-crude row name ("EST" + crude tag). Tower and utility rows
        /// (ATM, VAC) carry no crude, so any other name gives an empty tag.
        /// </summary>
        public static string GetCrudeTag(string crdDistlName)
        {
            if (string.IsNullOrEmpty(crdDistlName) || !crdDistlName.StartsWith(EST))
            {
                return string.Empty;
            }
            return crdDistlName.Substring(EST.Length);
        }
    }
}
