using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Threading;
using PSCCase;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.IO;
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{

    /// <summary>
    /// VALVARIA Cut Crudes Wizard, setup step of PIMS info
    /// </summary>
    public class VALVARIACutCrudesWizardRetrievePimsDataViewModel : VALVARIACutCrudesWizardPimsBaseViewModel
    {
        private VALVARIAWizardWindow _wizardWindow;
        private bool _turnOnWizardWindow;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="container">IUnityContainer instance in which our shell related services have been registered.</param>
        /// <param name="eventAggregator">IEventAggregator instance that is used for Prism PubSubEvents.</param>
        public VALVARIACutCrudesWizardRetrievePimsDataViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            // Steps are matched by this string: ButtonGroupClick, OnSelected and OnDeselected
            // compare against Type, so it must equal the class name used in the wizard events.
            Type = "VALVARIACutCrudesWizardRetrievePimsDataViewModel";
            RetrievePimsDataCommand = new DelegateCommand<object>(ExecuteRetrievePimsDataCommand, CanExecuteRetrievePimsDataCommand);
            SkipCommand = new DelegateCommand<object>(ExecuteSkipCommand, CanExecuteSkipCommand);
            StartOverCommand = new DelegateCommand<object>(ExecuteStartOverCommand, CanExecuteStartOverCommand);
            RefreshPimsDataCommand = new DelegateCommand<object>(ExecuteRefreshPimsDataCommand, CanExecuteRefreshPimsDataCommand);

            // The constructor returns early when there is no current case or no PIMS tables,
            // leaving SelectedUnit empty and the warning state at its default, because the
            // commands are already built and the remaining code needs the case.
            IValvariaDocument document = UnityContainer.Resolve<IValvariaDocument>();
            if (document.GetCurrentCase() == null)
            {
                return;
            }
            IValvariaPIMSTables pimsTable = document.GetCurrentCase().PIMSTables;
            if (pimsTable == null)
            {
                return;
            }

            // A unit set stored earlier in the case marks this step as completed at once. Because
            // of this, reopening the wizard does not ask for a unit again.
            string unit = pimsTable.GetPIMSDataJson("UnitSet");
            if (!string.IsNullOrEmpty(unit))
            {
                // Setting SelectedUnit here runs its setter, which calls OnWzdUnitSetChanged,
                // raises command state and writes the same value back to "UnitSet".
                SelectedUnit = unit;
                IsUnitSelectedWarningEnabled = Visibility.Collapsed;
                IsCompleted = true;
            }
            else
            {
                SelectedUnit = string.Empty;
                IsUnitSelectedWarningEnabled = Visibility.Visible;
                IsCompleted = false;
            }
        }

        /// <summary>
        /// Progress Window Retrieving PIMS Data Message
        /// </summary>
        private string ProgressWindowRetrievingPimsDataMessage
        {
            get
            {
                return VALVARIAPimsWrapperResource.ProgressWindowRetrievingPimsDataMessage;
            }
        }

        /// <summary>
        /// Progress Window Start Over Message
        /// </summary>
        private string ProgressWindowStartOverMessage
        {
            get
            {
                return VALVARIAPimsWrapperResource.ProgressWindowStartOverMessage;
            }
        }

        /// <summary>
        /// Progress Window Refresh PIMS Data Message
        /// </summary>
        private string ProgressWindowRefreshPimsDataMessage
        {
            get
            {
                return VALVARIAPimsWrapperResource.ProgressWindowRefreshPimsDataMessage;
            }
        }

        /// <summary>
        /// Message Dialog Retrieve Pims Data Long Time
        /// </summary>
        private string MessageRetrievePimsDataLongTime
        {
            get
            {
                return VALVARIAPimsWrapperResource.MessageRetrievePimsDataLongTime;
            }
        }

        /// <summary>
        /// Message Dialog Start Over
        /// </summary>
        private string MessageStartOver
        {
            get
            {
                return VALVARIAPimsWrapperResource.MessageSetupWizardStartOver;
            }
        }

        /// <summary>
        /// Message Dialog Refresh PIMS Data
        /// </summary>
        private string MessageRefreshPimsData
        {
            get
            {
                return VALVARIAPimsWrapperResource.MessageSetupWizardRefreshPimsData;
            }
        }

        public VALVARIAWizardWindow WizardWindow
        {
            get { return _wizardWindow; }
            set { _wizardWindow = value; }
        }

        public bool TurnOnWizardWindow
        {
            get { return _turnOnWizardWindow; }
            set
            {
                _turnOnWizardWindow = value;
                OnPropertyChanged("TurnOnWizardWindow");
            }
        }

        /// <summary>
        /// Handle event when wizard window button clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // Every wizard step gets this event, so only a click made while this step is current
            // is handled here.
            if (e.CurrentStepVMType != "VALVARIACutCrudesWizardRetrievePimsDataViewModel")
            {
                return;
            }

            if (e.ClickedButton == VALVARIAWizardButton.Cancel)
            {
                CloseWizard(e.ClickedButton);
            }
        }

        #region Retrieve Pims data
        private IValvariaDocument _valvariaDocument;
        private IValvariaDocument ValvariaDocument
        {
            get
            {
                if (_valvariaDocument == null)
                {
                    _valvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                }
                return _valvariaDocument;
            }
        }

        /// <summary>
        /// VALVARIA Cut Crudes Wizard Retrieve PIMS Data Command
        /// </summary>
        public DelegateCommand<object> RetrievePimsDataCommand
        {
            get
            {
                return _retrievePimsDataCommand;
            }
            private set
            {
                _retrievePimsDataCommand = value;
            }
        }
        private DelegateCommand<object> _retrievePimsDataCommand;

        /// <summary>
        /// Can Execute VALVARIA Cut Crudes Wizard Retrieve PIMS Data Command
        /// </summary>
        /// <param name="args"></param>
        private bool CanExecuteRetrievePimsDataCommand(object args)
        {
            return !string.IsNullOrEmpty(SelectedUnit);
        }

        /// <summary>
        /// Execute VALVARIA Cut Crudes Wizard Retrieve PIMS Data Command
        /// </summary>
        /// <param name="args"></param>
        private void ExecuteRetrievePimsDataCommand(object args)
        {
            //  Loong time waiting confirmation
            var confirmResult = MessageBox.Show(MessageRetrievePimsDataLongTime, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (confirmResult == MessageBoxResult.No)
            {
                return;
            }

            // Start thread for data retrieving from PIMS module.                       
            VALVARIAProgressWindowHelp.Initialize(null);
            // ShowProgressWindow is expected to block until the work thread calls
            // CloseProgressWindow, so everything after it runs once the data has been retrieved.
            VALVARIAProgressWindowHelp.InitializeProgressWindow(ProgressWindowRetrievingPimsDataMessage);
            VALVARIAProgressWindowHelp.StartWorkThread(new ThreadStart(RetrievePimsDataInWorkThread));
            VALVARIAProgressWindowHelp.ShowProgressWindow();

            // After retrieving, do the following.
            UpdateButtonsStatus();

            // With no wizard window, TurnOnWizardWindow is raised first, so the message boxes
            // below are given WizardWindow as their owner. When WizardWindow stays null,
            // MessageBox.Show treats the null owner as having no owner.
            if (WizardWindow == null)
            {
                TurnOnWizardWindow = true;
            }

            // These three checks run after the progress window returns, so they see the data the
            // work thread has just loaded. Any one failure stops the PIMS service and shuts the
            // whole application down, not just the wizard.
            if (VALVARIAPimsDataChecker.ExistVbalWbal())
            {
                MessageBox.Show(WizardWindow, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.MessageBALCoexistenceCheck,
                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            if (VALVARIAPimsDataChecker.ExistDuplicatedCrudeTags())
            {
                MessageBox.Show(WizardWindow, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Msg_AssayPIMSCodeDuplicate,
                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            // ExistDuplicatedPropertyTags fills output with the text shown to the user, so output
            // must start as a string before the call.
            string output = string.Empty;
            if (VALVARIAPimsDataChecker.ExistDuplicatedPropertyTags(ref output))
            {
                MessageBox.Show(WizardWindow, output, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            // This flag is one of the two that CanBeNavigatedTo needs before the step can be
            // entered again.
            UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer").IsDataRetrieved = true;

            // The tree nodes are refreshed before the build events are published, and GoToNext
            // runs last, so the next step sees the rebuilt buy and crude distillation tables.
            UpdateBuyNodeStatus();
            UpdateCrdDistlNodeStatus();
            PublishBuildBuyTableEvent();
            PublishBuildCrdDistlTableEvent();

            //only for debug
            if (ValvariaOptions.IsDebugEnvironment)
            {
                // This call runs only in the debug environment; it does not feed into the result
                // of this step.
                AFAMPIMSServiceProxy.GetPscAssays();
            }

            // GoToNext acts like a SetupComplete click on the parent wizard. When Parent is not a
            // VALVARIAWizardViewModel, nothing happens.
            GoToNext();
        }

        /// <summary>
        /// Retrieve pims data in a work thread
        /// </summary>
        private void RetrievePimsDataInWorkThread()
        {
            RunAndCloseProgressWindow(RetrievePimsData);
        }

        /// <summary>
        /// Runs the work of a work thread. CloseProgressWindow and the cursor restore run in a
        /// finally block, so the window is closed even if the work throws; the error is shown in a
        /// message box.
        /// </summary>
        private void RunAndCloseProgressWindow(Action work)
        {
            Cursor previousCursor = VALVARIAUtility.GetCurrentCursor();
            try
            {
                work();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                VALVARIAUtility.SetCurrentCursor(previousCursor);
                VALVARIAProgressWindowHelp.CloseProgressWindow();
            }
        }

        /// <summary>
        /// Retrieve pims data
        /// </summary>
        private void RetrievePimsData()
        {
            // Use wait cursor during data refreshing.
            Cursor currentCursor = VALVARIAUtility.GetCurrentCursor();
            // The earlier cursor is restored at the end of the method; after an exception the
            // work thread puts it back.
            VALVARIAUtility.SetCurrentCursor(Cursors.Wait);

            AFAMPIMSServiceProxy.RefreshData();

            List<IValvariaViewModel> allRecuts = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
            if (allRecuts != null)
            {
                // Every open recut view loses its old UI data, rebuilds its structure from the new
                // data, and is marked StartOver, so it will not reuse results computed before the
                // retrieve.
                allRecuts.ForEach(iRecutVM =>
                {
                    if (iRecutVM is VALVARIAReCutViewModel recut)
                    {
                        recut.CleanOldUIData();
                        recut.UpdateAssayBuyCrdDistlStructure();
                        recut.StartupType = VALVARIAReCutStartupType.StartOver;
                    }
                });
            }

            // Cutcrudes excel file info msg.
            PublishUpdateExcelFileInfoEvent();

            // Recover cursor
            VALVARIAUtility.SetCurrentCursor(currentCursor);
        }

        /// <summary>
        /// Publish update excel file info event
        /// </summary>
        private void PublishUpdateExcelFileInfoEvent()
        {
            // Set cutcrudes excel file info msg.
            VALVARIAPimsUpdateExcelFileInfoEventArgs updateEventArgs = new VALVARIAPimsUpdateExcelFileInfoEventArgs();
            EventAggregator.GetEvent<VALVARIAPimsUpdateExcelFileInfoEvent>().Publish(updateEventArgs);
        }
        #endregion Retrieve Pims data

        /// <summary>
        /// Retrieve PIMS data visibility
        /// </summary>
        public Visibility RetrievePimsDataVisibility
        {
            get
            {
                return _retrievePimsDataVisibility;
            }
            set
            {
                if (_retrievePimsDataVisibility != value)
                {
                    _retrievePimsDataVisibility = value;
                    base.OnPropertyChanged("RetrievePimsDataVisibility");
                }
            }
        }

        private Visibility _retrievePimsDataVisibility;

        #region Skip
        /// <summary>
        /// VALVARIA Cut Crudes Wizard skip command
        /// </summary>
        public DelegateCommand<object> SkipCommand
        {
            get
            {
                return _skipCommand;
            }
            private set
            {
                _skipCommand = value;
            }
        }
        private DelegateCommand<object> _skipCommand;

        /// <summary>
        /// Can Execute Skip Command
        /// </summary>
        /// <param name="args"></param>
        private bool CanExecuteSkipCommand(object args)
        {
            // Skip needs data from an earlier retrieve as well as a unit set, because it moves on
            // without loading anything.
            return AFAMPIMSServiceProxy.IsPIMSDataRetrieved() && !string.IsNullOrEmpty(SelectedUnit);
        }

        /// <summary>
        /// Execute Skip Command
        /// </summary>
        /// <param name="args"></param>
        private void ExecuteSkipCommand(object args)
        {
            GoToNext();
        }

        /// <summary>
        /// In CutCrudes wizard, after pressing skip button, then go to ConstructTable step
        /// </summary>
        private void GoToNext()
        {
            var wizardVm = this.Parent as VALVARIAWizardViewModel;
            var button = VALVARIAWizardButton.SetupComplete;
            if (wizardVm != null)
            {
                wizardVm.OnButtonGroupClicked(button);
            }
        }
        #endregion Skip

        #region Start Over
        /// <summary>
        /// The visibility of "Start Over" button
        /// </summary>
        public Visibility StartOverVisibility
        {
            get
            {
                return _startOverVisibility;
            }
            set
            {
                if (_startOverVisibility != value)
                {
                    _startOverVisibility = value;
                    base.OnPropertyChanged("StartOverVisibility");
                }
            }
        }
        private Visibility _startOverVisibility = Visibility.Collapsed;

        /// <summary>
        /// VALVARIA Cut Crudes Wizard start over command
        /// </summary>
        public DelegateCommand<object> StartOverCommand
        {
            get
            {
                return _startOverCommand;
            }
            private set
            {
                _startOverCommand = value;
            }
        }
        private DelegateCommand<object> _startOverCommand;

        /// <summary>
        /// Execute start over command
        /// </summary>
        /// <param name="args"></param>
        private void ExecuteStartOverCommand(object args)
        {
            // Ask user whether do the operation or not.
            var confirmResult = MessageBox.Show(MessageStartOver, VALVARIAShellResource.Shell_ProductName,
                MessageBoxButton.OKCancel, MessageBoxImage.Question);

            // Only Cancel aborts. The OKCancel dialog offers no other way to decline, and closing
            // the dialog also returns Cancel.
            if (confirmResult == MessageBoxResult.Cancel) { return; }

            // Start over.
            ExecuteStartOver();

            // The preview tables of the recut views are cleared after the start-over, so no tab
            // shows results from the discarded data.
            RefreshCrudeCuttingResultsTabStatusTag();
        }

        /// <summary>
        /// Refresh Crude Cutting Results tab isPreviewTablesAvailable status tag
        /// </summary>
        private void RefreshCrudeCuttingResultsTabStatusTag()
        {
            List<IValvariaViewModel> allRecuts = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
            if (allRecuts != null)
            {
                allRecuts.ForEach(iRecutVM =>
                {
                    if (iRecutVM is VALVARIAReCutViewModel recut)
                    {
                        IValvariaViewModel abstractCrude = recut.GetChildByType("VALVARIAReCutPreviewViewModel");
                        if (abstractCrude != null)
                        {
                            // This is a named command on the preview view model, called through
                            // RunCommand rather than by a typed call.
                            abstractCrude.RunCommand("SetPreviewTableAsNull", null);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Can Execute Start Over Command
        /// </summary>
        /// <param name="args"></param>
        private bool CanExecuteStartOverCommand(object args)
        {
            // Start over and refresh have the same rule as retrieve: a unit set must be chosen.
            return !string.IsNullOrEmpty(SelectedUnit);
        }

        /// <summary>
        /// Execute Start Over
        /// </summary>
        private void ExecuteStartOver()
        {
            // Kill mapping file if exists.
            RemoveMappingFile();

            // Remove all PIMS tables
            ClearPimsTable();

            // Remove all PIMSTable Assays
            RemoveAllAssays();

            // Clear PIMS property map table data.
            VALVARIAPimsBuildPropertyMapEventArgs updateEventArgs = new VALVARIAPimsBuildPropertyMapEventArgs();
            // An empty event args instance tells listeners to clear the property map table.
            EventAggregator.GetEvent<VALVARIAPimsBuildPropertyMapEvent>().Publish(updateEventArgs);

            // Start thread for data retrieving from PIMS module.                       
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(ProgressWindowStartOverMessage);
            // Start over saves the buy and crude distillation tables inside the work thread,
            // through RefreshData.
            VALVARIAProgressWindowHelp.StartWorkThread(new ThreadStart(RefreshDataWithoutReturnValue));
            VALVARIAProgressWindowHelp.ShowProgressWindow();

            if (WizardWindow == null)
            {
                TurnOnWizardWindow = true;
            }

            // These are the same fatal checks as in retrieve. Any failure shuts the application
            // down before the screens are closed or the tables are rebuilt.
            if (VALVARIAPimsDataChecker.ExistVbalWbal())
            {
                MessageBox.Show(WizardWindow, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.MessageBALCoexistenceCheck,
                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            if (VALVARIAPimsDataChecker.ExistDuplicatedCrudeTags())
            {
                MessageBox.Show(WizardWindow, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Msg_AssayPIMSCodeDuplicate,
                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            string output = string.Empty;
            if (VALVARIAPimsDataChecker.ExistDuplicatedPropertyTags(ref output))
            {
                MessageBox.Show(WizardWindow, output, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            // Cutcrudes excel file info msg.
            PublishUpdateExcelFileInfoEvent();

            // Close all "Cut Crudes" screens.
            CloseCutCrudesScreens();

            // Update all "Cut Crudes" tree nodes' status
            UpdateCutCrudesNodesStatus();

            // Update Buy tree nodes' status
            UpdateBuyNodeStatus();
            // Update PIMS Assay Properties tree nodes' status
            UpdateCrdDistlNodeStatus();
            // Publish event for VALVARIAPimsBuyTableViewModel to build buy table
            PublishBuildBuyTableEvent();
            // Publish event for VALVARIAPimsCrdDistlTableViewModel to build crd distl table
            PublishBuildCrdDistlTableEvent();

            // Unlike retrieve and refresh, start over does not set IsDataRetrieved or
            // IsDataRefreshed. Whether the step can be entered later depends on an earlier run
            // having set one of them.
            GoToNext();
        }

        /// <summary>
        /// Delete mapping file
        /// </summary>
        private void RemoveMappingFile()
        {
            // Only the mapping XML is deleted. The check avoids deleting a path that does not
            // exist.
            if (System.IO.File.Exists(ValvariaOptions.PimsValvariaMappingDataXml))
            {
                System.IO.File.Delete(ValvariaOptions.PimsValvariaMappingDataXml);
            }
        }

        /// <summary>
        /// Delete the PIMS tables
        /// </summary>
        private void ClearPimsTable()
        {
            // Clear setup info
            PimsTable.SetupList.Clear();

            // Clear PimsProperty table
            PimsTable.PropInfoList.Clear();

            // Clear PimsTableAssays
            foreach (IValvariaPIMSTableAssays streamPIMSAssay in PimsTable.PIMSTableAssays)
            {
                // Only the CutCrudes of each assay branch are cleared here; the branch entries
                // stay and are reconciled against the model below.
                streamPIMSAssay.CutCrudes.Clear();
            }

            // Clear BuyTable
            PimsTable.BuyTable.Clear();

            // Clear CrdDistTable
            PimsTable.CrdDistTable.Clear();

            // When the model branches cannot be read, the tables stay cleared and no branch is
            // added or removed.
            List<PIMSModelAssayBranchData> branchesData = AFAMPIMSServiceProxy.GetModelBranchs(ValvariaOptions.PimsModelPath);
            if (branchesData == null)
            {
                return;
            }

            //  Remove PIMSAssay in model tab if the associated branch does not exist any more
            if ((ValvariaCase.PIMSTables == null) || (ValvariaCase.PIMSTables.PIMSTableAssays == null) || (ValvariaCase.PIMSTables.PIMSTableAssays.Count == 0))
            {
                return;
            }
            // modelFolder is computed here but is not used in the rest of the method.
            string modelFolder = Path.GetDirectoryName(ValvariaOptions.PimsModelPath);

            // Removals and additions are first collected into lists, because changing
            // PIMSTableAssays while enumerating it would throw. Branch names are matched exactly
            // and case-sensitively; for example, model branches {A, B} against case branches {B,
            // C} remove C and create A.
            List<IValvariaPIMSTableAssays> branchesToBeRemoved = new List<IValvariaPIMSTableAssays>();

            foreach (IValvariaPIMSTableAssays branch in ValvariaCase.PIMSTables.PIMSTableAssays)
            {
                if (branchesData.FirstOrDefault((PIMSModelAssayBranchData bi) =>
                    { return string.Equals(bi.BranchName, branch.PIMSTableAssayName); }) == null)
                {
                    //  The associated PIMS branch doesn't exist any more

                    branchesToBeRemoved.Add(branch);
                }
            }

            List<PIMSModelAssayBranchData> branchesToBeCreated = new List<PIMSModelAssayBranchData>();
            //  Create PIMSTableAssay in PIMSTables if it doesn't exist
            foreach (PIMSModelAssayBranchData branchInfo in branchesData)
            {
                if (ValvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault((IValvariaPIMSTableAssays bi) =>
                { return string.Equals(bi.PIMSTableAssayName, branchInfo.BranchName); }) == null)
                {
                    //  The associated PIMS branch haven't been loaded into VALVARIA yet
                    branchesToBeCreated.Add(branchInfo);
                }
            }

            //  Remove all the branches to be removed
            foreach (IValvariaPIMSTableAssays branch in branchesToBeRemoved)
            {
                ValvariaCase.PIMSTables.PIMSTableAssays.Remove(branch);
            }

            //  Add all the branches to be created
            foreach (PIMSModelAssayBranchData branchInfo in branchesToBeCreated)
            {
                ValvariaCase.PIMSTables.CreatePIMSTableAssay(branchInfo.BranchName);
            }
        }

        /// <summary>
        /// Remove all assays
        /// </summary>
        private void RemoveAllAssays()
        {
            // PIMSAssay type of assays
            List<Guid> deletedAssayUuids = ValvariaCase.Assays.Where(x => x.Description.FromSource == VALVARIABasicScreensResource.Text_AssaySource_PIMSTable).Select(x => x.uuid).ToList();

            // Publish event for delete opened screens
            VALVARIAAssayChangeEventArgs delArgs = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.Delete, deletedAssayUuids, ValvariaCase.uuid);
            // The names are added to the event args before the removal, while the assays still
            // exist.
            ValvariaCase.Assays.ToList().ForEach(selAssay =>
            {
                if (selAssay.Description.FromSource == VALVARIABasicScreensResource.Text_AssaySource_PIMSTable)
                {
                    delArgs.NameItemList.AddItem(selAssay.uuid, selAssay.Name);
                }
            });

            // ToList takes a snapshot, so RemoveAssay can change Assays during the loop.
            ValvariaCase.Assays.ToList().ForEach(assay =>
            {
                if (assay.Description.FromSource == VALVARIABasicScreensResource.Text_AssaySource_PIMSTable)
                {
                    ValvariaCase.RemoveAssay(assay);
                }
            });

            // Publish event for delete opened screens
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(delArgs);

            UpdateAssaysSummaryNodeStatus(deletedAssayUuids);
        }

        /// <summary>
        /// Update asssay summary node status
        /// </summary>
        /// <param name="deletedAssayUuids"></param>
        private void UpdateAssaysSummaryNodeStatus(List<Guid> deletedAssayUuids)
        {
            // Remove  AssayViewModels: the document offers no such call, so the assays node of the
            // case model drops them and shows its new status.
            IValvariaViewModel assaysVM = ValvariaDocument.GetCurrentCaseModel().Children.FirstOrDefault(x => x.Type == "VALVARIAAssaysViewModel");
            if (assaysVM != null)
            {
                assaysVM.Children.Where(v => v.GetDataObject() is IValvariaAssay && deletedAssayUuids.Contains(((IValvariaAssay)v.GetDataObject()).uuid)).ToList().ForEach(v => assaysVM.Children.Remove(v));
                assaysVM.RaiseStatusChanged();
            }
        }
        #endregion Start Over

        #region Refresh PIMS Data
        /// <summary>
        /// Execute refresh data in a work thread without returning a value
        /// </summary>
        private void RefreshDataWithoutReturnValue()
        {
            // Like RetrievePimsDataInWorkThread, this closes the window in a finally block. The
            // boolean result of RefreshData is dropped.
            RunAndCloseProgressWindow(() => RefreshData());
        }

        /// <summary>
        /// Execute PIMS data refreshing.
        /// </summary>
        private bool RefreshData()
        {
            // Use wait cursor during data refreshing.
            Cursor currentCursor = VALVARIAUtility.GetCurrentCursor();
            VALVARIAUtility.SetCurrentCursor(Cursors.Wait);

            // The service result is returned, but the recut reset and table saves below run even
            // when it is false.
            bool serviceResult = AFAMPIMSServiceProxy.RefreshData();

            List<IValvariaViewModel> allRecuts = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
            if (allRecuts != null)
            {
                allRecuts.ForEach(iRecutVM =>
                {
                    if (iRecutVM is VALVARIAReCutViewModel recut)
                    {
                        recut.CleanOldUIData();
                        recut.UpdateAssayBuyCrdDistlStructure();
                        recut.StartupType = VALVARIAReCutStartupType.StartOver;
                    }
                });
            }

            // Save buy table
            PimsTable.SaveBuyTable();

            // Save crd distl table.
            PimsTable.SaveCrdDistlTable();

            // Recover cursor
            VALVARIAUtility.SetCurrentCursor(currentCursor);

            return serviceResult;
        }

        /// <summary>
        /// Close all screens which are "Cut Crudes".
        /// </summary>
        private void CloseCutCrudesScreens()
        {
            // Close "Cut Crudes" screens.
            List<IValvariaViewModel> allRecuts = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
            if (allRecuts != null)
            {
                allRecuts.ForEach(cutCrudeChild =>
                {
                    if (cutCrudeChild is VALVARIAReCutViewModel cutCrude)
                    {
                        List<string> panesToBeClosed = new List<string>();
                        // Each recut screen is closed by a pane name built from its DataId. The
                        // name must go through MakeLegalPaneName so it matches the name the pane
                        // was registered under.
                        string orignalPaneName = cutCrude.DataId.ToString();
                        string legalPaneName = VALVARIABasicViewModel.MakeLegalPaneName(orignalPaneName);
                        panesToBeClosed.Add(legalPaneName);
                        // One close event is published per recut screen, each carrying a single
                        // pane name.
                        EventAggregator.GetEvent<VALVARIACloseScreensEvent>().Publish(new VALVARIACloseScreensEventArgs() { PaneNames = panesToBeClosed });
                    }
                });
            }
        }
        #endregion Refresh PIMS Data

        #region Refresh PIMS Data
        /// <summary>
        /// Show the visibility of "Refresh PIMS Data" button
        /// </summary>
        public Visibility RefreshPimsDataVisibility
        {
            get
            {
                return _refreshPimsDataVisibility;
            }
            set
            {
                // Unlike the other visibility setters, this one raises PropertyChanged even when
                // the value does not change.
                _refreshPimsDataVisibility = value;
                base.OnPropertyChanged("RefreshPimsDataVisibility");
            }
        }
        private Visibility _refreshPimsDataVisibility = Visibility.Collapsed;

        /// <summary>
        /// Refresh PIMS data event
        /// </summary>
        public DelegateCommand<object> RefreshPimsDataCommand
        {
            get { return _refreshPimsDataCommand; }
            private set { _refreshPimsDataCommand = value; }
        }
        private DelegateCommand<object> _refreshPimsDataCommand;


        /// <summary>
        /// Refresh PIMS data event handler
        /// </summary>
        private bool CanExecuteRefreshPimsDataCommand(object args)
        {
            return !string.IsNullOrEmpty(SelectedUnit);
        }

        /// <summary>
        /// Refresh PIMS data event
        /// </summary>
        private void ExecuteRefreshPimsDataCommand(object args)
        {
            // Ask user whether do the operation or not.
            var confirmResult = MessageBox.Show(MessageRefreshPimsData, VALVARIAShellResource.Shell_ProductName,
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (confirmResult == MessageBoxResult.No)
            {
                return;
            }

            RefreshPimsData();

            RefreshCrudeCuttingResultsTabStatusTag();

            if (ValvariaOptions.IsDebugEnvironment)
            {
                AFAMPIMSServiceProxy.GetPscAssays();
            }
        }

        /// <summary>
        /// Refresh PIMS data
        /// </summary>
        private void RefreshPimsData()
        {
            // Clear PIMS tables
            ClearPimsTable();

            // Clear PIMS property map table data.
            VALVARIAPimsBuildPropertyMapEventArgs updateEventArgs = new VALVARIAPimsBuildPropertyMapEventArgs();
            // An empty event args instance clears the property map table, as in start over.
            EventAggregator.GetEvent<VALVARIAPimsBuildPropertyMapEvent>().Publish(updateEventArgs);

            // Clear setup info of pimsTable assays
            foreach (IValvariaPIMSTableAssays streamPIMSAssay in PimsTable.PIMSTableAssays)
            {
                // This runs after ClearPimsTable, so it also reaches any branches just created
                // from the model.
                streamPIMSAssay.CutCrudes.SetupList.Clear();
            }

            // Start thread for data retrieving from PIMS module.                       
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(ProgressWindowRetrievingPimsDataMessage);
            VALVARIAProgressWindowHelp.StartWorkThread(new ThreadStart(RefreshDataWithoutReturnValue));
            VALVARIAProgressWindowHelp.ShowProgressWindow();

            if (WizardWindow == null)
            {
                TurnOnWizardWindow = true;
            }

            if (VALVARIAPimsDataChecker.ExistVbalWbal())
            {
                MessageBox.Show(WizardWindow, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.MessageBALCoexistenceCheck,
                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            if (VALVARIAPimsDataChecker.ExistDuplicatedCrudeTags())
            {
                MessageBox.Show(WizardWindow, BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Msg_AssayPIMSCodeDuplicate,
                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            string output = string.Empty;
            if (VALVARIAPimsDataChecker.ExistDuplicatedPropertyTags(ref output))
            {
                MessageBox.Show(WizardWindow, output, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            // A successful refresh also allows the step to be entered, the same as
            // IsDataRetrieved.
            UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer").IsDataRefreshed = true;

            // Cutcrudes excel file info msg.
            PublishUpdateExcelFileInfoEvent();

            // Close all "Cut Crudes" screens.
            CloseCutCrudesScreens();

            // Update all "Cut Crudess" tree nodes' status
            UpdateCutCrudesNodesStatus();

            // Update Buy tree nodes' status
            UpdateBuyNodeStatus();
            // Update PIMS Assay Properties tree nodes' status
            UpdateCrdDistlNodeStatus();
            // Publish event for VALVARIAPimsBuyTableViewModel to build buy table
            PublishBuildBuyTableEvent();
            // Publish event for VALVARIAPimsCrdDistlTableViewModel to build crd distl table
            PublishBuildCrdDistlTableEvent();

            GoToNext();
        }

        /// <summary>
        /// Update all cut crudes node status
        /// </summary>
        private void UpdateCutCrudesNodesStatus()
        {
            List<IValvariaViewModel> allRecuts = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
            if (allRecuts != null)
            {
                allRecuts.ForEach(iRecutVM =>
                {
                    // RaiseStatusChanged is called on every recut view, not only on
                    // VALVARIAReCutViewModel, so each tree node can recompute its state.
                    iRecutVM.RaiseStatusChanged();
                });
            }
        }

        /// <summary>
        /// Show Buy tree node as completed.
        /// </summary>
        private void UpdateBuyNodeStatus()
        {
            IValvariaViewModel modelVM = ValvariaDocument.GetPimsTableModel();
            if (modelVM != null && modelVM.Children != null)
            {
                // Child views are found by their Type string. When the model or the child is
                // missing, nothing is refreshed.
                IValvariaViewModel vmChild = modelVM.Children.FirstOrDefault(x => x.Type == "VALVARIAPimsBuyTableViewModel");
                if (vmChild != null)
                {
                    vmChild.RaiseStatusChanged();
                }
            }
        }

        /// <summary>
        /// Show PIMS Assya Properties tree node as completed.
        /// </summary>
        private void UpdateCrdDistlNodeStatus()
        {
            IValvariaViewModel modelVM = ValvariaDocument.GetPimsTableModel();
            if (modelVM != null && modelVM.Children != null)
            {
                IValvariaViewModel crdDistl = modelVM.Children.FirstOrDefault(x => x.Type == "VALVARIAPimsCrdDistlTableViewModel");
                if (crdDistl != null)
                {
                    crdDistl.RaiseStatusChanged();
                }
            }
        }

        /// <summary>
        /// Publish event to build buy table
        /// </summary>
        private void PublishBuildBuyTableEvent()
        {
            EventAggregator.GetEvent<VALVARIAPimsBuildBuyTableEvent>().Publish(new VALVARIAPimsBuildBuyTableEventArgs());
        }

        /// <summary>
        /// Publish event to build crd distl table
        /// </summary>
        private void PublishBuildCrdDistlTableEvent()
        {
            EventAggregator.GetEvent<VALVARIAPimsBuildCrdDistlTableEvent>().Publish(new VALVARIAPimsBuildCrdDistlTableEventArgs());
        }
        #endregion Refresh PIMS Data

        #region units
        /// <summary>
        /// units for ui binding
        /// </summary>
        private IEnumerable<string> _units;
        public IEnumerable<string> Units
        {
            get
            {
                return _units;
            }
            set
            {
                _units = value;
                OnPropertyChanged("Units");
            }
        }

        /// <summary>
        /// initialize unit enumerable
        /// </summary>
        private void InitializeUnit()
        {
            IValvariaDocument mainDataModel = UnityContainer.Resolve<IValvariaDocument>();
            Units = mainDataModel.UnitSets;
        }

        /// <summary>
        /// selected unit name
        /// </summary>
        private string _selectedUnit = string.Empty;
        public string SelectedUnit
        {
            get
            {
                return _selectedUnit;
            }
            set
            {
                // string.Equals treats null and empty as different, so moving from "" to null
                // still runs the change logic.
                if (!string.Equals(_selectedUnit, value))
                {
                    string oldUnitSet = _selectedUnit;
                    string newUnitSet = value;                   
                    _selectedUnit = value;

                    // The unit change is passed to the document and the child steps before
                    // PropertyChanged is raised, so bindings read values that have already been
                    // converted.
                    OnWzdUnitSetChanged(oldUnitSet, newUnitSet);

                    OnPropertyChanged("SelectedUnit");
                    UpdateButtonsStatus();

                    IValvariaDocument document = UnityContainer.Resolve<IValvariaDocument>();
                    if (document.GetCurrentCase() == null)
                    {
                        return;
                    }
                    IValvariaPIMSTables pimsTable = document.GetCurrentCase().PIMSTables;
                    if (pimsTable == null)
                    {
                        return;
                    }

                    // Clearing the selection does not remove the stored "UnitSet" and does not
                    // bring the warning back; only a non-empty unit is saved.
                    if (!string.IsNullOrEmpty(_selectedUnit))
                    {
                        pimsTable.SetPIMSDataJson("UnitSet", _selectedUnit);
                        IsUnitSelectedWarningEnabled = Visibility.Collapsed;
                    }
                }
            }
        }

        private bool _isUnitEnabled = true;
        /// <summary>
        /// Is unit enabled
        /// </summary>
        public bool IsUnitEnabled
        {
            get
            {
                return _isUnitEnabled;
            }
            set
            {
                _isUnitEnabled = value;
                OnPropertyChanged("IsUnitEnabled");
            }
        }

        /// <summary>
        /// Is unit selected warning enabled
        /// </summary>
        private Visibility _isUnitSelectedWarningEnabled;
        public Visibility IsUnitSelectedWarningEnabled
        {
            get { return _isUnitSelectedWarningEnabled; }
            set
            {
                _isUnitSelectedWarningEnabled = value;
                OnPropertyChanged("IsUnitSelectedWarningEnabled");
            }
        }

        /// <summary>
        /// Update the buttons' status
        /// </summary>
        private void UpdateButtonsStatus()
        {
            // Update the buttons' status
            if (!AFAMPIMSServiceProxy.IsPIMSDataRetrieved())
            {
                // Before any retrieve, only the retrieve command's state is raised. After a
                // retrieve, only the other three are raised. Each list matches the buttons shown
                // in that state.
                RetrievePimsDataCommand.RaiseCanExecuteChanged();
            }
            else
            {
                SkipCommand.RaiseCanExecuteChanged();
                StartOverCommand.RaiseCanExecuteChanged();
                RefreshPimsDataCommand.RaiseCanExecuteChanged();
            }

            // IsCompleted is only ever set to true here, never back to false.
            if (AFAMPIMSServiceProxy.IsPIMSDataRetrieved())
            {
                IsCompleted = true;
            }
        }

        /// <summary>
        /// Unit set changed
        /// </summary>
        /// <param name="oldUnitSet"></param>
        /// <param name="newUnitSet"></param>
        private void OnWzdUnitSetChanged(string oldUnitSet, string newUnitSet)
        {
            IValvariaDocument document = UnityContainer.Resolve<IValvariaDocument>();
            // The new unit set is passed twice, presumably as both a target and a case unit. The
            // empty string fills the argument between them.
            document.UnitSetChanged(newUnitSet, string.Empty, oldUnitSet, newUnitSet);
            document.SelectedUnitSetCase = newUnitSet;


            // FindChildViewModel finds sibling steps by their Type string. A step that is not
            // found is skipped.
            VALVARIACutCrudesWizardMapPropertiesViewModel mProperties = this.FindChildViewModel("VALVARIACutCrudesWizardMapPropertiesViewModel") as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (mProperties != null)
            {
                mProperties.OnWzdUnitSetChanged();
            }

            //  Update CutPoints' unit
            VALVARIACutCrudesWizardDefineCutPointsViewModel defineCutPointsVM = this.FindChildViewModel("VALVARIACutCrudesWizardDefineCutPointsViewModel") as VALVARIACutCrudesWizardDefineCutPointsViewModel;
            if (defineCutPointsVM != null)
            {
                // Every child must be a VALVARIACutCrudesCutMapViewModel, or the cast in the
                // foreach throws.
                foreach (VALVARIACutCrudesCutMapViewModel cutVm in defineCutPointsVM.Children)
                {
                    // Each cut point takes the name of the temperature unit from the current unit
                    // set. This assumes the document has already switched CurrentUnits in the
                    // calls above.
                    cutVm.UpdateCutUnit(ValvariaCase.CurrentUnits.GetUnitValueForDimension("Temperature").Name);
                }
            }
        }

        /// <summary>
        /// Sets whether Unit ComboBox is Enabled
        /// </summary>
        /// <param name="isUnitEnabled"></param>
        public void SetIsUnitEnabled(bool isUnitEnabled)
        {
            IsUnitEnabled = isUnitEnabled;
        }
        #endregion units

        /// <summary>
        /// Update wizard steps after navigating to another step.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void NavPanSelItemChanged(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            // Both handlers run for every navigation. Each one returns early unless this step is
            // the new step or the old one.
            OnSelected(e);
            OnDeselected(e);
        }

        /// <summary>
        /// Handle event when navigate to the current wizard step.
        /// </summary>
        /// <param name="e"></param>
        private void OnSelected(VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            if (!string.Equals(e.NewVmType, this.Type))
            {
                return;
            }
            BuildData();
        }

        /// <summary>
        /// Update the visibilities and tooltips of some buttons
        /// </summary>
        private void UpdateStatus()
        {
            if (!AFAMPIMSServiceProxy.IsPIMSDataRetrieved())
            {
                RetrievePimsDataVisibility = Visibility.Visible;
                StartOverVisibility = Visibility.Collapsed;
                RefreshPimsDataVisibility = Visibility.Collapsed;
            }
            else if (AFAMPIMSServiceProxy.IsPIMSDataRetrieved())
            {
                RetrievePimsDataVisibility = Visibility.Collapsed;
                StartOverVisibility = Visibility.Visible;
                RefreshPimsDataVisibility = Visibility.Visible;

                if (ValvariaDocument.GetCurrentCase() == null)
                {
                    return;
                }
                IValvariaPIMSTables pimsTable = ValvariaDocument.GetCurrentCase().PIMSTables;
                if (pimsTable == null)
                {
                    return;
                }

                // When data was retrieved earlier, the PIMS service is reloaded from the JSON
                // saved in the case, so steps after this one can work without fetching again.
                PSCAssayContract.AssayExcelFiles assayFiles = VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.AssayExcelFiles>(pimsTable.GetPIMSDataJson("AssayExcelFiles"));
                IEnumerable<PSCAssayContract.EntityBase> assayLibraryInfoList = VALVARIAUtility.DeserializeJsonStringToObject<IEnumerable<PSCAssayContract.EntityBase>>(pimsTable.GetPIMSDataJson("AssayLibraryInfoList"));
                PSCAssayContract.Assays assays = VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.Assays>(pimsTable.GetPIMSDataJson("PimsAssays"));
                PSCAssayContract.Supplies supplies = VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.Supplies>(pimsTable.GetPIMSDataJson("Supplies"));
                PSCAssayContract.DistillationUnits distillationUnits = VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.DistillationUnits>(pimsTable.GetPIMSDataJson("DistillationUnits"));

                AFAMPIMSServiceProxy.SetPimsAssays(assays);
                AFAMPIMSServiceProxy.SetAssayExcelFiles(assayFiles);
                AFAMPIMSServiceProxy.SetAssayLibraryInfoList(assayLibraryInfoList);
                AFAMPIMSServiceProxy.SetSuppies(supplies);
                AFAMPIMSServiceProxy.SetDistillationUnits(distillationUnits);

                string strCases = pimsTable.GetPIMSDataJson("SCECases");
                // Periods are restored only when cases are present, because the periods are stored
                // inside the case block.
                if (!string.IsNullOrEmpty(strCases))
                {
                    PSCCase.Cases scecases = VALVARIAUtility.DeserializeJsonStringToObject<PSCCase.Cases>(strCases);
                    AFAMPIMSServiceProxy.Proxy.SetCases(scecases);
                    string strSCEPeriods = pimsTable.GetPIMSDataJson("SCEPeriods");
                    if (!string.IsNullOrEmpty(strSCEPeriods))
                    {
                        PSCAssayContract.Periods scePeriods = VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.Periods>(strSCEPeriods);
                        AFAMPIMSServiceProxy.Proxy.SetPeriods(scePeriods);
                    }
                }
            }

            RetrievePimsDataCommand.RaiseCanExecuteChanged();
            SkipCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handle event when leave the current wizard step to others.
        /// </summary>
        /// <param name="e"></param>
        private void OnDeselected(VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            if (!string.Equals(e.OldVmType, this.Type))
            {
                return;
            }
        }

        /// <summary>
        /// Handle event when navigate to other wizard step.
        /// </summary>
        /// <param name="oldStep"></param>
        /// <returns></returns>
        public override bool CanBeNavigatedTo(VALVARIAWizardStep oldStep)
        {                       
            // Entry needs at least one retrieve or refresh, and is allowed only when coming
            // directly from the map-crudes step.
            IValvariaPimsServicer servicer = UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
            // Can navigate if retrieve or reresh data at least at once.
            if (!servicer.IsDataRetrieved && !servicer.IsDataRefreshed)
            {
                return false;
            }

            // A missing old step, workspace or view model blocks navigation.
            if (oldStep == null)
            {
                return false;
            }

            if (oldStep.Workspace == null)
            {
                return false;
            }

            if (oldStep.Workspace.WorkspaceViewModel == null)
            {
                return false;
            }

            bool canNavigate = false;

            // This cast assumes the workspace view model is a VALVARIABasicViewModel. Any other
            // type throws instead of returning false.
            string beforeNavigateVmType = ((VALVARIABasicViewModel)oldStep.Workspace.WorkspaceViewModel).Type;
            const string matchedString = "VALVARIACutCrudesWizardMapCrudesViewModel";

            if (string.Equals(beforeNavigateVmType, matchedString))
            {
                canNavigate = true;
            }
            else
            {
                canNavigate = false;
            }

            return canNavigate;
        }

        /// <summary>
        /// Build data.
        /// </summary>
        public override void BuildData()
        {
            // Units are loaded before the status update, so the unit list is filled before the
            // PIMS state is restored.
            InitializeUnit();
            UpdateStatus();
        }
    }
}
