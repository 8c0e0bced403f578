using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// NonCrude material.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsNonCrude : VALVARIAPimsMaterialBase
    {
    }
}
