using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// A distillation unit mode. 
    /// </summary>
    [DataContract]
    public class VALVARIAPimsDistillationUnitsInfo : VALVARIAPimsMode
    {
    }
}
