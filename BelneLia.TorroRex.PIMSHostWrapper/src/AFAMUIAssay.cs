using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// One crude row of the recut setup as the screen shows it: the PIMS crude tag, the assay
    /// mapped to it and where that assay comes from. RecutService fills it from PIMS, the case
    /// and the recut mapping (MappingAssay).
    /// </summary>
    public class AFAMUIAssay
    {
        public string Tag { get; set; }
        public string AssayName { get; set; }
        public List<string> AssayNames { get; set; }
        public string Source { get; set; }
        public List<string> Sources { get; set; }
        public string BranchLibName { get; set; }
        public List<string> BranchLibNames { get; set; }
        public string CurrentlyUsedInPims { get; set; }
        public string Process { get; set; }
        public bool IsFromPIMS { get; set; }
    }
}
