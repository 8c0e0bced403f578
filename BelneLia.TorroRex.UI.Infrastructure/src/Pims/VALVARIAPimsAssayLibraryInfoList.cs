using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// List of VALVARIA AssayLibraryInfo objects.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsAssayLibraryInfoList : VALVARIAPimsItemList<VALVARIAPimsAssayLibraryInfo>
    {
    }
}
