namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Row kinds of the fractionation model grid.
    /// </summary>
    public enum VALVARIACutCrudesLossCutRowType
    {
        NormalCut,
        LossCut,
    }

    /// <summary>
    /// Record tag of the fractionation model grid; loss-cut rows get their own cell template.
    /// </summary>
    public class VALVARIACutCrudesLossCutRowTag
    {
        public VALVARIACutCrudesLossCutRowTag(VALVARIACutCrudesLossCutRowType rowType)
        {
            RowType = rowType;
        }

        public VALVARIACutCrudesLossCutRowType RowType { get; private set; }
    }
}
