/*
 * Lists message kinds, each carrying an EnumMember value for data-contract serialization and a
 * Description string.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum AMToHYSYSMessageType
    {
        [EnumMember(Value = "None")]
        [Description("")]
        None,
        /// <summary>
        /// Every member after None serializes to the same value False, so only the member name or
        /// its Description distinguishes them; InValidFP and InValidAssay also share one
        /// Description.
        /// </summary>
        [EnumMember(Value = "False")]
        [Description("FluidPackageSwitch_BackToLastFP")]
        InValidFP,
        [EnumMember(Value = "False")]
        [Description("FluidPackageSwitch_NewFP")]
        NoValidFPExists,
        [EnumMember(Value = "False")]
        [Description("AMToHYSYS_WrongCSVFile")]
        WrongCSVFile,
        [EnumMember(Value = "False")]
        [Description("FluidPackageSwitch_BackToLastFP")]
        InValidAssay,
    }
}
