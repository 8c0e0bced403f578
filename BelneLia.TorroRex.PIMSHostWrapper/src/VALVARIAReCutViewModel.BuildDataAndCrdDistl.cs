/*
 * Drives the recut screen: the constructor creates the setup, cut info, fractionation (with its
 * tower loss child), property cut map and preview child view models, attaches them and runs their
 * initialize commands. BuildData refreshes the children, raises the template rebuild event,
 * validates the recut and recomputes the toggle and PIMS-no-assays flags. PIMS data (structure,
 * assays, cuts, pure components, properties) is read lazily through RecutService and cached in
 * fields until CleanOldUIData or RefreshData resets it. Crude distillation values for the current
 * reference are kept in step with added and deactivated crude tags. The Clean helpers empty the
 * setup, cut map and fractionation tables of the cut crude object.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using info.lundin.math;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using PSCAssayContract;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// 1. Init the value of heartcut mode
    ///       1). InitializeHeartCutCommands
    ///       2). CutUnit
    /// 2. Init the value of fractionationmode
    ///       1). IntializeFractionationModeCommands
    /// </summary>
    public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IItemFilter, IValvariaRecutSaveFormat, IValvariaRecutGeneratePreviewResults, IValvariaPlotData, IValvariaPlotsForRecut, IValvariaPlotForTargetAssays, IValvariaSaveRecutMappingData
    {
        /// <summary>
        /// Raised by BuildData and RefreshCutHeader, and in each case only when at least one
        /// handler is attached.
        /// </summary>
        public event EventHandler<EventArgs> OnReBuildValvariaTempleHeatCutEvent;

        #region Fields
        private System.Collections.Generic.List<string> _propertyChangedCutTags = new System.Collections.Generic.List<string>();
        private List<string> BuyExtraPropertyTagList = new List<string>();
        private string _currentCD = string.Empty;
        private Dictionary<string, string> _DuplicateAssayNameDic = new Dictionary<string, string>();
        private List<string> _SPGACuts = new List<string>();
        private Dictionary<string, string> _propertyMappingForInput = new Dictionary<string, string>();
        /// <summary>
        /// Overwritten on every read of CrudeTableBuildType, so that getter never returns this None
        /// start value; the same holds for the next field and PropTableBuildType.
        /// </summary>
        private VALVARIACutCrudesTableBuildType _crudeTableBuildType = VALVARIACutCrudesTableBuildType.None;
        private VALVARIACutCrudesTableBuildType _propTableBuildType = VALVARIACutCrudesTableBuildType.None;
        private VALVARIARecutOnDemandConfig _recutOnDemandConfig = new VALVARIARecutOnDemandConfig();
        private System.Collections.Generic.List<ValvariaPropertyClass> _propFilter = new System.Collections.Generic.List<ValvariaPropertyClass> { ValvariaPropertyClass.PIMSProperties };
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> _PIMSMapProperties = VALVARIAPropertyFilter.GetCorrectProperties(VALVARIAPropertyDisplaySource.SPGA);
        private Dictionary<string, List<string>> _addedComponentsDic = new Dictionary<string, List<string>>(); //To save add component theory cuts list
        private List<SetupSetting> _setupList = new List<SetupSetting>();
        private List<string> _crudeTagList = new List<string>();
        private List<IValvariaAssay> _inputChangedAssays = new List<IValvariaAssay>();
        private string _validationMessage = string.Empty;
        private List<IValvariaAssay> _recutSelectedPlotAssays = new List<IValvariaAssay>();
        private VALVARIAPimsRecutMessageItemList _messageItemList = new VALVARIAPimsRecutMessageItemList();
        private Dictionary<string, List<string>> _dicPropertyCutMapSelectedFromASSAY2 = new Dictionary<string, List<string>>();
        private Dictionary<string, Dictionary<string, bool>> _dicPropertyCutMapInValvariaTemplate = new Dictionary<string, Dictionary<string, bool>>();
        private Dictionary<string, System.Collections.Generic.List<string>> _suppressedCutPropertiesMap = new Dictionary<string, System.Collections.Generic.List<string>>();
        private Dictionary<string, System.Collections.Generic.List<string>> _addedCutPropertiesMap = new Dictionary<string, System.Collections.Generic.List<string>>();
        private List<VALVARIAMessageMessage> _messageOnAssayX = new List<VALVARIAMessageMessage>();
        #endregion Fields
        #region Constructors
        [InjectionConstructor]
        public VALVARIAReCutViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            UnityContainer = container;
            // The update service gets a back reference to this view model plus the same event
            // aggregator and container, so it works on this instance's state.
            this._service = new VALVARIARecutUpdateOnePIMSTableService();
            _service.ViewModel = this;
            _service.EventAggregator = eventAggregator;
            _service.UnityContainer = container;
            _valvariaUnitTable = _container.Resolve<IValvariaUnitTable>();
            _pureComponentList = _container.Resolve<IValvariaComponentList>();
            Type = "VALVARIAReCutViewModel";
            this.PropertyChanged += VALVARIAReCutViewModel_PropertyChanged;
            // A template is created here only when none exists yet.
            if (this.ValvariaTemplate == null)
            {
                ValvariaTemplate = new VALVARIATemplate(UnityContainer, this.EventAggregator);
            }

            // Children are resolved by registration name and added in this order: setup, cut info,
            // fractionation, property cut map, preview.
            IValvariaViewModel VMReCutSetup = _container.Resolve<IValvariaViewModel>("VALVARIAReCutSetupViewModel");
            VMReCutSetup.Parent = this;
            this.Children.Add(VMReCutSetup);

            IValvariaViewModel VMCutAndInfo = _container.Resolve<IValvariaViewModel>("VALVARIAReCutCutInfoViewModel");
            VMCutAndInfo.Parent = this;
            this.Children.Add(VMCutAndInfo);

            IValvariaViewModel VMFractionation = _container.Resolve<IValvariaViewModel>("VALVARIAReCutFractionationViewModel");
            VMFractionation.Parent = this;
            this.Children.Add(VMFractionation);

            var vmTowerlosscut = _container.Resolve<IValvariaViewModel>("VALVARIATowerLossCutViewModel");
            // The tower loss page is parented to the fractionation page, not to this view model,
            // so it is reached through that child's Children.
            vmTowerlosscut.Parent = VMFractionation;
            VMFractionation.Children.Add(vmTowerlosscut);

            IValvariaViewModel VM = _container.Resolve<IValvariaViewModel>("VALVARIARecutPropertyCutMapViewModel");
            VM.Parent = this;
            this.Children.Add(VM);

            IValvariaViewModel VM3 = _container.Resolve<IValvariaViewModel>("VALVARIAReCutPreviewViewModel");
            VM3.Parent = this;
            this.Children.Add(VM3);

            NeedRebuildPreviewData = true;
            IsAutomaton = ValvariaOptions.IsAutoMation;

            // Changes to the cut unit are routed to CutUnit_PropertyChanged for the life of this
            // instance.
            CutUnit.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CutUnit_PropertyChanged);

            // Initialize commands run only after every child is attached, in the order setup,
            // heart cut, fractionation mode, preview; the property cut map child is given no
            // command here.
            if (VMReCutSetup != null)
                VMReCutSetup.RunCommand("IntializeSetup", null);

            if (VMCutAndInfo != null)
                VMCutAndInfo.RunCommand("InitializeHeartCutCommands", null);

            if (VMFractionation != null)
            {
                VMFractionation.RunCommand("IntializeFractionationModeCommands", null);
            }
            if (VM3 != null)
                VM3.RunCommand("IntializePreview", null);
            // Both split button commands are created last, after the children are initialized.
            RecutModifiedCrudesOnlyCommand = new VALVARIASplitButtonCommand(ExecuteRecutModifiedCrudesOnlyCommand, CanExecuteRecutModifiedCrudesOnlyCommand);
            RecutAllCrudesCommand = new VALVARIASplitButtonCommand(ExecuteRecutAllCrudesCommand, CanExecuteRecutAllCrudesCommand);
        }

        /*Including Micro-cut Page*/
        public VALVARIAReCutViewModel(IUnityContainer container, IEventAggregator eventAggregator, bool isMicroCutBranch)
            : this(container, eventAggregator)
        {
            // The micro-cut page is attached after the chained constructor has already run its
            // initialize commands, and this constructor runs none on it.
            IsMicroCutBranch = isMicroCutBranch;
            if (IsMicroCutBranch)
            {
                var vmMicroCutPage = _container.Resolve<IValvariaViewModel>("VALVARIACutInfoOfMicroCutViewModel");
                vmMicroCutPage.Parent = this;
                this.Children.Add(vmMicroCutPage);
            }
        }
        #endregion Constructors
        #region Methods

        protected override void OnParentChanged(IValvariaViewModel oldParent, IValvariaViewModel newParent)
        {
            // The recut list is rebuilt whenever the parent changes.
            RecutList = InitializeRecutList();
        }
        public override void BuildData()
        {
            // Children are updated before property changed tags are cleared and before the rebuild
            // event fires; validation and the two visibility flags are computed last, against the
            // rebuilt state.
            UpdateChildrenViewModel();
            ClearPropertyChangedTags();
            if(OnReBuildValvariaTempleHeatCutEvent != null)
            {
                OnReBuildValvariaTempleHeatCutEvent(this, new EventArgs());
            }
            ValidateRecutEventHandler(new VALVARIAPimsValidateRecutEventArgs());
            SetIsTaggleVisible();
            SetReturnToPimsButtonVisibility();
        }

        /// <summary>
        /// refresh branch header
        /// </summary>
        /// <param name="unitName"></param>
        public void RefreshCutHeader(string unitName)
        {
            // The new unit is stamped on every existing cut info before the matching child page is
            // rebuilt; an empty unit name or an empty cut info list skips this step.
            if (!string.IsNullOrEmpty(unitName) && CutCrudeObject.CutInfoList.Count > 0)
            {
                foreach (var crudesCutInfo in CutCrudeObject.CutInfoList)
                {
                    crudesCutInfo.TemperatureUnit = unitName;
                }
            }

            // Sharp separation rebuilds the fractionation page; otherwise the cut info page is
            // rebuilt.
            if (IsSharpSeparation())
            {
                IValvariaViewModel VM2 = GetChildByType("VALVARIAReCutFractionationViewModel");
                if (VM2 != null)
                {
                    VM2.BuildData();
                }
            }
            else
            {
                IValvariaViewModel VM = GetChildByType("VALVARIAReCutCutInfoViewModel");
                if (VM != null)
                {
                    VM.BuildData();
                }
            }
            // Like BuildData, this raises the event only when there is at least one subscriber.
            if (this.OnReBuildValvariaTempleHeatCutEvent != null)
            {
                this.OnReBuildValvariaTempleHeatCutEvent(this, new EventArgs());
            }
        }

        private void SetReturnToPimsButtonVisibility()
        {
            PimsNoAssaysExist = GetPimsNoAssaysExist();
        }

        private bool _pimsNoAssaysExist = false;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool PimsNoAssaysExist
        {
            get
            {
                return _pimsNoAssaysExist;
            }
            set
            {
                if (_pimsNoAssaysExist != value)
                {
                    _pimsNoAssaysExist = value;
                    OnPropertyChanged("PimsNoAssaysExist");
                }
            }
        }

        /// <summary>
        /// Outside automation this is always false. Otherwise the setup child is asked for the
        /// assay count through the shared result object, and the answer is true only when it
        /// returns an int equal to 0; a missing child or a non-int result gives false.
        /// </summary>
        private bool GetPimsNoAssaysExist()
        {
            if (!ValvariaOptions.IsAutoMation)
            {
                return false;
            }
            VALVARIACommandGeneralResult cmdResult = new VALVARIACommandGeneralResult();
            IValvariaViewModel VMReCutSetup = GetChildByType("VALVARIAReCutSetupViewModel");
            if (VMReCutSetup != null)
            {
                VMReCutSetup.RunCommand("GetAssayNumber", cmdResult);
            }
            int? pimsAssayNumber = cmdResult.Result as int?;
            if (pimsAssayNumber.HasValue)
            {
                return pimsAssayNumber == 0;
            }
            return false;
        }

        public void RefreshData()
        {
            // Structures are refreshed from the service before the cut crude tables are cleared.
            UpdateAssayBuyCrdDistlStructure();
            ClearDataInCutCrudeObject();
        }
        public void UpdateAssayBuyCrdDistlStructure()
        {
            // The service reloads its structures first, and then its PIMSStructure is copied into
            // the local cache that PimsStructure reads.
            RecutService.UpdateAssayBuyCrdDistlStructure();
            this.UpdateAssayStructure();
        }
        public void CleanOldUIData()
        {
            // Nulling these caches makes UIAssays, UICuts, UIPureComponent and UIProperties fetch
            // fresh data from RecutService on their next read.
            _UIAssays = null;
            _UICuts = null;
            _UIPureComponent = null;
            _UIProperties = null;

        }

        /// <summary>
        /// A branch without cut info takes the model's cuts (UICuts) as its cut infos, made as the
        /// servicer's mapping makes them: description, cut unit, old and new IVT and FVT.
        /// </summary>
        public void CreateCutInfosFromUICuts()
        {
            IValvariaCutCrudes cutCrudes = CutCrudeObject;
            // Existing cut infos are never overwritten or duplicated; reading UICuts here may
            // trigger its lazy load and IBP sign normalization.
            if (cutCrudes == null || cutCrudes.CutInfoList.Count > 0 || UICuts == null)
            {
                return;
            }
            foreach (AFAMUICut uiCut in UICuts)
            {
                IValvariaCutCrudesCutInfo cutInfo = cutCrudes.CreateCutInfo(uiCut.Tag);
                cutInfo.PIMSCutDescription = uiCut.Description;
                // Every created cut info takes the current CutUnit unit, whatever unit its source
                // cut used.
                cutInfo.TemperatureUnit = CutUnit.Unit;
                cutInfo.OldIBP = VALVARIAPimsHostWrapperUtility.ParseCutBp(uiCut.OldIBP);
                cutInfo.OldFBP = VALVARIAPimsHostWrapperUtility.ParseCutBp(uiCut.OldFBP);
                cutInfo.NewIBP = VALVARIAPimsHostWrapperUtility.ParseCutBp(uiCut.NewIBP);
                cutInfo.NewFBP = VALVARIAPimsHostWrapperUtility.ParseCutBp(uiCut.NewFBP);
            }
        }

        private void UpdateAssayStructure()
        {
            _pimsStructure = this.RecutService.PIMSStructure;
        }

        public void ClearDataInCutCrudeObject()
        {
            // The Clean helpers dereference CutCrudeObject without checking it, so this guard must
            // stay first.
            if (this.CutCrudeObject == null) return;
            this.CleanAssaySetupTable();
            this.CleanCutMapTable();
            this.CleanFractionationModelTable();
            this.CleanPropertyCutMapTable();
        }

        private void CleanAssaySetupTable()
        {
            if (CutCrudeObject.SetupList == null || CutCrudeObject.SetupList.Count == 0)
            {
                return;
            }

            // Walks from the end so that removals that shrink SetupList do not shift the indices
            // still to be visited.
            for (int i = CutCrudeObject.SetupList.Count - 1; i >= 0; i--)
            {
                IValvariaCutCrudesSetUp setup = CutCrudeObject.SetupList[i];
                // Only setups flagged as used in the PIMS table are removed, keyed by their crude
                // code; all others stay.
                if (setup.IsUsedInPIMSTable == false)
                {
                    continue;
                }
                CutCrudeObject.RemoveSetup(setup.PIMSCrudeCode);
            }
        }

        private void CleanCutMapTable()
        {
            if (CutCrudeObject.CutInfoList == null || CutCrudeObject.CutInfoList.Count == 0)
            {
                return;
            }
            // Every cut info is removed by its cut code, again walking backwards for index safety
            // while the list shrinks.
            for (int i = CutCrudeObject.CutInfoList.Count - 1; i >= 0; i--)
            {
                IValvariaCutCrudesCutInfo cutMapInfo = CutCrudeObject.CutInfoList[i];
                CutCrudeObject.RemoveCutInfo(cutMapInfo.PIMSCutCode);
            }

        }

        private void CleanFractionationModelTable()
        {
            if (CutCrudeObject.CrdFractionationList == null || CutCrudeObject.CrdFractionationList.Count == 0)
            {
                return;
            }
            // Every fractionation model entry is removed by its cut code, walking backwards like
            // the other Clean helpers.
            for (int i = CutCrudeObject.CrdFractionationList.Count - 1; i >= 0; i--)
            {
                IValvariaCutCrudesFracModelInfo fractionationModel = CutCrudeObject.CrdFractionationList[i];
                CutCrudeObject.RemoveFracModel(fractionationModel.PIMSCutCode);
            }

        }

        public void SaveCrdDistl()
        {
            var eventArgs = new VALVARIAPimsUpdateCrdDistlToPimsEventArgs();
            // ToList takes a snapshot of the tag sets at publish time; a null source leaves the
            // event argument at its default.
            if (ActionAddCrudeTags != null)
            {
                eventArgs.AddedCrudeTags = ActionAddCrudeTags.ToList();
            }
            if (ActionDeactiveCrudeTags != null)
            {
                eventArgs.DeactivatedCrudeTags = ActionDeactiveCrudeTags.ToList();
            }
            EventAggregator.GetEvent<VALVARIAPimsUpdateCrdDistlToPimsEvent>().Publish(eventArgs);
        }

        private void UpdatedSavedCrdDistl()
        {
            // Deactivated crudes are handled before newly added ones.
            UpdateCrdDistlOnAssayDeleted();
            UpdateCrdDistlOnAssayAdded();
        }

        private void UpdateCrdDistlOnAssayDeleted()
        {
            // Count() enumerates ActionDeactiveCrudeTags and has no null check, so that set must
            // be non-null here.
            if (ActionDeactiveCrudeTags.Count() > 0
                && CrdDistlStructure != null
                && CrdDistlStructure.Modes != null)
            {
                // The mode is picked by matching its name to the current reference from
                // PimsStructure.
                VALVARIAMode mode = CrdDistlStructure.Modes.Find(x => string.Equals(x.Name, CurrentCD));
                if (mode != null && mode.Crudes != null)
                {
                    // Find takes the first crude in the mode whose name is among the deactivated
                    // tags, and that crude's EST property is set to the PIMS empty value.
                    var crude = mode.Crudes.Find(x => ActionDeactiveCrudeTags.Contains(x.Name));
                    if (crude != null && crude.Properties != null)
                    {
                        VALVARIAProperty property = crude.Properties.Find(x => string.Equals(x.Name, EST));
                        if (property != null)
                        {
                            property.Value = VALVARIAPreDefineValue.PimsEmptyValue;
                        }
                    }
                }
            }
        }

        private void UpdateCrdDistlOnAssayAdded()
        {
            if (this.CutCrudeObject != null)
            {
                // GetCurrentCrdDistlMode guarantees a non-null Crudes collection, so the Add below
                // can run.
                VALVARIAMode mode = GetCurrentCrdDistlMode();
                if (mode != null)
                {
                    foreach (var tag in NewlyAddedCrudeTags)
                    {
                        // The distillation table row is found by the name EST concatenated with
                        // the tag, so for a tag "AB" the row name must be EST + "AB".
                        var assayMap = this.CutCrudeObject.CrdDistTable.FirstOrDefault(delegate (IValvariaCutCrudesCrdDistTable y) { return y.CrdDistName == EST + tag; });
                        if (assayMap != null && assayMap.CrdDistConfig != null)
                        {
                            VALVARIACrude crude = new VALVARIACrude();
                            crude.Name = tag;
                            crude.Description = assayMap.CrdDistText;
                            crude.Properties = new VALVARIAProperties<VALVARIAProperty>();
                            VALVARIAProperty prop = new VALVARIAProperty();
                            crude.Properties.Add(prop);
                            // The crude is added to the mode only when its config has a value for
                            // the current reference; a config holding 0.35 for that reference
                            // gives an EST property with value 0.35.
                            if (assayMap.CrdDistConfig.ContainsKey(CurrentCD))
                            {
                                double value = assayMap.CrdDistConfig[CurrentCD];
                                prop.Name = EST;
                                prop.Description = string.Empty;
                                prop.Value = value;
                                mode.Crudes.Add(crude);
                            }
                        }
                    }
                }
            }
        }

        private VALVARIAMode GetCurrentCrdDistlMode()
        {
            VALVARIAMode mode = null;
            if (CrdDistlStructure != null && CrdDistlStructure.Modes != null)
            {
                mode = CrdDistlStructure.Modes.FirstOrDefault(m => m.Name == CurrentCD);
                // An empty collection is attached to a matching mode that has none, so callers can
                // add crudes to it directly.
                if (mode != null && mode.Crudes == null)
                {
                    mode.Crudes = new VALVARIACrudes<VALVARIACrude>();
                }
            }
            return mode;
        }

        private void UpdateCrdDistlStructure()
        {
            DistillationUnits distlUnits = AFAMPIMSServiceProxy.GetDistillationUnits();
            // Distillation units from the PIMS service proxy are converted into the crude
            // distillation structure that CrdDistlStructure caches.
            _crdDistlStructure = VALVARIAPimsHostWrapperUtility.GetCrdDistlStructureFromPscDistillation(distlUnits);
        }

        /// <summary>
        /// Replaces the lowest initial boiling point among the cuts with "PC" when pure components
        /// exist, otherwise with "IVT".
        /// </summary>
        private void ChangeMinIbpSign()
        {
            double minIbp = GetMinIbp();
            string ibpPcSign = GetIbpPcSign();
            ChangeIbpToSign(minIbp, ibpPcSign);
        }

        /// <summary>
        /// Returns MinValue when there are no cuts or the first cut has no old IBP, NaN when the
        /// first cut is null, and otherwise the smallest parsed old IBP, treating empty values as
        /// MaxValue; cuts with "80", "" and "120" give 80.
        /// </summary>
        private double GetMinIbp()
        {
            if (_UICuts == null || _UICuts.Count == 0)
            {
                return double.MinValue;
            }
            if (_UICuts.First() == null)
            {
                return double.NaN;
            }
            if (string.IsNullOrEmpty(_UICuts.First().OldIBP))
            {
                return double.MinValue;
            }
            return _UICuts.Min(uiCut => !string.IsNullOrEmpty(uiCut.OldIBP) ? uiCut.OldIBP.ParseDoubleByGalvara() : Double.MaxValue);
        }

        private string GetIbpPcSign()
        {
            string ibpPcSign = "IVT";
            // Reading UIPureComponent may load pure components from RecutService.
            if (UIPureComponent != null && UIPureComponent.Count > 0)
            {
                ibpPcSign = "PC";
            }

            return ibpPcSign;
        }

        private void ChangeIbpToSign(double minIbp, string ibpPcSign)
        {
            // NaN means the first cut was null, and then nothing is changed.
            if (double.IsNaN(minIbp))
            {
                return;
            }

            // MinValue means there are no cuts or the first cut's old IBP is empty; in that case
            // only the first cut, its deferred cut and its first DBAL cut get the sign. Reached
            // from the UICuts getter after _UICuts is known to be non-null.
            if (minIbp == double.MinValue)
            {
                if (_UICuts.Count != 0)
                {
                    AFAMUICut uiCutFirst = _UICuts.FirstOrDefault();
                    uiCutFirst.OldIBP = ibpPcSign;
                    uiCutFirst.NewIBP = ibpPcSign;
                    if (uiCutFirst.DeferredCut != null)
                    {
                        uiCutFirst.DeferredCut.OldIBP = uiCutFirst.DeferredCut.NewIBP = ibpPcSign;
                    }
                    if (uiCutFirst.DBALCuts != null)
                    {
                        uiCutFirst.DBALCuts.First().OldIBP = uiCutFirst.DBALCuts.First().NewIBP = ibpPcSign;
                    }
                }
            }
            else
            {
                // Otherwise every cut and each of its DBAL cuts has any IBP equal to the minimum
                // replaced, so with a minimum of 80 each old or new IBP parsing to 80 becomes the
                // sign.
                _UICuts.ToList().ForEach(uiCut =>
                {
                    ChangeOldNewIbpSigns(uiCut, minIbp, ibpPcSign);
                    if (uiCut.DBALCuts != null)
                    {
                        uiCut.DBALCuts.ToList().ForEach(uiCutX =>
                        {
                            ChangeOldNewIbpSigns(uiCutX, minIbp, ibpPcSign);
                        });
                    }
                });
            }
        }

        private static void ChangeOldNewIbpSigns(AFAMUICut uiCut, double minIbp, string ibpPcSign)
        {
            // Old and new IBP are tested separately, so a cut can have just one of them replaced.
            if (uiCut.OldIBP.ParseDoubleByGalvara().CompareToByGalvara(minIbp) == 0)
            {
                uiCut.OldIBP = ibpPcSign;
            }
            if (uiCut.NewIBP.ParseDoubleByGalvara().CompareToByGalvara(minIbp) == 0)
            {
                uiCut.NewIBP = ibpPcSign;
            }
        }

        private void SetIsTaggleVisible()
        {
            VALVARIACommandGeneralResult cmdResult = new VALVARIACommandGeneralResult();
            // The PIMS crude tags are passed to the setup child as the command parameter.
            cmdResult.Parameter = CrudeTagsFromPIMS;
            IValvariaViewModel VMSetup = GetChildByType("VALVARIAReCutSetupViewModel");
            if (VMSetup != null)
            {
                VMSetup.RunCommand("GetIsToggleVisible", cmdResult);
            }
            // IsToggleVisible changes only when the child returns a bool; a missing child or any
            // other result keeps the previous value.
            if (cmdResult.Result != null)
            {
                bool? isToggleVisible = cmdResult.Result as bool?;
                if (isToggleVisible.HasValue)
                {
                    IsToggleVisible = isToggleVisible.Value;
                }
            }
        }
        #endregion Methods
        #region Properties

        /// <summary>
        /// Returns the first reference of the first PIMS mode and stores it; when the structure has
        /// none, the last stored value (empty at start) is returned.
        /// </summary>
        private string CurrentCD
        {
            get
            {
                if (PimsStructure != null
                    && PimsStructure.Modes != null
                    && PimsStructure.Modes.Count > 0
                    && PimsStructure.Modes[0] != null
                    && PimsStructure.Modes[0].References != null
                    && PimsStructure.Modes[0].References.Count() > 0)
                {
                    _currentCD = PimsStructure.Modes[0].References.ToList()[0];
                }
                return _currentCD;
            }
        }

        private VALVARIACrdDistlXmlStructure CrdDistlStructure
        {
            get
            {
                // Loaded from the PIMS service on first read and cached until set again.
                if (_crdDistlStructure == null)
                {
                    UpdateCrdDistlStructure();
                }
                return _crdDistlStructure;
            }

            set
            {
                _crdDistlStructure = value;
            }
        }

        public List<string> CrudeTagsFromPIMS
        {
            get
            {
                var tags = new List<string>();
                // Gives an empty list when there is no cut crude object or setup list.
                if (this.CutCrudeObject != null && this.CutCrudeObject.SetupList != null)
                {
                    tags = this.CutCrudeObject.GetFromPimsCrudeTags();
                }
                return tags;
            }
        }

        public AFAMPIMSXmlStructure PimsStructure
        {
            get
            {
                // Loaded on first read from RecutService's PIMSStructure.
                if (_pimsStructure == null)
                {
                    UpdateAssayStructure();
                }
                return _pimsStructure;
            }
            set
            {
                _pimsStructure = value;
            }
        }

        public RecutService RecutService
        {
            get
            {
                // Created once on first read; Parent must already be set, because its Name is
                // bound as the branch name and is not updated if the parent changes later.
                if (this._recutService == null)
                {
                    _recutService = new RecutService(_container, this._eventAggregator);
                    _recutService.BindBranchName = this.Parent.Name;
                }
                return _recutService;
            }
        }

        public List<AFAMUIAssay> UIAssays
        {
            get
            {
                if (_UIAssays == null)
                {
                    _UIAssays = this.RecutService.GetUIAssay();
                }
                return _UIAssays;
            }
        }

        public List<AFAMUIPureComponent> UIPureComponent
        {
            get
            {
                if (_UIPureComponent == null)
                {
                    _UIPureComponent = this.RecutService.GetUIPureComponent();

                }
                return _UIPureComponent;
            }
            private set { _UIPureComponent = value; }
        }

        public List<AFAMUICut> UICuts
        {
            get
            {
                if (_UICuts == null)
                {
                    // On first load each cut and its DBAL cuts are normalized with
                    // EmptyPimsEmptyValue and UseVT, and then the lowest IBP is replaced by its
                    // sign; the setter stores a list without these steps.
                    _UICuts = this.RecutService.GetUICut();
                    if (_UICuts != null)
                    {
                        foreach (AFAMUICut uiCut in _UICuts)
                        {
                            uiCut.EmptyPimsEmptyValue();
                            uiCut.UseVT();
                            if (uiCut.DBALCuts != null)
                            {
                                foreach (AFAMUICut dbalCut in uiCut.DBALCuts)
                                {
                                    dbalCut.EmptyPimsEmptyValue();
                                    dbalCut.UseVT();
                                }
                            }
                        }
                        ChangeMinIbpSign();
                    }
                }
                return _UICuts;
            }
            set { _UICuts = value; }
        }

        public List<AFAMUIProperty> UIProperties
        {
            get
            {
                if (_UIProperties == null)
                {
                    _UIProperties = this.RecutService.GetUIProperty();
                }
                return _UIProperties;
            }
        }
        public VALVARIATemplate ValvariaTemplate
        {
            get { return _valvariaTemplate; }
            // Raises PropertyChanged on every assignment, even with the same value.
            set
            {
                _valvariaTemplate = value;
                OnPropertyChanged("ValvariaTemplate");
            }
        }
        public bool IsAutomaton
        {
            get { return _isAutomation; }
            set
            {
                _isAutomation = value;
                OnPropertyChanged("IsAutomaton");
            }
        }
        public bool NeedRebuildPreviewData { get; set; }
        private List<string> SPGACuts
        {
            get
            {
                return null;
            }
        }
        public Dictionary<string, string> PropertyMappingForInput
        {
            get { return _propertyMappingForInput; }
            set { _propertyMappingForInput = value; }
        }

        public bool IsToggleVisible
        {
            get
            {
                return _isToggleVisible;
            }
            set
            {
                _isToggleVisible = value;
                OnPropertyChanged("IsToggleVisible");
            }
        }

        public VALVARIAReCutStartupType StartupType
        {
            get
            {
                return _startupType;
            }
            set
            {
                _startupType = value;
            }
        }
        public VALVARIACutCrudesTableBuildType CrudeTableBuildType
        {
            // Recomputed on every read, so assigned values do not persist: ValvariaEngine when the
            // startup type is not AnotherUOMSetting and setups exist, otherwise PimsService.
            get
            {
                _crudeTableBuildType = VALVARIACutCrudesTableBuildType.PimsService;
                if (StartupType != VALVARIAReCutStartupType.AnotherUOMSetting
                    && CutCrudeObject != null
                    && this.CutCrudeObject.SetupList != null
                    && this.CutCrudeObject.SetupList.Count > 0)
                {
                    _crudeTableBuildType = VALVARIACutCrudesTableBuildType.ValvariaEngine;
                }
                return _crudeTableBuildType;
            }
            set
            {
                _crudeTableBuildType = value;
            }
        }

        public VALVARIACutCrudesTableBuildType PropTableBuildType
        {
            // Recomputed on every read like CrudeTableBuildType, but decided by whether PimsTable
            // has any property infos.
            get
            {
                _propTableBuildType = VALVARIACutCrudesTableBuildType.PimsService;
                if (StartupType != VALVARIAReCutStartupType.AnotherUOMSetting
                    && PimsTable != null
                    && PimsTable.PropInfoList != null
                    && PimsTable.PropInfoList.Count > 0)
                {
                    _propTableBuildType = VALVARIACutCrudesTableBuildType.ValvariaEngine;
                }
                return _propTableBuildType;
            }
            set
            {
                _propTableBuildType = value;
            }
        }
        public VALVARIARecutOnDemandConfig RecutOnDemandConfig
        {
            get
            {
                return _recutOnDemandConfig;
            }
        }
        #endregion Properties
    }
}
