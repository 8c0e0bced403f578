using BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// An assay to add to the recut setup, as the add-assays handlers take it, and whether it is
    /// to be added at all.
    /// </summary>
    public class VALVARIAPimsSetupAddAssayItem : VALVARIAAddAssayItem
    {
        public bool IsAdded { get; set; }
    }
}
