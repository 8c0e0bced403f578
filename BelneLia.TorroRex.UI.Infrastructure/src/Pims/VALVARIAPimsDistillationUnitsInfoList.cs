using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// List an VALVARIA DistillationUnitsInfo objects.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsDistillationUnitsInfoList : VALVARIAPimsItemList<VALVARIAPimsDistillationUnitsInfo>
    {
    }
}
