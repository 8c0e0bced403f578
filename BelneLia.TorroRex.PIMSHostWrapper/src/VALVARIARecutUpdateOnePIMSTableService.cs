/*
 * Drives the recut workflow for a single PIMS table: it builds preview results, writes assays back
 * to PIMS behind a progress window, and makes sure PIMS data is loaded first. Most of the work is
 * handed to the ViewModel. The service itself resolves the current case and options from
 * UnityContainer and announces changes through EventAggregator. Long tasks follow one pattern:
 * initialize VALVARIAProgressWindowHelp, start a worker method, show the window, and let the
 * worker close it. ViewModel, EventAggregator and UnityContainer are used without null checks, so
 * they must be assigned before any method is called.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using PSCAssayContract;
using PSCCase;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIARecutUpdateOnePIMSTableService : IValvariaRecutUpdatePIMSTableService
    {
        /// <summary>
        /// Holds the case from the last read of ValvariaCase and is overwritten on every such read.
        /// </summary>
        private IValvariaCase _valvariaCase;

        public VALVARIAReCutViewModel ViewModel
        {
            get;
            set;
        }
        public IEventAggregator EventAggregator
        {
            get;
            set;
        }
        public IUnityContainer UnityContainer
        {
            get;
            set;
        }
        /// <summary>
        /// Resolved from the container on each read rather than cached.
        /// </summary>
        public IValvariaOptions ValvariaOptions
        {
            get
            {
                return UnityContainer.Resolve<IValvariaOptions>();
            }
        }

        /// <summary>
        /// Reads the current case through IValvariaDocument on every access. When there is none, it
        /// asks the document to create one with an empty name and reads again. If the document
        /// itself resolves to null, the value cached by an earlier read is returned, which is null
        /// on a first read.
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                var doc = UnityContainer.Resolve<IValvariaDocument>();
                if(doc != null)
                {
                    _valvariaCase = doc.GetCurrentCase();
                    if (_valvariaCase == null)
                    {
                        if (doc.CreateNewCase(string.Empty))
                        {
                            _valvariaCase = doc.GetCurrentCase();
                        }
                    }
                }
             
                return _valvariaCase;
            }
        }
        /// <summary>
        /// Call this method to calcuate the preview results when needed.
        /// </summary>
        public void CalculatePreviewResults()
        {
            // The calculated path runs only when the recut list has entries and the view model
            // reports that a recut is needed; otherwise only the uncalculated rebuild below may
            // run.
            if (ViewModel.RecutList != null && ViewModel.RecutList.Count != 0 && ViewModel.IsNeedRecut())
            {
                // PIMS data must be available before preview results are built, so the wait comes
                // first.
                ViewModel.WaitForPimsDataRefreshed();

                List<IValvariaAssay> notSuccessfulAssays = ViewModel.GetNotSuccessfulAssays();
                // Any assay that did not succeed stops the preview: the user is shown the assay
                // names and nothing is rebuilt.
                if (notSuccessfulAssays.Count() != 0)
                {
                    string sNotSuccessfulAssayNames = ViewModel.GetNotSuccessfulAssayNames(notSuccessfulAssays);
                    System.Windows.MessageBox.Show(string.Format(VALVARIABasicScreensResource.TextReCharacterize, sNotSuccessfulAssayNames),
                                   VALVARIAShellResource.Shell_ProductName,
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Exclamation);
                    return;
                }

                if (ViewModel.ValvariaTemplate == null)
                    return;

                //refresh recut's preview page's data
                IValvariaViewModel node = ViewModel.GetChildByType("VALVARIAReCutPreviewViewModel");
                if (node != null)
                    node.RunCommand("BuildBindingDataPreviewAndSetTable", null);

                //update preview grid state under change tabs/branches cases
                VALVARIAPimsHandleCurrentBranchRecutListEventArgs e =
                    new VALVARIAPimsHandleCurrentBranchRecutListEventArgs();
                // The event carries EditAssay and the branch named in the options, so subscribers
                // can tell which branch's recut list changed.
                e.HandleType = VALVARIAPimsRecutListEditType.EditAssay;
                e.CurrentBranchName = ValvariaOptions.CurrentPimsBranch;
                EventAggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Publish(e);

                return;
            }

            // Without a calculated recut, a pending request to rebuild the preview is served once,
            // and the flag is then cleared so later calls skip it.
            if (ViewModel.RecutOnDemandConfig.IsRebuildWithoutCalcNeeded)
            {
                IValvariaViewModel node = ViewModel.GetChildByType("VALVARIAReCutPreviewViewModel");
                if (node != null)
                    node.RunCommand("BuildPreviewWithoutCalculating", null);

                ViewModel.RecutOnDemandConfig.IsRebuildWithoutCalcNeeded = false;
            }
        }

        /// <summary>
        /// Runs on the progress window's worker thread and reports eight positions, matching the
        /// total set in UpdateAssaysOnly. Each step updates the window text and position before the
        /// matching ViewModel save.
        /// </summary>
        public void UpdateAssaysOnlyInWorkThread()
        {
            string sText;
            int progressRaletive;

            sText = VALVARIABasicScreensResource.ProgressWindow_WriteBackAssay;
            progressRaletive = 1;
            VALVARIAProgressWindowHelp.RefreshProgress(sText, progressRaletive);

            ViewModel.SaveAssayX();

            sText = VALVARIABasicScreensResource.ProgressWindow_WriteBackBuy;
            progressRaletive = 2;
            VALVARIAProgressWindowHelp.RefreshProgress(sText, progressRaletive);

            ViewModel.SaveBuy();

            sText = VALVARIABasicScreensResource.ProgressWindow_WriteBackCrdDistl;
            progressRaletive = 3;
            VALVARIAProgressWindowHelp.RefreshProgress(sText, progressRaletive);

            ViewModel.SaveCrdDistl();

            sText = VALVARIABasicScreensResource.ProgressWindow_WriteBackMapping;
            progressRaletive = 4;
            VALVARIAProgressWindowHelp.RefreshProgress(sText, progressRaletive);

            sText = VALVARIABasicScreensResource.ProgressWindow_WriteBackMessage;
            progressRaletive = 5;
            VALVARIAProgressWindowHelp.RefreshProgress(sText, progressRaletive);

            ViewModel.SaveMessage();

            string sText2 = VALVARIABasicScreensResource.ProgressWindow_UpdatePimsTable;
            progressRaletive = 6;
            VALVARIALogHelper.AddLog("Start - Proxy.UpdateAssays");
            VALVARIAProgressWindowHelp.RefreshProgress(sText2, progressRaletive);

             // When the proxy exists, UpdateAssays is awaited by polling the callback's
             // isReadyAssayManager flag every 100 ms while pumping Windows Forms messages. The
             // flag is reset afterwards so the next update waits for a new signal. With no proxy,
             // this step is skipped and the progress still advances.
             if (AFAMPIMSServiceProxy.Proxy != null)
             {
                AFAMPIMSServiceProxy.Proxy.UpdateAssays();
                while (!AFAMPIMSServiceProxy.CallBack.isReadyAssayManager)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
                AFAMPIMSServiceProxy.CallBack.isReadyAssayManager = false;
             }
            VALVARIALogHelper.AddLog("Finished - Proxy.UpdateAssays");

            string sText3 = VALVARIABasicScreensResource.ProgressWindow_WriteBackCase;
            progressRaletive = 7;
            VALVARIAProgressWindowHelp.RefreshProgress(sText3, progressRaletive);

            string finishText = string.Format("{0} {1}", VALVARIABasicScreensResource.MessageRecutUpdateAssays, VALVARIABasicScreensResource.ProgressWindow_Finished);

            progressRaletive = 8;
            VALVARIAProgressWindowHelp.RefreshProgress(finishText, progressRaletive);
            // The finished message stays visible for two seconds before the window closes.
            Thread.Sleep(2000);

            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }
        /// <summary>
        /// Sets up a progress window with eight steps and a title formatted with the parent view
        /// model's name. It then hands UpdateAssaysOnlyInWorkThread to the worker thread before
        /// showing the window, and the worker closes the window at the end.
        /// </summary>
        public void UpdateAssaysOnly()
        {
            string sText;
            int nTotalSteps;
            sText = VALVARIABasicScreensResource.ProgressWindow_WriteBackPromptText;

            nTotalSteps = 8;
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(string.Format(sText, ViewModel.Parent.Name), nTotalSteps);
            VALVARIAProgressWindowHelp.StartWorkThread(UpdateAssaysOnlyInWorkThread);
            VALVARIAProgressWindowHelp.ShowProgressWindow();

            return;
        }
        /// <summary>
        /// Deactivation actions are refreshed before add actions, and the setup child rebuilds its
        /// data if present.
        /// </summary>
        public void UpdateActionOnAssaysUpdated()
        {
            ViewModel.UpdateActionForDeactive();
            ViewModel.UpdateActionForAdd();
            IValvariaViewModel node = ViewModel.GetChildByType("VALVARIAReCutSetupViewModel");
            if (node != null)
                node.BuildData();
        }
        /// <summary>
        /// Steps run in this order: the update-assays event is published, the write-back runs,
        /// micro-cut branches resync their cut points, actions are refreshed, and only then is the
        /// property map rebuild requested.
        /// </summary>
        public void UpdateAssays()
        {
            ViewModel.PublishUpdateAssaysForSceEvent(false);
            ViewModel.UpdateAssaysOnly();
            if(ViewModel.IsMicroCutBranch)
                ViewModel.SyncCutPointsOfMicroCut();
            ViewModel.UpdateActionOnAssaysUpdated();
            ViewModel.PublishBuildPropertyMapEvent();
        }
        /// <summary>
        /// If PIMS data was already retrieved, the JSON stored in the case's PIMS tables is
        /// deserialized and pushed into the proxy. This restores its assays, Excel files, library
        /// list, supplies and distillation units without a refresh. Otherwise a one-time refresh
        /// runs behind a progress window.
        /// </summary>
        public void WaitForPimsDataRefreshed()
        {
   
            if (AFAMPIMSServiceProxy.IsPIMSDataRetrieved())
            {
                if (ValvariaCase == null)
                    return;
                IValvariaPIMSTables pimsTables = ValvariaCase.PIMSTables;
                if (pimsTables == null)
                    return;
                AssayExcelFiles _valvariaAssayExcelFiles = VALVARIAUtility.DeserializeJsonStringToObject<AssayExcelFiles>(pimsTables.GetPIMSDataJson("AssayExcelFiles"));
                IEnumerable<EntityBase> _valvariaAssayLibraryList = VALVARIAUtility.DeserializeJsonStringToObject<IEnumerable<EntityBase>>(pimsTables.GetPIMSDataJson("AssayLibraryInfoList"));
                Assays _valvariaAssays = VALVARIAUtility.DeserializeJsonStringToObject<Assays>(pimsTables.GetPIMSDataJson("PimsAssays"));
                Supplies _supplies = VALVARIAUtility.DeserializeJsonStringToObject<Supplies>(pimsTables.GetPIMSDataJson("Supplies"));

                DistillationUnits _distillationUnits = VALVARIAUtility.DeserializeJsonStringToObject<DistillationUnits>(pimsTables.GetPIMSDataJson("DistillationUnits"));

                AFAMPIMSServiceProxy.SetPimsAssays(_valvariaAssays);
                AFAMPIMSServiceProxy.SetAssayExcelFiles(_valvariaAssayExcelFiles);
                AFAMPIMSServiceProxy.SetAssayLibraryInfoList(_valvariaAssayLibraryList);
                AFAMPIMSServiceProxy.SetSuppies(_supplies);

                AFAMPIMSServiceProxy.SetDistillationUnits(_distillationUnits);

                // SCE cases are restored only when stored, and periods only when both cases and
                // periods are stored; empty entries leave the proxy's current values untouched.
                string sceCases = pimsTables.GetPIMSDataJson("SCECases");
                if (!string.IsNullOrEmpty(sceCases))
                {
                    Cases cases = VALVARIAUtility.DeserializeJsonStringToObject<Cases>(sceCases);
                    AFAMPIMSServiceProxy.Proxy.SetCases(cases);

                    if (!string.IsNullOrEmpty(pimsTables.GetPIMSDataJson("SCEPeriods")))
                    {
                        Periods _periods = VALVARIAUtility.DeserializeJsonStringToObject<Periods>(pimsTables.GetPIMSDataJson("SCEPeriods"));
                        AFAMPIMSServiceProxy.Proxy.SetPeriods(_periods);
                    }
                }
            }
            else 
            {
                // The servicer is resolved by its registered name. The refresh starts only when
                // data has been neither retrieved nor refreshed, and IsDataRefreshed is set
                // afterwards so later calls do not start it again.
                IValvariaPimsServicer pimsServicer = UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
                if (!pimsServicer.IsDataRetrieved && !pimsServicer.IsDataRefreshed)
                {
                    VALVARIAProgressWindowHelp.Initialize(null);
                    VALVARIAProgressWindowHelp.InitializeProgressWindow(VALVARIAPimsWrapperResource.TextPleaseWaitWhilePIMSInitializesData);
                    VALVARIAProgressWindowHelp.StartWorkThread(ViewModel.WaitForPimsDataRefreshedInWorkThread);
                    VALVARIAProgressWindowHelp.ShowProgressWindow();

                    pimsServicer.IsDataRefreshed = true;
                }
            }
        }
        /// <summary>
        /// Worker for the refresh above; it closes the progress window once RefreshData returns.
        /// </summary>
        public void WaitForPimsDataRefreshedInWorkThread()
        {
            AFAMPIMSServiceProxy.RefreshData();
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }
        /// <summary>
        /// Warns when cut points changed but some crudes coming from PIMS were left out of the
        /// update. Example: with PIMS tags A, B and C and only A processed, B and C are listed as
        /// not updated and A as updated. Nothing is shown when no crudes were processed, when cut
        /// points did not change, or when every PIMS tag was processed.
        /// </summary>
        public void PromptNotUpdateCutPointsForExcludeUpdate()
        {
            if (ViewModel.ProcessUpdateCrudeTags.Count == 0 || !ViewModel.IsCutPointChange())
            {
                return;
            }
            IEnumerable<string> notUpdatePIMSCrudesTags = ViewModel.CrudeTagsFromPIMS.Where(tag => !ViewModel.ProcessUpdateCrudeTags.Contains(tag));
            if (notUpdatePIMSCrudesTags == null || notUpdatePIMSCrudesTags.Count() == 0)
            {
                return;
            }

            StringBuilder sBNotUpdateCrudeTags = ViewModel.GetNotUpdatePimsCrudeTags(notUpdatePIMSCrudesTags);
            StringBuilder sBUpdateCrudesTags = ViewModel.GetUpdatePimsCrudesTags();
            VALVARIAMessageBoxWindow.Show(System.Windows.Application.Current.MainWindow,
                string.Format(VALVARIABasicScreensResource.MessageCutPointsNotUpdated, sBNotUpdateCrudeTags, sBUpdateCrudesTags),
                VALVARIAShellResource.Shell_ProductName,
                VALVARIAMessageBoxWindowButton.OK,
                VALVARIAMessageBoxWindowImage.Information,
                false,
                1,
                "TorroRex.chm",
                -1);

        }
    }
}
