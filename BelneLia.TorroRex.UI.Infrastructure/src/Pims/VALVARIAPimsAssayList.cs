using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// List of VALVARIA Assay objects fielded from the user interface.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsAssayList : VALVARIAPimsItemList<VALVARIAPimsAssay>
    {
    }
}
