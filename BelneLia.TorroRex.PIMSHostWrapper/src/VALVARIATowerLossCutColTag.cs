namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Column tag of the tower loss-cut grid.
    /// </summary>
    public class VALVARIATowerLossCutColTag
    {
        public VALVARIATowerLossCutColTag(VALVARIATowerLossCutColType type)
        {
            Type = type;
        }

        public VALVARIATowerLossCutColType Type { get; private set; }
    }
}
