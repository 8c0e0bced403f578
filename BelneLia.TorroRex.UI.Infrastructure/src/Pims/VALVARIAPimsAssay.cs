using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// An Assay fielded from the user interface.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsAssay : VALVARIAPimsMode
    {
    }
}
