using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// The assay library information.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsAssayLibraryInfo : VALVARIAPimsEntityBase
    {
    }
}
