using System.IO;
using System.Linq;
using Infragistics.Documents.Excel;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// One workbook sheet of a PIMS assay branch; its data object is the sheet's
    /// PIMSAssayExcelFileData.
    /// </summary>
    public class VALVARIAPimsAssayBranchExcelViewModel : VALVARIABasicViewModel
    {
        public VALVARIAPimsAssayBranchExcelViewModel(IUnityContainer container)
        {
            UnityContainer = container;
            Type = "VALVARIAPimsAssayBranchExcelViewModel";
        }

        public PIMSAssayExcelFileData Data { get; private set; }

        /// <summary>
        /// The node is named "workbook[sheet]".
        /// </summary>
        public override void SetDataObject(object data)
        {
            Data = data as PIMSAssayExcelFileData;
            if (Data != null)
            {
                Name = Data.WorkbookName + "[" + Data.WorksheetName + "]";
            }
        }

        public override object GetDataObject()
        {
            return Data;
        }

        /// <summary>
        /// A sheet PIMS does not use is suppressed.
        /// </summary>
        public bool IsSuppressed
        {
            get { return !Data.IsEnabled; }
        }

        /// <summary>
        /// The workbook exists and holds the sheet. A workbook that cannot be read, e.g. because
        /// another program holds it, is taken to hold it.
        /// </summary>
        public bool IsExcelFileAndSheetExisted
        {
            get
            {
                string path = Data.GerExcelFilePath(UnityContainer.Resolve<IValvariaOptions>().PimsModelPath);
                if (!File.Exists(path))
                {
                    return false;
                }
                try
                {
                    return Workbook.Load(path).Worksheets.Any(x => string.Equals(x.Name, Data.WorksheetName));
                }
                catch (IOException)
                {
                    return true;
                }
            }
        }

        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig
                {
                    MainFactoryKey = VALVARIAPimsAssayBranchExcelScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject { ViewModel = this },
                    NodeDisplayText = Name
                };
            }
            set
            {
            }
        }
    }
}
