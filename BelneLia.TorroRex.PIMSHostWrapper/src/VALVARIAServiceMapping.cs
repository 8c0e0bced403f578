using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// A branch's mapping as an automation caller hands it to the servicer's CreatePimsDataMapping
    /// and UpdateMappingData commands.
    /// </summary>
    public class VALVARIAServiceMapping
    {
        public string BranchName { get; set; }

        public bool IsSharpSeparation { get; set; }

        public VALVARIAServiceMap<VALVARIAServiceCrudeMapItem> CrudeMap { get; set; }

        public VALVARIAServiceMap<VALVARIAServiceCutMapItem> CutMap { get; set; }

        public VALVARIAServiceMap<VALVARIAServicePropertyMapItem> PropertyMap { get; set; }

        public VALVARIAServicePropCutMap PropCutMap { get; set; }

        public VALVARIAServiceMap<VALVARIAServiceTowerMapItem> TowerMap { get; set; }
    }

    public class VALVARIAServiceMap<T>
    {
        private List<T> _items = new List<T>();

        public List<T> Items
        {
            get { return _items; }
            set { _items = value; }
        }
    }

    public class VALVARIAServiceCrudeMapItem
    {
        public string Tag { get; set; }

        public string Name { get; set; }
    }

    public class VALVARIAServiceCutMapItem
    {
        public string Tag { get; set; }

        public string Description { get; set; }

        public string Unit { get; set; }

        public string IBP { get; set; }

        public string FBP { get; set; }

        public bool IsPureComponent { get; set; }

        public double? SITop { get; set; }

        public double? SIBottom { get; set; }
    }

    public class VALVARIAServicePropertyMapItem
    {
        public string Tag { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public string ParaValue { get; set; }

        public string ParaUnit { get; set; }

        public string Method { get; set; }
    }

    /// <summary>
    /// Property-cut cells; in Adjust mode each checked cell may carry an adjustment.
    /// </summary>
    public class VALVARIAServicePropCutMap : VALVARIAServiceMap<VALVARIAServicePropCutMapItem>
    {
        public VALVARIAServicePropCutMapType Type { get; set; }

        public VALVARIAServicePropCutMapItem Find(string cutTag, string propTag)
        {
            return Items == null ? null : Items.FirstOrDefault(x => x.CutTag == cutTag && x.PropTag == propTag);
        }
    }

    public class VALVARIAServicePropCutMapItem
    {
        public string CutTag { get; set; }

        public string PropTag { get; set; }

        public bool IsChecked { get; set; }

        public VALVARIAServicePropAdjustment PropAdjustment { get; set; }
    }

    /// <summary>
    /// A fixed adjustment value, or else a formula over independent properties.
    /// </summary>
    public class VALVARIAServicePropAdjustment
    {
        private List<VALVARIAIndepProp> _indepPropList = new List<VALVARIAIndepProp>();

        public double? Value { get; set; }

        public string Formula { get; set; }

        public List<VALVARIAIndepProp> IndepPropList
        {
            get { return _indepPropList; }
            set { _indepPropList = value; }
        }
    }

    public class VALVARIAServiceTowerMapItem
    {
        public string TowerName { get; set; }

        /// <summary>
        /// Cut tag to the role the cut plays in the tower.
        /// </summary>
        public Dictionary<string, VALVARIAServiceTowerCutType> Cuts { get; set; }
    }

    /// <summary>
    /// The crudes, cuts and properties a caller maps for a branch through SetupPimsDataMapping.
    /// </summary>
    public class VALVARIAPimsDataMapping
    {
        public string BranchName { get; set; }

        public List<MappingAssay> Assays { get; set; }

        public List<MappingCut> Cuts { get; set; }

        public List<MappingProperty> Properties { get; set; }
    }
}
