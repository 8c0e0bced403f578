/*
 * Runs a crude-assay evaluation inside a PIMS host and keeps the host's data intact around it. On
 * construction it asks for PIMS data through the event aggregator and takes a snapshot of the
 * service's assays, supplies, distillation units, cases and periods, which RestorePimsServiceData
 * can push back. BackupAssaysInCase moves the current case's assays aside, and
 * RestoreBackupAssaysForCase puts them back ahead of any assays added during the evaluation. The
 * find-crude, setup and results child view models are resolved lazily from the Unity container by
 * name, and each is given this object as Parent. Applying an assay from the find step passes its
 * filter table to the setup step and unlocks the setup tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using System.Windows.Input;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;

using System.Windows;
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    internal class VALVARIAEvaluationViewModel : VALVARIABasicViewModel, IEvaluationViewModel, INotifyPropertyChanged, IValvariaEvaluationExit
    {
        #region Member data

        /// <summary>
        /// Snapshot of PIMS service data, filled by BackupPimsServiceData and written back by
        /// RestorePimsServiceData; a null field means that part has not been captured yet.
        /// </summary>
        private PSCAssayContract.Assays _assayManagerAssays;
        private PSCAssayContract.Supplies _assayManagerSupplies;
        private PSCAssayContract.DistillationUnits _assayManagerDistUnits;
        private PSCCase.Cases _assayManagerCases;
        private PSCAssayContract.Periods _assayManagerPeriods;

        private VALVARIAFindCrudeViewModel _FindCrudeViewModel = null;
        private VALVARIASetupEvaluationViewModel _SetupEvaluationViewModel = null;
        private Boolean _SetupTabEnabled = false;

        private Visibility _SetUpImageVisbility = Visibility.Collapsed;
        private Visibility _ResultsImageVisbility = Visibility.Collapsed;

        private IValvariaViewModel _ResultsViewModel = null;
        private Boolean _ResultstabEnabled = false;

        /// <summary>
        /// One-shot guard for BackupAssaysInCase, so assays are moved aside at most once per
        /// instance.
        /// </summary>
        private Boolean _AssayBackupDone = false;

        /// <summary>
        /// Assays taken out of the current case by BackupAssaysInCase, kept so
        /// RestoreBackupAssaysForCase can copy them back.
        /// </summary>
        private List<IValvariaAssay> _backupAssays = new List<IValvariaAssay>();

        private IEventAggregator _eventAggregator;
        #endregion

        #region Constructor
        public VALVARIAEvaluationViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            
            // Assigning through the property runs its setter, which unhooks from any earlier
            // aggregator and hooks into this one; it must come before
            // PublishRetrievePimsDataEvent, which does nothing while the aggregator is null.
            EventAggregator = eventAggregator;
            UnityContainer = container;
            this.Type = "VALVARIAEvaluationViewModel";

            PublishRetrievePimsDataEvent();
            this.BackupPimsServiceData();

            // The commands are created last, so UpdateCommandState must tolerate being called
            // before ApplyAssayCommand exists.
            ApplyAssayCommand = new DelegateCommand<object>(ExecuteApplyAssayCommand, CanExecuteApplyAssayCommand);
            RetrievePimsDataCommand = new DelegateCommand<object>(ExecuteRetrievePimsDataCommand, CanExecuteRetrievePimsDataCommand);
        }

        #endregion
        public VALVARIAPimsAssayBranchViewModel CurrentPIMSAssayVM
        {
            get;
            set;
        }
        /// <summary>
        /// Each part is fetched only while its snapshot is null, so repeated calls never overwrite
        /// a captured value. If the proxy is null, nothing is captured and IsServiceDataReady stays
        /// false.
        /// </summary>
        public void BackupPimsServiceData()
        {
            if (AFAMPIMSServiceProxy.Proxy != null)
            {
                #region Backup assay
                if (this.AssayManagerAssays == null)
                {
                    PSCAssayContract.Assays assays = AFAMPIMSServiceProxy.GetPscAssays();
                    // An empty or null assay result is not stored, so the field stays null and the
                    // next call tries again.
                    if (assays != null && assays.Count > 0)
                    {
                        this.AssayManagerAssays = assays;
                    }
                }
                #endregion

                #region Backup supply
                if (this.AssayManagerSupplies == null)
                {
                    // The collection is created before the fetch, so even a null result leaves an
                    // empty snapshot that later calls will not refetch.
                    this.AssayManagerSupplies = new PSCAssayContract.Supplies();

                    // Items are added one by one into the new collection, so adding to or removing
                    // from the collection GetSupplies returned does not change the snapshot.
                    PSCAssayContract.Supplies pscSupplies = AFAMPIMSServiceProxy.GetSupplies();
                    if (pscSupplies != null)
                    {
                        pscSupplies.ToList().ForEach(
                            delegate(PSCAssayContract.Supply supply)
                            {
                                this.AssayManagerSupplies.Add(supply);
                            });
                    }
                }
                #endregion

                #region Backup distillation unit
                if (this.AssayManagerDistUnits == null)
                {
                    this.AssayManagerDistUnits = new PSCAssayContract.DistillationUnits();

                    PSCAssayContract.DistillationUnits pscDistUnits = AFAMPIMSServiceProxy.GetDistillationUnits();
                    if (pscDistUnits != null)
                    {
                        pscDistUnits.ToList().ForEach(
                            delegate(PSCAssayContract.Mode mode)
                            {
                                this.AssayManagerDistUnits.Add(mode);
                            });
                    }

                }
                #endregion

                #region Backup case
                if (this.AssayManagerCases == null)
                {
                    // Stored as returned; if the proxy yields null the field stays null and is
                    // fetched again next time.
                    this.AssayManagerCases = AFAMPIMSServiceProxy.Proxy.GetCases();
                }

                #endregion

                #region Backup period
                if (this.AssayManagerPeriods == null)
                {
                    this.AssayManagerPeriods = AFAMPIMSServiceProxy.Proxy.GetPeriods();
                }

                #endregion

            }
        }

        /// <summary>
        /// Readiness depends on the assay snapshot alone; supplies, units, cases and periods are
        /// not checked.
        /// </summary>
        public Boolean IsServiceDataReady()
        {
            if (this.AssayManagerAssays != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pushes all five snapshots back and only then calls ReinitializePscData, so the
        /// reinitialisation sees the restored values.
        /// </summary>
        public void RestorePimsServiceData()
        {
            if (AFAMPIMSServiceProxy.Proxy != null)
            {
                AFAMPIMSServiceProxy.Proxy.SetAssays(this.AssayManagerAssays);

                AFAMPIMSServiceProxy.Proxy.SetSupplies(this.AssayManagerSupplies);

                AFAMPIMSServiceProxy.Proxy.SetDistUnits(this.AssayManagerDistUnits);

                AFAMPIMSServiceProxy.Proxy.SetCases(this.AssayManagerCases);

                AFAMPIMSServiceProxy.Proxy.SetPeriods(this.AssayManagerPeriods);

                AFAMPIMSServiceProxy.ReinitializePscData();
            }
         
        }

        #region Assay
        public PSCAssayContract.Assays AssayManagerAssays
        {
            get
            {
                return _assayManagerAssays;
            }
            set
            {
                _assayManagerAssays = value;
            }
        }
        #endregion

        #region Supplies
        public PSCAssayContract.Supplies AssayManagerSupplies
        {
            get
            {
                return _assayManagerSupplies;
            }
            set
            {
                _assayManagerSupplies = value;
            }

        }
        #endregion

        #region DistillationUnits
        public PSCAssayContract.DistillationUnits AssayManagerDistUnits
        {
            get
            {
                return _assayManagerDistUnits;
            }
            set
            {
                _assayManagerDistUnits = value;
            }
        }
        #endregion

        #region Cases
        public PSCCase.Cases AssayManagerCases
        {
            get
            {
                return _assayManagerCases;
            }
            set
            {
                _assayManagerCases = value;
            }
        }


        #endregion

        #region Periods
        public PSCAssayContract.Periods AssayManagerPeriods
        {
            get
            {
                return _assayManagerPeriods;
            }
            set
            {
                _assayManagerPeriods = value;
            }
        }
        #endregion

        #region Find crude ViewModel
        public VALVARIAFindCrudeViewModel FindCrudeViewModel
        {
            get
            {
                // Created on first read: resolved by name, cast, given this as Parent and
                // subscribed to selectedCrudeChanged once. A model assigned through the setter
                // gets neither the Parent nor the subscription.
                if (_FindCrudeViewModel == null)
                {
                    _FindCrudeViewModel = _container.Resolve<IValvariaViewModel>("VALVARIAFindCrudeViewModel") as VALVARIAFindCrudeViewModel;
                    _FindCrudeViewModel.Parent = this;
                    _FindCrudeViewModel.selectedCrudeChanged += new VALVARIAFindCrudeViewModel.selectedCrudeChangedHandler(_FindCrudeViewModel_selectedCrudeChanged);
                }
                return _FindCrudeViewModel;
            }
            set
            {
                _FindCrudeViewModel = value;
                OnPropertyChanged("FindCrudeViewModel");
            }
        }

        /// <summary>
        /// ApplyAssayCommand's CanExecute depends on the selected assay name, so a crude change
        /// must make the command re-query it.
        /// </summary>
        void _FindCrudeViewModel_selectedCrudeChanged(object sender,selectedCrudeChangedHandlerArgs arg)
        {
            UpdateCommandState();
        }
        #endregion

        #region Setup evaluation ViewModel
        public VALVARIASetupEvaluationViewModel SetupEvaluationViewModel
        {
            get
            {
                // Resolved by name on first read and linked back through Parent, as the find-crude
                // model is.
                if (_SetupEvaluationViewModel == null)
                {
                    _SetupEvaluationViewModel = _container.Resolve<IValvariaViewModel>("VALVARIASetupEvaluationViewModel") as VALVARIASetupEvaluationViewModel;
                    _SetupEvaluationViewModel.Parent = this;
                }
                return _SetupEvaluationViewModel;
            }
            set
            {
                _SetupEvaluationViewModel = value;
                OnPropertyChanged("SetupEvaluationViewModel");
            }
        }
        public Boolean SetupTabEnabled
        {
            get
            {
                return _SetupTabEnabled;
            }
            // Raises PropertyChanged on every assignment, even when the value is unchanged, unlike
            // the visibility setters.
            set
            {
                _SetupTabEnabled = value;
                OnPropertyChanged("SetupTabEnabled");
            }
        }
        public Visibility SetUpImageVisbility
        {
            get
            {
                return _SetUpImageVisbility;
            }
            set
            {
                // Notifies only on a real change, so setting the same visibility again causes no
                // UI update.
                if (value != _SetUpImageVisbility)
                {
                    _SetUpImageVisbility = value;
                    OnPropertyChanged("SetUpImageVisbility");
                }
            }
        }
        #endregion

        #region Results ViewModel
        public IValvariaViewModel ResultsViewModel
        {
            get
            {
                // The resolved object is cast to VALVARIAResultsViewModel to set Parent, while the
                // field keeps the interface type.
                if (_ResultsViewModel == null)
                {
                    _ResultsViewModel = _container.Resolve<IValvariaViewModel>("VALVARIAResultsViewModel");
                    (_ResultsViewModel as VALVARIAResultsViewModel).Parent = this;
                }
                return _ResultsViewModel;
            }
            set
            {
                _ResultsViewModel = value;
                OnPropertyChanged("ResultsViewModel");
            }
        }

        public Boolean ResultstabEnabled
        {
            get
            {
                return _ResultstabEnabled;
            }
            set
            {
                if (value != _ResultstabEnabled)
                {
                    _ResultstabEnabled = value;
                    OnPropertyChanged("ResultstabEnabled");
                }
            }
        }
        public Visibility ResultsImageVisbility
        {
            get
            {
                return _ResultsImageVisbility;
            }
            set
            {
                if (value != _ResultsImageVisbility)
                {
                    _ResultsImageVisbility = value;
                    OnPropertyChanged("ResultsImageVisbility");
                }
            }
        }
        #endregion

        #region refactor code 

        public List<IValvariaAssay> BackupAssays
        {
            get
            {
                return _backupAssays;
            }
            set
            {
                _backupAssays = value;
            }
        }
        /// <summary>
        /// The flag is set before any check, so the method does nothing on later calls even when
        /// the first call found no case. With a case holding A and B, BackupAssays becomes [A, B]
        /// and the case is left empty. When the case has no assays, BackupAssays keeps its earlier
        /// contents.
        /// </summary>
        public void BackupAssaysInCase()
        {
            if (_AssayBackupDone) return;
            _AssayBackupDone = true;

            // ValvariaCase resolves the document on every read and may create a case, so it is
            // read once into a local for the checks.
            IValvariaCase afamcase = this.ValvariaCase;
            if (afamcase != null)
            {
                if (afamcase.Assays != null)
                {
                    List<IValvariaAssay> assays = afamcase.Assays.ToList();
                    if (assays != null && assays.Count > 0)
                    {
                        BackupAssays.Clear();
                        assays.ForEach(
                            delegate(IValvariaAssay assay)
                            {
                                BackupAssays.Add(assay);
                            });

                        // Removal runs from the last index down and rebuilds the list on each
                        // pass, because RemoveAssay changes the case's Assays sequence.
                        for (int i = ValvariaCase.Assays.Count() - 1; i >= 0; i--)
                        {
                            ValvariaCase.RemoveAssay(ValvariaCase.Assays.ToList()[i]);
                        }
                    }
                }
            }

            IValvariaDocument doc = _container.Resolve<IValvariaDocument>();
            IValvariaOptions afamoption = this.UnityContainer.Resolve<IValvariaOptions>();
            // The case model's children are refreshed here only in automation mode; the tree
            // refresh event below is published in every case.
            if (afamcase != null && afamoption.IsAutoMation)
            {
                doc.GetCurrentCaseModel().UpdateChildren();
            }
            EventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(new VALVARIARefreshTreeEventArgs() { Type = "update" });
        }

        /// <summary>
        /// Does nothing unless IsRestoredRequired is true. Otherwise it clears the find-crude data,
        /// rebuilds the case's assay list, returns to design mode, checks out the case's tracking
        /// key and navigates to the active PIMS assay node.
        /// </summary>
        public void RestoreBackupAssaysForCase(Boolean IsRestoredRequired)
        {
            if (!IsRestoredRequired) return;

            if (FindCrudeViewModel != null)
            {
                FindCrudeViewModel.CleanDataWhenExistSCE();
            }

            if (this.ValvariaCase != null && BackupAssays != null)
            {
                IValvariaCase afamcase = this.ValvariaCase;

                // The current assays are captured before removal, so they can be added again after
                // the backups.
                List<IValvariaAssay> assays = afamcase.Assays != null ? afamcase.Assays.ToList() : new List<IValvariaAssay>();
                if (afamcase.Assays != null)
                {
                    for (int i = afamcase.Assays.Count() - 1; i >= 0; i--)
                    {
                        afamcase.RemoveAssay(afamcase.Assays.ToList()[i]);
                    }
                }

                // Backups are copied first and the assays present at restore time after them. For
                // example, with backups [A, B] and a case holding [C], the case ends as A, B, C.
                // The -1 argument is used for every copy.
                for (int i = 0; i <= BackupAssays.Count - 1; i++)
                {
                    afamcase.CopyAssay(BackupAssays[i], BackupAssays[i].Name, -1);
                }

                foreach (IValvariaAssay assay in assays)
                {
                    afamcase.CopyAssay(assay, assay.Name, -1);
                }
            }

            SetBackRunMode();

            // Reads ValvariaCase again outside the null check above, so a document with no case
            // gets one here.
            this.ValvariaCase.CheckOutTrackingKeyInCase();

            // Navigation uses CurrentPIMSAssayVM's ActiveNodePath, so that property must be set
            // before restoring.
            var eventitem = new VALVARIANavigatorToEventArgs { Path = CurrentPIMSAssayVM.ActiveNodePath };
            _eventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(eventitem);
        }

        /// <summary>
        /// Switches the run mode to design, then refreshes the document's commands so their
        /// availability matches the new mode. It then updates the case model's children and asks
        /// the tree to refresh.
        /// </summary>
        private void SetBackRunMode()
        {
            IValvariaOptions afamoption = this.UnityContainer.Resolve<IValvariaOptions>();
            afamoption.RunMode = VALVARIARunMode.rmDesign;
            IValvariaDocument doc = _container.Resolve<IValvariaDocument>();
            doc.RefreshCommands();

            doc.GetCurrentCaseModel().UpdateChildren();
            EventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(new VALVARIARefreshTreeEventArgs() { Type = "update" });
        }
        #endregion

        #region Eventaggregator
        /// <summary>
        /// Marked for Unity property injection. The setter moves event hooks from the old
        /// aggregator to the new one and ignores assigning the same instance.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                if (_eventAggregator != value)
                {
                    IEventAggregator oldaggregator;
                    oldaggregator = _eventAggregator;
                    if (oldaggregator != null)
                    {
                        UnregisterEvents(oldaggregator);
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
        /// Both hook methods have empty bodies, so swapping the aggregator subscribes to nothing.
        /// </summary>
        private void UnregisterEvents(IEventAggregator aggregator)
        {
        }
        private void RegisterEvents(IEventAggregator aggregator)
        {
        }
        #endregion Eventaggregator

        #region PropertyChanges

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies nothing and checks the event for null first, so raising with no subscribers is a
        /// no-op.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Fills both dictionaries through the proxy, using the setup step's reference case and
        /// period and the results step's economic summary case number. Any exception, including one
        /// from a results model that is not a VALVARIAResultsViewModel, is caught and reported as
        /// false.
        /// </summary>
        public Boolean getPieChartDataSource(ref Dictionary<string, double> refCaseCrudeActivityDic, ref Dictionary<string, double> EvaCaseCrudeActivityDic)
        {
            try
            {
                VALVARIASetupEvaluationViewModel setupevaluation = this.SetupEvaluationViewModel;
                VALVARIAResultsViewModel resultViewModel = this.ResultsViewModel as VALVARIAResultsViewModel;

                return AFAMPIMSServiceProxy.getPieChartDataSource(setupevaluation.RefCaseForResult, setupevaluation.Period, resultViewModel.EconomicSummary.CaseNumber, ref refCaseCrudeActivityDic, ref EvaCaseCrudeActivityDic);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reading this creates the setup view model if it does not exist yet.
        /// </summary>
        public string currentAssayPimsCode
        {
            get
            {
                return this.SetupEvaluationViewModel.PIMSCode;
            }
        }
        #endregion

        #region ValvariaCase
        public IValvariaCase ValvariaCase
        {
            get
            {
                return GetValvariaCase();
            }
        }

        /// <summary>
        /// Returns the document's current case, creating one with an empty name when none exists,
        /// so reading ValvariaCase can add a case. It returns null when no document resolves or
        /// creation fails.
        /// </summary>
        private IValvariaCase GetValvariaCase()
        {
            IValvariaCase afamcase = null;

            IValvariaOptions afamoption = this.UnityContainer.Resolve<IValvariaOptions>();
            IValvariaDocument doc = _container.Resolve<IValvariaDocument>();
            if (doc != null)
            {
                afamcase = doc.GetCurrentCase();
                if (afamcase == null)
                {
                    if (doc.CreateNewCase(string.Empty))
                    {
                        afamcase = doc.GetCurrentCase();
                    }
                }
            }

            return afamcase;
        }

        #endregion

        #region GUI command handler
        /// <summary>
        /// The as-cast turns into a no-op when ApplyAssayCommand is not yet set or is not a
        /// DelegateCommand&lt;object&gt;.
        /// </summary>
        public void UpdateCommandState()
        {
            DelegateCommand<object> command = ApplyAssayCommand as DelegateCommand<object>;
            if (command != null)
            {
                command.RaiseCanExecuteChanged();
            }
        }
        #endregion

        public ICommand ApplyAssayCommand { get; private set; }
        /// <summary>
        /// Enabled only while the find step holds a non-empty assay name; evaluating it creates the
        /// find-crude model if needed.
        /// </summary>
        private bool CanExecuteApplyAssayCommand(object args)
        {
            if (string.IsNullOrEmpty(this.FindCrudeViewModel.assayName))
            {
                return false;
            }

            return true;
        }
        private void ExecuteApplyAssayCommand(object args)
        {
            // The setup step is rebuilt and unlocked only when sending the library assay to the
            // case succeeds; on failure the tabs and images stay as they were.
            if (this.FindCrudeViewModel.SendUseAssayFromLibraryToCase())
            {

                //when applying new assay, so it need to update setup page
                this.SetupEvaluationViewModel.FilterTable = this.FindCrudeViewModel.FilterTable;
                this.SetupEvaluationViewModel.BuildData();
                this.SetupEvaluationViewModel.UpdateStatus();
                this.SetupTabEnabled = true;
                this.SetUpImageVisbility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Set by the caller before ExitEvalution to tell a normal exit from an abandoned one.
        /// </summary>
        Boolean _existNormally = false;
        public Boolean IsNormallyExiting
        {
            get
            {
                return _existNormally;
            }
            set
            {
                _existNormally = value;
            }
        }

        /// <summary>
        /// On an abandoned exit, removes the assay the find step applied from the current case by
        /// name. If no assay name was chosen, nothing is removed.
        /// </summary>
        public void ExitEvalution()
        {
            if (!IsNormallyExiting)
            {
                String assayname = this.FindCrudeViewModel.assayName;
                if (!String.IsNullOrEmpty(assayname))
                {
                    ValvariaCase.RemoveAssay(assayname);
                }
            }
        }

        #region RetrievePimsDataCommand

        DelegateCommand<object> _retrievePimsDataCommand = null;
        public DelegateCommand<object> RetrievePimsDataCommand
        {
            get
            {
                return _retrievePimsDataCommand;
            }

            set
            {
                _retrievePimsDataCommand = value;
                this.OnPropertyChanged("RetrievePimsDataCommand");
            }
        }

        /// <summary>
        /// The retrieve command and the constructor share PublishRetrievePimsDataEvent, so both
        /// send the same request with fresh, empty arguments.
        /// </summary>
        private void ExecuteRetrievePimsDataCommand(object args)
        {
            PublishRetrievePimsDataEvent();
        }

        private void PublishRetrievePimsDataEvent()
        {
            // With no aggregator injected, the request is dropped silently.
            if (this.EventAggregator == null) return;
            
            var eventArgs = new VALVARIAPimsRetrievePimsDataEventArgs();
            this.EventAggregator.GetEvent<VALVARIAPimsRetrievePimsDataEvent>().Publish(eventArgs);
        }

        /// <summary>
        /// Always executable, so the command never disables its bound control.
        /// </summary>
        private bool CanExecuteRetrievePimsDataCommand(object args)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Unknown command names are ignored. For GetCurrentAssayBranchName, args must be an
        /// VALVARIACommandGeneralResult. Its Result is left unchanged when there is no current assay
        /// branch.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (String.IsNullOrEmpty(commandname)) return;

            if (commandname == "GetCurrentAssayBranchName")
            {
                // A null or wrongly typed args gives a null generalResult, and the assignment
                // below would then throw once a current branch exists.
                VALVARIACommandGeneralResult generalResult = args as VALVARIACommandGeneralResult;
                if (CurrentPIMSAssayVM != null && CurrentPIMSAssayVM.AssayBranch != null)
                {
                    generalResult.Result = CurrentPIMSAssayVM.AssayBranch.PIMSTableAssayName; 
                }
            }
        }
    }
}
