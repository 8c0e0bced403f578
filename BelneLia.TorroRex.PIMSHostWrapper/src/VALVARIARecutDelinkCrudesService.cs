/*
 * Drives the re-cut write-back and PIMS data loading for an injected re-cut view model. Progress
 * goes to the shared progress window, and notices appear in a modal message box. Assay write-back
 * saves the view model's data, asks the PIMS service proxy to update assays, and then polls a
 * static callback flag until the proxy reports ready. Loading PIMS data takes one of two routes:
 * it restores tables stored as JSON in the current case into the proxy, or it runs a one-time
 * refresh guarded by a named servicer's flags. Several entry points call back into the view model
 * instead of this object, so the actual order of steps depends on the view model's methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using PSCAssayContract;
using PSCCase;
using Application = System.Windows.Application;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIARecutDelinkCrudesService : IValvariaRecutUpdatePIMSTableService
    {
        public VALVARIAReCutViewModel ViewModel { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        public IUnityContainer UnityContainer { get; set; }

        public IValvariaOptions ValvariaOptions
        {
            get { return UnityContainer.Resolve<IValvariaOptions>(); }
        }

        /// <summary>
        /// Holds the last case read by ValvariaCase; it is overwritten on every get in which a
        /// document is resolved.
        /// </summary>
        private IValvariaCase _valvariaCase;

        /// <summary>
        /// Reads the current case from the container's document on every access. If there is none,
        /// it asks the document to create one, passing an empty string, and reads again only if
        /// creation returned true. When the container yields no document, the case stored by the
        /// previous access is returned, which is null before any successful read.
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                var valvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                if (valvariaDocument != null)
                {
                    _valvariaCase = valvariaDocument.GetCurrentCase();
                    if (_valvariaCase == null)
                    {
                        if (valvariaDocument.CreateNewCase(string.Empty))
                        {
                            _valvariaCase = valvariaDocument.GetCurrentCase();
                        }
                    }
                }

                return _valvariaCase;
            }
        }
        /// <summary>
        /// In this service, preview calculation only makes sure PIMS data is loaded, through the
        /// view model's WaitForPimsDataRefreshed.
        /// </summary>
        public void CalculatePreviewResults()
        {
            ViewModel.WaitForPimsDataRefreshed();
        }

        /// <summary>
        /// Runs the write-back in a fixed order, setting the progress window text before each step:
        /// assays, buys, crude distillation, messages, and finally the PIMS assay update. It blocks
        /// the calling thread until the proxy reports ready, then holds the final text for two
        /// seconds before returning.
        /// </summary>
        public void UpdateAssaysOnlyInWorkThread()
        {
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressWindow_WriteBackAssay);
            ViewModel.SaveAssayX();
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressWindow_WriteBackBuy);
            ViewModel.SaveBuy();
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressWindow_WriteBackCrdDistl);
            ViewModel.SaveCrdDistl();
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressWindow_WriteBackMapping);
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressWindow_WriteBackMessage);
            ViewModel.SaveMessage();

            var message = VALVARIABasicScreensResource.ProgressWindow_UpdatePimsTable;
            VALVARIALogHelper.AddLog("Start - Proxy.UpdateAssays");
            VALVARIAProgressWindowHelp.RefreshProgress(message);
            // With no proxy the PIMS update is skipped, but the log lines and finishing progress
            // text still run, so the caller sees the same finished text either way.
            if (AFAMPIMSServiceProxy.Proxy != null)
            {
                AFAMPIMSServiceProxy.Proxy.UpdateAssays();

                // Polls every 100 ms, pumping Windows Forms messages in between; the loop ends
                // only when the callback sets isReadyAssayManager.
                while (!AFAMPIMSServiceProxy.CallBack.isReadyAssayManager)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
                // Clearing the shared flag makes the next UpdateAssays call wait for its own
                // callback rather than pass straight through on the old true value.
                AFAMPIMSServiceProxy.CallBack.isReadyAssayManager = false;
            }

            VALVARIALogHelper.AddLog("Finished - Proxy.UpdateAssays");
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressWindow_WriteBackCase);
            VALVARIAProgressWindowHelp.RefreshProgress(string.Format("{0} {1}",
                VALVARIABasicScreensResource.MessageRecutUpdateAssays,
                VALVARIABasicScreensResource.ProgressWindow_Finished));
            Thread.Sleep(2000);
        }

        /// <summary>
        /// Shows the prompt text formatted with the parent's name, then performs the write-back
        /// directly on this service rather than through the view model.
        /// </summary>
        public void UpdateAssaysOnly()
        {
            #region delink

            VALVARIAProgressWindowHelp.RefreshProgress(string.Format(VALVARIABasicScreensResource.ProgressWindow_WriteBackPromptText, ViewModel.Parent.Name));

            #endregion

            UpdateAssaysOnlyInWorkThread();
        }

        /// <summary>
        /// Runs the view model's deactivate update before its add update.
        /// </summary>
        public void UpdateActionOnAssaysUpdated()
        {
            ViewModel.UpdateActionForDeactive();
            ViewModel.UpdateActionForAdd();
        }

        /// <summary>
        /// Publishes the update event with false, then calls the view model's UpdateAssaysOnly and
        /// UpdateActionOnAssaysUpdated in that order.
        /// </summary>
        public void UpdateAssays()
        {
            ViewModel.PublishUpdateAssaysForSceEvent(false);
            ViewModel.UpdateAssaysOnly();
            ViewModel.UpdateActionOnAssaysUpdated();
        }

        /// <summary>
        /// When the proxy reports PIMS data retrieved, restores the proxy's tables from JSON
        /// strings stored in the current case under fixed keys; otherwise it triggers a refresh at
        /// most once per servicer.
        /// </summary>
        public void WaitForPimsDataRefreshed()
        {
            if (AFAMPIMSServiceProxy.IsPIMSDataRetrieved())
            {
                // A missing case or table set returns early and leaves the proxy untouched.
                if (ValvariaCase == null)
                    return;

                IValvariaPIMSTables pimsTables = ValvariaCase.PIMSTables;
                if (pimsTables == null)
                    return;

                var assayExcelFiles = VALVARIAUtility.DeserializeJsonStringToObject<AssayExcelFiles>(pimsTables.GetPIMSDataJson("AssayExcelFiles"));
                var assayLibraryInfoList = VALVARIAUtility.DeserializeJsonStringToObject<IEnumerable<EntityBase>>(pimsTables.GetPIMSDataJson("AssayLibraryInfoList"));
                var pimsAssays = VALVARIAUtility.DeserializeJsonStringToObject<Assays>(pimsTables.GetPIMSDataJson("PimsAssays"));
                Supplies supplies = VALVARIAUtility.DeserializeJsonStringToObject<Supplies>(pimsTables.GetPIMSDataJson("Supplies"));
                DistillationUnits distillationUnits = VALVARIAUtility.DeserializeJsonStringToObject<DistillationUnits>(pimsTables.GetPIMSDataJson("DistillationUnits"));

                AFAMPIMSServiceProxy.SetPimsAssays(pimsAssays);
                AFAMPIMSServiceProxy.SetAssayExcelFiles(assayExcelFiles);
                AFAMPIMSServiceProxy.SetAssayLibraryInfoList(assayLibraryInfoList);
                AFAMPIMSServiceProxy.SetSuppies(supplies);
                AFAMPIMSServiceProxy.SetDistillationUnits(distillationUnits);

                // SCE cases are optional: cases are pushed to the proxy only when that JSON is
                // non-empty. Periods are checked only inside that branch, so stored periods
                // without cases are ignored.
                string scePimsCase = pimsTables.GetPIMSDataJson("SCECases");
                if (!string.IsNullOrEmpty(scePimsCase))
                {
                    Cases cases = VALVARIAUtility.DeserializeJsonStringToObject<Cases>(scePimsCase);
                    AFAMPIMSServiceProxy.Proxy.SetCases(cases);

                    if (!string.IsNullOrEmpty(pimsTables.GetPIMSDataJson("SCEPeriods")))
                    {
                        Periods periods = VALVARIAUtility.DeserializeJsonStringToObject<Periods>(pimsTables.GetPIMSDataJson("SCEPeriods"));
                        AFAMPIMSServiceProxy.Proxy.SetPeriods(periods);
                    }
                }
            }
            else
            {
                // The servicer is resolved by its registered name, VALVARIAPimsServicer.
                var pimsServicer = UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
                // The refresh runs only when the servicer has neither retrieved nor refreshed
                // data. Setting IsDataRefreshed afterwards makes later calls skip this block.
                if (!pimsServicer.IsDataRetrieved && !pimsServicer.IsDataRefreshed)
                {
                    VALVARIAProgressWindowHelp.RefreshProgress(VALVARIAPimsWrapperResource.TextPleaseWaitWhilePIMSInitializesData);
                    ViewModel.WaitForPimsDataRefreshedInWorkThread();

                    pimsServicer.IsDataRefreshed = true;
                }
            }
        }

        /// <summary>
        /// Asks the proxy to reload its data on the calling thread.
        /// </summary>
        public void WaitForPimsDataRefreshedInWorkThread()
        {
            AFAMPIMSServiceProxy.RefreshData();
        }

        /// <summary>
        /// Warns only when some crude tags are being processed and cut points changed. Tags read
        /// from PIMS that are not in ProcessUpdateCrudeTags are the ones reported as not updated;
        /// for example, PIMS tags A, B, C with B processed reports A and C.
        /// </summary>
        public void PromptNotUpdateCutPointsForExcludeUpdate()
        {
            if (ViewModel.ProcessUpdateCrudeTags.Count != 0 && ViewModel.IsCutPointChange())
            {
                var cachedTagsList =
                    ViewModel.CrudeTagsFromPIMS.Where(tag => !ViewModel.ProcessUpdateCrudeTags.Contains(tag));

                if (cachedTagsList != null && cachedTagsList.Count() != 0)
                {
                    StringBuilder cachedTags = ViewModel.GetNotUpdatePimsCrudeTags(cachedTagsList);
                    StringBuilder updatedTags = ViewModel.GetUpdatePimsCrudesTags();
                    // The not-updated tags fill the first placeholder of the message and the
                    // updated tags the second, shown in an information box with one OK button over
                    // the main window.
                    VALVARIAMessageBoxWindow.Show(Application.Current.MainWindow,
                                                      string.Format(
                                                          VALVARIABasicScreensResource.MessageCutPointsNotUpdated,
                                                          cachedTags, updatedTags),
                                                      VALVARIAShellResource.Shell_ProductName,
                                                      VALVARIAMessageBoxWindowButton.OK,
                                                      VALVARIAMessageBoxWindowImage.Information, false, 1,
                                                      "TorroRex.chm", -1);
                }
            }
        }
    }
}
