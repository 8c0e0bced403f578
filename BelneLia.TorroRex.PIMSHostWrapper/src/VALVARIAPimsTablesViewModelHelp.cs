/*
 * Builds a servicer command named IntializePimsDataByFile from the current document, its current
 * case and five JSON file names, and runs it through the servicer resolved by name from the
 * injected container.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;
using System.Diagnostics;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsTablesViewModelHelp
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// The Conditional attribute removes calls to this method from builds without DEBUG
        /// defined, but the method body still compiles.
        /// </summary>
        [Conditional("DEBUG")]
        public void TestFillPimsData()
        {
            // If the Dependency property was never injected, the method returns without doing
            // anything.
            if (UnityContainer == null)
                return;
            var servicer = UnityContainer.Resolve<IValvariaServicer>("VALVARIAServicer");
            var cmd = new VALVARIAServicerCommand();
            cmd.Name = "IntializePimsDataByFile";
            cmd.Input.AddParameter(UnityContainer.Resolve<IValvariaDocument>());
            cmd.Input.AddParameter(UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase());
            cmd.Input.AddParameter("MyAssayExcelFiles.json");
            cmd.Input.AddParameter("MyAssayLibraryInfoList.json");
            cmd.Input.AddParameter("MyPimsAssays.json");
            cmd.Input.AddParameter("MySupplies.json");
            cmd.Input.AddParameter("MyDistillationUnits.json");           
            servicer.RunCommand(cmd);
        }
    }
}
