using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// List of VALVARIA Supply objects.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsSupplyList : VALVARIAPimsItemList<VALVARIAPimsSupply>
    {
    }
}
