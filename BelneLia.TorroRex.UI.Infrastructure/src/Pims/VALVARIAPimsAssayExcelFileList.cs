using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// List of VALVARIA Excel file objects from the UI.db file.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsAssayExcelFileList : VALVARIAPimsItemList<VALVARIAPimsAssayExcelFile>
    {
    }
}
