namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Column tag of the tower columns of the fractionation model grid.
    /// </summary>
    public class VALVARIACutCrudesTowerColumnTag
    {
        public VALVARIACutCrudesTowerColumnTag(VALVARIACutCrudesTowerColType colType, string towerName)
        {
            ColType = colType;
            TowerName = towerName;
        }

        public VALVARIACutCrudesTowerColType ColType { get; private set; }

        public string TowerName { get; private set; }
    }
}
