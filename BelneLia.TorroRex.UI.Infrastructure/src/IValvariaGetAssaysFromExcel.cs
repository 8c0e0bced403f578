using System.Collections.Generic;
using System.Data;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaGetAssaysFromExcel
    {
        /// <summary>
        /// Get assays from excel
        /// </summary>
        /// <param name="strFileName">the excel file</param>
        /// <returns>assaynumber is the key, the assay data set is the value</returns>
        Dictionary<int, List<DataTable>> GetAssaysFromExcel(string strFileName, List<string> importSheetNameList, VALVARIADownloadLog logFile);

        /// <summary>
        /// Get assays from excel
        /// </summary>
        /// <param name="strFileName">the excel file</param>
        /// <returns>assaynumber is the key, the assay data set is the value</returns>
        Dictionary<int, List<DataTable>> GetAssaysFromExcel(string strFileName);

        /// <summary>
        /// Get all the sheet name of the excel
        /// </summary>
        /// <param name="strFileName">the excel file</param>
        List<string> GetAssaysNames(string strFileName);
    }
}
