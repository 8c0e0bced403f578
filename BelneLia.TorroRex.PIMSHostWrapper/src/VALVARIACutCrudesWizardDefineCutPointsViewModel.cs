/*
 * Builds one cut-map child per PIMS table assay when this wizard step is selected. When the step
 * is left, it can prompt for assay reimport and pushes each child's cut map to the engine. It
 * reports the step complete once each distinct recut parent has a valid cut map. Navigation events
 * drive the flow: NavPanSelItemChanged runs OnSelected, which builds data, then OnDeselected,
 * which saves and checks the target step; each matches the event's type strings against Type.
 * Setting IsCutMapChanged disables unit editing on the map-crudes and retrieve-PIMS-data steps,
 * and RunCommand answers a few named queries from other view models.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using PSCAssayContract;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Wizard step view model whose children are cut-map view models, one for each PIMS assay that
    /// has a matching recut view model.
    /// </summary>
    public class VALVARIACutCrudesWizardDefineCutPointsViewModel : VALVARIACutCrudesWizardPimsBaseViewModel
    {
        private bool _isCutMapChanged;
        private bool _moveAllRows;

        #region Constructors and Initialization
        private List<VALVARIACutCrudesCutMapViewModel> _childViewModels;
        public VALVARIACutCrudesWizardDefineCutPointsViewModel(IUnityContainer container, 
            IEventAggregator eventAggregator) : base(container, eventAggregator)
        {
            // Every event filter below compares against this string, so it must equal the type
            // name other steps put in event args.
            Type = "VALVARIACutCrudesWizardDefineCutPointsViewModel";
        }

        public void initializeBranchData()
        {
            
        }
        #endregion

        #region Methods
        #region Methods overridden
        #region Methods.ButtonGroupClick (Override)
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // The button group is shared by all steps, so clicks made while another step is
            // current are ignored.
            if (!string.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }

            switch (e.ClickedButton)
            {
                case VALVARIAWizardButton.OK:
                case VALVARIAWizardButton.Cancel:
                    // OK and Cancel both close the wizard with the same flags; any other button
                    // does nothing here.
                    CloseWizard(e.ClickedButton, false, false);
                    break;
            }
        }
        #endregion Methods.ButtonGroupClick (Override)

        #region Methods.ShowReimportMessage
        protected void ShowReimportMessage()
        {
            // With no children there is no reimport flag to read, so no message is shown.
            if (Children == null ||
                Children.Count == 0)
            {
                return;
            }

            bool show = false;

            // One flagged child is enough to show the reminder.
            foreach (var cutViewModel in Children)
            {
                if (((VALVARIACutCrudesCutMapViewModel) cutViewModel).RemindUserReimport)
                {
                    show = true;
                    break;
                }
            }

            if (!show)
            {
                return;
            }
            // The reimport check runs only when the table has property info, but the flags below
            // are cleared either way.
            if (PimsTable != null && PimsTable.PropInfoList != null && PimsTable.PropInfoList.Count > 0)
            {
                VALVARIAPimsHostWrapperUtility.CheckReimportAssaysRequired(ValvariaCase, true);
            }
            // Clearing the flags stops the same reminder from appearing on the next save.
            foreach (var cutViewModel in Children)
            {
                ((VALVARIACutCrudesCutMapViewModel) cutViewModel).RemindUserReimport = false;
            }
        }
        #endregion Methods.ShowReimportMessage

        #region Methods.SetBranchCutMapData
        private void SetBranchCutMapData()
        {
            // The cast relies on Children holding only cut-map view models, which is what
            // BuildChildVms adds.
            foreach (var cutMapViewModel in Children)
            {
                ((VALVARIACutCrudesCutMapViewModel)cutMapViewModel).SetCutMapDataToEngine();
            }
        }
        #endregion Methods.SetBranchCutMapData
        
        #region Navigation Panel Selection Changed 
        protected override void NavPanSelItemChanged(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            // Both handlers run on every change and each filters itself. Moving from this step to
            // map properties makes OnSelected return early and OnDeselected save.
            OnSelected(e);
            OnDeselected(e);
        }
        #endregion Navigation Panel Selection Changed

        #region
        private void OnSelected(VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            if (!string.Equals(e.NewVmType, Type))
            {
                return;
            }

            BuildData();
        }

        private void OnDeselected(VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            if (!string.Equals(e.OldVmType, Type))
            {
                return;
            }

            SaveChange();

            // After saving, the step being entered is checked so it can reflect the cut points
            // just written.
            if (string.Equals(e.NewVmType, "VALVARIACutCrudesWizardMapPropertiesViewModel"))
            {
                CheckMapPropsStepIsCompleted();
            }
            else if (string.Equals(e.NewVmType, "VALVARIACutCrudesWizardTransferDataViewModel"))
            {
                CheckAssaySourceInTrsfDataStep();
            }
        }
        #endregion
        #endregion Methods overridden

        #region Methods
        #region Methods.IsCompleted
        public override bool IsCompleted
        {
            get
            {
                // The getter always recomputes from the children and ignores any value the setter
                // passed to the base.
                return isCutMapComplete();
            }
            set
            {
                base.IsCompleted = value;
            }
        }

        /// <summary>
        /// Only the first child seen for each recut parent name is kept. For children A (parent X,
        /// valid), B (parent X, invalid) and C (parent Y, valid), the result is {X: true, Y: true},
        /// which is complete. No children also returns true.
        /// </summary>
        private bool isCutMapComplete()
        {
            Dictionary<string, bool> dictCutValid = new Dictionary<string, bool>();

            // The typed loop variable casts each child, so every child must be a cut-map view
            // model.
            foreach (VALVARIACutCrudesCutMapViewModel cutMapViewModel in this.Children)
            {
                if (!dictCutValid.ContainsKey(cutMapViewModel.RecutViewModel.Parent.Name))
                {
                    dictCutValid.Add(cutMapViewModel.RecutViewModel.Parent.Name, cutMapViewModel.IsValidPimsCutMap);
                }
            }

            if (!dictCutValid.Values.ToList().Contains(false))
            {
                return true;
            }

            return false;
        }
        #endregion Methods.IsCompleted

        #region Methods.IsChanged
        public void SetIsChanged(bool isChanged)
        {
            IsCutMapChanged = isChanged;
        }
        public bool IsCutMapChanged
        {
            get { return _isCutMapChanged; }
            set
            {
                // The notification fires only on a real change, so setting the same value twice
                // has no side effects.
                if (_isCutMapChanged != value)
                {
                    _isCutMapChanged = value;
                    OnIsCutMapChanged();
                }
            }
        }
        /// <summary>
        /// Unit selection is locked on the two earlier steps once cut points change. Either step
        /// may be missing, in which case it is skipped.
        /// </summary>
        public void OnIsCutMapChanged()
        {
            string mapCrudeTypeName = "VALVARIACutCrudesWizardMapCrudesViewModel";
            VALVARIACutCrudesWizardMapCrudesViewModel mapCrudesViewModel = FindChildViewModel(mapCrudeTypeName) as VALVARIACutCrudesWizardMapCrudesViewModel;
            if (mapCrudesViewModel != null)
                mapCrudesViewModel.SetIsUnitEnabled(false);

            string retrievePimsAssayTypeName = "VALVARIACutCrudesWizardRetrievePimsDataViewModel";
            VALVARIACutCrudesWizardRetrievePimsDataViewModel retrievePimsAssayViewModel = FindChildViewModel(retrievePimsAssayTypeName) as VALVARIACutCrudesWizardRetrievePimsDataViewModel;
            if (retrievePimsAssayViewModel != null)
                retrievePimsAssayViewModel.SetIsUnitEnabled(false);
        }

        /// <summary>
        /// Change tracking here rests only on the cut-map flag; edits inside children count only if
        /// something calls SetIsChanged.
        /// </summary>
        public override bool IsChanged
        {
            get { return IsCutMapChanged; }
        }

        public override void SaveChange()
        {
            // The reminder runs first so it reads the children's RemindUserReimport flags before
            // the cut maps are sent to the engine.
            ShowReimportMessage();
            SetBranchCutMapData();
        }
        #endregion Methods.IsChanged

        #region Methods.CanBeNavigatedTo
        /// <summary>
        /// Any missing link in the old step's chain blocks navigation.
        /// </summary>
        public override bool CanBeNavigatedTo(VALVARIAWizardStep oldStep)
        {
            if (oldStep == null)
                return false;
            if (oldStep.Workspace == null)
                return false;
            if (oldStep.Workspace.WorkspaceViewModel == null)
                return false;

            bool result = false;
            var oldStepTypeName = ((VALVARIABasicViewModel)oldStep.Workspace.WorkspaceViewModel).Type;
            var mapCrudeTypeName = "VALVARIACutCrudesWizardMapCrudesViewModel";
            var mapPropsTypeName = "VALVARIACutCrudesWizardMapPropertiesViewModel";
            var transferDataTypeName = "VALVARIACutCrudesWizardTransferDataViewModel";

            // Only map crudes, map properties and transfer data may lead into this step; every
            // other step yields false.
            if (string.Equals(oldStepTypeName, mapCrudeTypeName) || string.Equals(oldStepTypeName, mapPropsTypeName))
            {
                result = true;
            }
            else if (string.Equals(oldStepTypeName, transferDataTypeName))
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }
        #endregion Methods.CanBeNavigatedTo
        #endregion Methods
        #endregion Methods

        #region Transfer Data
        public bool SynchronizeChanges { get { return _SynchronizeChanges; } set { _SynchronizeChanges = value; } }
        /// <summary>
        /// Synchronisation is on unless something sets it off.
        /// </summary>
        private bool _SynchronizeChanges = true;

        public bool MoveAllRows
        {
            get { return _moveAllRows; }
            set
            {
                _moveAllRows = value;
            }
        }
        /// <summary>
        /// Sends a pure-component rename to every cut map except the one whose DataId equals id, so
        /// the child that made the change is not updated again.
        /// </summary>
        public void SyncPureComponentMap(Guid id, string cutTag, string newComponentName)
        {
            var cutMapVMs = GetCutMapVms();
            if (cutMapVMs == null)
            {
                return;
            }
            var sourceVm = cutMapVMs.FirstOrDefault(x => x.DataId == id);
            if (sourceVm != null)
            {
                cutMapVMs.Remove(sourceVm);
            }

            cutMapVMs.ForEach(cutMapVm => cutMapVm.UpdatePureComponentMap(cutTag, newComponentName));
        }
        /// <summary>
        /// Returns null when Children is null and an empty list when no child is a cut map;
        /// SyncPureComponentMap treats null as nothing to do.
        /// </summary>
        private List<VALVARIACutCrudesCutMapViewModel> GetCutMapVms()
        {
            var cutMapVms = new List<VALVARIACutCrudesCutMapViewModel>();

            if (Children == null)
            {
                return null;
            }

            Children.ToList().ForEach(x =>
            {
                var cutMapVm = x as VALVARIACutCrudesCutMapViewModel;
                if (cutMapVm == null)
                {
                    return;
                }

                cutMapVms.Add(cutMapVm);
            });

            return cutMapVms;
        }
        #endregion transfer data

        public List<VALVARIACutCrudesCutMapViewModel> ChildViewModels
        {
            get { return _childViewModels; }
            set
            {
                _childViewModels = value;
                OnPropertyChanged("ChildViewModels");
            }
        }

        public override void BuildData()
        {
            BuildChildVms();
        }

        private void BuildChildVms()
        {
            // Without a table or its assays the existing children are kept unchanged.
            if (PimsTable == null || PimsTable.PIMSTableAssays == null)
            {
                return;
            }

            var pimsAssays = PimsTable.PIMSTableAssays.Select(x => x.PIMSTableAssayName);

            // Select never returns null; Count() enumerates the assay names to detect an empty
            // table.
            if (pimsAssays == null || pimsAssays.Count() == 0)
            {
                return;
            }

            if (Children != null)
            {
                // Old children are detached from this parent and cleared before the collection is
                // replaced.
                Children.ToList().ForEach(child =>
                {
                    child.Parent = null;
                    child.ClearData();
                    child = null;
                });
                Children = new System.Collections.ObjectModel.ObservableCollection<IValvariaViewModel>();
            }

            var viewModelList = new List<VALVARIACutCrudesCutMapViewModel>();

            foreach (var pimsAssay in pimsAssays)
            {
                var oneCutMapViewModel = new VALVARIACutCrudesCutMapViewModel(UnityContainer, EventAggregator)
                {
                    ValvariaCase = ValvariaCase
                };
                // Assays with no matching recut view model are skipped, so there may be fewer
                // children than assays.
                var reCutViewModel = VALVARIAUtility.FindCutCrudesViewModel(UnityContainer, pimsAssay) as VALVARIAReCutViewModel;
                if (reCutViewModel != null)
                {
                    oneCutMapViewModel.RecutViewModel = reCutViewModel;
                    // Naming the child after its assay lets selections be matched again when the
                    // table reloads.
                    oneCutMapViewModel.Name = pimsAssay;//needed to keep selections on recurrent loading of table   
                    oneCutMapViewModel.Parent = this;
                    Children.Add(oneCutMapViewModel);
                    viewModelList.Add(oneCutMapViewModel);
                }
            }
            // Assigned once after the loop, so bindings get a single change notification with the
            // full list.
            ChildViewModels = viewModelList;
        }

        public bool ChangeAllTemp
        {
            get { return _changeAllTemp; }
            set
            {
                _changeAllTemp = value;
                this.OnPropertyChanged("ChangeAllTemp");
            }
        } Boolean _changeAllTemp;
        public string CurrentTabName { get { return _currentTabName; } set { _currentTabName = value; } }
        string _currentTabName;


        /// <summary>
        /// Answers named commands from other view models; unknown names and arguments of the wrong
        /// type are ignored.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "GetChangeAllTemp":
                    {
                        var viewModelCommand = args as VALVARIAViewModelCommand;
                        if (viewModelCommand == null)
                            break;
                        // The command object's own name is checked too before the value is written
                        // to its output.
                        if(viewModelCommand.Name == "GetChangeAllTemp")//double check just cos can be null
                            viewModelCommand.Output.AddParameter(ChangeAllTemp);
                        break;
                    }

                case "SetCurrentTabName":
                    {
                        var tabName = args as string;
                        // A null or empty tab name leaves the current tab name as it was.
                        if (string.IsNullOrEmpty(tabName))
                            break;
                        CurrentTabName = tabName;
                        break;
                    }
                case "GetCurrentTabName":
                    {
                        var comm = args as VALVARIACommandGeneralResult;
                        if(comm!=null)
                            comm.Result = CurrentTabName;
                        break;
                    }
                case "GetMoveAllRows":
                    {
                        var comm = args as VALVARIACommandGeneralResult;
                        // MoveAllRows is returned as a boolean in the general result object.
                        if(comm!=null)
                            comm.Result = MoveAllRows;
                        break;
                    }
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Column positions, 0 to 6, for the define-cut-points grid: code, description, pure-component
    /// flag, non-distilled flag, loss stream, IBP and FBP.
    /// </summary>
    public class VALVARIACutCrudesWzdDefCutPtsIndexes
    {
        public static int PimsCutCode = 0;
        public static int PimsCutDescription = 1;
        public static int CutIsPureComp = 2;
        public static int NonDistCut = 3;
        public static int LossStream = 4;
        public static int IBP = 5;
        public static int FBP = 6;
    }
}
