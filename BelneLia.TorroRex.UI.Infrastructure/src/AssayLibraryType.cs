/*
 * Lists assay library kinds, each with a serialized EnumMember name and a Description string.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum AssayLibraryType
    {
        [EnumMember(Value = "BuiltIn")]
        [Description("Built_In_Assay_Library")]
        BuiltIn,

        [EnumMember(Value = "User")]
        [Description("User_Assay_Library")]
        User,

        [EnumMember(Value = "OGJ2013")]
        [Description("OGJ_2013_Assay_Library")]
        OGJ2013,
        /// <summary>
        /// None is declared last and so has the value 3, which makes default(AssayLibraryType)
        /// equal to BuiltIn, not None.
        /// </summary>
        [EnumMember(Value = "None")]
        [Description("None")]
        None
    }
}
