using System.ComponentModel;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The kind of change a user made to the assays in a case.
    /// </summary>
    public enum VALVARIAUserAssayChangedType
    {
        /// <summary>
        /// New has no EnumMember value, so it is serialized by its name, while the others are
        /// written as "Case".
        /// </summary>
        New, 
        [EnumMember(Value = "Case")]
        [Description("End user generated the assay(s) in the Case by any means")]
        Delete,
        [EnumMember(Value = "Case")]
        [Description("End user rename the assay(s) in the Case by any means")]
        Rename,
        [EnumMember(Value = "Case")]
        [Description("End user update the assay(s) in the Case by any means")]
        Update,
    }
}
