namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// A row of the recut fractionation model (MappingFactionationMode on the screen).
    /// </summary>
    public class AFAMUIFractionation
    {
        public string Tag { get; set; }
        public string Description { get; set; }
        public string EffectiveCutPoint { get; set; }
        public string SITop { get; set; }
        public string SIBottom { get; set; }
    }
}
