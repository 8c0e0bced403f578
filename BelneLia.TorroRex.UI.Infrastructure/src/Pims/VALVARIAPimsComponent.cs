using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// A component of a cut.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsComponent : VALVARIAPimsPropertiesEntityBase
    {
    }
}
