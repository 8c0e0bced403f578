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
        /// New has no EnumMember value, so it is serialized by its name, like the others.
        /// </summary>
        New, 
        [EnumMember(Value = "Delete")]
        [Description("End user generated the assay(s) in the Case by any means")]
        Delete,
        [EnumMember(Value = "Rename")]
        [Description("End user rename the assay(s) in the Case by any means")]
        Rename,
        [EnumMember(Value = "Update")]
        [Description("End user update the assay(s) in the Case by any means")]
        Update,
    }
}
