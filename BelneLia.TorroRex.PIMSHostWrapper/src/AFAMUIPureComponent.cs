namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// A pure component row of the recut cut map (MappingPureComponent on the screen).
    /// </summary>
    public class AFAMUIPureComponent
    {
        public string TagName { get; set; }
        public string CompName { get; set; }
        public string Description { get; set; }
        public string BoilingPoint { get; set; }
        public bool IsIncluded { get; set; }
        public bool IsFromPIMS { get; set; }
    }
}
