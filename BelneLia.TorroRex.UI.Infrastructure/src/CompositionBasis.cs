/*
 * Lists composition bases, each serialized as a label that includes a percent sign and paired with
 * a Description string.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum CompositionBasis
    {
        /// <summary>
        /// Mole is first, so its value is 0 and it is the default.
        /// </summary>
        [EnumMember(Value = "Mole (%)")]
        [Description("VALVARIA_MolePercent")]
        Mole,
        [EnumMember(Value = "Mass (%)")]
        [Description("VALVARIA_MassPercent")]
        Mass,
        [EnumMember(Value = "Volume (%)")]
        [Description("VALVARIA_VolPercent")]
        Volume
    }
}
