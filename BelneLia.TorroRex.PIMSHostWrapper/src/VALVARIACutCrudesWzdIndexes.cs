namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Column positions in the map crudes table: check box, crude tag, assay name, assay source,
    /// branch or library.
    /// </summary>
    public class VALVARIACutCrudesWzdMapCrudesIndexes
    {
        public static int IsChecked = 0;
        public static int PimsCrudeCode = 1;
        public static int CrudeName = 2;
        public static int AssayDataSource = 3;
        public static int BranchOrLibCrude = 4;
    }

    /// <summary>
    /// Column positions in the map properties table: PIMS property tag, its description and the
    /// assay manager property it is mapped to.
    /// </summary>
    public class VALVARIACutCrudesWzdMapPropertiesIndexes
    {
        public static int PropertyCode = 0;
        public static int PropertyDescription = 1;
        public static int AMProperty = 2;
    }
}
