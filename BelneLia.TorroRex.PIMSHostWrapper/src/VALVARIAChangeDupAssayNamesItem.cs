namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// A library assay name that several PIMS crudes share, and the name it gets for the crude
    /// with the given PIMS code.
    /// </summary>
    public class VALVARIAChangeDupAssayNamesItem
    {
        public string AssayPimsCode { get; set; }

        public string OldAssayName { get; set; }

        public string NewAssayName { get; set; }
    }
}
