/*
 * Holds a set of related references with no logic of its own; every member is a public read-write
 * auto-property, so nothing is validated and unset members stay null or at their default.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIADataTag
    {
        public VALVARIAPropertyParameter PropertyParameter { get; set; }
        public VALVARIAPropertyParameter OriginalPropertyParameter { get; set; }
        public IValvariaPropertyInstance PropertyInstance { get; set; }
        public VALVARIADataColumnType DataType { get; set; }
        public IValvariaCutDescription CutDescription { get; set; }
        public IValvariaUnitTable UnitTable { get; set; }
        public IValvariaCase Case { get; set; }
        public IValvariaProperty Property { get; set; }
        public VALVARIAGridDataSource Source { get; set; }
        public VALVARIAComponent ComponentUOMRecord { get; set; }
        public ComponentPropertyValueAndUnit TemperatureUnitForPIMS { get; set; }

        /// <summary>
        /// Typed as object, so readers must cast it back to whatever type was stored.
        /// </summary>
        public object CustomizedObject { get; set; }
    }
}
