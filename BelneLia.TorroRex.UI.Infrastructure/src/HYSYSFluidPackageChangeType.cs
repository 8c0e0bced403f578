/*
 * Lists fluid package change kinds, each with a serialized EnumMember name and a Description
 * string.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum HYSYSFluidPackageChangeType
    {
        [EnumMember(Value = "Create")]
        [Description("")]
        Create,
        [EnumMember(Value = "Update")]
        [Description("FluidPackageChanged_Update")]
        Update,
        [EnumMember(Value = "Remove")]
        [Description("FluidPackageChanged_Remove")]
        Remove,
        /// <summary>
        /// None is declared fourth and has the value 3, so the default value is Create, not None.
        /// </summary>
        [EnumMember(Value = "None")]
        [Description("")]
        None,
        [EnumMember(Value = "Rename")]
        [Description("FluidPackageChanged_Rename")]
        Rename
    }
}
