/*
 * Drives the map-crudes step of the cut-crudes wizard. It gathers one assay entry per PIMS crude
 * tag from every branch's cut-crude view model, reading them either from the PIMS service or from
 * the engine setup lists, and merges them by tag into UIAssays. The assays used in PIMS become
 * five-column records in RawData, which is bound to Table. Edits to those records reach
 * RawData_PropertyChanged, which refreshes the dependent dropdowns (source, then branch or
 * library, then assay name) and the header checkbox. Leaving the step writes the rows back into
 * PimsTable.SetupList, copies them to every branch and saves the mapping XML file. Change handlers
 * are detached around code-driven writes so those writes do not re-enter the handlers.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Composite.Presentation.Events;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Localization = BelneLia.TorroRex.Localization;

    /// <summary>
    /// The Type string set in the constructor is what the wizard events and FindChildViewModel
    /// lookups compare against to decide whether an event or lookup concerns this step.
    /// </summary>
    public class VALVARIACutCrudesWizardMapCrudesViewModel : VALVARIACutCrudesWizardPimsBaseViewModel, IValvariaCutCrudesWzdMapCrudes
    {
        #region Data Members.
        /// <summary>
        /// Grid records, one per mapped crude. Each record's DataColumns hold, in order, the
        /// checked flag, the tag, the assay name, the source label and the branch or library name,
        /// as addressed by VALVARIACutCrudesWzdMapCrudesIndexes.
        /// </summary>
        VALVARIADataCollection _rawData = new VALVARIADataCollection();
        /// <summary>
        /// Grid model built by BuildPIMSAssayMapTable. Its rows follow RawData.DataRecords in the
        /// same order, so a record's index is also its row index.
        /// </summary>
        DataTable _table;
        /// <summary>
        /// Starts empty, so the first non-empty unit set that InitializeUnit assigns counts as a
        /// change and reaches OnWzdUnitSetChanged.
        /// </summary>
        string _selectedUnit = string.Empty;
        IEnumerable<string> _units;
        IEnumerable<SelectorButtonItem> _assaySources;
        IEnumerable<SelectorButtonItem> _assayBranches;
        /// <summary>
        /// Built lazily by the UIAssays getter and rebuilt from scratch each time this step is
        /// selected.
        /// </summary>
        List<AFAMUIAssay> _UIAssays;

        /// <summary>
        /// Text pushed to the view through WarningMessageForAssayMap; only
        /// BuildPIMSAssayMapTableFromServiceAndMappingFile assigns it here.
        /// </summary>
        string _warningMessageForAssayMap = string.Empty;
        private bool _AssayMapChangedInMappingDialog;
        /// <summary>
        /// Maps a PIMS tag to a replacement assay name. When a tag is present, that name is shown
        /// instead of AssayName and is listed in the renamed-assays message.
        /// </summary>
        Dictionary<string, string> _DuplicateAssayNameDic = new Dictionary<string, string>();

        // Fix: An unhandled exception is throw when click "Cancel" button in setup wizard.
        private List<string> _crudeTagsFromPims;

        // Fix: Should check if need move zero disabled columns or not
        private VALVARIADataColumnWithSetting _checkBoxCol;

        /// <summary>
        /// Set to true by RawData_PropertyChanged for every record change it handles, and reported
        /// through IsChanged.
        /// </summary>
        private bool _isChanged;
        /// <summary>
        /// Starts true and is written only through the private IsMapCompleted setter, so
        /// IsCompleted reports true unless something sets it otherwise.
        /// </summary>
        private bool _isMapCompleted = true;
        #endregion

        public VALVARIACutCrudesWizardMapCrudesViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            // Must equal the literal string that the other steps pass to FindChildViewModel and
            // that the wizard compares with CurrentStepVMType, NewVmType and OldVmType.
            this.Type = "VALVARIACutCrudesWizardMapCrudesViewModel";
            // Subscribed before any records exist, so every later record edit on this collection
            // reaches the dependent-dropdown logic.
            RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);

            // The "[0]" binding path points the header checkbox column at the first value of each
            // record, the checked flag.
            VALVARIADataColumnWithSetting checkBoxCol = new VALVARIADataColumnWithSetting("[0]");
            checkBoxCol.DefaultDataType = DataRow.BooleanType;
            checkBoxCol.Width = 30;
            checkBoxCol.CanSorting = false;
            checkBoxCol.IsColumnSelected = true;
            checkBoxCol.BindingMode = BindingMode.TwoWay;
            // The CheckBoxCol setter unhooks the handler from any previous column and hooks it
            // onto the one assigned.
            CheckBoxCol = checkBoxCol;
            CheckBoxCol.PropertyChanged += new PropertyChangedEventHandler(CheckBoxCol_PropertyChanged);
        }

        /// <summary>
        /// Pushes the header checkbox state into every record. RawData_PropertyChanged is detached
        /// for the loop so that each per-record change does not call SetCheckBoxCol and rewrite the
        /// header while it is being applied. An indeterminate header (IsChecked null) changes
        /// nothing.
        /// </summary>
        private void CheckBoxCol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RawData.PropertyChanged -= new PropertyChangedEventHandler(RawData_PropertyChanged);

            if (e.PropertyName.Equals("IsChecked"))
            {
                VALVARIADataColumnWithSetting column = sender as VALVARIADataColumnWithSetting;
                if (column != null && column.IsChecked.HasValue)
                {
                    bool isChecked = column.IsChecked.Value;
                    foreach (VALVARIADataRecord record in RawData.DataRecords)
                    {
                        // Records with no columns are skipped, since indexing an empty DataColumns
                        // list would throw.
                        if (record.DataColumns.Count > 0)
                        {
                            record.DataColumns[VALVARIACutCrudesWzdMapCrudesIndexes.IsChecked] = isChecked;
                        }
                    }
                }
            }

            // Re-attached after the loop, so changes made by the user afterwards are handled
            // again.
            RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);
        }

        #region Public Properties.
        private string ColumnHeaderBranchOrLibCrude
        {
            get { return Localization.VALVARIABasicScreensResource.ColumnHeaderBranchOrLibraryCrude; }
        }

        /// <summary>
        /// The three public source labels are the exact strings stored in the source column and
        /// compared against throughout, so grid values must match them character for character.
        /// </summary>
        public string TextFromPimsSource
        {
            get { return VALVARIAPimsAssayFinder.FromPIMSSource; }
        }

        public string TextFromLibrarySource
        {
            get { return VALVARIAPimsAssayFinder.FromLibrarySource; }
        }

        public string TextFromCurrentModelSource
        {
            get { return VALVARIAPimsAssayFinder.CurrentModelSource; }
        }

        private string TextNoneSource
        {
            get { return VALVARIAPimsAssayFinder.None; }
        }

        /// <summary>
        /// Library name lists come from VALVARIALibraryConfiguration each time they are read;
        /// nothing is cached here.
        /// </summary>
        private IEnumerable<string> TextAllLibraryNames
        {
            get { return VALVARIALibraryConfiguration.GetAllLibraryNames(); }
        }

        private IEnumerable<string> TextBuiltInAssayLibraryNames
        {
            get { return VALVARIALibraryConfiguration.GetBuildInLibraryNames(); }
        }

        private string TextUserAssayLibraryName
        {
            get { return VALVARIALibraryConfiguration.GetUserLibraryName(); }
        }

        private string TextBuiltInLibrary
        {
            get { return Localization.VALVARIABasicScreensResource.TextBuiltInLibrary; }
        }

        private string TextUserLibrary
        {
            get { return Localization.VALVARIABasicScreensResource.TextUserLibrary; }
        }

        /// <summary>
        /// Exposes the grid records; assigning a new collection raises the "RawData" notification
        /// for the view.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            set
            {
                _rawData = value;
                this.OnPropertyChanged("RawData");
            }
        }

        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Acts only when the new name differs by ordinal comparison. The field is stored before
        /// OnWzdUnitSetChanged runs, and the notification is raised after the document and the
        /// other steps have been updated.
        /// </summary>
        public string SelectedUnit
        {
            get { return _selectedUnit; }
            set
            {
                if (string.Equals(_selectedUnit, value) == false)
                {
                    var oldValue = _selectedUnit;
                    var newValue = value;
                    _selectedUnit = value;
                    OnWzdUnitSetChanged(oldValue, newValue);
                    OnPropertyChanged("SelectedUnit");
                }
            }
        }

        /// <summary>
        /// Switches the document to the new unit set, passing both the old and the new name, and
        /// records it as the selected case unit set. It then asks the map-properties step to
        /// refresh and gives every cut under the define-cut-points step the name of the current
        /// Temperature unit. That lookup reads ValvariaCase.CurrentUnits after the document call
        /// has been made.
        /// </summary>
        private void OnWzdUnitSetChanged(string oldUnitSet, string newUnitSet)
        {
            // Update Config and ValvariaDocument
            IValvariaDocument valvariaDocument = this.UnityContainer.Resolve<IValvariaDocument>();
            valvariaDocument.UnitSetChanged(newUnitSet, string.Empty, oldUnitSet, newUnitSet);
            valvariaDocument.SelectedUnitSetCase = newUnitSet;

            // Steps are found by their type string; a step that cannot be found is skipped.
            VALVARIACutCrudesWizardMapPropertiesViewModel mapPropertiesParent = FindChildViewModel("VALVARIACutCrudesWizardMapPropertiesViewModel") as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (mapPropertiesParent != null)
            {
                mapPropertiesParent.OnWzdUnitSetChanged();
            }

            VALVARIACutCrudesWizardDefineCutPointsViewModel defineCutsParent = FindChildViewModel("VALVARIACutCrudesWizardDefineCutPointsViewModel") as VALVARIACutCrudesWizardDefineCutPointsViewModel;

            if (defineCutsParent != null)
            {
                foreach(VALVARIACutCrudesCutMapViewModel childCut in defineCutsParent.Children)
                {
                    childCut.UpdateCutUnit(ValvariaCase.CurrentUnits.GetUnitValueForDimension("Temperature").Name);
                }
            }
        }

        public IEnumerable<string> Units
        {
            get { return _units; }
            set
            {
                _units = value;
                this.OnPropertyChanged("Units");
            }
        }

        public IEnumerable<SelectorButtonItem> AssaySources
        {
            get { return _assaySources; }
            set
            {
                _assaySources = value;
                this.OnPropertyChanged("AssaySources");
            }
        }

        public IEnumerable<SelectorButtonItem> AssayBranches
        {
            get { return _assayBranches; }
            set
            {
                _assayBranches = value;
                this.OnPropertyChanged("AssayBranches");
            }
        }

        /// <summary>
        /// Lazy: the first read builds the list through InitializeUiAssays. OnSelected rebuilds it
        /// explicitly each time the step is entered.
        /// </summary>
        public List<AFAMUIAssay> UIAssays
        {
            get
            {
                if (_UIAssays == null)
                {
                    InitializeUiAssays();
                }

                return _UIAssays;
            }
        }

        /// <summary>
        /// Get Assays, and remove duplicated assay objects in pims service.
        /// </summary>
        private void InitializeUiAssays()
        {
            // GetUiAssays already merges the entries by tag across branches. The same assay
            // objects are then copied into a fresh _UIAssays, so the IsFromPIMS flags that
            // SetupIsFromPims sets on assays also show in _UIAssays. After that, case-source
            // labels are renamed to the current-model label.
            List<AFAMUIAssay> assays = GetUiAssays();

            _UIAssays = new List<AFAMUIAssay>();

            assays.ForEach(uiAssay =>
            {
                _UIAssays.Add(uiAssay);
            });

            SetupIsFromPims(assays);

            ChangeSourceToCurrentModel(_UIAssays);
        }

        /// <summary>
        /// Collects the distinct PIMSCrudeCode values whose setup IsUsedInPIMSTable is true, over
        /// the cut crudes of every PIMS table assay entry. For example, branch A with X (used) and
        /// Y (unused) plus branch B with X (used) and Z (used) gives [X, Z].
        /// </summary>
        private List<string> ActivedAssaysInAllBranch()
        {
            List<string> activeAssays = new List<string>();

            PimsTable.PIMSTableAssays.ForEach(x=>
            {
                x.CutCrudes.SetupList.ForEach(setup=>
                {
                    if(!activeAssays.Contains(setup.PIMSCrudeCode) && setup.IsUsedInPIMSTable)
                    {
                        activeAssays.Add(setup.PIMSCrudeCode);
                    }
                });
            });

            return activeAssays;
        }

        /// <summary>
        /// Only ever raises IsFromPIMS to true. An assay already flagged stays flagged even when
        /// its tag is no longer active in any branch.
        /// </summary>
        private void SetupIsFromPims(List<AFAMUIAssay> uiAssays)
        {
            List<string> activeAssaysTag = this.ActivedAssaysInAllBranch();

            if (activeAssaysTag != null && uiAssays != null)
            {
                uiAssays.ToList().ForEach(uiAssay =>
                {
                    if (activeAssaysTag.Contains(uiAssay.Tag))
                    {
                        uiAssay.IsFromPIMS = true;
                    }
                });
            }
        }

        /// <summary>
        /// Uses an empty branch name when the document's PIMS table model is not a
        /// VALVARIAPimsTableViewModel, and lets PimsTable.GetCutCrudes resolve that name.
        /// </summary>
        private IValvariaCutCrudes GetCurrentCutCrudes()
        {
            string branchName = string.Empty;
            VALVARIAPimsTableViewModel pimsTableVm = UnityContainer.Resolve<IValvariaDocument>().GetPimsTableModel() as VALVARIAPimsTableViewModel;

            if (pimsTableVm != null)
            {
                branchName = pimsTableVm.CurrentPimsBranchName;
            }

            return PimsTable.GetCutCrudes(branchName);
        }

        /// <summary>
        /// Change Source property to PIMS Model if the source is Case in every uiAssay, because there is only one case for this time,but in PIMS service case maybe branch.
        /// </summary>
        private void ChangeSourceToCurrentModel(List<AFAMUIAssay> uiAssays)
        {
            // Changes the assay objects in place, so the change shows in every list that holds
            // them.
            foreach(AFAMUIAssay assay in uiAssays)
            {
                if(assay.Source == Localization.VALVARIABasicScreensResource.TextCurrentCaseSource)
                {
                    assay.Source = VALVARIAPimsAssayFinder.CurrentModelSource;
                }
            }
        }

        /// <summary>
        /// True when no assay has a chosen name, which includes an empty list. _UIAssays must
        /// already be built.
        /// </summary>
        private bool IsFirstlyRunningSetupWizard()
        {
            return _UIAssays.Where(x => !string.IsNullOrEmpty(x.AssayName)).Count() == 0;
        }

        /// <summary>
        /// isFrist picks how names are compared. When true, every candidate name in each assay's
        /// AssayNames is checked; when false, only each assay's chosen AssayName is checked.
        /// </summary>
        private void DealDupAssayNames(bool isFrist)
        {
            List<VALVARIAChangeDupAssayNamesItem> duplicatedUiAssays = this.GetDuplicatedUiAssays(isFrist);

            if (duplicatedUiAssays.Count != 0)
            {
                this.ChangeDupAssayNames(duplicatedUiAssays);
            }
        }

        /// <summary>
        /// Pools all names with GetAssayNameList, then flags every name of every assay that occurs
        /// more than once in the pool. For example, tags T1 and T2 both offering "Arab" give the
        /// pool ["Arab","Arab"], which produces two items renaming them to "Arab(T1)" and
        /// "Arab(T2)". A name listed twice within one assay's own AssayNames is also flagged.
        /// </summary>
        private List<VALVARIAChangeDupAssayNamesItem> GetDuplicatedUiAssays(bool isFirst)
        {
            List<VALVARIAChangeDupAssayNamesItem> duplicatedUiAssays = new List<VALVARIAChangeDupAssayNamesItem>();

            List<string> assayNameList = this.GetAssayNameList(isFirst);

            foreach (var curAssay in _UIAssays)
            {
                List<string> curAssayExistingAssayNames = GetUiAssayExistingAssayNames(curAssay, isFirst);
                foreach (var curAssayExistingAssayName in curAssayExistingAssayNames)
                {
                    if (IsAssayNameDuplicated(curAssayExistingAssayName, assayNameList))
                    {
                        VALVARIAChangeDupAssayNamesItem item = new VALVARIAChangeDupAssayNamesItem();
                        item.AssayPimsCode = curAssay.Tag;
                        item.OldAssayName = curAssayExistingAssayName;
                        item.NewAssayName = GetNewAssayName(curAssayExistingAssayName, curAssay.Tag);

                        duplicatedUiAssays.Add(item);
                    }
                }
            }

            return duplicatedUiAssays;
        }

        /// <summary>
        /// In first-run mode, all candidate names of all assays are pooled, duplicates included.
        /// Otherwise only non-empty chosen names are pooled.
        /// </summary>
        private List<string> GetAssayNameList(bool isFirst)
        {
            List<string> assayNames = new List<string>();

            if (isFirst)
            {
                this._UIAssays.ForEach(x =>
                {
                    if (x.AssayNames != null)
                    {
                        x.AssayNames.ForEach(y => 
                        { 
                            assayNames.Add(y); 
                        });
                    }
                });
            }
            else
            {
                assayNames = this._UIAssays.Where(x => !string.IsNullOrEmpty(x.AssayName)).Select(x => x.AssayName).ToList();
            }

            return assayNames;
        }

        /// <summary>
        /// Returns the names of a single assay to test against the pool. In non-first mode this is
        /// the chosen name, which may be null or empty.
        /// </summary>
        private List<string> GetUiAssayExistingAssayNames(AFAMUIAssay uiAssay, bool isFirst)
        {
            List<string> existingAssayNames = new List<string>();

            if (isFirst)
            {
                if (uiAssay.AssayNames != null)
                {
                    uiAssay.AssayNames.ForEach(x => 
                    { 
                        existingAssayNames.Add(x); 
                    });
                }
            }
            else
            {
                existingAssayNames.Add(uiAssay.AssayName);
            }

            return existingAssayNames;
        }

        /// <summary>
        /// The threshold is more than one because the name being tested is itself in the pool once.
        /// </summary>
        private bool IsAssayNameDuplicated(string existingAssayName, List<string> assayNameList)
        {
            bool isAssayNameDuplicated = false;

            if (assayNameList != null && assayNameList.Count(x => string.Equals(x, existingAssayName)) > 1)
            {
                isAssayNameDuplicated = true;
            }

            return isAssayNameDuplicated;
        }

        /// <summary>
        /// Appends the tag in parentheses, for example "Brent" with tag "BRT" becomes "Brent(BRT)".
        /// </summary>
        private string GetNewAssayName(string oldAssayName, string assayTag)
        {
            return string.Format("{0}({1})", oldAssayName, assayTag);
        }

        /// <summary>
        /// Applies each rename to the first assay with the item's tag. The chosen name is replaced
        /// only when it equals the old name. In AssayNames the old entry is removed and the new one
        /// appended unless it is already present, so the list never gains a duplicate.
        /// </summary>
        private void ChangeDupAssayNames(List<VALVARIAChangeDupAssayNamesItem> duplicatedUiAssays)
        {
            foreach (var uiListItem in duplicatedUiAssays)
            {
                AFAMUIAssay changingUiAssay = this._UIAssays.FirstOrDefault(x => string.Equals(x.Tag, uiListItem.AssayPimsCode));

                if (changingUiAssay != null)
                {
                    string oldAssayName = uiListItem.OldAssayName;
                    string newAssayName = uiListItem.NewAssayName;

                    if (!string.IsNullOrEmpty(changingUiAssay.AssayName) && string.Equals(changingUiAssay.AssayName, oldAssayName))
                    {
                        changingUiAssay.AssayName = newAssayName;
                    }

                    if (changingUiAssay.AssayNames != null && changingUiAssay.AssayNames.Contains(oldAssayName))
                    {
                        changingUiAssay.AssayNames.Remove(oldAssayName);

                        if (!changingUiAssay.AssayNames.Contains(newAssayName))
                        {
                            changingUiAssay.AssayNames.Add(newAssayName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Build an assays collection. Each row data is an assay information which is get from pims service.
        /// </summary>
        /// <returns>An assays collection</returns>
        private List<AFAMUIAssay> GetUiAssays()
        {
            // Each branch whose cut crude has no setups contributes the assays reported by its
            // PIMS service. Branches with setups contribute assays built from those setups.
            // AddUiAssays merges them by tag. CutCrudeObject is read without a null check, so
            // every branch view model must carry one.
            List<AFAMUIAssay> uiAssays = new List<AFAMUIAssay>();

            if (this.CutCrudesVms != null)
            {
                foreach (VALVARIAReCutViewModel cutCrudesVm in this.CutCrudesVms)
                {
                    if(cutCrudesVm.CutCrudeObject.SetupList == null || cutCrudesVm.CutCrudeObject.SetupList.Count == 0)
                    {
                        List<AFAMUIAssay> allAssays = GetUiAssaysFromPimsService(cutCrudesVm);
                        AddUiAssays(uiAssays, allAssays);
                    }
                    else
                    {
                        List<AFAMUIAssay> allAssays = GetUiAssaysFromValvariaEngine(cutCrudesVm);
                        AddUiAssays(uiAssays, allAssays);
                    }
                    
                }
            }

            // Any assay whose chosen name already exists in the case is switched to the
            // current-model source, and its branch or library selection is cleared.
            uiAssays.ToList().ForEach(uiAssay =>
            {
                if(ValvariaCase.FindAssay(uiAssay.AssayName) != null)
                {
                    uiAssay.Source = VALVARIAPimsAssayFinder.CurrentModelSource;
                    uiAssay.BranchLibName = string.Empty;
                }
            });

            return uiAssays;
        }

        /// <summary>
        /// Build uiassays collection. Each row is the assay information which built from pims service.
        /// </summary>
        /// <returns>UIAssay Collection</returns>
        private List<AFAMUIAssay> GetUiAssaysFromPimsService(VALVARIAReCutViewModel cutCrudesVM)
        {
            // The PIMS service's own list is returned; AddUiAssays may add it to the merged result
            // as it is.
            return cutCrudesVM.RecutService.GetUIAssay();
        }

        /// <summary>
        /// Builds one assay per distinct crude code; later setups with a code already seen are
        /// ignored. Before converting the engine source IDs to labels, AddAssaySourceToEngine makes
        /// sure each setup lists all four source kinds.
        /// </summary>
        private List<AFAMUIAssay> GetUiAssaysFromValvariaEngine(VALVARIAReCutViewModel cutCrudesVM)
        {
            List<AFAMUIAssay> allUiAssays = new List<AFAMUIAssay>();

            if(cutCrudesVM != null && cutCrudesVM.CutCrudeObject != null && cutCrudesVM.CutCrudeObject.SetupList != null)
            {
                foreach (IValvariaCutCrudesSetUp setupInfo in cutCrudesVM.CutCrudeObject.SetupList)
                {
                    //UI Assay Object.
                    if (!ContainsCrudeCode(allUiAssays, setupInfo))
                    {
                        AFAMUIAssay uiAssay = new AFAMUIAssay();

                        uiAssay.Tag = setupInfo.PIMSCrudeCode;
                        uiAssay.AssayName = setupInfo.PIMSCrudeName;

                        uiAssay.AssayNames = setupInfo.AssayName;

                        uiAssay.IsFromPIMS = setupInfo.IsUsedInPIMSTable;

                        uiAssay.Source = VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(setupInfo.Source);

                        // Must run before Sources is converted below, so the IDs it adds appear in
                        // the assay's source list.
                        AddAssaySourceToEngine(setupInfo);

                        uiAssay.Sources = new List<string>();
                        if (setupInfo.Sources != null)
                        {
                            setupInfo.Sources.ForEach(x => 
                            {
                                string assayStyle = VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(x); 
                                uiAssay.Sources.Add(assayStyle);
                            });
                        }

                        uiAssay.BranchLibName = setupInfo.SelectedBranchLibName;
                        uiAssay.BranchLibNames = setupInfo.BranchLibNames;

                        allUiAssays.Add(uiAssay);
                    }
                }
            }
            return allUiAssays;
        }

        /// <summary>
        /// When run setup assistant to import an old case,all drop down list items and right bottom of the grid is empty.
        /// In old case if a 'IValvariaCutCrudesSetUp' object created by engine, then the Sources property will be a empty list.
        /// We have to forcely add all the source kinds.
        /// </summary>
        /// <param name="setupInfo"></param>
        private void AddAssaySourceToEngine(IValvariaCutCrudesSetUp setupInfo )
        {
            // Appends the engine IDs for the PIMS, current-model, library and none sources when
            // they are absent, in that order, keeping any existing order. For example, Sources
            // [pims] becomes [pims, current, library, none]. setupInfo.Sources must not be null.
            int fromPimsEngineSourceID = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(this.TextFromPimsSource);
            if (!setupInfo.Sources.Contains(fromPimsEngineSourceID))
            {
                setupInfo.Sources.Add(fromPimsEngineSourceID);
            }

            int fromCurrentModelEngineSourceID = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(this.TextFromCurrentModelSource);
            if (!setupInfo.Sources.Contains(fromCurrentModelEngineSourceID))
            {
                setupInfo.Sources.Add(fromCurrentModelEngineSourceID);
            }

            int fromLibraryEngineSourceID = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(this.TextFromLibrarySource);
            if (!setupInfo.Sources.Contains(fromLibraryEngineSourceID))
            {
                setupInfo.Sources.Add(fromLibraryEngineSourceID);
            }
            int NoneEngineSourceID = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(this.TextNoneSource);
            if (!setupInfo.Sources.Contains(NoneEngineSourceID))
            {
                setupInfo.Sources.Add(NoneEngineSourceID);
            }
        }

        /// <summary>
        /// Determine the crude code is contained in the assays or not.
        /// </summary>
        /// <param name="uiAssays"></param>
        /// <param name="setupInfo"></param>
        /// <returns></returns>
        private bool ContainsCrudeCode(List<AFAMUIAssay> uiAssays, IValvariaCutCrudesSetUp setupInfo)
        {
            // Tags are compared with an ordinal, case-sensitive string comparison.
            return uiAssays.FirstOrDefault(x => string.Equals(x.Tag, setupInfo.PIMSCrudeCode)) != null;
        }

        /// <summary>
        /// Add the total assays of single branch to the total assay collection.
        /// </summary>
        /// <param name="uiAssays"></param>
        /// <param name="assays"></param>
        private void AddUiAssays(List<AFAMUIAssay> uiAssays, List<AFAMUIAssay> assays)
        {
            // The first entry seen for a tag keeps its AssayName, Source and BranchLibName. Later
            // entries with the same tag only add names: AssayNames and BranchLibNames become
            // unions in first-seen order, and IsFromPIMS is ORed. For example, [A, B] merged with
            // [B, C] gives [A, B, C].
            if (assays != null)
            {
                assays.ForEach(assay =>
                {
                    AFAMUIAssay foundUiAssay = uiAssays.FirstOrDefault(x => string.Equals(x.Tag, assay.Tag));

                    if (foundUiAssay == null)
                    {
                        uiAssays.Add(assay);
                    }
                    else
                    {
                        // if the assay is found, then merge the following properties.
                        if (foundUiAssay.AssayNames == null)
                        {
                            foundUiAssay.AssayNames = new List<string>();
                        }
                        
                        if(assay.AssayNames != null)
                        {
                            assay.AssayNames.ForEach(assayName =>
                            {
                                if (!foundUiAssay.AssayNames.Contains(assayName))
                                {
                                    foundUiAssay.AssayNames.Add(assayName);
                                }
                            });
                        }
                        
                        if(foundUiAssay.BranchLibNames == null)
                        {
                            foundUiAssay.BranchLibNames = new List<string>();
                        }

                        // We add single BranchLibName to the BranchLibNames.
                        if (!string.IsNullOrEmpty(assay.BranchLibName) && !foundUiAssay.BranchLibNames.Contains(assay.BranchLibName))
                        {
                            foundUiAssay.BranchLibNames.Add(assay.BranchLibName);
                        }
                        
                        // We also need to add BranchLibNames to the BranchLibNames.
                        if (assay.BranchLibNames != null && assay.BranchLibNames.Count != 0)
                        {
                            assay.BranchLibNames.ForEach(branchName =>
                            {
                                if (!foundUiAssay.BranchLibNames.Contains(branchName))
                                {
                                    foundUiAssay.BranchLibNames.Add(branchName);
                                }
                            });
                        }
                       
                        // Once any branch marks a tag as from PIMS, the merged entry keeps that
                        // flag.
                        if (assay.IsFromPIMS && !foundUiAssay.IsFromPIMS)
                        {
                            foundUiAssay.IsFromPIMS = true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Plain flag with no change notification; nothing in this class reads it.
        /// </summary>
        public bool AssayMapChangedInMappingDialog
        {
            get
            {
                return _AssayMapChangedInMappingDialog;
            }
            set
            {
                _AssayMapChangedInMappingDialog = value;
            }
        }

        /// <summary>
        /// Raises a notification only when the text actually changes.
        /// </summary>
        public string WarningMessageForAssayMap
        {
            get
            {
                return _warningMessageForAssayMap;
            }
            set
            {
                if (_warningMessageForAssayMap != value)
                {
                    _warningMessageForAssayMap = value;
                    this.OnPropertyChanged("WarningMessageForAssayMap");
                }
            }
        }

        public override VALVARIACutCrudesWzdIniType IniType
        {
            get
            {
                // PimsService is the result when CutCrudesVms is null or every branch's setup list
                // is null or empty. A single branch with setups is enough to give ValvariaEngine.
                // The result chooses which source buttons InitializeAssaySources offers.
                VALVARIACutCrudesWzdIniType iniType = VALVARIACutCrudesWzdIniType.PimsService;

                if (this.CutCrudesVms != null)
                {
                    if (this.CutCrudesVms.FirstOrDefault(x => x.CutCrudeObject != null && x.CutCrudeObject.SetupList != null && x.CutCrudeObject.SetupList.Count != 0) != null)
                    {
                        iniType = VALVARIACutCrudesWzdIniType.ValvariaEngine;
                    }
                }

                return iniType;
            }
        }

        // Fix: An unhandled exception is throw when click "Cancel" button in setup wizard.
        private List<string> CrudeTagsFromPims
        {
            get
            {
                // Computed once and cached: the distinct crude names across every mode of every
                // branch's PIMS structure. Nothing in this class resets the cache, so later
                // changes to those structures are not picked up.
                if(_crudeTagsFromPims == null)
                {
                    _crudeTagsFromPims = new List<string>();

                    if(this.CutCrudesVms != null)
                    {
                        foreach(VALVARIAReCutViewModel vm in this.CutCrudesVms)
                        {
                            List<string> branchCrudeTags = GetBranchCrudeTagsForCutCrudesVM(vm);
                            if(branchCrudeTags.Count != 0)
                            {
                                branchCrudeTags.ForEach(x =>
                                {
                                    if(!this._crudeTagsFromPims.Contains(x))
                                    {
                                        this._crudeTagsFromPims.Add(x);
                                    }
                                });
                            }
                        }
                    }
                }

                return _crudeTagsFromPims;
            }
        }

        /// <summary>
        /// Looks up one branch's view model by name. A branch that is not found yields an empty
        /// list, because GetBranchCrudeTagsForCutCrudesVM accepts null.
        /// </summary>
        private List<string> GetBranchCrudeTagsFromPims(string branchName)
        {
            List<string> branchCrudeTags = new List<string>();

            if (this.CutCrudesVms != null)
            {
                VALVARIAReCutViewModel cutCrudeVm = this.FindCutCrudesViewModel(branchName);

                List<string> tags = GetBranchCrudeTagsForCutCrudesVM(cutCrudeVm);
                if (tags.Count != 0)
                {
                    tags.ForEach(x => branchCrudeTags.Add(x));
                }
            }

            return branchCrudeTags;
        }

        private bool IsMapCompleted
        {
            get { return _isMapCompleted; }
            set
            {
                _isMapCompleted = value;
            }
        }

        /// <summary>
        /// The wizard reads this to judge whether this step is finished; it simply reports
        /// IsMapCompleted.
        /// </summary>
        public override bool IsCompleted
        {
            get 
            {
                return IsMapCompleted;
            }
        }

        private bool _isUnitEnabled = true;

        /// <summary>
        /// Raises a notification on every assignment, even when the value does not change.
        /// </summary>
        public bool IsUnitEnabled
        {
            get { return _isUnitEnabled; }
            set 
            { 
                _isUnitEnabled = value;
                OnPropertyChanged("IsUnitEnabled");
            }
        }

        // Fix: Should check if need move zero disabled columns or not
        private VALVARIADataColumnWithSetting CheckBoxCol
        {
            // The handler is detached from the old column before it is attached to the new one, so
            // a replaced column no longer pushes its state into the records.
            get { return _checkBoxCol; }
            set
            {
                if(_checkBoxCol != null)
                {
                    _checkBoxCol.PropertyChanged -= new PropertyChangedEventHandler(CheckBoxCol_PropertyChanged);
                }

                if(value != null)
                {
                    value.PropertyChanged += new PropertyChangedEventHandler(CheckBoxCol_PropertyChanged);
                }

                _checkBoxCol = value;
            }
        }
        #endregion

        #region Methods.

        /// <summary>
        /// Combine the tags(PimsCode) for a specific single branch's UI assays.
        /// </summary>
        /// <returns></returns>
        private List<string> GetBranchCrudeTagsForCutCrudesVM(VALVARIAReCutViewModel cutCrudesVm)
        {
            // Every link from the view model to the modes must be non-null, otherwise the result
            // is an empty list. Crude names repeated across modes appear once, in first-seen
            // order.
            List<string> branchCrudeTags = new List<string>();
            if (cutCrudesVm != null 
                && cutCrudesVm.RecutService != null 
                && cutCrudesVm.RecutService.PIMSStructure != null
                && cutCrudesVm.RecutService.PIMSStructure.Modes != null)
            {
                // Read all assays and get crude tag names from the pims service.
                cutCrudesVm.RecutService.PIMSStructure.Modes.ForEach(m => 
                {
                    if (m.Crudes != null)
                    {
                        m.Crudes.ForEach(crude => 
                        {
                            if (!branchCrudeTags.Contains(crude.Name))
                            {
                                branchCrudeTags.Add(crude.Name);
                            }
                        });
                    }
                });
            }

            return branchCrudeTags;
        }

        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // Wizard button events reach every step, so only the step currently shown reacts.
            if (!string.Equals(e.CurrentStepVMType, this.Type))
            {
                return;
            }

            // Before closing, the source check may delete case assays or switch rows to the
            // current model, so its outcome is settled before CloseWizard runs.
            if (e.ClickedButton == VALVARIAWizardButton.Close)
            {
                CheckAssayDataSource();
                CloseWizard(e.ClickedButton, false, false);
            }
        }

        /// <summary>
        /// Both handlers get the same event arguments. Each returns early unless this step is the
        /// new or the old step, so entering the step only rebuilds and leaving it only saves.
        /// </summary>
        protected override void NavPanSelItemChanged(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            OnSelected(e);
            OnDeselected(e);
        }

        /// <summary>
        /// Category: Map Crudes.
        /// </summary>
        private void OnSelected(VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            if (!string.Equals(e.NewVmType, this.Type))
            {
                return;
            }

            // The assays are rebuilt before the grid because BuildTable reads UIAssays. The grid
            // then reflects the setups saved when the step was last left.
            this.InitializeUiAssays();
            this.BuildData();
        }

        private void OnDeselected(VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            if (!string.Equals(e.OldVmType, this.Type))
            {
                return;
            }

            // The source check runs first, because it can remove case assays or change row sources
            // that SaveChange then writes. Library setups are transferred next, and only then are
            // library setups whose assay now exists in the case relabelled to the current model.
            // The destination step's own check runs last, on the saved state.
            this.CheckAssayDataSource();
            this.SaveChange();
            this.TransferLibraryAssays();
            this.ChangeSourceToCurrentModel();
            if (string.Equals(e.NewVmType, "VALVARIACutCrudesWizardMapPropertiesViewModel"))
            {
                this.CheckMapPropsStepIsCompleted();
            }
            else if (string.Equals(e.NewVmType, "VALVARIACutCrudesWizardTransferDataViewModel"))
            {
                this.CheckAssaySourceInTrsfDataStep();
            }
        }

        /// <summary>
        /// Finds PIMS-sourced rows whose assay name already exists in the case and asks the user,
        /// once, about all of them. Yes removes those assays from the case; No switches those rows
        /// to the current-model source. When there are no such rows, nothing is shown.
        /// </summary>
        private void CheckAssayDataSource()
        {
            var fromPimsInCaseAssayNames = GetCheckedAssayNames();
            if (fromPimsInCaseAssayNames.Count != 0)
            {
                string assayNameList = GenerateAssayListString(fromPimsInCaseAssayNames);

                if (VALVARIAMessageBoxWindow.Show(string.Format(Localization.VALVARIABasicScreensResource.MessageWizardCheckAssayDataSource, assayNameList), Localization.VALVARIAShellResource.Shell_ProductName, VALVARIAMessageBoxWindowButton.YesNo, VALVARIAMessageBoxWindowImage.Question) == VALVARIAMessageBoxWindowResult.Yes)
                {
                    RemoveAssaysInList(fromPimsInCaseAssayNames);
                }
                else
                {
                    ChangeAssayDataSourceToCurrentModel(fromPimsInCaseAssayNames);
                }
            }
        }

        /// <summary>
        /// Keeps the names that the case can find, without repeats. A null case yields an empty
        /// list.
        /// </summary>
        private List<string> GetCheckedAssayNames()
        {
            var fromPimsAssayNames = GetFromPimsSourceAssayNames();
            List<string> fromPimsInCaseAssayNames = new List<string>();
            fromPimsAssayNames.ToList().ForEach(x =>
            {
                if (ValvariaCase != null && ValvariaCase.FindAssay(x) != null)
                {
                    if (!fromPimsInCaseAssayNames.Contains(x))
                    {
                        fromPimsInCaseAssayNames.Add(x);
                    }
                }
            });
            return fromPimsInCaseAssayNames;
        }

        /// <summary>
        /// Deferred LINQ query over RawData. The source cell must equal the PIMS label exactly, and
        /// the result is the crude name from each matching record.
        /// </summary>
        private IEnumerable<string> GetFromPimsSourceAssayNames()
        {
            int crudeNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.CrudeName;
            int assayDataSourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;

            return RawData.DataRecords.Where(
                x =>
                {
                    string assayDataSource = x[assayDataSourceIndex] as string;

                    if (!string.IsNullOrEmpty(assayDataSource) && string.Equals(assayDataSource, this.TextFromPimsSource))
                    {
                        return true;
                    }
                    return false;
                }).Select(x => x[crudeNameIndex] as string);
        }

        /// <summary>
        /// Joins with new lines, for example ["A","B","C"] gives "A", "B" and "C" on separate
        /// lines. Comparing each entry to Last() by value works because GetCheckedAssayNames has
        /// already removed duplicate names.
        /// </summary>
        private static string GenerateAssayListString(List<string> fromPimsInCaseAssayNames)
        {
            string assayListString = string.Empty;
            fromPimsInCaseAssayNames.ForEach(x =>
            {
                assayListString += x;
                if (x != fromPimsInCaseAssayNames.Last())
                {
                    assayListString += Environment.NewLine;
                }
            });

            return assayListString;
        }

        /// <summary>
        /// The transfer step drops these assays before they are removed from the case, and the case
        /// model's children are refreshed afterwards so the tree shows the removal.
        /// </summary>
        private void RemoveAssaysInList(List<string> fromPimsInCaseAssayNames)
        {
            string transferDataType = "VALVARIACutCrudesWizardTransferDataViewModel";
            VALVARIACutCrudesWizardTransferDataViewModel transDataVm = this.FindChildViewModel(transferDataType) as VALVARIACutCrudesWizardTransferDataViewModel;

            if (transDataVm != null)
            {
                transDataVm.RemoveTransferedAssays(fromPimsInCaseAssayNames);
            }
            fromPimsInCaseAssayNames.ForEach(x =>
            {
                if (ValvariaCase != null)
                {
                    ValvariaCase.RemoveAssay(x);
                }

            });
            var caseModel = this.UnityContainer.Resolve<IValvariaDocument>().GetCurrentCaseModel();
            if (caseModel != null)
                caseModel.UpdateChildren();
        }

        private void ChangeAssayDataSourceToCurrentModel(List<string> fromPimsInCaseAssayNames)
        {
            // Matches records by their crude-name cell against the confirmed names.
            IEnumerable<VALVARIADataRecord> records = RawData.DataRecords.Where(
                        x =>
                        {
                            string assayName = x[VALVARIACutCrudesWzdMapCrudesIndexes.CrudeName] as string;
                            if (fromPimsInCaseAssayNames.Contains(assayName))
                            {
                                return true;
                            }

                            return false;
                        });

            // The query is materialised with ToList before the loop, so writing the source cells
            // does not change what is being enumerated.
            if (records.Count() != 0)
            {
                records.ToList().ForEach(record =>
                {
                    record[VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource] = TextFromCurrentModelSource;
                });
            }
        }

        private void TransferLibraryAssays()
        {
            // With no PIMS table or no setup list there is nothing to transfer.
            if (PimsTable == null || PimsTable.SetupList == null)
            {
                return;
            }

            // Picks the setups whose engine source ID converts to the library label.
            IEnumerable<IValvariaCutCrudesSetUp> libraryAssays = PimsTable.SetupList.Where(x =>
            {
                if (VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(x.Source) == VALVARIAPimsAssayFinder.FromLibrarySource)
                {
                    return true;
                }
                return false;
            });

            // One finder is created and asked for each library setup, with its tag, name, source
            // label and selected library.
            VALVARIAPimsAssayFinder finder = new VALVARIAPimsAssayFinder();

            foreach (IValvariaCutCrudesSetUp setupInfo in libraryAssays)
            {
                string uiAssaySource = VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(setupInfo.Source);
                finder.FindAssay(setupInfo.PIMSCrudeCode, setupInfo.PIMSCrudeName, uiAssaySource, setupInfo.SelectedBranchLibName);
            }
        }

        /// <summary>
        /// For each branch, a setup sourced from a library whose assay name now exists in the case
        /// switches to the current-model source, and its library selections are cleared. The
        /// current-model ID is inserted at position 1 only when it is absent and the list already
        /// holds more than one entry, which keeps the first entry first. For example, [pims,
        /// library, none] becomes [pims, current, library, none].
        /// </summary>
        private void ChangeSourceToCurrentModel()
        {
            if (this.CutCrudesVms != null)
            {
                this.CutCrudesVms.ToList().ForEach(cutCrudesVm =>
                {
                    if (cutCrudesVm.CutCrudeObject != null && cutCrudesVm.CutCrudeObject.SetupList != null)
                    {
                        cutCrudesVm.CutCrudeObject.SetupList.ToList().ForEach(setupInfo =>
                        {
                            string uiSource = VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(setupInfo.Source);

                            if (string.Equals(uiSource, TextFromLibrarySource) && ValvariaCase.FindAssay(setupInfo.PIMSCrudeName) != null)
                            {
                                setupInfo.Source = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(TextFromCurrentModelSource);
                                if (setupInfo.Sources == null)
                                {
                                    setupInfo.Sources = new List<int>();
                                }
                                if (!setupInfo.Sources.Contains(setupInfo.Source))
                                {
                                    if (setupInfo.Sources.Count > 1)
                                    {
                                        setupInfo.Sources.Insert(1, setupInfo.Source);
                                    }
                                }
                                setupInfo.SelectedBranchLibName = null;
                                setupInfo.BranchLibNames = null;
                            }
                        });
                    }
                });
            }
            // Runs even when no setup changed above, and does nothing unless some setup already
            // uses the current-model source.
            AddCurrentModelSourceToAll();
        }

        /// <summary>
        /// When any setup anywhere uses the current-model source, every setup in every branch gains
        /// that ID at position 1 if it lacks it. Empty source lists are left empty. For example,
        /// [pims] becomes [pims, current].
        /// </summary>
        private void AddCurrentModelSourceToAll()
        {
            if (HasCurrentModelSource())
            {
                if (CutCrudesVms != null)
                {
                    CutCrudesVms.ToList().ForEach(cutCrudesVm =>
                    {
                        if (cutCrudesVm != null && cutCrudesVm.CutCrudeObject != null && cutCrudesVm.CutCrudeObject.SetupList != null)
                        {
                            cutCrudesVm.CutCrudeObject.SetupList.ToList().ForEach(setupInfo =>
                            {
                                int intCurrentModelSource = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(TextFromCurrentModelSource);
                                if (setupInfo.Sources == null)
                                {
                                    setupInfo.Sources = new List<int>();
                                }
                                if (!setupInfo.Sources.Contains(intCurrentModelSource))
                                {
                                    if (setupInfo.Sources.Count > 0)
                                    {
                                        setupInfo.Sources.Insert(1, intCurrentModelSource);
                                    }
                                }
                            });
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Stops at the first branch that has any setup whose Source equals the current-model
        /// engine ID.
        /// </summary>
        private bool HasCurrentModelSource()
        {
            bool hasCurrentModel = false;

            if (this.CutCrudesVms != null)
            {
                foreach (VALVARIAReCutViewModel cutCrudesVm in this.CutCrudesVms)
                {
                    if (cutCrudesVm.CutCrudeObject != null && cutCrudesVm.CutCrudeObject.SetupList != null
                        && cutCrudesVm.CutCrudeObject.SetupList.FirstOrDefault(setupInfo =>
                            {
                                int intCurrentModelSource = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(TextFromCurrentModelSource);
                                if (setupInfo.Source == intCurrentModelSource)
                                {
                                    return true;
                                }

                                return false;
                            })
                            != null)
                    {
                        hasCurrentModel = true;
                        break;
                    }
                }
            }

            return hasCurrentModel;
        }

        /// <summary>
        /// The order matters. Units and the source and branch buttons are set first.
        /// BuildPIMSAssayMapTable fills RawData and Table is assigned before SetItemsToTable, which
        /// returns early while Table is null. SetCheckBoxCol comes last because it reads the
        /// finished records.
        /// </summary>
        public override void BuildData()
        {
            InitializeUnit();
            InitializeAssaySources();
            InitializeChangeAllBranches();

            Table = this.BuildPIMSAssayMapTable();

            SetItemsToTable();
            SetCheckBoxCol();
        }

        private void InitializeUnit()
        {
            IValvariaDocument doc = this.UnityContainer.Resolve<IValvariaDocument>();

            this.Units = doc.UnitSets;
            // Goes through the SelectedUnit setter, so the document and dependent steps are
            // updated only if the case's unit set differs from the current selection.
            this.SelectedUnit = doc.SelectedUnitSetCase;
        }

        private void InitializeAssaySources()
        {
            // IniType is evaluated once here. A value other than the two handled leaves
            // AssaySources as it was.
            switch(IniType)
            {
                case VALVARIACutCrudesWzdIniType.PimsService:
                    SetAssaySourcesByPimsService();
                    break;
                case VALVARIACutCrudesWzdIniType.ValvariaEngine:
                    SetAssaySourcesByValvariaEngine();
                    break;
            }
        }

        /// <summary>
        /// In PIMS-service mode the current-model source is never offered.
        /// </summary>
        private void SetAssaySourcesByPimsService()
        {
            List<string> assaySourcesStrings = new List<string>();
            assaySourcesStrings.Add(TextFromPimsSource);
            assaySourcesStrings.Add(TextFromLibrarySource);
            assaySourcesStrings.Add(TextNoneSource);

            AssaySources = this.SetAssaySources(assaySourcesStrings);
        }

        /// <summary>
        /// Builds one button per label in the given order. The library button is created disabled,
        /// with a tooltip, and every other button is enabled. A null or empty input returns null
        /// rather than an empty list.
        /// </summary>
        private List<SelectorButtonItem> SetAssaySources(List<string> assaySources)
        {
            if (assaySources == null || assaySources.Count == 0)
            {
                return null;
            }

            List<SelectorButtonItem> buttonItems = new List<SelectorButtonItem>();
            foreach (string curItem in assaySources)
            {
                // Set "Library Assay" button'sSetIsEnabled to false
                if (string.Equals(curItem, TextFromLibrarySource))
                {
                    buttonItems.Add(new SelectorButtonItem(curItem, false, Localization.VALVARIABasicScreensResource.ToolTipMapLibraryAssay));
                }
                else
                {
                    buttonItems.Add(new SelectorButtonItem(curItem, true));
                }
            }

            return buttonItems;
        }

        /// <summary>
        /// Current model is offered only when the case already has at least one assay. The
        /// resulting order is PIMS, current model, library, none.
        /// </summary>
        private void SetAssaySourcesByValvariaEngine()
        {
            List<string> assaySourcesStrings = new List<string>();

            assaySourcesStrings.Add(TextFromPimsSource);
            if(this.ValvariaCase.Assays != null && this.ValvariaCase.Assays.Count() > 0)
            {
                assaySourcesStrings.Add(TextFromCurrentModelSource);
            }
            assaySourcesStrings.Add(TextFromLibrarySource);
            assaySourcesStrings.Add(TextNoneSource);

            this.AssaySources = this.SetAssaySources(assaySourcesStrings);
        }

        /// <summary>
        /// Branch buttons are the distinct, non-empty mode names across all branches' PIMS
        /// structures, in first-seen order. With no names, AssayBranches becomes null.
        /// </summary>
        private void InitializeChangeAllBranches()
        {
            List<string> branchNames = new List<string>();

            if (this.CutCrudesVms != null)
            {
                CutCrudesVms.ToList().ForEach(cutCrudeVm =>
                {
                    if (cutCrudeVm.RecutService != null && cutCrudeVm.RecutService.PIMSStructure != null && cutCrudeVm.RecutService.PIMSStructure.Modes != null)
                    {
                        cutCrudeVm.RecutService.PIMSStructure.Modes.ForEach(m =>
                        {
                            if (!string.IsNullOrEmpty(m.Name) && !branchNames.Contains(m.Name))
                            {
                                branchNames.Add(m.Name);
                            }
                        });
                    }
                });
            }

            AssayBranches = SetBranchSources(branchNames);
        }

        private List<SelectorButtonItem> SetBranchSources(List<string> branchNames)
        {
            if (branchNames == null || branchNames.Count == 0)
            {
                return null;
            }

            List<SelectorButtonItem> buttonItems = new List<SelectorButtonItem>();
            foreach (string curItem in branchNames)
            {
                buttonItems.Add(new SelectorButtonItem(curItem, true));
            }

            return buttonItems;
        }

        private void OnAssayDataSourceChanged()
        {
            // Iterates a snapshot of the records and refreshes each one's branch or library
            // dropdown and value.
            var records = RawData.DataRecords.ToList();
            records.ForEach(record =>
            {
                OnAssayDataSourceChanged(record);
            });
        }

        private DataTable BuildPIMSAssayMapTable()
        {
            // The column definitions are created first, and BuildTable then binds the rows to
            // RawData.
            BindingDataTable table = new BindingDataTable(CreateAssayMapFields());
            this.BuildTable(table);

            return table;
        }

        /// <summary>
        /// The binding paths "[0]" to "[4]" index into each record, so the column order must match
        /// both VALVARIACutCrudesWzdMapCrudesIndexes and the order in which BuildTable adds values.
        /// Widths are 30, 100, 240, 180 and 180. The checkbox column added first is the shared
        /// CheckBoxCol instance, so its header state drives and reflects the rows.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateAssayMapFields()
        {
            List<BindingDataColumn> fields = new List<BindingDataColumn>();

            fields.Add(CheckBoxCol);

            BindingDataColumn pimsCrudeCode = new BindingDataColumn("[1]");
            pimsCrudeCode.Header = Localization.VALVARIABasicScreensResource.TextCrudeTagColumn;
            pimsCrudeCode.DefaultDataType = DataRow.StringType;
            pimsCrudeCode.Width = 100;
            pimsCrudeCode.CanSorting = false;
            pimsCrudeCode.IsColumnSelected = true;
            pimsCrudeCode.BindingMode = BindingMode.TwoWay;
            pimsCrudeCode.IsReadOnly = true;

            fields.Add(pimsCrudeCode);

            VALVARIADataColumnWithSetting crudeName = new VALVARIADataColumnWithSetting("[2]");
            crudeName.Header = Localization.VALVARIABasicScreensResource.TextAssayNameColumn;
            crudeName.DefaultDataType = DataRow.StringType;
            crudeName.Width = 240;
            crudeName.CanSorting = false;
            crudeName.IsColumnSelected = true;
            crudeName.BindingMode = BindingMode.TwoWay;
            crudeName.IsReadOnly = true;
            crudeName.HeaderTextHorizontalAlignment = HorizontalAlignment.Left;
            fields.Add(crudeName);

            VALVARIADataColumnWithSetting assayDataSource = new VALVARIADataColumnWithSetting("[3]");
            assayDataSource.Header = Localization.VALVARIABasicScreensResource.TextSourceColumn;
            assayDataSource.DefaultDataType = DataRow.StringType;
            assayDataSource.Width = 180;
            assayDataSource.CanSorting = false;
            assayDataSource.IsColumnSelected = true;
            assayDataSource.BindingMode = BindingMode.TwoWay;
            assayDataSource.IsReadOnly = true;
            assayDataSource.HeaderTextHorizontalAlignment = HorizontalAlignment.Left;
            fields.Add(assayDataSource);

            VALVARIADataColumnWithSetting branchOfLibCrude = new VALVARIADataColumnWithSetting("[4]");
            branchOfLibCrude.Header = ColumnHeaderBranchOrLibCrude;
            branchOfLibCrude.DefaultDataType = DataRow.StringType;
            branchOfLibCrude.Width = 180;
            branchOfLibCrude.CanSorting = false;
            branchOfLibCrude.IsColumnSelected = true;
            branchOfLibCrude.BindingMode = BindingMode.TwoWay;
            branchOfLibCrude.IsReadOnly = true;
            branchOfLibCrude.HeaderTextHorizontalAlignment = HorizontalAlignment.Left;
            fields.Add(branchOfLibCrude);

            return fields;
        }

        /// <summary>
        /// Build table from all branchs's setup info. (IValvariaAssayUI => AFAMUIAssay)
        /// </summary>
        /// <param name="table"></param>
        private void BuildTable(BindingDataTable table)
        {
            // Reading UIAssays builds it if needed. Only assays flagged IsFromPIMS become rows,
            // and every row starts checked. Assays not flagged never reach RawData, so
            // SaveCrudeMap does not write them.
            if (UIAssays == null)
            {
                return;
            }

            RawData.Clear();
            foreach (AFAMUIAssay uiAssay in this.UIAssays)
            {
                if (uiAssay.IsFromPIMS)
                {
                    VALVARIADataRecord record = new VALVARIADataRecord();

                    // The column order here must match VALVARIACutCrudesWzdMapCrudesIndexes: checked,
                    // tag, name, source, branch or library.
                    record.DataColumns.Add(true);
                    record.DataColumns.Add(uiAssay.Tag);
                    record.DataColumns.Add(uiAssay.AssayName);
                    record.DataColumns.Add(uiAssay.Source);
                    // Branch column rule for a PIMS-sourced assay when the current branch's table
                    // was not built by the engine: show the current PIMS branch if it is among the
                    // assay's candidates, otherwise the stored selection. For example, candidates
                    // [recut1, recut2], current recut2 and stored recut1 show recut2. In every
                    // other case the stored name is used as it is.
                    if (!IsAssayInEngineCutCrude(uiAssay.Tag) && string.Equals(uiAssay.Source, TextFromPimsSource))
                    {
                        if (uiAssay.BranchLibNames != null && uiAssay.BranchLibNames.Count > 0 && uiAssay.BranchLibNames.Contains(ValvariaOptions.CurrentPimsBranch))
                        {
                            record.DataColumns.Add(ValvariaOptions.CurrentPimsBranch);
                        }
                        else
                        {
                            record.DataColumns.Add(uiAssay.BranchLibName);
                        }
                    }
                    else
                    {
                        record.DataColumns.Add(uiAssay.BranchLibName);
                    }
                    RawData.DataRecords.Add(record);
                }
            }

            // Binding the table to DataRecords keeps rows and records in the same order, which
            // CheckLibraryAssayMap and GetUiAssays rely on when they use IndexOf.
            table.ItemsSource = RawData.DataRecords;
        }

        /// <summary>
        /// Ignores the tag. The answer depends only on the current PIMS branch's cut-crude view
        /// model: true when it exists and its table was built by the engine.
        /// </summary>
        private bool IsAssayInEngineCutCrude(string PIMSTag)
        {
            VALVARIAReCutViewModel cutCrudeVm = FindCutCrudesViewModel(ValvariaOptions.CurrentPimsBranch);

            if (cutCrudeVm == null)
            {
                return false;
            }
            else
            {
                if (cutCrudeVm.CrudeTableBuildType == VALVARIACutCrudesTableBuildType.ValvariaEngine)
                {
                    return true;
                }
            }

            return false;
        }

        private void SetItemsToTable()
        {
            SetAllItemsToTable();
        }

        private void SetAllItemsToTable()
        {
            // Dropdowns are filled for the name, source and branch-or-library columns, in that
            // order.
            int crudeNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.CrudeName;
            int dataSourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
            int branchLibNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;

            SetItemsToTable(crudeNameIndex);
            SetItemsToTable(dataSourceIndex);
            SetItemsToTable(branchLibNameIndex);
        }

        /// <summary>
        /// For each row whose crude code matches an assay, fills the chosen column's cell dropdown
        /// from that assay's candidate list. The column is taken by position, so the index must be
        /// below the column count. Rows with an empty code, or no matching assay, are skipped.
        /// </summary>
        private void SetItemsToTable(int colIndex)
        {
            if (UIAssays != null && Table != null)
            {
                if (Table.Columns.Count > colIndex)
                {
                    DataColumn column = Table.Columns.ElementAt(colIndex);

                    foreach (DataRow row in Table.Rows)
                    {
                        // The row's source is read first so the None rule below can be applied.
                        string assayDataSource = row[VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource].Value as string;

                        string crudeCode = row[VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode].Value as string;
                        if (!string.IsNullOrEmpty(crudeCode))
                        {
                            AFAMUIAssay uiAssay = UIAssays.FirstOrDefault(x => x.Tag == crudeCode);
                            if (uiAssay != null)
                            {
                                IDataCell cell = row[column];
                                List<string> items = FindItems(uiAssay, colIndex);
                                // for "None", clear the ItemsSource completely, 'Crude Type should set to None if it created from "Define Crude Assay Sources" step'.
                                if (string.Equals(assayDataSource, TextNoneSource) && colIndex == VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude)
                                {
                                    items.Clear();
                                }
                                SetItemsToDataCell(cell, items);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the assay's own list object for the column, not a copy, so callers that clear or
        /// trim the result change the assay itself. An index other than the three handled returns
        /// null.
        /// </summary>
        private List<string> FindItems(AFAMUIAssay uiAssay, int colIndex)
        {
            List<string> items = null;

            int crudeNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.CrudeName;
            int dataSourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
            int branchLibNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;

            if (colIndex == crudeNameIndex)
            {
                items = uiAssay.AssayNames;
            }
            else if (colIndex == dataSourceIndex)
            {
                items = uiAssay.Sources;
                // "Current Model" is only offered when the assay exists in the current model.
                if (ValvariaCase.FindAssay(uiAssay.AssayName) == null)
                {
                    items.Remove(VALVARIAReCutViewModel.CurrentModelSource);
                }
            }
            else if (colIndex == branchLibNameIndex)
            {
                items = uiAssay.BranchLibNames;
            }

            return items;
        }

        /// <summary>
        /// After the utility fills the cell, a null, empty or single-item list locks the cell
        /// read-only, since there is nothing to choose. With two or more items, the cell is left as
        /// the utility set it.
        /// </summary>
        private static void SetItemsToDataCell(IDataCell assayNameCell, List<string> assayNames)
        {
            VALVARIAUtility.SetItemsToDataCell(assayNameCell, assayNames);

            if (assayNames == null || assayNames.Count < 2)
            {
                assayNameCell.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Header tri-state: no checked rows gives false, all rows checked gives true, and a mix
        /// gives null (indeterminate). An empty grid counts zero checked rows, so it gives false.
        /// The handler is detached while the header is set so the new value is not pushed back into
        /// the records.
        /// </summary>
        private void SetCheckBoxCol()
        {
            IEnumerable<VALVARIADataRecord> records = RawData.DataRecords.Where(x =>
            {
                int isChecked = VALVARIACutCrudesWzdMapCrudesIndexes.IsChecked;
                // A null or non-bool value counts as unchecked.
                if(x[isChecked] != null && x[isChecked] is bool && (bool)x[isChecked])
                {
                    return true;
                }
                return false;
            });

            // Fix: Should check if need move zero disabled columns or not
            CheckBoxCol.PropertyChanged -= new PropertyChangedEventHandler(CheckBoxCol_PropertyChanged);
            if (records.Count() == 0)
            {
                CheckBoxCol.IsChecked = false;
            }
            else if (records.Count() == RawData.DataRecords.Count)
            {
                CheckBoxCol.IsChecked = true;
            }
            else
            {
                CheckBoxCol.IsChecked = null;
            }
            CheckBoxCol.PropertyChanged += new PropertyChangedEventHandler(CheckBoxCol_PropertyChanged);
        }

        /// <summary>
        /// This method responds the data changed event of subviewmodels is the PIMS assay mapping.
        /// It also controls the effect of ItemsSource of each assay and Is Checked of first column.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to a named column of a record are handled. Indexer-wide notifications
            // ("Item[]"), senders that are not records, and changes made before Table exists are
            // ignored. The column is worked out from the property name.
            VALVARIADataRecord record = sender as VALVARIADataRecord;

            if (e.PropertyName == "Item[]")
            {
                return;
            }

            if (record == null)
            {
                return;
            }

            if (Table == null)
            {
                return;
            }

            int colIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);

            if (colIndex == VALVARIACutCrudesWzdMapCrudesIndexes.IsChecked)
            {
                SetCheckBoxCol();
            }
            else if (colIndex == VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource)
            {
                // Choosing the library source opens the library search dialog. Any other source
                // refreshes the branch or library dropdown and value.
                if(string.Equals(record.DataColumns[VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource] as string,Localization.VALVARIABasicScreensResource.TextFromLibrarySource))
                {
                    // When the user picks nothing, the handler returns here, so the row is not
                    // marked changed and no event is published.
                    if (!CheckLibraryAssayMap(record))
                        return;
                }
                else
                    OnAssayDataSourceChanged(record);

                string transferDataType = "VALVARIACutCrudesWizardTransferDataViewModel";
                VALVARIACutCrudesWizardTransferDataViewModel transDataVm = this.FindChildViewModel(transferDataType) as VALVARIACutCrudesWizardTransferDataViewModel;

                if (transDataVm != null)
                {
                    // Tells the transfer step that its assay list must be rebuilt before it is
                    // next used.
                    transDataVm.IsRefreshAssayListRequired = true;
                }
            }
            else if (colIndex == VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude)
            {
                OnBranchOrLibNameChanged(record);
            }

            // Reaching this point marks the step changed for every handled edit, whichever column
            // changed.
            _isChanged = true;

            //publish event to notify pims assay table view model to add new recut list and endedit when moving to other tabs
            VALVARIAPimsHandleAllBranchRecutListEventArgs eventArgs = new VALVARIAPimsHandleAllBranchRecutListEventArgs();
            eventArgs.HandleType = VALVARIAPimsRecutListEditType.Add;
            base.EventAggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>().Publish(eventArgs);
        }

        //Fix: Cannot type assay name if selected "Map Library Assay" from assay source combox box,findlibraryAssaysWindow coded here
        private bool CheckLibraryAssayMap(VALVARIADataRecord record)
        {
            // Opens the modal library search for the row's tag. When no assay is chosen, the
            // source cell is cleared, editing ends and focus moves to a neighbouring row: up from
            // the last row, otherwise down. The method then returns false. When an assay is
            // chosen, its name and library are written into the record with the handler detached
            // so those writes do not re-enter it, and the branch dropdown is refreshed.
            string mapAssayName = string.Empty;
            string assayLibraryName = string.Empty;
            int crudeTagIndex = VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode;
            int crudeNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.CrudeName;
            int branchOrLibCrudeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;
            ShowFindLibraryAssayControl(record.DataColumns[crudeTagIndex] as string, ref mapAssayName, ref assayLibraryName);

            if (string.IsNullOrEmpty(mapAssayName))
            {
                int assayDataSourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
                record.DataColumns[assayDataSourceIndex] = string.Empty;
                IDataCell cell = null;
                int index = RawData.DataRecords.IndexOf(record);

                // The record's index is also its row index, because Table is bound to
                // RawData.DataRecords.
                cell = Table.Rows[index][assayDataSourceIndex];

                if (cell != null && cell.HostControl != null)
                {
                    cell.HostControl.EndEditModeIfPossible(false);

                    // This is default action, we should move focus up and move it down for the rest rows.
                    if (index == RawData.DataRecords.Count - 1)
                    {
                        cell.HostControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    }
                    else
                    {
                        cell.HostControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    }
                }

                return false;
            }

            RawData.PropertyChanged -= new PropertyChangedEventHandler(RawData_PropertyChanged);
            record.DataColumns[crudeNameIndex] = mapAssayName;
            record.DataColumns[branchOrLibCrudeIndex] = assayLibraryName;
            OnAssayDataSourceChanged(record);
            RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);
            return true;
        }

        private void OnAssayDataSourceChanged(VALVARIADataRecord record)
        {
            // The branch dropdown is refreshed on the row with the first matching tag. For a
            // library source, the only choice offered is the library already in the record, and
            // the value is left alone. For any other source, the choices come from all branches
            // for this source and tag, and the value is reset to one of them.
            int assaySourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
            List<string> foundBranchOrLibNames = new List<string>();
            bool isFromLibrary = false;

            // If the source is 'From Library', the BranchLibName in the record is invalid, it is not in the ItemsSource of the Row.
            if (string.Equals(record.DataColumns[assaySourceIndex] as string, Localization.VALVARIABasicScreensResource.TextFromLibrarySource))
            {
                isFromLibrary = true;
                foundBranchOrLibNames.Add(record.DataColumns[VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude] as string);
            }
            else
            {
                foundBranchOrLibNames = GetBranchOrLibNames(record, assaySourceIndex);
            }

            int codeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode;
            int branchOrLibCrudeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;

            string crudeCode = record[codeIndex] as string;
            if (!string.IsNullOrEmpty(crudeCode))
            {
                // Not only to change the datarecord but also change the row.
                DataRow foundRow = Table.Rows.FirstOrDefault(r => r[codeIndex].Value as string == crudeCode);
                if (foundRow != null)
                {
                    SetItemsToDataCell(foundRow[branchOrLibCrudeIndex], foundBranchOrLibNames);
                }
            }

            if (!isFromLibrary)
            {
                UpdateBranchOrLibNameOnCell(record, foundBranchOrLibNames);
            }
        }

        /// <summary>
        /// Applies a branch picked from the branch buttons to every PIMS-sourced row that is
        /// checked and whose candidates include that branch. The value is written through the row
        /// cell, and the bound record follows it. An empty name or a null table changes nothing.
        /// </summary>
        public void ChangeBranchOrLibName(string selectedBranchName)
        {
            if (Table != null)
            {
                int sourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
                int branchOrLibNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;

                if (Table.Columns.Count > sourceIndex && Table.Columns.Count > branchOrLibNameIndex)
                {
                    foreach (DataRow row in Table.Rows)
                    {
                        if (row[sourceIndex].Value as string == VALVARIAReCutViewModel.FromPIMSSource)
                        {
                            BindingDataRow bRow = row as BindingDataRow;

                            if (bRow != null)
                            {
                                VALVARIADataRecord record = bRow.DataItem as VALVARIADataRecord;
                                if (record != null)
                                {
                                    if (CanChangeBranchOrLib(record, selectedBranchName))
                                    {
                                        row[branchOrLibNameIndex].Value = selectedBranchName;
                                    }

                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A row can change only when it exists, the name is non-empty, the row is checked, and the
        /// name is one of the row's candidates for its current source.
        /// </summary>
        private bool CanChangeBranchOrLib(VALVARIADataRecord record, string branchOrLibName)
        {
            if (record == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(branchOrLibName))
            {
                return false;
            }

            if (!GetIsChecked(record))
            {
                return false;
            }

            int sourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
            return GetBranchOrLibNames(record, sourceIndex).Contains(branchOrLibName);
        }

        private bool GetIsChecked(VALVARIADataRecord record)
        {
            bool isChecked = false;

            int checkedColIndex = VALVARIACutCrudesWzdMapCrudesIndexes.IsChecked;

            // A null flag counts as unchecked.
            if (record[checkedColIndex] != null && (bool)record[checkedColIndex])
            {
                isChecked = true;
            }
            return isChecked;
        }

        /// <summary>
        /// Asks every branch's view model for the branch or library names matching this source and
        /// tag, and merges the answers without repeats in first-seen order. An empty tag yields an
        /// empty list.
        /// </summary>
        private List<string> GetBranchOrLibNames(VALVARIADataRecord record, int changedColIndex)
        {
            List<string> branchOrLibNames = new List<string>();

            string assaySource = record[changedColIndex] as string;
            string assayCode = record[VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode] as string;

            if (!string.IsNullOrEmpty(assayCode) && CutCrudesVms != null)
            {
                CutCrudesVms.ToList().ForEach(cutCrudeVm =>
                {
                    List<string> foundNames = cutCrudeVm.FindAssayBranchOrLibNamesByTag(assaySource, assayCode);
                    if (foundNames != null)
                    {
                        foundNames.ForEach(name =>
                        {
                            if (!branchOrLibNames.Contains(name))
                            {
                                branchOrLibNames.Add(name);
                            }
                        });
                    }
                });
            }

            return branchOrLibNames;
        }

        /// <summary>
        /// Picks the value for the branch cell. A PIMS source prefers the current PIMS branch when
        /// it is a candidate, and otherwise takes the first candidate. Other sources take the first
        /// candidate. With no candidates, the value is cleared. For example, candidates [recut2,
        /// recut1] with current branch recut1 under PIMS give recut1, and under any other source
        /// give recut2.
        /// </summary>
        private void UpdateBranchOrLibNameOnCell(VALVARIADataRecord record, List<string> branchOrLibNames)
        {
            int branchOrLibCrudeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;
            int sourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;

            if (branchOrLibNames != null && branchOrLibNames.Count != 0)
            {
                if (object.Equals(record[sourceIndex], TextFromPimsSource))
                {
                    if (branchOrLibNames.Contains(ValvariaOptions.CurrentPimsBranch))
                    {
                        record[branchOrLibCrudeIndex] = ValvariaOptions.CurrentPimsBranch;
                    }
                    else
                    {
                        record[branchOrLibCrudeIndex] = branchOrLibNames.First();
                    }
                }
                else
                {
                    record[branchOrLibCrudeIndex] = branchOrLibNames.First();
                }
            }
            else
            {
                record[branchOrLibCrudeIndex] = string.Empty;
            }
        }

        /// <summary>
        /// After a branch or library change, the assay-name dropdown is refilled from all branches
        /// for this tag, source and branch. The record's name is then set to the first candidate,
        /// or cleared when there are none. The dropdown is filled before the value is written, so
        /// the value is always one of the choices.
        /// </summary>
        private void OnBranchOrLibNameChanged(VALVARIADataRecord record)
        {
            int codeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode;
            int crudeNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.CrudeName;
            int sourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
            int branchOrLibCrudeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;

            string crudeCode = record[codeIndex] as string;
            string assayDataSource = record[sourceIndex] as string;
            string branchOrLibName = record[branchOrLibCrudeIndex] as string;

            List<string> assayNames = GetAssayNames(crudeCode, assayDataSource, branchOrLibName);

            // The table should not be null.
            if (this.Table != null)
            {
                DataRow foundRow = this.Table.Rows.FirstOrDefault(x => x[codeIndex].Value as string == crudeCode);
                if (foundRow != null)
                {
                    // Not only to change the datarecord but also change the row.
                    SetItemsToDataCell(foundRow[crudeNameIndex], assayNames);

                    if (assayNames != null && assayNames.Count != 0)
                    {
                        record[crudeNameIndex] = assayNames.First();
                    }
                    else
                    {
                        record[crudeNameIndex] = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Unions the candidate names that each branch reports for the tag, source and branch or
        /// library, without repeats and in first-seen order.
        /// </summary>
        private List<string> GetAssayNames(string crudeCode, string assayDataSource, string branchOrLibName)
        {
            List<string> assayNames = new List<string>();
            if (this.CutCrudesVms != null)
            {
                this.CutCrudesVms.ToList().ForEach(cutCrudesVm =>
                {
                    List<string> foundAssayNames = cutCrudesVm.FindAssayNamesByBranchOrLibName(crudeCode, assayDataSource, branchOrLibName);
                    if (foundAssayNames != null)
                    {
                        foundAssayNames.ForEach(name =>
                        {
                            if (!assayNames.Contains(name))
                            {
                                assayNames.Add(name);
                            }
                        });
                    }
                });
            }
            return assayNames;
        }

        private string GetAssaySourceName(int iSource)
        {
            return VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(iSource);
        }

        /// <summary>
        /// Maps the PIMS, current-model, none and not-found labels to fixed numeric codes. Any
        /// other label is resolved as library UI text by VALVARIALibraryConfiguration.
        /// </summary>
        private int GetAssaySourceCode(string sourcename)
        {
            if (string.Equals(sourcename, Localization.VALVARIABasicScreensResource.TextPIMSSource))
            {
                return 0;
            }
            else if (string.Equals(sourcename, VALVARIAPimsAssayFinder.CurrentModelSource))
            {
                return 1;
            }
            else if (string.Equals(sourcename, Localization.VALVARIABasicScreensResource.TextNone))
            {
                return 5;
            }
            else if (string.Equals(sourcename, Localization.VALVARIABasicScreensResource.TextNotFound))
            {
                return 6;
            }
            return VALVARIALibraryConfiguration.GetEngineIDByUIText(sourcename);
        }

        private void BuildPIMSAssayMapTableFromServiceAndMappingFile(BindingDataTable table, ref Dictionary<string, List<string>> manualMaprowsDic, ref string guidMessage, ref string renamedAssays)
        {   
            // Unlike BuildTable, this adds a row for every assay, not only those flagged from
            // PIMS. It substitutes renamed names, collects tags that need a manual choice, and
            // builds the warning text. The column indexes used afterwards come from
            // VALVARIAReCutColumnIndexes.PimsAssayMapColumns, not from the map-crudes index set.
            if (UIAssays != null)
            {
                RawData.Clear();
                foreach (AFAMUIAssay uiAssay in this.UIAssays)
                {
                    VALVARIADataRecord record = new VALVARIADataRecord();

                    record.DataColumns.Add(true);
                    record.DataColumns.Add(uiAssay.Tag);

                    if (_DuplicateAssayNameDic.ContainsKey(uiAssay.Tag))
                    {
                        record.DataColumns.Add(_DuplicateAssayNameDic[uiAssay.Tag]);
                        // Each renamed name is quoted and followed by a comma, for example A and B
                        // give "A","B", with a trailing comma that is trimmed below.
                        renamedAssays = renamedAssays + "\"" + _DuplicateAssayNameDic[uiAssay.Tag] + "\",";
                    }
                    else
                    {
                        record.DataColumns.Add(uiAssay.AssayName);
                    }

                    record.DataColumns.Add(uiAssay.Source);
                    record.DataColumns.Add(uiAssay.BranchLibName);

                    CheckAssayPimsTagInMapSource(uiAssay, ref manualMaprowsDic);

                    RawData.DataRecords.Add(record);
                }
                table.ItemsSource = RawData.DataRecords;
            }
            if (!string.IsNullOrEmpty(renamedAssays))
            {
                // Drops the trailing comma before the list is formatted into the message and
                // appended to guidMessage.
                renamedAssays = renamedAssays.Remove(renamedAssays.Length - 1);
                
                guidMessage = guidMessage + string.Format(Localization.VALVARIABasicScreensResource.Msg_CorrectPIMSAssayName, renamedAssays);
            }

            this.WarningMessageForAssayMap = guidMessage;

            int tagColIndex = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.PimsCrudeCode;
            int assayNameColIndex = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.PimsCrudeName;

            SetAssayNamesInTable(table, tagColIndex, assayNameColIndex);
        }

        /// <summary>
        /// For each row whose tag matches an assay, the name cell receives a new list holding that
        /// assay's names, so the cell never shares the assay's own list object. Rows with a null
        /// tag are skipped.
        /// </summary>
        private void SetAssayNamesInTable(BindingDataTable table, int tagColIndex, int assayNameColIndex)
        {
            foreach (DataRow row in table.Rows)
            {
                IDataCell tagCell = row[tagColIndex];
                if (tagCell.Value != null)
                {
                    string tag = tagCell.Value.ToString();
                    AFAMUIAssay foundUiAssay = UIAssays.FirstOrDefault(x => string.Equals(x.Tag, tag));

                    if (foundUiAssay != null)
                    {
                        IDataCell assayNameCell = row[assayNameColIndex];
                        // Fix: The default value of assay name is wrong in map crudes step
                        List<string> assayNames = new List<string>();
                        if (foundUiAssay.AssayNames != null)
                        {
                            foundUiAssay.AssayNames.ForEach(x => assayNames.Add(x));
                        }
                        VALVARIAUtility.SetAssayNamesToDataCell(assayNameCell, assayNames);
                    }
                }
            }
        }

        private void CheckAssayPimsTagInMapSource(AFAMUIAssay assay, ref Dictionary<string, List<string>> ManualMaprowsDic)
        {
            // Records tags that need a manual choice because more than one candidate exists. For a
            // library source, the candidates are the library's assays carrying that PIMS code; for
            // the current-model source, they are case assays whose PIMSTag equals the tag. A
            // single candidate or none is not recorded. Dictionary.Add throws if the same tag is
            // recorded twice.
            if (VALVARIALibraryConfiguration.IsLibraryUIText(assay.Source))
            {
                IValvariaAssayLibraryManager manager = _container.Resolve<IValvariaAssayLibraryManager>();
                string libraryName = VALVARIALibraryConfiguration.GetLibraryNameByUIText(assay.Source);
                IValvariaAssayLibrary objAssayLibrary = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, libraryName);
                List<IValvariaAssayDescription> LibraryAssays = VALVARIAUtility.GetLibraryAssaysByPimsCode(objAssayLibrary, assay.Tag);
                if (LibraryAssays != null && LibraryAssays.Count > 1)
                {
                    List<string> strAssayNames = new List<string>();
                    foreach (IValvariaAssayDescription description in LibraryAssays)
                    {
                        strAssayNames.Add(description.Name);
                    }
                    ManualMaprowsDic.Add(assay.Tag, strAssayNames);
                }
            }
            else if (string.Equals(assay.Source, VALVARIAPimsAssayFinder.CurrentModelSource))
            {
                List<string> strAssayNames = new List<string>();
                foreach (IValvariaAssay valvariaAssay in this.ValvariaCase.Assays)
                {
                    if (string.Equals(assay.Tag, valvariaAssay.Description.PIMSTag))
                    {
                        strAssayNames.Add(valvariaAssay.Name);
                    }
                }

                if (strAssayNames.Count > 1)
                {
                    ManualMaprowsDic.Add(assay.Tag, strAssayNames);
                }
            }
        }

        private void AddLibraryAssayToDictionaryByAssayTag(Dictionary<string, List<string>> libarayAssayNames, string assayTag, string key, IValvariaAssayLibrary al)
        {
            // Collects the library assay names whose description carries exactly this PIMS tag,
            // and stores them under key even when none match. Add throws if key is already
            // present.
            List<string> assayNames = new List<string>();

            al.AssayNames.ToList().ForEach(assayName =>
            {
                IValvariaAssayDescription assayDescription = al.AssayDescription(assayName);

                if (assayDescription != null
                    && !string.IsNullOrEmpty(assayDescription.PIMSTag)
                    && string.Equals(assayDescription.PIMSTag, assayTag))
                {
                    assayNames.Add(assayName);
                }
            });
            libarayAssayNames.Add(key, assayNames);
        }

        /// <summary>
        /// A combo cell yields a copy of its ItemsSource when that is a List&lt;string&gt;, and
        /// nothing otherwise. A text box or label yields its current value as the only entry. Any
        /// other cell type, or a null value, yields an empty list.
        /// </summary>
        public static List<string> GetAssayNamesFromCell(IDataCell cell)
        {
            List<string> assayNames = new List<string>();

            switch (cell.UIType)
            {
                case CellUIType.ComboEditor:

                    if (cell.ItemsSource != null)
                    {
                        List<string> source = cell.ItemsSource as List<string>;
                        if (source != null)
                        {
                            foreach (string item in source)
                            {
                                assayNames.Add(item);
                            }
                        }
                    }

                    break;
                case CellUIType.TextBox: // not using the ItemsSource.
                case CellUIType.Label:
                    if (cell.Value != null)
                    {
                        assayNames.Add(cell.ValueAsString);
                    }

                    break;
            }

            return assayNames;
        }
        #endregion

        public override bool IsChanged
        {
            get
            {
                return _isChanged;
            }
        }

        /// <summary>
        /// The setups are rebuilt from the grid first, then copied into every branch, and only then
        /// is the mapping file written from the table.
        /// </summary>
        public override void SaveChange()
        {
            SaveCrudeMap();
            SaveCrudeMapToAllBranches();
            SaveMappingFile();
        }

        private void SaveCrudeMap()
        {
            // Setups not used in the PIMS table are set aside before the list is cleared and are
            // appended again after the grid rows have been written. Every grid row is written,
            // whether or not it is checked.
            List<IValvariaCutCrudesSetUp> newAdditionList = GetSetupListForNewAssays(this.PimsTable.SetupList);

            this.ClearCrudeMap();

            if (this.PimsTable != null && this.PimsTable.SetupList != null)
            {
                // Indexes of variables.
                int tagIndex = VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode;
                int crudeNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.CrudeName;
                int dataSourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
                int branchOrLibCrudeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;

                // Read data from records.
                foreach (VALVARIADataRecord record in this.RawData.DataRecords)
                {
                    string tag = record[tagIndex] as string;
                    string crudeName = record[crudeNameIndex] as string;
                    string dataSource = record[dataSourceIndex] as string;
                    string branchOrLibCrudeName = record[branchOrLibCrudeIndex] as string;

                    // Fix: An unhandled exception is throw when click "Cancel" button in setup wizard.
                    string strCurrentlyUsedInPims = CrudeTagsFromPims.Contains(tag) ? VALVARIAPimsRecutSetupSupport.CurrentlyUsedInPims.Yes : VALVARIAPimsRecutSetupSupport.CurrentlyUsedInPims.No;

                    // The default action depends on that usage and on whether a name is chosen;
                    // the default status depends on whether the case has an assay with that name.
                    string strActionDefault = VALVARIAPimsRecutSetupSupport.Action.GetDefaultAction(strCurrentlyUsedInPims, !string.IsNullOrEmpty(crudeName));
                    string strAssayStatusDefault = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(ValvariaCase.FindAssay(crudeName));
                    // For the None source, the name and action are blanked after the status has
                    // already been worked out from the name.
                    if (dataSource == VALVARIAReCutViewModel.NoneSource)
                    {
                        crudeName = string.Empty;
                        strActionDefault = string.Empty;
                    }

                    // Try find setupInfo in PimsTable.
                    IValvariaCutCrudesSetUp setupInfo = this.PimsTable.SetupList.FirstOrDefault(p => p.PIMSCrudeCode == tag);

                    // Create new setupInfo with given the tag.
                    if (setupInfo == null)
                    {
                        setupInfo = this.PimsTable.CreateSetup(tag);
                    }
                    
                    setupInfo.PIMSCrudeName = crudeName;
                    setupInfo.Source = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(dataSource);
                    setupInfo.IsUsedInPIMSTable = VALVARIARecutUIEngineService.Setup.GetEngineCurrentlyUsedInPimsFromUI(strCurrentlyUsedInPims);
                    setupInfo.Action = VALVARIARecutUIEngineService.Setup.GetEngineActionFromUI(strActionDefault);
                    setupInfo.AssayStatus = VALVARIARecutUIEngineService.Setup.GetEngineAssayStatusFromUI(strAssayStatusDefault);
                    setupInfo.SelectedBranchLibName = branchOrLibCrudeName;

                    // AssayName is replaced by the single chosen name only when one is set;
                    // otherwise the setup's existing list stays.
                    if (!string.IsNullOrEmpty(setupInfo.PIMSCrudeName))
                    {
                        setupInfo.AssayName = new List<string>() { setupInfo.PIMSCrudeName };
                    }

                    if (Table != null)
                    {
                        DataRow row = Table.Rows.FirstOrDefault(r => r[tagIndex].Value as string == tag);

                        if (row != null)
                        {
                            // The cell dropdowns, converted to engine IDs for sources, become the
                            // setup's Sources and BranchLibNames, so the next build offers the
                            // same choices.
                            List<string> selectedSources = VALVARIAUtility.GetItemsToDataCell(row[dataSourceIndex]);
                            List<string> selectedBranchOrLibNames = VALVARIAUtility.GetItemsToDataCell(row[branchOrLibCrudeIndex]);
                            
                            setupInfo.Sources = new List<int>();
                            selectedSources.ForEach(s => setupInfo.Sources.Add(VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(s)));

                            setupInfo.BranchLibNames = selectedBranchOrLibNames;
                        }
                    }
                }

                if (newAdditionList.Count > 0)
                {
                    foreach (IValvariaCutCrudesSetUp curAddition in newAdditionList)
                    {
                        this.PimsTable.SetupList.Add(curAddition);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the setups whose IsUsedInPIMSTable is false, in their original order; a null
        /// list yields an empty one.
        /// </summary>
        private List<IValvariaCutCrudesSetUp> GetSetupListForNewAssays(List<IValvariaCutCrudesSetUp> SetupList)
        {
            List<IValvariaCutCrudesSetUp> newAssaysSetUpList = new List<IValvariaCutCrudesSetUp>();

            if (SetupList == null)
            {
                return newAssaysSetUpList;
            }

            foreach (IValvariaCutCrudesSetUp setUpInfo in SetupList)
            {
                if (!setUpInfo.IsUsedInPIMSTable)
                {
                    newAssaysSetUpList.Add(setUpInfo);
                }
            }

            return newAssaysSetUpList;
        }

        private void ClearCrudeMap()
        {
            if (this.PimsTable != null && this.PimsTable.SetupList != null)
            {
                this.PimsTable.SetupList.Clear();
            }
        }

        /// <summary>
        /// Save same asssay mapping to other branches.(recut1 , recut2, ....)
        /// </summary>
        private void SaveCrudeMapToAllBranches()
        {
            // Each branch's setup list is rebuilt from PimsTable.SetupList. A master setup is
            // copied in only when its tag is among that branch's PIMS crude names. For example, a
            // branch with tags X and Y and a master list X, Y, Z ends up with X and Y. The
            // branch's own not-in-PIMS setups, set aside before clearing, are then added back, or
            // copied onto a setup with the same tag when one exists.
            if (PimsTable == null || PimsTable.SetupList == null)
            {
                return;
            }

            if (this.CutCrudesVms == null)
            {
                return;
            }

            foreach (VALVARIAReCutViewModel cutCrudesVm in this.CutCrudesVms)
            {
                if (cutCrudesVm.CutCrudeObject != null && cutCrudesVm.CutCrudeObject.SetupList != null)
                {
                    // The assays create from others should not be cleared before the branch is selected. So move this line before ClearCrudeMap.
                    List<IValvariaCutCrudesSetUp> newAssaysSetUpList = GetSetupListForNewAssays(cutCrudesVm.CutCrudeObject.SetupList);
                    // Update the setup infos for the current cut crude show on in the panel.
                    // Here should do the following things:
                    // 1. Remove all tags in setup info object which is not exists in the PimsTable setup list.
                    cutCrudesVm.CutCrudeObject.SetupList.Clear();

                    // 2. Find how many Tags in PIMS for the current CutCrudesVm
                    List<string> tags = GetBranchCrudeTagsForCutCrudesVM(cutCrudesVm);

                    PimsTable.SetupList.ToList().ForEach(sourceSetupInfo =>
                    // 3. Update the setup info the PimsTable to current cutCrudesVM. Note that if the tag 's not found, a new setup will be created.
                    {
                        // Copy to setup info from source if the tag is found in the tags above.
                        if (tags.Contains(sourceSetupInfo.PIMSCrudeCode))
                        {
                            IValvariaCutCrudesSetUp newSetupInfo = cutCrudesVm.CutCrudeObject.CreateSetup(sourceSetupInfo.PIMSCrudeCode);
                            sourceSetupInfo.Copy(newSetupInfo);
                        }
                    });

                    // Added assays should be kept when switch branch in map crudes.
                    if (newAssaysSetUpList.Count > 0)
                    {
                        foreach (IValvariaCutCrudesSetUp newSetUp in newAssaysSetUpList)
                        {
                            IValvariaCutCrudesSetUp oldSetUp = cutCrudesVm.CutCrudeObject.FindSetupInfo(newSetUp.PIMSCrudeCode);
                            if (oldSetUp == null)
                            {
                                cutCrudesVm.CutCrudeObject.SetupList.Add(newSetUp);
                            }
                            else
                            {
                                newSetUp.Copy(oldSetUp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save the mapping configuration to the mapping xml file, 
        /// the data are in a DataTable, the crude records are saved to the VALVARIA engine.
        /// </summary>
        public void SaveMappingFile()
        {
            // Nothing is saved when the folder of the configured mapping path does not exist.
            if (!Directory.Exists(Path.GetDirectoryName(ValvariaOptions.PimsValvariaMappingDataXml)))
            {
                return;
            }
            
            // The assays section is rebuilt from the map-crudes table and written back to the same
            // file path; an unreadable or absent file starts from a new mapping object.
            AddCurrentModelSource();
            VALVARIARecutMapping recutMapping = VALVARIAPimsHostWrapperUtility.GetRecutMappingFromFile(ValvariaOptions.PimsValvariaMappingDataXml);
            if (recutMapping == null)
            {
                recutMapping = new VALVARIARecutMapping();
            }

            BindingDataTable mapCrudesTable = FindMapCrudesTable();
            AddAssaysMapping(mapCrudesTable, recutMapping);
            VALVARIAPimsHostWrapperUtility.SaveRecutMapping(ValvariaOptions.PimsValvariaMappingDataXml, recutMapping);
        }

        /// <summary>
        /// Looks up the map-crudes step through FindChildViewModel by type string and returns its
        /// Table when that is a BindingDataTable, otherwise null.
        /// </summary>
        private BindingDataTable FindMapCrudesTable()
        {
            BindingDataTable mapCrudesTable = null;
            
            VALVARIACutCrudesWizardMapCrudesViewModel mapCrudes = this.FindChildViewModel("VALVARIACutCrudesWizardMapCrudesViewModel")  as VALVARIACutCrudesWizardMapCrudesViewModel;

            if (mapCrudes != null)
            {
                mapCrudesTable = mapCrudes.Table as BindingDataTable;
            }
            
            return mapCrudesTable;
        }

        private void AddAssaysMapping(BindingDataTable mapCrudesTable, VALVARIARecutMapping recutMapping)
        {
            // A null mapping, or a null list from GetUiAssays, leaves the mapping's assays
            // untouched. Otherwise the assays collection is replaced with one entry per grid row.
            if (recutMapping == null)
            {
                return;
            }

            List<AFAMUIAssay> uiAssays = GetUiAssays(mapCrudesTable);

            if (uiAssays != null)
            {
                recutMapping.Assays = new VALVARIAMappingAssay<MappingAssay>();
                foreach (AFAMUIAssay uiAssay in uiAssays)
                {
                    MappingAssay assaykMapping = new MappingAssay();
                    assaykMapping.Tag = uiAssay.Tag;
                    assaykMapping.AssayName = uiAssay.AssayName;
                    if (uiAssay.AssayNames != null)
                    {
                        assaykMapping.AssayNames = uiAssay.AssayNames.ToList();
                    }
                    assaykMapping.AssaySource = uiAssay.Source;
                    assaykMapping.AssaySources = uiAssay.Sources;
                    assaykMapping.BranchOrLibName = uiAssay.BranchLibName;
                    assaykMapping.BranchOrLibNames = uiAssay.BranchLibNames.ToList();
                    recutMapping.Assays.Add(assaykMapping);
                }
            }
        }

        /// <summary>
        /// Reads each record's values together with the dropdown lists of its row's cells. The row
        /// is found with IndexOf, which returns the first equal record. Null values become empty
        /// strings, except AssayName, which stays null. IsFromPIMS is true only when the source
        /// equals the PIMS label.
        /// </summary>
        private List<AFAMUIAssay> GetUiAssays(BindingDataTable mapCrudesTable)
        {
            if (mapCrudesTable == null || mapCrudesTable.ItemsSource == null)
            {
                return null;
            }

            int tagIndex = VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode;
            int assayNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.CrudeName;
            int dataSourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
            int branchLibNameIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;

            List<AFAMUIAssay> assays = new List<AFAMUIAssay>();

            var records = mapCrudesTable.ItemsSource as ObservableCollection<VALVARIADataRecord>;

            if (records != null)
            {
                foreach (VALVARIADataRecord item in records)
                {
                    AFAMUIAssay assayInfo = new AFAMUIAssay();

                    assayInfo.Tag = item[tagIndex] != null ? item[tagIndex].ToString() : string.Empty;
                    var rowIndex = records.IndexOf(item);

                    assayInfo.AssayName = item[assayNameIndex] != null ? item[assayNameIndex].ToString() : null;
                    List<string> assayNames = GetAssayNamesFromCell(mapCrudesTable.Rows[rowIndex][assayNameIndex]);
                    if (assayNames != null && assayNames.Count != 0)
                    {
                        assayInfo.AssayNames = assayNames.ToList();
                    }
                    
                    assayInfo.Source = item[dataSourceIndex] != null ? item[dataSourceIndex].ToString() : string.Empty;
                    List<string> allSourceNames = GetAssayNamesFromCell(mapCrudesTable.Rows[rowIndex][dataSourceIndex]);
                    if (allSourceNames != null)
                    {
                        assayInfo.Sources = allSourceNames.ToList();
                    }

                    assayInfo.BranchLibName = item[branchLibNameIndex] != null ? item[branchLibNameIndex].ToString() : string.Empty;

                    List<string> branchLibNames = GetAssayNamesFromCell(mapCrudesTable.Rows[rowIndex][branchLibNameIndex]);
                    if (branchLibNames != null)
                    {
                        assayInfo.BranchLibNames = branchLibNames.ToList();
                    }

                    assayInfo.IsFromPIMS = string.IsNullOrEmpty(assayInfo.Source) ? false : string.Equals(assayInfo.Source, VALVARIAReCutViewModel.FromPIMSSource);

                    assays.Add(assayInfo);
                }
            }

            return assays;
        }

        /// <summary>
        /// Does nothing when the case has no assays. Otherwise each assay whose Sources lacks the
        /// current-model label gets it at position 1. For example, [PIMS, Library, None] becomes
        /// [PIMS, Current, Library, None].
        /// </summary>
        private void AddCurrentModelSource()
        {
            if (this.ValvariaCase.Assays == null || this.ValvariaCase.Assays.Count() == 0)
            {
                return;
            }

            if (this.UIAssays != null)
            {
                this.UIAssays.ForEach(uiAssay =>
                {
                    if (!uiAssay.Sources.Contains(TextFromCurrentModelSource))
                    {
                        uiAssay.Sources.Insert(1, TextFromCurrentModelSource);
                    }
                });
            }
        }

        public void SetIsUnitEnabled(bool isUnitEnabled)
        {
            IsUnitEnabled = isUnitEnabled;
        }

        /// <summary>
        /// Checks exactly the rows whose code is in codes and unchecks all others; rows with a null
        /// code keep their flag. The handler is detached so the header is worked out once at the
        /// end rather than for each record.
        /// </summary>
        public void SetRawDataIsChecked(IEnumerable<string> codes)
        {
            RawData.PropertyChanged -= new PropertyChangedEventHandler(RawData_PropertyChanged);
            int isCheckedIndex = VALVARIACutCrudesWzdMapCrudesIndexes.IsChecked;
            int codeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode;
            
            RawData.DataRecords.ToList().ForEach(record =>
                {
                    if (record[codeIndex] != null)
                    {
                        record[isCheckedIndex] = codes.Contains(record[codeIndex].ToString());
                    }
                });
            
            RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);
            SetCheckBoxCol();
        }

        /// <summary>
        /// After assays have been transferred into the case, their rows switch to the current-model
        /// source with an empty branch and no branch dropdown; the null list locks that cell. The
        /// handler is detached so these writes open no dialog and trigger no cascades, and Table
        /// must already exist.
        /// </summary>
        public void RefreshMappingAfterTransferData(List<IValvariaCutCrudesSetUp> transferredAssayList)
        {
            RawData.PropertyChanged -= new PropertyChangedEventHandler(RawData_PropertyChanged);

            int dataSourceIndex = VALVARIACutCrudesWzdMapCrudesIndexes.AssayDataSource;
            int branchOrLibCrudeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;
            int codeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode;

            foreach (IValvariaCutCrudesSetUp crude in transferredAssayList)
            {
                VALVARIADataRecord record = RawData.DataRecords.FirstOrDefault(p => string.Equals(p.DataColumns[codeIndex] as string, crude.PIMSCrudeCode));

                if (record != null)
                {
                    record[dataSourceIndex] = TextFromCurrentModelSource;
                    record[branchOrLibCrudeIndex] = string.Empty;
                    
                    DataRow row = Table.Rows.FirstOrDefault(r => string.Equals(r[codeIndex].Value as string, crude.PIMSCrudeCode));

                    if (row != null)
                    {
                     SetItemsToDataCell(row[branchOrLibCrudeIndex], null);
                    }
                }
            }

            // Rebuilt engine-style, so the current-model button appears now that the case holds
            // assays.
            SetAssaySourcesByValvariaEngine();
            
            RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);
        }

        /// <summary>
        /// Arriving from the retrieve-data step is allowed only when that step reports completion.
        /// Arriving from the define-cut-points, map-properties or transfer-data step is always
        /// allowed. Any other step, or a missing step, workspace or workspace view model, is
        /// refused.
        /// </summary>
        public override bool CanBeNavigatedTo(VALVARIAWizardStep oldStep)
        {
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
            
            bool canBeNavigated = false;

            string oldStepType = oldStep.Workspace.WorkspaceViewModel.Type;
            string retrievePimsDataType = "VALVARIACutCrudesWizardRetrievePimsDataViewModel";
            string defineCutPointsType = "VALVARIACutCrudesWizardDefineCutPointsViewModel";
            string mapPropertiesType = "VALVARIACutCrudesWizardMapPropertiesViewModel";
            string transferDataType = "VALVARIACutCrudesWizardTransferDataViewModel";

            if (string.Equals(oldStepType, retrievePimsDataType))
            {
                VALVARIAWizardWorkspaceBaseViewModel retPimsVm = this.FindChildViewModel(retrievePimsDataType);

                if (retPimsVm == null)
                {
                    canBeNavigated = false;
                }
                else
                {
                    canBeNavigated = retPimsVm.IsCompleted;
                }
            }
            else if (string.Equals(oldStepType, defineCutPointsType))
            {
                canBeNavigated = true;
            }
            else if (string.Equals(oldStepType, mapPropertiesType))
            {
                canBeNavigated = true;
            }

            //Fix: Click next button disabled
            else if (string.Equals(oldStepType, transferDataType))
            {
                canBeNavigated = true;
            }
            else
            {
                canBeNavigated = false;
            }
            return canBeNavigated;
        }

        /// <summary>
        /// Shows a modal search window owned by the application's main window. The container builds
        /// up the search control before it is limited to single selection and started with the PIMS
        /// code. The chosen name and library are read after ShowDialog returns, however the window
        /// was closed; an empty name tells the caller that nothing was picked.
        /// </summary>
        private void ShowFindLibraryAssayControl(string PIMSCode,ref string mapAssayName,ref string assayLibraryName)
        {
            VALVARIAMapLibraryCrudeWindow MapCrudeDialog = new VALVARIAMapLibraryCrudeWindow();
            MapCrudeDialog.Title = Localization.VALVARIAPimsWrapperResource.TextFindLibraryAssayToMapToPIMSCrude + PIMSCode;
            MapCrudeDialog.Owner = System.Windows.Application.Current.MainWindow;
            UnityContainer.BuildUp(MapCrudeDialog.SearchControl);
            MapCrudeDialog.SearchControl.SetSelectionMode(DataGridSelectionMode.Single);
            MapCrudeDialog.SearchControl.InitializeLibrary(PIMSCode);
            MapCrudeDialog.ShowDialog();
            mapAssayName = MapCrudeDialog.MapAssayName;
            assayLibraryName = MapCrudeDialog.AssayLibrary;
        }

        /// <summary>
        /// Should warning user when he choose a set of assays in Retrieve Property steps,but tempoorly not available from current model 
        /// (when VALVARIA get a set of assays from fixed pims branch such as recut1,but no assay avaiable in current model from this set)
        /// </summary>
        /// <param name="commandname"></param>
        /// <param name="args"></param>
        public override void RunCommand(string commandname, object args)
        {
            // Only "CurrentModelHasAvailableAssay" is handled. The result is true when some branch
            // reports current-model assay names for the record's tag and branch or library, and
            // false when none do. Other commands, or a parameter that is not a record, leave the
            // result untouched.
            if (commandname == "CurrentModelHasAvailableAssay")
            {
                VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                if (result != null && result.Parameter != null && result.Parameter is VALVARIADataRecord)
                {
                    VALVARIADataRecord record = result.Parameter as VALVARIADataRecord;

                    if (record != null)
                    {
                        int pimsCodeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode;
                        int branchOrLibNameindex = VALVARIACutCrudesWzdMapCrudesIndexes.BranchOrLibCrude;
                        string pimsCode = record[pimsCodeIndex] as string;
                        string branchOrLibName = record[branchOrLibNameindex] as string;
                        List<string> assayNames = this.GetAssayNames(pimsCode, VALVARIAPimsAssayFinder.CurrentModelSource, branchOrLibName);
                        if (assayNames == null || assayNames.Count == 0)
                        {
                            result.Result = false;
                        }
                        else
                        {
                            result.Result = true;
                        }
                    }
                }
            }
        }
    }

}
