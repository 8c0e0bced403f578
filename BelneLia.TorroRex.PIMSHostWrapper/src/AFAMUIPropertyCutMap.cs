using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// A row of the recut property-cut map (MappingPropertyCutMap on the screen): for one cut or
    /// pure component, which properties are checked.
    /// </summary>
    public class AFAMUIPropertyCutMap
    {
        public string ComponentOrCutName { get; set; }
        public Dictionary<string, bool> PropertyValues { get; set; }
    }
}
