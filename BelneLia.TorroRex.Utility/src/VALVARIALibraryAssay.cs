/*
 * Plain data holder pairing an assay description with a library string.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIALibraryAssay
    {
        public IValvariaAssayDescription AssayDescription { get; set; }
        public string Library { get; set; }
    }
}
