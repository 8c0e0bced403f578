namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Settings of a recut run on demand. IsRebuildWithoutCalcNeeded: the next update rebuilds
    /// the preview from the results already held instead of calculating again.
    /// </summary>
    public class VALVARIARecutOnDemandConfig
    {
        public bool IsRebuildWithoutCalcNeeded { get; set; }
    }
}
