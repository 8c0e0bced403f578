/*
 * Holds one cut row of a tower's column settings, with every field a string apart from the cut
 * type. The calibration view model fills these rows.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class ColumnSettingItem
    {
        public string PIMSCode { get; set; }

        public string PIMSCUtDescription { get; set; }
        public VALVARIACutCrudesTowerCutType CutType { get; set; }
        public string IVT { get; set; }
        public string FVT { get; set; }
        public string SITop { get; set; }
        public string SIBottom { get; set; }
       
    }
}
