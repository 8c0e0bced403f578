/*
 * Drives the PIMS table update for one recut branch and keeps the branch's enabled state, status
 * messages and recut-needed flags in step with that update. In automation mode the update saves
 * the case, calculates preview results and may update assays; otherwise it only rebuilds the assay
 * Excel files. Progress and errors go out as VALVARIAUpdateAllPIMSTablesEvent messages, mostly
 * tagged with the parent branch name. The delinked-crude flow depends on call order:
 * SaveSettingForDelinkedCrudes stores the other crudes' settings in _setupList and sets them to
 * DoNotUpdate, and SetLinkedCrudesBackForEngine restores them from that list. Validity is gathered
 * from child view models through RunCommand and from other modules through published events.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel, IItemFilter, IValvariaRecutSaveFormat, IValvariaRecutGeneratePreviewResults,
        IValvariaPlotData, IValvariaPlotsForRecut, IValvariaPlotForTargetAssays, IValvariaSaveRecutMappingData
    {
        /// <summary>
        /// In automation mode this aligns CurrentPimsBranch with the parent, saves the case,
        /// calculates preview results, updates assays and reinitializes PSC data. Outside
        /// automation it skips all of that and only rebuilds the assay Excel files when PIMS
        /// communication is possible. In a debug environment it then exports the log to the current
        /// directory.
        /// </summary>
        private void UpdateAllPIMSTablesForDelinkedCrudes()
        {
            VALVARIALogHelper.AddLog("Start - btnUpdateAssays_Click");
            if (ValvariaOptions.IsAutoMation)
            {
                if (!string.Equals(ValvariaOptions.CurrentPimsBranch, Parent.Name))
                {
                    ValvariaOptions.CurrentPimsBranch = Parent.Name;
                }
                // A failed save ends the whole run here, before any flag is set and before the
                // Excel files are touched.
                if (!SaveCaseAs(ValvariaOptions))
                {
                    return;
                }
                // These flags are set only after a successful save, and nothing in this method
                // resets them.
                ValvariaOptions.CaseSavedByUpdateAssays = true;
                IsDuringUpdateAssay = true;
                VALVARIALogHelper.AddLog("Start - CalculatePreviewResults");
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                RunCommand("IsPreviewTableNull", result);
                if (result != null && result.Result != null)
                {
                    if (result.Result as bool? != null)
                    {
                        bool isPreviewDataTableIsNull = (result.Result as bool?).Value;
                    }
                }
                CalculatePreviewResults();
                VALVARIALogHelper.AddLog("Finished - CalculatePreviewResults");
                // PromptNotUpdateCutPointsForExcludeUpdate runs before UpdateAssays, and PSC data
                // is reinitialized only after the assays are updated.
                if (ValvariaOptions.IsAutoMation)
                {
                    PromptNotUpdateCutPointsForExcludeUpdate();
                    UpdateAssays();
                }
                AFAMPIMSServiceProxy.ReinitializePscData();
            }
            // This block runs whether or not automation is on, so a non-automation call does
            // nothing except refresh the Excel assay files.
            if (AFAMPIMSServiceProxy.canExecutePIMSCommunication())
            {
                VALVARIAProgressWindowHelp.RefreshProgress(VALVARIAPimsWrapperResource.MessageUpdatingExcelSheetInfo);
                VALVARIALogHelper.AddLog("Started - ReinitializeAssayExcelFiles");
                AFAMPIMSServiceProxy.ReinitializeAssayExcelFiles();
                VALVARIALogHelper.AddLog("Finished - ReinitializeAssayExcelFiles");
            }
            VALVARIALogHelper.AddLog("Finished - All");
            if (ValvariaOptions.IsDebugEnvironment)
            {
                VALVARIALogHelper.Export(System.IO.Directory.GetCurrentDirectory());
            }
        }

        /// <summary>
        /// Replaces _service with a new delink-crudes service and wires it to this view model,
        /// event aggregator and Unity container. It then tells the preview child to switch as well,
        /// so both use the same kind of service. If there is no preview child, only this view model
        /// switches.
        /// </summary>
        private void ChangeToDelinkCrudesService()
        {
            _service = new VALVARIARecutDelinkCrudesService();
            _service.ViewModel = this;
            _service.EventAggregator = _eventAggregator;
            _service.UnityContainer = _container;
            IValvariaViewModel recutPreview = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (recutPreview != null)
            {
                recutPreview.RunCommand("ChangeToDelinkCrudesService", null);
            }
        }

        /// <summary>
        /// Removes delinked crudes from the engine data in three places: the setup list, the recut
        /// list and every result's ValueList. For example, tags {A} with SetupList {A, B} leave
        /// SetupList as {B}, drop the recut entry coded A, and call ValueList.Remove("A") on each
        /// result. A null or empty tag list changes nothing.
        /// </summary>
        private void ClearEngineDataForDelinkCrudes(List<string> crudeTagList)
        {
            if (crudeTagList == null || crudeTagList.Count == 0)
            {
                return;
            }
            var retainedList = new List<IValvariaCutCrudesSetUp>();
            foreach (var item in CutCrudeObject.SetupList)
            {
                if (!crudeTagList.Contains(item.PIMSCrudeCode))
                {
                    retainedList.Add(item);
                }
            }
            // Clear plus AddRange refills the same list object rather than assigning a new one, so
            // any holder of a reference to SetupList sees the filtered content. It also avoids
            // changing the list while it is being enumerated.
            CutCrudeObject.SetupList.Clear();
            CutCrudeObject.SetupList.AddRange(retainedList);
            foreach (var tag in crudeTagList)
            {
                // A tag with no recut entry is skipped. Tags after it are still processed.
                var recutObject = RecutList.Find(x => x.SetupInfo.PIMSCrudeCode.Equals(tag));
                if (recutObject == null)
                {
                   continue;
                }
                RecutList.Remove(recutObject);
                // Result values are removed only for tags that had a recut entry. A tag skipped
                // above keeps its result values.
                foreach (var item in CutCrudeObject.ResultList.Results)
                {
                    item.ValueList.Remove(tag);
                }
            }
        }

        /// <summary>
        /// Undoes the snapshot taken by SaveSettingForDelinkedCrudes: each saved code gets back its
        /// Action and both recut-needed flags. The saved IsDistillationSeperation value goes into
        /// IsDistillationRecutNeeded. Every saved code must still exist in both SetupList and
        /// RecutList, because the Find results are used directly. Clearing _setupList afterwards
        /// makes a second call a no-op.
        /// </summary>
        private void SetLinkedCrudesBackForEngine()
        {
            foreach (var item in _setupList)
            {
                CutCrudeObject.SetupList.Find(x => x.PIMSCrudeCode.Equals(item.PIMSCode)).Action = item.Action;
                var recutNeeded = RecutList.Find(x => x.SetupInfo.PIMSCrudeCode.Equals(item.PIMSCode));
                recutNeeded.IsSharpseperationRecutNeeded = item.IsSharpseperationRecutNeeded;
                recutNeeded.IsDistillationRecutNeeded = item.IsDistillationSeperation;
            }
            _setupList.Clear();
        }

        /// <summary>
        /// Prepares the engine to update only the delinked crudes. First, each delinked crude with
        /// neither recut flag set gets the sharp-separation flag. Then every other crude's Action
        /// and flags are saved to _setupList, its Action is set to DoNotUpdate and its flags are
        /// turned off, while delinked crudes are set to Update. For example, tags {A} with setups
        /// {A, B} give A = Update, and B is saved and then set to DoNotUpdate with both flags
        /// false.
        /// </summary>
        private void SaveSettingForDelinkedCrudes(List<string> crudeTagList)
        {
            // Only the latest snapshot is kept. Settings saved by an earlier call that were never
            // restored are discarded here.
            _setupList.Clear();
            foreach (var tag in crudeTagList)
            {
                var recutNeed = RecutList.Find(x => x.SetupInfo.PIMSCrudeCode.Equals(tag));
                if (recutNeed == null)
                {
                    return;
                }
                if (!recutNeed.IsSharpseperationRecutNeeded && !recutNeed.IsDistillationRecutNeeded)
                {
                    recutNeed.IsSharpseperationRecutNeeded = true;
                }
            }
            foreach (var setup in CutCrudeObject.SetupList)
            {
                if (!crudeTagList.Contains(setup.PIMSCrudeCode))
                {
                    var recutNeeded = RecutList.Find(x => x.SetupInfo.PIMSCrudeCode.Equals(setup.PIMSCrudeCode));
                    var item = new SetupSetting
                    {
                        PIMSCode = setup.PIMSCrudeCode,
                        Action = setup.Action,
                        IsSharpseperationRecutNeeded = recutNeeded.IsSharpseperationRecutNeeded,
                        IsDistillationSeperation = recutNeeded.IsDistillationRecutNeeded
                    };
                    _setupList.Add(item);
                    setup.Action = VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.DoNotUpdate);
                    recutNeeded.IsDistillationRecutNeeded = false;
                    recutNeeded.IsSharpseperationRecutNeeded = false;
                }
                else
                {
                    // Delinked crudes are forced to Update whatever their earlier action was, and
                    // they are not snapshotted, so SetLinkedCrudesBackForEngine leaves them at
                    // Update.
                    CutCrudeObject.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == setup.PIMSCrudeCode).
                        Action = VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update);
                }
            }
        }

        /// <summary>
        /// A branch is enabled only when all its sheets exist and PIMS communication is possible.
        /// Parent must be a VALVARIAPimsAssayBranchViewModel for the cast to yield a usable object.
        /// </summary>
        public bool CheckBranchIsEnabled()
        {
            // Sheets are checked first, so PIMS communication is queried only when every sheet
            // exists.
            if (!(Parent as VALVARIAPimsAssayBranchViewModel).AllSheetsExist())
            {
                return false;
            }
            if (!AFAMPIMSServiceProxy.canExecutePIMSCommunication())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects the validity of each recut part and sets both enable flags and
        /// ValidationMessage from it. The sources are the setup and property-cut handlers, the
        /// cut-info and fractionation children (via RunCommand), and subscribers to the
        /// property-map, buy-table and crude-distillation events. Each event args object carries
        /// the answer back in IsValid. When a child is missing or returns no bool, the args keep
        /// their initial IsValid.
        /// </summary>
        private void ValidateIsUpdateAssaysEnabled()
        {
            VALVARIAPimsGetRecutSetupIsValidEventArgs recutSetupArgs = new VALVARIAPimsGetRecutSetupIsValidEventArgs();
            GetRecutSetupIsValidEventHandler(recutSetupArgs);
            bool isRecutSetupValid = recutSetupArgs.IsValid;

            VALVARIAPimsGetRecutCutInformationIsValidEventArgs CutInformationArgs = new VALVARIAPimsGetRecutCutInformationIsValidEventArgs();
            IValvariaViewModel heartCutVM = GetChildByType("VALVARIAReCutCutInfoViewModel");
            if (heartCutVM != null)
            {
                VALVARIACommandGeneralResult isValid = new VALVARIACommandGeneralResult();
                heartCutVM.RunCommand("GetIsValidHeartCut", isValid);
                if (isValid != null && isValid.Result != null)
                {
                    if (isValid.Result as bool? != null) 
                    { 
                        CutInformationArgs.IsValid = (isValid.Result as bool?).Value;
                    }
                }
            }
            bool isCutInformationValid = CutInformationArgs.IsValid;

            VALVARIAPimsGetRecutFractionModelIsValidEventArgs FractionModelArgs = new VALVARIAPimsGetRecutFractionModelIsValidEventArgs();
            IValvariaViewModel fractionation = GetChildByType("VALVARIAReCutFractionationViewModel");
            if (fractionation != null)
            {
                VALVARIACommandGeneralResult isValid = new VALVARIACommandGeneralResult();
                fractionation.RunCommand("GetRecutFractionationModelIsValidEventHandler", isValid);
                if (isValid != null && isValid.Result != null)
                {
                    if (isValid.Result as bool? != null)
                    {
                        FractionModelArgs.IsValid = (isValid.Result as bool?).Value;
                    }
                }
            }
            bool isRecutFractionModelValid = FractionModelArgs.IsValid;

            VALVARIAPimsGetPropertyMapIsValidEventArgs PropertyMapArgs = new VALVARIAPimsGetPropertyMapIsValidEventArgs();
            EventAggregator.GetEvent<VALVARIAPimsGetPropertyMapIsValidEvent>().Publish(PropertyMapArgs);
            bool isPropertyMapValid = PropertyMapArgs.IsValid;

            VALVARIAPimsGetRecutPropertyCutMapIsValidEventArgs recutPropertyCutMapArgs = new VALVARIAPimsGetRecutPropertyCutMapIsValidEventArgs();
            GetRecutPropertyCutMapIsValidEventHandler(recutPropertyCutMapArgs);
            bool isPropertyCutMapValid = recutPropertyCutMapArgs.IsValid;

            VALVARIAPimsGetBuyTableIsValidEventArgs BuyTableArgs = new VALVARIAPimsGetBuyTableIsValidEventArgs();
            EventAggregator.GetEvent<VALVARIAPimsGetBuyTableIsValidEvent>().Publish(BuyTableArgs);
            bool isBuyTableValid = BuyTableArgs.IsValid;

            VALVARIAPimsGetCrdDistlTableIsValidEventArgs getCrdDistlTableIsValidEventArgs = new VALVARIAPimsGetCrdDistlTableIsValidEventArgs();
            EventAggregator.GetEvent<VALVARIAPimsGetCrdDistlTableIsValidEvent>().Publish(getCrdDistlTableIsValidEventArgs);
            bool isCrdDistlTableValid = getCrdDistlTableIsValidEventArgs.IsValid;
            // With no CutCrudeObject, the method returns before any flag or message is written, so
            // both keep their previous values.
            if (CutCrudeObject == null)
            {
                return;
            }
            // Sharp separation requires valid cut information, and any other mode requires a valid
            // fractionation model. For example, in sharp separation with the setup valid but the
            // cut info invalid, both enable flags become false.
            if (CutCrudeObject.IsSharpSep)
            {
                IsGenerateCuttingResultsEnabled = isRecutSetupValid & isCutInformationValid & isPropertyMapValid & isPropertyCutMapValid;
                IsUpdateAssaysEnabled = isRecutSetupValid & isCutInformationValid & isPropertyMapValid & isPropertyCutMapValid;
            }
            else
            {
                IsGenerateCuttingResultsEnabled = isRecutSetupValid & isRecutFractionModelValid & isPropertyMapValid & isPropertyCutMapValid;
                IsUpdateAssaysEnabled = isRecutSetupValid & isRecutFractionModelValid & isPropertyMapValid & isPropertyCutMapValid;
            }
            // The message names each failing tab, joined by GetTextWithComma and inserted into
            // ValidationMessageIncompleted. For example, an invalid setup and property-cut map
            // yield the setup and property-cut tab texts. An invalid property map adds no tab
            // name.
            if (!IsUpdateAssaysEnabled)
            {
                var textSetupTab = VALVARIAPimsWrapperResource.TextSetupTab;
                var textCutInformationTab = VALVARIAPimsWrapperResource.TextCutInformationTab;
                var textFractionationTab = VALVARIAPimsWrapperResource.TextFractionationTab;
                var textPropertyCutTab = VALVARIAPimsWrapperResource.TextPropertyCutMapTab;
                var textList = new List<string> { };
                if (!isRecutSetupValid)
                {
                    textList.Add(textSetupTab);
                }
                if (!isCutInformationValid)
                {
                    textList.Add(textCutInformationTab);
                }
                if (!isRecutFractionModelValid)
                {
                    textList.Add(textFractionationTab);
                }
                if (!isPropertyCutMapValid)
                {
                    textList.Add(textPropertyCutTab);
                }
                ValidationMessage = string.Format(VALVARIAPimsWrapperResource.ValidationMessageIncompleted, textList.GetTextWithComma());
            }
            else
            {
                ValidationMessage = string.Empty;
            }
        }

        /// <summary>
        /// If a stop was requested, this consumes the flag, reports the stop with the branch name,
        /// waits two seconds and returns. Otherwise it pauses briefly, posts the in-progress
        /// status, and in automation mode updates assays and signals NextStep. It then
        /// reinitializes PSC data and calls UpdateExcelFiles. The Thread.Sleep calls block
        /// whichever thread invokes this method.
        /// </summary>
        public void UpdateAssaysForAMAndReinitializePscData()
        {
            if (_flagForStopUpdateAllPIMSTables)
            {
                _flagForStopUpdateAllPIMSTables = false;
                SendMessage(String.Format(VALVARIAPimsWrapperResource.TextPIMSUpdateStopped, Parent.Name));
                System.Threading.Thread.Sleep(2000);
                return;
            }
            System.Threading.Thread.Sleep(1500);
            // An empty branch name makes SendMessage fall back to Parent.Name.
            SendMessage(VALVARIAPimsWrapperResource.TextPIMSUpdateInProgress, string.Empty, OperationType.UpdateBranchStatus);
            if (ValvariaOptions.IsAutoMation)
            {
                PromptNotUpdateCutPointsForExcludeUpdate();
                UpdateAssays();
                SendOperation("RecutPIMSUpdateAssaysCompleted", OperationType.NextStep);
            }
            AFAMPIMSServiceProxy.ReinitializePscData();
            UpdateExcelFiles();
        }

        /// <summary>
        /// Rebuilds the assay Excel files when PIMS communication is available and then signals
        /// UpdateExcelUI as the next step. Without communication, no file work or NextStep message
        /// happens.
        /// </summary>
        public void UpdateExcelFiles()
        {
            if (AFAMPIMSServiceProxy.canExecutePIMSCommunication())
            {
                SendMessage(VALVARIAPimsWrapperResource.MessageUpdatingExcelSheetInfo);
                VALVARIALogHelper.AddLog("Started - ReinitializeAssayExcelFiles");
                AFAMPIMSServiceProxy.ReinitializeAssayExcelFiles();
                VALVARIALogHelper.AddLog("Finished - ReinitializeAssayExcelFiles");
                SendOperation("UpdateExcelUI", OperationType.NextStep);
            }
            // The stop flag is cleared on every run, so a stop request does not carry over into
            // the next update.
            if (_flagForStopUpdateAllPIMSTables)
            {
                _flagForStopUpdateAllPIMSTables = false;
            }
        }

        /// <summary>
        /// If NoResultsAssayExists reports branches, a BranchError listing them is published and
        /// the update stops. For example, branches X and Y give the stop message followed by
        /// "\n\nX\nY". In automation mode the method saves the case, waits for the parent to allow
        /// the Excel update, and calculates preview results, without calling UpdateAssays.
        /// Otherwise it runs UpdateExcelFiles on a worker thread.
        /// </summary>
        private void UpdateAllPIMSTables()
        {
            VALVARIALogHelper.AddLog("Start - btnUpdateAssays_Click");
            List<string> errorBranches = new List<string>();
            if (NoResultsAssayExists(ref errorBranches))
            {
                string bList = "\n";
                foreach (var branch in errorBranches)
                {
                    bList = bList + "\n" + branch;
                }
                SendOperation(VALVARIABasicScreensResource.MessageUpdateStopped + bList, OperationType.BranchError);
                return;
            }
            if (ValvariaOptions.IsAutoMation)
            {
                if (!string.Equals(ValvariaOptions.CurrentPimsBranch, Parent.Name))
                {
                    ValvariaOptions.CurrentPimsBranch = Parent.Name;
                }
                if (!SaveCaseAs(ValvariaOptions))
                {
                    return;
                }
                string message = string.Empty;
                // The loop asks the parent again until it returns true. Each non-empty message it
                // returns is published as a MessageBox operation before the next check.
                while (!(Parent as VALVARIAPimsAssayBranchViewModel).CanUpdateExcelFile(ref message))
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        SendOperation(message, OperationType.MessageBox);
                    }
                }
                ValvariaOptions.CaseSavedByUpdateAssays = true;
                IsDuringUpdateAssay = true;
                VALVARIALogHelper.AddLog("Start - CalculatePreviewResults");
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                RunCommand("IsPreviewTableNull", result);
                if (result != null && result.Result != null && result.Result as bool? != null)
                {
                    bool isResultEmpty = (result.Result as bool?).Value;
                }
                CalculatePreviewResults();
            }
            else
            {
                SendMessage(VALVARIAPimsWrapperResource.MessageUpdatingExcelSheetInfo);
                // Copying both cultures makes resource lookups and formatting on the worker thread
                // use the caller's culture. Join blocks the caller until UpdateExcelFiles
                // finishes.
                var updateExcelThread = new System.Threading.Thread(UpdateExcelFiles)
                {
                    IsBackground = true,
                    CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture,
                    CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture
                };
                updateExcelThread.Start();
                updateExcelThread.Join();
            }
            VALVARIALogHelper.AddLog(string.Format("{0} Finished.", Parent.Name));
            if (ValvariaOptions.IsDebugEnvironment)
            {
                VALVARIALogHelper.Export(System.IO.Directory.GetCurrentDirectory());
            }
        }

        /// <summary>
        /// Performs the same Excel reinitialization as UpdateExcelFiles, but without the
        /// communication check, status messages or stop-flag handling.
        /// </summary>
        public void ReinitializeAssayExcelFiles()
        {
            VALVARIALogHelper.AddLog("Started - ReinitializeAssayExcelFiles");
            AFAMPIMSServiceProxy.ReinitializeAssayExcelFiles();
            VALVARIALogHelper.AddLog("Finished - ReinitializeAssayExcelFiles");
        }

        /// <summary>
        /// Unlike the other message methods, this overload publishes UpdateStatus without setting
        /// BranchName.
        /// </summary>
        public void SendMessage(string finished)
        {
            EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Publish(new VALVARIAUpdateAllPIMSTablesEventArgs
            {
                Status = finished,
                Operation = OperationType.UpdateStatus,
            });
        }

        /// <summary>
        /// Publishes the text with the given operation and Parent.Name as the branch. Only
        /// NextStep, BranchError, UpdateStatus and MessageBox are handled, and any other type
        /// publishes nothing. UpdateBranchStatus, for example, has to go through the three-argument
        /// SendMessage.
        /// </summary>
        public void SendOperation(string v, OperationType type)
        {
            if (type == OperationType.NextStep)
            {
                EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Publish(new VALVARIAUpdateAllPIMSTablesEventArgs
                {
                    Operation = OperationType.NextStep,
                    Status = v,
                    BranchName = Parent.Name,
                });
            }
            else if (type == OperationType.BranchError)
            {
                EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Publish(new VALVARIAUpdateAllPIMSTablesEventArgs
                {
                    Operation = OperationType.BranchError,
                    Status = v,
                    BranchName = Parent.Name,
                });
            }
            else if (type == OperationType.UpdateStatus)
            {
                EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Publish(new VALVARIAUpdateAllPIMSTablesEventArgs
                {
                    Operation = OperationType.UpdateStatus,
                    Status = v,
                    BranchName = Parent.Name,
                });
            }
            else if(type == OperationType.MessageBox)
            {
                EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Publish(new VALVARIAUpdateAllPIMSTablesEventArgs
                {
                    Operation = OperationType.MessageBox,
                    Status = v,
                    BranchName = Parent.Name,
                });
            }
        }

        /// <summary>
        /// A null or empty branchName falls back to Parent.Name, so every message sent through this
        /// overload carries a branch.
        /// </summary>
        public void SendMessage(string info, string branchName, OperationType type)
        {
            if (!string.IsNullOrEmpty(branchName))
            {
                EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Publish(new VALVARIAUpdateAllPIMSTablesEventArgs
                {
                    Status = info,
                    Operation = type,
                    BranchName = branchName,
                });
            }
            else
            {
                EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Publish(new VALVARIAUpdateAllPIMSTablesEventArgs
                {
                    Status = info,
                    Operation = type,
                    BranchName = Parent.Name,
                });
            }
        }

        /// <summary>
        /// Asks every child to clear its table. It then releases the template's preview export and
        /// swing cut map with ClearByGalvara and sets each to null, so later null checks treat them
        /// as absent.
        /// </summary>
        private void ClearDataTable()
        {
            foreach (var child in Children)
            {
                child.RunCommand("ClearDataTable", null);
            }

            if (ValvariaTemplate.PreviewForExport != null)
            {
                ValvariaTemplate.PreviewForExport.ClearByGalvara();
                ValvariaTemplate.PreviewForExport = null;
            }
            if (ValvariaTemplate.SwingCutMap != null)
            {
                ValvariaTemplate.SwingCutMap.ClearByGalvara();
                ValvariaTemplate.SwingCutMap = null;
            }
        }

        /// <summary>
        /// The options are resolved from the Unity container on every access rather than cached in
        /// a field.
        /// </summary>
        public IValvariaOptions ValvariaOptions
        {
            get { return _container.Resolve<IValvariaOptions>(); }
        }

        public bool IsMicroCutBranch { get; private set; }
        /// <summary>
        /// Acts only on micro-cut branches, forwarding the sync to the child whose Type is
        /// "VALVARIACutInfoOfMicroCutViewModel". If that child is missing, nothing happens.
        /// </summary>
        public void SyncCutPointsOfMicroCut()
        {
            if (IsMicroCutBranch)
            {
                IValvariaViewModel cutInfoVM = Children.FirstOrDefault(x => x.Type.Equals("VALVARIACutInfoOfMicroCutViewModel"));
                if (cutInfoVM != null)
                {
                    cutInfoVM.RunCommand("SyncCutPointsOfMicroCut", null);
                }
            }
        }

        /// <summary>
        /// These getters read the resource property again on each access; nothing is cached here.
        /// </summary>
        public static string CurrentModelSource
        {
            get
            {
                return VALVARIABasicScreensResource.TextCurrentModelSource;
            }
        }

        public static string FromPIMSSource
        {
            get
            {
                return VALVARIABasicScreensResource.TextPIMSSource;
            }
        }

        public static string LibrarySource
        {
            get
            {
                return VALVARIABasicScreensResource.TextLibrarySource;
            }
        }

        public static string NoneSource
        {
            get
            {
                return VALVARIABasicScreensResource.NoneSource;
            }
        }

        public static string TextNotFound
        {
            get
            {
                return VALVARIABasicScreensResource.TextNotFound;
            }
        }

        /// <summary>
        /// Unlike the properties above, And and Comma return fixed literals rather than resource
        /// text.
        /// </summary>
        public static string And
        {
            get
            {
                return "and";
            }
        }

        public static string Comma
        {
            get
            {
                return ",";
            }
        }

        /// <summary>
        /// Unity injects this through [Dependency]. The setter moves the subscriptions: it
        /// unregisters from the old aggregator and registers on the new one. Assigning the same
        /// instance does nothing, which prevents a double registration, and assigning null only
        /// unregisters.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
            set
            {
                if (_eventAggregator != value)
                {
                    if (_eventAggregator != null)
                    {
                        UnregisterEvents(_eventAggregator);
                    }
                    _eventAggregator = value;
                    if (_eventAggregator != null)
                    {
                        RegisterEvents(_eventAggregator);
                    }
                }
            }
        }

        /// <summary>
        /// A plain accessor over _recutList. ChangeRecutListNeeded and IsNeedRecut both treat a
        /// null list as nothing to do.
        /// </summary>
        public List<VALVARIAPimsCutCrudesSetupInfo> RecutList
        {
            get
            {
                return _recutList;
            }
            set
            {
                _recutList = value;
            }
        }

        /// <summary>
        /// Marks every crude as needing a recut. With a null or empty propertyCode it does so
        /// unconditionally. With a code, it does so only if that property is checked for at least
        /// one cut tag in PropertyCutTableInfoDic; for example, a property checked only under the
        /// second tag stops the search there and marks all crudes. CutTags is copied with ToList
        /// before the loop runs.
        /// </summary>
        private void ChangeRecutListNeeded(string propertyCode)
        {
            if (RecutList == null)
            {
                return;
            }
            bool isPropertyChecked = false;
            if (!string.IsNullOrEmpty(propertyCode))
            {
                foreach (var tag in CutTags.ToList())
                {
                    if (CutCrudeObject != null
                        && CutCrudeObject.PropertyCutTableInfoDic != null
                        && CutCrudeObject.PropertyCutTableInfoDic.ContainsKey(tag)
                        && CutCrudeObject.PropertyCutTableInfoDic[tag].ContainsKey(propertyCode)
                        && CutCrudeObject.PropertyCutTableInfoDic[tag][propertyCode].IsChecked)
                    {
                        isPropertyChecked = true;
                        break;
                    }
                }
                if (!isPropertyChecked)
                {
                    return;
                }
            }
            foreach (var recutSetting in RecutList)
            {
                PimsRecutHelper.SetRecutNeededAsTrue(recutSetting);
            }
            var recutPreviewVM = GetChildByType("VALVARIAReCutPreviewViewModel");
            string ccrStatusNote = string.Empty;
            if (recutPreviewVM != null)
            {
                VALVARIACommandGeneralResult haveCuttingResults = new VALVARIACommandGeneralResult();
                recutPreviewVM.RunCommand("GetCrudeCuttingResultsStatusNote", haveCuttingResults);
                if (haveCuttingResults != null && haveCuttingResults.Result != null && haveCuttingResults.Result is string)
                {
                    ccrStatusNote = haveCuttingResults.Result as string;
                }
            }
            // When the preview reports no cutting results, there is nothing to flag as outdated.
            // Otherwise the note is changed to "need to be changed" and the results grid is shown.
            if (recutPreviewVM != null && !string.Equals(ccrStatusNote, VALVARIAPimsWrapperResource.TextNoCuttingResults))
            {
                recutPreviewVM.RunCommand("SetCrudeCuttingResultsStatusNote", VALVARIAPimsWrapperResource.TextCuttingResultsNeedToBeChanged);
                recutPreviewVM.RunCommand("SetCrudeCuttingResultsGridVisibility", Visibility.Visible);
            }
        }

        /// <summary>
        /// Returns true as soon as any crude has the flag for the current mode set: the
        /// sharp-separation flag when IsSharpSeparation is true, otherwise the distillation flag. A
        /// null or empty list returns false. IsSharpSeparation is evaluated again for each entry.
        /// </summary>
        public bool IsNeedRecut()
        {
            if (RecutList == null)
            {
                return false;
            }
            foreach (var recutSetting in RecutList)
            {
                if (IsSharpSeparation() && recutSetting.IsSharpseperationRecutNeeded
                    || (!IsSharpSeparation() && recutSetting.IsDistillationRecutNeeded))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
