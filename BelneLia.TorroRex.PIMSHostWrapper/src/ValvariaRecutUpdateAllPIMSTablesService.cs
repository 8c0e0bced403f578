/*
 * Drives the re-cut workflow of an injected view model. It checks which assays need re-cutting,
 * writes assay data back and pushes it to the PIMS service proxy, and restores or refreshes PIMS
 * data. Progress, errors and next-step requests all go through the view model's SendMessage and
 * SendOperation, and several steps end by sending a named NextStep operation. Most entry points
 * call back into the view model, for example UpdateAssays calls ViewModel.UpdateAssaysOnly, so the
 * real sequence depends on the view model's methods. Assay updates block until a static callback
 * flag on the proxy reports ready.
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
    public class VALVARIARecutUpdateAllPIMSTablesService : IValvariaRecutUpdatePIMSTableService
    {
        public VALVARIAReCutViewModel ViewModel { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Resolved from the container on every access rather than stored.
        /// </summary>
        public IValvariaOptions ValvariaOptions
        {
            get { return UnityContainer.Resolve<IValvariaOptions>(); }
        }

        private IValvariaCase _valvariaCase;

        /// <summary>
        /// Same lookup as a read of the current case: if the document has none, it creates one with
        /// an empty string and re-reads only on success. With no document resolved, the previously
        /// stored case is returned.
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
        /// Chooses between two paths. If the recut list has entries and the view model reports that
        /// a recut is needed, it sends an in-progress status and then either raises a branch error
        /// or builds the preview and publishes the next step. Otherwise it reinitializes data on a
        /// worker thread and waits for it.
        /// </summary>
        public void CalculatePreviewResults()
        {
            if (ViewModel.RecutList != null && ViewModel.RecutList.Count != 0 && ViewModel.IsNeedRecut())
            {
                ViewModel.SendMessage(VALVARIAPimsWrapperResource.TextCuttingInProgress, string.Empty, OperationType.UpdateBranchStatus);
                // Any assay that was not successful stops this step: the names are sent as a
                // BranchError and no next step is published.
                var assayList = ViewModel.GetNotSuccessfulAssays();
                if (assayList.Count() != 0)
                {
                    var msg = ViewModel.GetNotSuccessfulAssayNames(assayList);
                    ViewModel.SendOperation(string.Format(VALVARIABasicScreensResource.TextReCharacterize, msg), OperationType.BranchError);
                }
                else
                {
                    // Without a template the method returns after the in-progress status, sending
                    // neither an error nor a next step.
                    if (ViewModel.ValvariaTemplate == null)
                        return;
                    // The preview child is looked up by type name. If it is absent, the preview
                    // table is not rebuilt, but the next-step event is still published.
                    var previewVM = ViewModel.GetChildByType("VALVARIAReCutPreviewViewModel");
                    if(previewVM != null)
                        previewVM.RunCommand("BuildBindingDataPreviewAndSetTable", null);
                    // The event carries the current PIMS branch from options, so subscribers act
                    // on that branch.
                    var eventArgs = new VALVARIAPimsHandleCurrentBranchRecutListEventArgs();
                    eventArgs.HandleType = VALVARIAPimsRecutListEditType.PublishNextStep;
                    eventArgs.CurrentBranchName = ValvariaOptions.CurrentPimsBranch;
                    EventAggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Publish(eventArgs);
                }
            }
            else
            {
                // Both branches run the same worker; the rebuild-without-calculation flag only
                // adds a NextStep operation sent before the worker starts.
                if (ViewModel.RecutOnDemandConfig.IsRebuildWithoutCalcNeeded)
                {
                    ViewModel.SendOperation("BuildPreviewWithoutCalculating", OperationType.NextStep);

                    // The worker copies the caller's UI and formatting cultures, so its resource
                    // lookups and number formatting match the caller's. As a background thread it
                    // does not keep the process alive on exit.
                    Thread tr = new Thread(ViewModel.UpdateAssaysForAMAndReinitializePscData)
                        {
                            IsBackground = true,
                            CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
                            CurrentCulture = Thread.CurrentThread.CurrentCulture
                        };
                    tr.Start();
                    // Join blocks until the worker ends, so the method returns only after
                    // reinitialization has finished.
                    tr.Join();
                }
                else
                {
                    Thread tr = new Thread(ViewModel.UpdateAssaysForAMAndReinitializePscData)
                        {
                            IsBackground = true,
                            CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
                            CurrentCulture = Thread.CurrentThread.CurrentCulture
                        };
                    tr.Start();
                    tr.Join();
                }
            }
        }

        /// <summary>
        /// Performs the ordered write-back: assays, buys, crude distillation, messages, then the
        /// PIMS assay update, each announced through SendMessage. It blocks until the proxy
        /// callback reports ready and then waits a further two seconds after the final message.
        /// </summary>
        public void UpdateAssaysOnlyInWorkThread()
        {
            var message = VALVARIABasicScreensResource.ProgressWindow_WriteBackAssay;
            ViewModel.SendMessage(message);
            ViewModel.SaveAssayX();
            message = VALVARIABasicScreensResource.ProgressWindow_WriteBackBuy;
            ViewModel.SendMessage(message);
            ViewModel.SaveBuy();
            message = VALVARIABasicScreensResource.ProgressWindow_WriteBackCrdDistl;
            ViewModel.SendMessage(message);
            ViewModel.SaveCrdDistl();
            message = VALVARIABasicScreensResource.ProgressWindow_WriteBackMapping;
            ViewModel.SendMessage(message);
            message = VALVARIABasicScreensResource.ProgressWindow_WriteBackMessage;
            ViewModel.SendMessage(message);
            ViewModel.SaveMessage();

            message = VALVARIABasicScreensResource.ProgressWindow_UpdatePimsTable;
            VALVARIALogHelper.AddLog("Start - Proxy.UpdateAssays");
            ViewModel.SendMessage(message);
            // With no proxy the PIMS update is skipped, while the log lines and finishing messages
            // still go out.
            if (AFAMPIMSServiceProxy.Proxy != null)
            {
                AFAMPIMSServiceProxy.Proxy.UpdateAssays();

                // Polls in 100 ms steps, pumping Windows Forms messages, until the callback sets
                // isReadyAssayManager.
                while (!AFAMPIMSServiceProxy.CallBack.isReadyAssayManager)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
                // Resetting the shared flag makes the next call wait for its own callback instead
                // of seeing the old true value.
                AFAMPIMSServiceProxy.CallBack.isReadyAssayManager = false;
            }
            VALVARIALogHelper.AddLog("Finished - Proxy.UpdateAssays");
            message = VALVARIABasicScreensResource.ProgressWindow_WriteBackCase;
            ViewModel.SendMessage(message);
            message = string.Format("{0} {1}",
                VALVARIABasicScreensResource.MessageRecutUpdateAssays,
                VALVARIABasicScreensResource.ProgressWindow_Finished);
            ViewModel.SendMessage(message);
            Thread.Sleep(2000);
        }

        /// <summary>
        /// Sends the prompt formatted with the parent's name, then hands the write-back to the view
        /// model's UpdateAssaysOnlyInWorkThread.
        /// </summary>
        public void UpdateAssaysOnly()
        {
            #region delink

            var message = VALVARIABasicScreensResource.ProgressWindow_WriteBackPromptText;
            ViewModel.SendMessage(string.Format(message, ViewModel.Parent.Name));

            #endregion

            ViewModel.UpdateAssaysOnlyInWorkThread();
        }

        public void UpdateActionOnAssaysUpdated()
        {
            ViewModel.UpdateActionForDeactive();
            ViewModel.UpdateActionForAdd();
            // After the deactivate and add updates, requests BuildDataForSetup as the next step.
            ViewModel.SendOperation("BuildDataForSetup", OperationType.NextStep);
        }

        public void UpdateAssays()
        {
            ViewModel.PublishUpdateAssaysForSceEvent(false);
            ViewModel.UpdateAssaysOnly();
            ViewModel.UpdateActionOnAssaysUpdated();
            // Sent last, after the actions are updated, to request PublishBuildPropertyMapEvent as
            // the next step.
            ViewModel.SendOperation("PublishBuildPropertyMapEvent", OperationType.NextStep);
        }

        /// <summary>
        /// If the proxy already has PIMS data, copies the tables stored as JSON in the current case
        /// into the proxy. Otherwise it performs a refresh guarded by the named servicer's flags.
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

                // Cases are pushed only when their JSON is non-empty, and periods only inside that
                // branch.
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
                var pimsServicer = UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
                // The refresh runs only while the servicer has neither retrieved nor refreshed
                // data.
                if (!pimsServicer.IsDataRetrieved && !pimsServicer.IsDataRefreshed)
                {
                    ViewModel.SendMessage(VALVARIAPimsWrapperResource.TextPleaseWaitWhilePIMSInitializesData);
                    ViewModel.WaitForPimsDataRefreshedInWorkThread();
                    // This proxy refresh follows the view model's own call and runs on the calling
                    // thread, so the method returns only after it completes.
                    AFAMPIMSServiceProxy.RefreshData();

                    // Marks the refresh as done, so later calls with the same servicer skip this
                    // block.
                    pimsServicer.IsDataRefreshed = true;
                }
            }
        }

        public void WaitForPimsDataRefreshedInWorkThread()
        {
            AFAMPIMSServiceProxy.RefreshData();
        }

        /// <summary>
        /// When crude tags are being processed and cut points changed, reports the tags left
        /// unchanged through a branch status message rather than a dialog.
        /// </summary>
        public void PromptNotUpdateCutPointsForExcludeUpdate()
        {
            if (ViewModel.ProcessUpdateCrudeTags.Count != 0 && ViewModel.IsCutPointChange())
            {
                // A lazy filter of PIMS tags that are not being processed; Count and
                // GetNotUpdatePimsCrudeTags each evaluate it again. For example, PIMS tags X and Y
                // with Y processed leaves only X.
                var cachedTagsList =
                    ViewModel.CrudeTagsFromPIMS.Where(tag => !ViewModel.ProcessUpdateCrudeTags.Contains(tag));

                if (cachedTagsList != null && cachedTagsList.Count() != 0)
                {
                    StringBuilder cachedTags = ViewModel.GetNotUpdatePimsCrudeTags(cachedTagsList);
                    StringBuilder updatedTags = ViewModel.GetUpdatePimsCrudesTags();
                    // The not-updated tags fill the first placeholder and the updated tags the
                    // second; the empty string and UpdateBranchStatus are passed to the view model
                    // as they are.
                    ViewModel.SendMessage(string.Format(VALVARIABasicScreensResource.MessageCutPointsNotUpdated, cachedTags,
                                                       updatedTags), string.Empty, OperationType.UpdateBranchStatus);
                }
            }
        }
    }
}
