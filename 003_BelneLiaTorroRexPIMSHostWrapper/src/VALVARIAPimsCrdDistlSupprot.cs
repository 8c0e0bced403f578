namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Names of the crude distillation table: a row name is a tower prefix followed by the crude
    /// tag, e.g. "ATMABC" is crude ABC on the atmospheric tower.
    /// </summary>
    public static class VALVARIAPimsCrdDistlSupprot
    {
        public const string ATM = "ATM";
        public const string VAC = "VAC";
        public const string EST = "EST";

        /// <summary>
        /// The crude tag of a row name, without its ATM, VAC or EST prefix. A name without one of
        /// these prefixes is returned as it is.
        /// </summary>
        public static string GetCrudeTag(string crdDistlName)
        {
            if (string.IsNullOrEmpty(crdDistlName))
            {
                return crdDistlName;
            }
            foreach (string prefix in new[] { ATM, VAC, EST })
            {
                if (crdDistlName.StartsWith(prefix))
                {
                    return crdDistlName.Substring(prefix.Length);
                }
            }
            return crdDistlName;
        }
    }
}
