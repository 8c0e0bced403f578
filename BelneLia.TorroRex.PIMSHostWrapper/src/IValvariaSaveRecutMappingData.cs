using BelneLia.TorroRex.GridControls.Bindings;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Saves a branch's recut mapping to the mapping XML file.
    /// </summary>
    public interface IValvariaSaveRecutMappingData
    {
        void SaveRecutMapping(string sFileName);

        void SaveAssayAndPropertyMappingOnly(BindingDataTable assayMap, BindingDataTable propertyMap, string sFileName);
    }
}
