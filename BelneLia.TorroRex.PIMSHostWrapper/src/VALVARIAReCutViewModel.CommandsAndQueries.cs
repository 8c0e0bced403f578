/*
 * Serves the recut view model's children, update services and plot and item filter hosts through
 * change notification, bound commands, separation-type handling, update-assay steps and lookups
 * over the assay mapping. The two recut commands set recut flags in RecutList where needed and
 * then call CalculatePreviewResults. UpdateAssaysOfBranch runs a fixed sequence: switch the update
 * service, check the automation option, save the case, recut, prompt, update, then reinitialize
 * PSC data. Most members read shared state (CutCrudeObject, ValvariaTemplate, RecutList and the
 * Action tag and assay lists) and treat a null in it as empty or as nothing to do. The step
 * methods forward to _service, and the buy, distillation and recut-list steps are published as
 * events through EventAggregator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Infragistics.Windows.Ribbon;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The members of the recut view model that its other parts, its children and the update
    /// services use: change notification, validation, the separation type, the update steps,
    /// the plot and item filter interfaces.
    /// </summary>
    public partial class VALVARIAReCutViewModel
    {
        private const string IFVT = "IFVT";
        private const string StarIFVT = "*IFVT";

        /// <summary>
        /// Forwards to VALVARIAPimsPropertyMapSupport.ExcelFormulaSigh, so this class and that
        /// support class read one value.
        /// </summary>
        private static string ExcelFormulaSigh
        {
            get { return VALVARIAPimsPropertyMapSupport.ExcelFormulaSigh; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A new template is a new separation type: the children show it.
        /// </summary>
        private void VALVARIAReCutViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is compared as exact text, so it must match the name passed to
            // OnPropertyChanged. Each child gets the RefreshSharpSloppyStatus command with a null
            // parameter.
            if (e.PropertyName == "ValvariaTemplate")
            {
                foreach (IValvariaViewModel child in Children)
                {
                    child.RunCommand("RefreshSharpSloppyStatus", null);
                }
            }
        }

        #region Bound properties and commands

        public IValvariaCase ValvariaCase
        {
            get
            {
                // The document is resolved from the container on every read, so the getter always
                // returns the current case. _valvariaCase only keeps the case returned by the last
                // read.
                _valvariaCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
                return _valvariaCase;
            }
        }

        public bool IsUpdateAssaysEnabled
        {
            get { return _isUpdateAssaysEnabled; }
            set
            {
                _isUpdateAssaysEnabled = value;
                // Notification is raised on every set, even when the value is unchanged.
                // UpdateAssaysCommand's can-execute reads this property.
                OnPropertyChanged("IsUpdateAssaysEnabled");
            }
        }

        /// <summary>
        /// Which steps are incomplete, when assays cannot be updated.
        /// </summary>
        public string ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                _validationMessage = value;
                OnPropertyChanged("ValidationMessage");
            }
        }

        public bool FocusPreviewTabItem
        {
            get { return _focusPreviewTabItem; }
            set
            {
                _focusPreviewTabItem = value;
                // Both recut commands set this to true after calculating. Because notification
                // fires on every set, setting true again notifies again.
                OnPropertyChanged("FocusPreviewTabItem");
            }
        }

        public ICommand RecutModifiedCrudesOnlyCommand
        {
            // These setters store the command without raising a change notification.
            get { return _recutModifiedCrudesOnlyCommand; }
            set { _recutModifiedCrudesOnlyCommand = value; }
        }

        public ICommand RecutAllCrudesCommand
        {
            get { return _recutAllCrudesCommand; }
            set { _recutAllCrudesCommand = value; }
        }

        /// <summary>
        /// Recuts the crudes whose setup or cuts changed since the last recut.
        /// </summary>
        private void ExecuteRecutModifiedCrudesOnlyCommand(object parameter)
        {
            // Unlike ExecuteRecutAllCrudesCommand, no recut flag is set here, so the calculation
            // works from the flags already present in RecutList.
            CalculatePreviewResults();
            FocusPreviewTabItem = true;
        }

        private bool CanExecuteRecutModifiedCrudesOnlyCommand(object parameter)
        {
            // Both recut commands share this condition, so they are enabled and disabled together.
            return IsGenerateCuttingResultsEnabled;
        }

        /// <summary>
        /// Recuts every crude of the branch.
        /// </summary>
        private void ExecuteRecutAllCrudesCommand(object parameter)
        {
            // With no RecutList no flag is set, but the preview is still calculated and focused.
            if (RecutList != null)
            {
                foreach (VALVARIAPimsCutCrudesSetupInfo recutSetting in RecutList)
                {
                    // Every setting is flagged before the calculation runs, so the calculation
                    // sees all crudes as needing a recut.
                    PimsRecutHelper.SetRecutNeededAsTrue(recutSetting);
                }
            }
            CalculatePreviewResults();
            FocusPreviewTabItem = true;
        }

        private bool CanExecuteRecutAllCrudesCommand(object parameter)
        {
            return IsGenerateCuttingResultsEnabled;
        }

        /// <summary>
        /// Updates the branch's assays in PIMS: the case is saved next to the PIMS model, the
        /// crudes are recut where needed, and the assays, buy, crude distillation and messages
        /// are written back through the PIMS service.
        /// </summary>
        public ICommand UpdateAssaysCommand
        {
            get
            {
                if (_updateAssaysCommand == null)
                {
                    // Created once, on the first read. The can-execute lambda reads
                    // IsUpdateAssaysEnabled on each query, so later changes to that property take
                    // effect without recreating the command.
                    _updateAssaysCommand = new VALVARIASplitButtonCommand(parameter => UpdateAssaysOfBranch(), parameter => IsUpdateAssaysEnabled);
                }
                return _updateAssaysCommand;
            }
        }

        private ICommand _updateAssaysCommand;

        private void UpdateAssaysOfBranch()
        {
            // The update service is switched before the automation check, so the switch happens
            // even when the method returns early.
            SetUpdateServiceToOnePIMSTableService();
            // Nothing after this point runs unless ValvariaOptions.IsAutoMation is true.
            if (!ValvariaOptions.IsAutoMation)
            {
                return;
            }
            // CurrentPimsBranch is made to match the parent branch's name before SaveCaseAs
            // receives the options.
            if (!string.Equals(ValvariaOptions.CurrentPimsBranch, Parent.Name))
            {
                ValvariaOptions.CurrentPimsBranch = Parent.Name;
            }
            // When SaveCaseAs returns false the update stops before any flag is set or any recut
            // is calculated.
            if (!SaveCaseAs(ValvariaOptions))
            {
                return;
            }
            ValvariaOptions.CaseSavedByUpdateAssays = true;
            // IsDuringUpdateAssay stays true across the preview, the prompt and the update, and is
            // cleared after UpdateAssays returns.
            IsDuringUpdateAssay = true;
            CalculatePreviewResults();
            PromptNotUpdateCutPointsForExcludeUpdate();
            UpdateAssays();
            IsDuringUpdateAssay = false;
            // The proxy's PSC data is reinitialized last, after the assays were written and the
            // flag was cleared.
            AFAMPIMSServiceProxy.ReinitializePscData();
        }

        public IValvariaComponentList ComponentList
        {
            // The component list is PureComponentList, and GetComponentGroup returns its Groups.
            get { return PureComponentList; }
        }

        public IEnumerable<string> GetComponentGroup()
        {
            return ComponentList.Groups;
        }

        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            // The property list is resolved from the container on each call.
            return UnityContainer.Resolve<IValvariaPropertyList>().GroupList.Groups;
        }

        #endregion

        #region Separation type, building and validation

        public bool IsSharpSeparation()
        {
            // The cut crude object's flag takes priority. Without one the template decides, and
            // with no template the result is true (sharp). Example: no cut crude object and a
            // template whose IsSharpSeparation is false gives false.
            if (CutCrudeObject != null)
            {
                return CutCrudeObject.IsSharpSep;
            }
            return ValvariaTemplate == null || ValvariaTemplate.IsSharpSeparation;
        }

        /// <summary>
        /// Stores the separation type in the branch's cut crudes and shows it in the template.
        /// </summary>
        private void SaveSeparationTypeToEngine(bool isSharpSeparation)
        {
            if (CutCrudeObject != null)
            {
                // The engine object and the template are each updated only if present.
                CutCrudeObject.IsSharpSep = isSharpSeparation;
            }
            if (ValvariaTemplate != null)
            {
                // The template's two flags are set as opposites, so exactly one of sharp and
                // sloppy is true.
                ValvariaTemplate.IsSharpSeparation = isSharpSeparation;
                ValvariaTemplate.IsSloppySeparation = !isSharpSeparation;
            }
            // Revalidation follows because ValidateRecutEventHandler reruns
            // ValidateIsUpdateAssaysEnabled.
            ValidateRecutEventHandler(new VALVARIAPimsValidateRecutEventArgs());
        }

        /// <summary>
        /// The template takes the branch's separation type and every step rebuilds its table.
        /// </summary>
        private void UpdateChildrenViewModel()
        {
            // The template is synced only when both objects exist; otherwise it keeps its own
            // flags.
            if (CutCrudeObject != null && ValvariaTemplate != null)
            {
                ValvariaTemplate.IsSharpSeparation = CutCrudeObject.IsSharpSep;
                ValvariaTemplate.IsSloppySeparation = !CutCrudeObject.IsSharpSep;
            }
            // ToList takes a snapshot, so a change to Children during BuildData does not break the
            // enumeration.
            foreach (IValvariaViewModel child in Children.ToList())
            {
                child.BuildData();
            }
        }

        private void ClearPropertyChangedTags()
        {
            _propertyChangedCutTags.Clear();
        }

        private void ValidateRecutEventHandler(VALVARIAPimsValidateRecutEventArgs e)
        {
            // A validate-recut event only reruns ValidateIsUpdateAssaysEnabled.
            ValidateIsUpdateAssaysEnabled();
        }

        private void CleanPropertyCutMapTable()
        {
            // CutCrudeObject must be set before this call; only its dictionary is checked for
            // null.
            if (CutCrudeObject.PropertyCutTableInfoDic != null)
            {
                CutCrudeObject.PropertyCutTableInfoDic.Clear();
            }
        }

        /// <summary>
        /// Crudes set to Add that the current crude distillation mode does not hold yet.
        /// </summary>
        private IEnumerable<string> NewlyAddedCrudeTags
        {
            get
            {
                // A null Add list is treated as empty, giving an empty result.
                IEnumerable<string> addTags = ActionAddCrudeTags ?? Enumerable.Empty<string>();
                VALVARIAMode mode = GetCurrentCrdDistlMode();
                // With no current mode or no crudes in it, every Add tag counts as newly added.
                if (mode == null || mode.Crudes == null)
                {
                    return addTags.ToList();
                }
                // A tag is kept when no crude of the mode has that name. Example: Add tags A and B
                // with mode crudes B and C give A. ToList fixes the result at the time of the
                // read.
                return addTags.Where(tag => !mode.Crudes.Any(crude => crude.Name == tag)).ToList();
            }
        }

        #endregion

        #region Update assays steps

        /// <summary>
        /// This step and the two waits below forward to _service unchanged.
        /// </summary>
        public void CalculatePreviewResults()
        {
            _service.CalculatePreviewResults();
        }

        private void PromptNotUpdateCutPointsForExcludeUpdate()
        {
            _service.PromptNotUpdateCutPointsForExcludeUpdate();
        }

        public void WaitForPimsDataRefreshed()
        {
            _service.WaitForPimsDataRefreshed();
        }

        public void WaitForPimsDataRefreshedInWorkThread()
        {
            _service.WaitForPimsDataRefreshedInWorkThread();
        }

        /// <summary>
        /// Crudes set to Add go into the PIMS buy table (BUY).
        /// </summary>
        public void SaveBuy()
        {
            VALVARIAPimsUpdateBuyToPimsEventArgs eventArgs = new VALVARIAPimsUpdateBuyToPimsEventArgs();
            // With no Add tags, AddedCrudeTags keeps the default of the event arguments. Otherwise
            // a copy of the tags taken now is published.
            if (ActionAddCrudeTags != null)
            {
                eventArgs.AddedCrudeTags = ActionAddCrudeTags.ToList();
            }
            EventAggregator.GetEvent<VALVARIAPimsUpdateBuyToPimsEvent>().Publish(eventArgs);
        }

        /// <summary>
        /// Tells the branch whether the coming update is made for a spot crude evaluation.
        /// </summary>
        public void PublishUpdateAssaysForSceEvent(bool updateAssaysForSce)
        {
            // A parent that does not implement IValvariaUpdateAssaysForSce is left unchanged.
            IValvariaUpdateAssaysForSce branch = Parent as IValvariaUpdateAssaysForSce;
            if (branch != null)
            {
                branch.UpdateAssaysForSce = updateAssaysForSce;
            }
        }

        /// <summary>
        /// Assays to update or add that are not characterized.
        /// </summary>
        public List<IValvariaAssay> GetNotSuccessfulAssays()
        {
            // A null list gives an empty result and null entries are skipped. An assay with no
            // Description counts as not successful, just as one whose status is not Ready.
            return (ActionUpdateAndAddValvariaAssays ?? Enumerable.Empty<IValvariaAssay>())
                .Where(x => x != null && (x.Description == null || x.Description.Status != ValvariaAssayStatus.Ready))
                .ToList();
        }

        /// <summary>
        /// The assay names, one a line.
        /// </summary>
        public string GetNotSuccessfulAssayNames(List<IValvariaAssay> assays)
        {
            // The list must not be null. An empty list gives an empty string, and two assays A and
            // B give "A\nB".
            return string.Join("\n", assays.Select(x => x.Name));
        }

        /// <summary>
        /// Whether a distillation cut's new IVT or FVT differs from its old one.
        /// </summary>
        public bool IsCutPointChange()
        {
            // Without a cut crude object or cut list, no change is reported.
            if (CutCrudeObject == null || CutCrudeObject.CutInfoList == null)
            {
                return false;
            }
            // Pure components and non-distillation cuts are ignored. A cut counts as changed only
            // when its IBP or FBP moved by more than TOL, so a shift smaller than TOL at both ends
            // is not a change.
            return CutCrudeObject.CutInfoList.Any(x => !x.IsNonDistillationCut && !x.IsPureComponent
                && (Math.Abs(x.NewIBP - x.OldIBP) > VALVARIAPreDefineValue.TOL || Math.Abs(x.NewFBP - x.OldFBP) > VALVARIAPreDefineValue.TOL));
        }

        public StringBuilder GetNotUpdatePimsCrudeTags(IEnumerable<string> notUpdateTags)
        {
            // Tags are joined by the Comma field plus a space, so tags A and B give A, Comma, a
            // space and B. No tags give an empty builder.
            return new StringBuilder(string.Join(Comma + " ", notUpdateTags));
        }

        public StringBuilder GetUpdatePimsCrudesTags()
        {
            // A null update tag list gives an empty builder.
            return new StringBuilder(string.Join(Comma + " ", ProcessUpdateCrudeTags ?? new List<string>()));
        }

        /// <summary>
        /// A branch with crudes to update but no recut values cannot be updated; its name is
        /// added to errorBranches.
        /// </summary>
        private bool NoResultsAssayExists(ref List<string> errorBranches)
        {
            // A null list of crudes to update or add becomes empty, and no check is made then.
            List<string> crudeTags = (ActionUpdateAndAddCrdueTags ?? Enumerable.Empty<string>()).ToList();
            if (crudeTags.Count > 0 && CutCrudeObject != null && CutCrudeObject.ResultList != null)
            {
                // The branch has results when any value belongs to one of those crude codes and
                // has a NewValue.
                bool hasResults = CutCrudeObject.ResultList.Results
                    .Any(result => result.ValueList.Values.Any(value => crudeTags.Contains(value.CrudeCode) && value.NewValue.HasValue));
                // With no parent no name is added, even when results are missing.
                if (!hasResults && Parent != null)
                {
                    errorBranches.Add(Parent.Name);
                }
            }
            // The result is true whenever the list holds any name, including names added before
            // this call. A caller can therefore pass one list through several branches and read
            // the combined outcome.
            return errorBranches.Count > 0;
        }

        private void PublishBuildBuyTableEvent()
        {
            EventAggregator.GetEvent<VALVARIAPimsBuildBuyTableEvent>().Publish(new VALVARIAPimsBuildBuyTableEventArgs());
        }

        private void PublishBuildCrdDistlTableEvent()
        {
            EventAggregator.GetEvent<VALVARIAPimsBuildCrdDistlTableEvent>().Publish(new VALVARIAPimsBuildCrdDistlTableEventArgs());
        }

        private void PublishHandleAllBranchRecutListActiveListEvent()
        {
            VALVARIAPimsHandleAllBranchRecutListEventArgs args = new VALVARIAPimsHandleAllBranchRecutListEventArgs();
            // ActiveList is used here for all branches, while the current-branch event below uses
            // ActiveItem.
            args.HandleType = VALVARIAPimsRecutListEditType.ActiveList;
            EventAggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>().Publish(args);
        }

        private void PublishHandleCurrentBranchRecutListEvent(List<string> crudeTags)
        {
            VALVARIAPimsHandleCurrentBranchRecutListEventArgs args = new VALVARIAPimsHandleCurrentBranchRecutListEventArgs();
            args.HandleType = VALVARIAPimsRecutListEditType.ActiveItem;
            args.RecutAssayList = crudeTags;
            // The branch is identified by AssayBranchName, and the crude tags are passed as the
            // list given.
            args.CurrentBranchName = AssayBranchName;
            EventAggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Publish(args);
        }

        /// <summary>
        /// Marks whether the crude with this code needs a recut.
        /// </summary>
        public void SetAssayCodeIsRecutNeeded(string crudeCode, bool isRecutNeeded)
        {
            // Only the first setting whose PIMSCrudeCode matches is changed. With no RecutList or
            // no match, nothing changes.
            VALVARIAPimsCutCrudesSetupInfo recutSetting = RecutList == null ? null : RecutList.FirstOrDefault(x => x.SetupInfo.PIMSCrudeCode == crudeCode);
            if (recutSetting == null)
            {
                return;
            }
            if (isRecutNeeded)
            {
                PimsRecutHelper.SetRecutNeededAsTrue(recutSetting);
            }
            else
            {
                PimsRecutHelper.SetRecutNeededAsFalse(recutSetting);
            }
        }

        /// <summary>
        /// The cuts on which PIMS holds each property (by its assay property tag).
        /// </summary>
        private void SetPropertyCutMapSelectedFromPIMS()
        {
            // The map is cleared first, so with no current mode or crudes it ends up empty.
            _dicPropertyCutMapSelectedFromASSAY2.Clear();
            if (CurrentMode == null || CurrentMode.Crudes == null)
            {
                return;
            }
            foreach (PSCAssayContract.Crude crude in CurrentMode.Crudes.Where(x => x.Cuts != null))
            {
                foreach (PSCAssayContract.Cut cut in crude.Cuts.Where(x => x.Properties != null))
                {
                    foreach (PSCAssayContract.Property property in cut.Properties)
                    {
                        // PIMS property names are converted to Valvaria tags, so two PIMS names
                        // that convert to the same tag share one list of cuts.
                        string propTag = ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(property.Name);
                        if (!_dicPropertyCutMapSelectedFromASSAY2.ContainsKey(propTag))
                        {
                            _dicPropertyCutMapSelectedFromASSAY2.Add(propTag, new List<string>());
                        }
                        // Each cut name is stored once per tag, however many crudes hold the
                        // property on that cut.
                        if (!_dicPropertyCutMapSelectedFromASSAY2[propTag].Contains(cut.Name))
                        {
                            _dicPropertyCutMapSelectedFromASSAY2[propTag].Add(cut.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The user goes back to PIMS: the PIMS service is told to exit and the program closes.
        /// </summary>
        private void ExitVALVARIA()
        {
            // The PIMS service is told to exit before the WPF application shuts down.
            AFAMPIMSServiceProxy.ExitServiceNormally();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// An assay mapped to a crude got another name: the buy and distillation rows of the crude
        /// take it.
        /// </summary>
        public void CutCrudesSetupAssayNameChangeEventHandler(VALVARIACutCrudesSetupAssayNameChangeEventArgs e)
        {
            // Null event arguments or no cut crude object leave the tables unchanged.
            if (e == null || CutCrudeObject == null)
            {
                return;
            }
            UpdateAssayNameInBuyAndDistlTable(e.PimsAssayCode, e.NewAssayName);
        }

        #endregion

        #region Assay lookups of the mapping

        /// <summary>
        /// The PIMS branches or libraries that hold an assay for the crude tag.
        /// </summary>
        public List<string> FindAssayBranchOrLibNamesByTag(string assaySource, string assayTag)
        {
            List<string> names = new List<string>();
            // From PIMS, the result is every mode whose crudes include the tag. From a library, it
            // is the library's name once if it holds any assay for the tag. From the current
            // model, it is the parent's name, with no check of the tag. Any other source gives an
            // empty list.
            if (string.Equals(assaySource, FromPIMSSource))
            {
                PSCAssayContract.Assays pimsAssays = AFAMPIMSServiceProxy.GetPscAssays();
                if (pimsAssays != null)
                {
                    names.AddRange(pimsAssays.Where(mode => mode.Crudes != null && mode.Crudes.Any(crude => crude.Name == assayTag)).Select(mode => mode.Name));
                }
            }
            else if (VALVARIALibraryConfiguration.IsLibraryUIText(assaySource))
            {
                List<string> assayNames = FindAssayByTag(assaySource, assayTag);
                if (assayNames != null && assayNames.Count > 0)
                {
                    names.Add(assaySource);
                }
            }
            else if (string.Equals(assaySource, CurrentModelSource) && Parent != null)
            {
                names.Add(Parent.Name);
            }
            return names;
        }

        /// <summary>
        /// Names of the assays for the crude code in a branch or library of the given source.
        /// </summary>
        public List<string> FindAssayNamesByBranchOrLibName(string crudeCode, string assayDataSource, string branchOrLibName)
        {
            if (string.Equals(assayDataSource, FromPIMSSource))
            {
                PSCAssayContract.Assays pimsAssays = AFAMPIMSServiceProxy.GetPscAssays();
                // Null PSC assays or no mode with that name give an empty list.
                PSCAssayContract.Mode mode = pimsAssays == null ? null : pimsAssays.FirstOrDefault(x => x.Name == branchOrLibName);
                List<string> names = new List<string>();
                if (mode != null && mode.Crudes != null)
                {
                    foreach (PSCAssayContract.Crude crude in mode.Crudes.Where(x => x.Name == crudeCode))
                    {
                        // A crude's description is preferred, and its name is used when the
                        // description is null or empty.
                        names.Add(string.IsNullOrEmpty(crude.Description) ? crude.Name : crude.Description);
                    }
                }
                return names;
            }
            // Every source other than PIMS is looked up by FindAssayByTag.
            return FindAssayByTag(assayDataSource, crudeCode);
        }

        /// <summary>
        /// Lets the user pick a library assay for a crude; the library it comes from is returned
        /// in assaySource. An empty name means the user cancelled.
        /// </summary>
        public string ManuallyMapAssay(string crudeCode, ref string assaySource)
        {
            // The dialog is modal and owned by the main window. Its search control gets container
            // dependencies through BuildUp, is limited to single-row selection and is initialized
            // for the crude before it is shown.
            VALVARIAMapLibraryCrudeWindow mapCrudeDialog = new VALVARIAMapLibraryCrudeWindow();
            mapCrudeDialog.Title = Localization.VALVARIAPimsWrapperResource.TextFindLibraryAssayToMapToPIMSCrude + crudeCode;
            mapCrudeDialog.Owner = Application.Current.MainWindow;
            UnityContainer.BuildUp(mapCrudeDialog.SearchControl);
            mapCrudeDialog.SearchControl.SetSelectionMode(System.Windows.Controls.DataGridSelectionMode.Single);
            mapCrudeDialog.SearchControl.InitializeLibrary(crudeCode);
            mapCrudeDialog.ShowDialog();
            // When no assay is picked, assaySource keeps the value the caller passed in.
            if (!string.IsNullOrEmpty(mapCrudeDialog.MapAssayName))
            {
                assaySource = mapCrudeDialog.AssayLibrary;
            }
            return mapCrudeDialog.MapAssayName;
        }

        /// <summary>
        /// The assay names a crude name cell offers: its choices, else its value.
        /// </summary>
        public static List<string> GetAssayNamesFromCell(IDataCell cell)
        {
            // A null cell gives an empty list.
            List<string> names = new List<string>();
            if (cell == null)
            {
                return names;
            }
            if (cell.ItemsSource != null)
            {
                // Null choices are skipped and the rest are converted to text.
                names.AddRange(cell.ItemsSource.Cast<object>().Where(x => x != null).Select(x => x.ToString()));
            }
            // The cell's value is used only when there are no choices and its text is not empty.
            if (names.Count == 0 && cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
            {
                names.Add(cell.Value.ToString());
            }
            return names;
        }

        /// <summary>
        /// The grid table's content as a plain data table: one column per grid column (named by
        /// its header), one row per grid row.
        /// </summary>
        public static System.Data.DataTable ViewContentInMaxwellDataTable(DataTable gridDataTable)
        {
            // Every column is typed as object, so cell values are copied without conversion. A
            // null grid table or null columns give an empty table.
            System.Data.DataTable table = new System.Data.DataTable();
            if (gridDataTable == null || gridDataTable.Columns == null)
            {
                return table;
            }
            List<DataColumn> columns = gridDataTable.Columns.ToList();
            foreach (DataColumn column in columns)
            {
                string name = column.Header == null ? string.Empty : column.Header.ToString();
                // Trailing spaces keep column names unique. Two headers "Cut" become "Cut" and
                // "Cut ", and a null header becomes an empty name.
                while (table.Columns.Contains(name))
                {
                    name += " ";
                }
                table.Columns.Add(name, typeof(object));
            }
            foreach (DataRow row in gridDataTable.Rows)
            {
                // Values are read per grid column in header order. Null cell values become
                // DBNull.Value, as System.Data requires.
                table.Rows.Add(columns.Select(column => row[column].Value ?? DBNull.Value).ToArray());
            }
            return table;
        }

        #endregion

        #region IItemFilter

        /// <summary>
        /// No component group is hidden.
        /// </summary>
        public List<object> GetDisplayGroup()
        {
            // A new empty list is returned on every call.
            return new List<object>();
        }

        /// <summary>
        /// The components already in the cut map are hidden, so each is used once.
        /// </summary>
        public List<object> GetDisplayItems()
        {
            return GetCustomerizedItems(VALVARIAFilterItemType.PureComponent);
        }

        public List<object> GetCustomerizedItems(VALVARIAFilterItemType itemType)
        {
            // With no cut crude object or cut list, no items are returned.
            List<object> items = new List<object>();
            if (CutCrudeObject == null || CutCrudeObject.CutInfoList == null)
            {
                return items;
            }
            if (itemType == VALVARIAFilterItemType.PureComponent)
            {
                foreach (IValvariaCutCrudesCutInfo cutInfo in CutCrudeObject.CutInfoList.Where(x => x.IsPureComponent))
                {
                    // A pure component cut's description is resolved to a component, whose name is
                    // used. When no component is found, the description itself is used.
                    IValvariaComponent component = VALVARIAUtility.GetValvariaComponent(UnityContainer, cutInfo.PIMSCutDescription);
                    items.Add(component == null ? cutInfo.PIMSCutDescription : component.Name);
                }
            }
            else
            {
                // Every other item type gives the mapped property tags.
                items.AddRange(MappedPropertyTags);
            }
            return items;
        }

        #endregion

        #region IValvariaRecutSaveFormat

        public bool IsDefaultFormatChanged
        {
            get { return _isDefaultFormatChanged; }
            set { _isDefaultFormatChanged = value; }
        }

        /// <summary>
        /// A changed default format is kept with the branch's recut mapping.
        /// </summary>
        public void SaveFormatOnDefaultChanged()
        {
            // Nothing is saved unless the flag is set, and the flag is cleared only after the
            // mapping was saved.
            if (!IsDefaultFormatChanged)
            {
                return;
            }
            SaveRecutMapping(ValvariaOptions.PimsValvariaMappingDataXml);
            IsDefaultFormatChanged = false;
        }

        #endregion

        #region Plots of the recut

        public List<IValvariaAssay> SelectedPlotAssays
        {
            get { return RecutSelectedPlotAssays; }
        }

        public List<IValvariaAssay> RecutSelectedPlotAssays
        {
            get { return _recutSelectedPlotAssays; }
            // Assigning null stores an empty list instead.
            set { _recutSelectedPlotAssays = value ?? new List<IValvariaAssay>(); }
        }

        public object GetPlotDataObject()
        {
            // The view model itself serves as the plot data object.
            return this;
        }

        public ObservableCollection<GalleryItem> GetPlotItems()
        {
            // A new empty collection is returned on each call.
            return new ObservableCollection<GalleryItem>();
        }

        public IEnumerable<object> GetPlotAttachedData()
        {
            return RecutSelectedPlotAssays.Cast<object>().ToList();
        }

        public List<string> GetAssayNameList()
        {
            // A null assay list gives an empty list here and in the uuid list below.
            return (ActionUpdateAndAddValvariaAssays ?? Enumerable.Empty<IValvariaAssay>()).Select(x => x.Name).ToList();
        }

        public List<Guid> GetAssayUuidList()
        {
            return (ActionUpdateAndAddValvariaAssays ?? Enumerable.Empty<IValvariaAssay>()).Select(x => x.uuid).ToList();
        }

        public List<string> GetAvailableCutTagList()
        {
            // Both tag lists are copies, so changing them leaves the view model's tags unchanged.
            return CutTags.ToList();
        }

        public List<string> GetAvailablePropertyTagList()
        {
            return MappedPropertyTags.ToList();
        }

        public IEnumerable<IValvariaPropertyInstance> GetAvailablePropertyList()
        {
            if (PimsTable == null || PimsTable.PropInfoList == null)
            {
                return new List<IValvariaPropertyInstance>();
            }
            // Properties without an assay manager instance are skipped. No PIMS table or property
            // list gives an empty list.
            return PimsTable.PropInfoList.Where(x => x.AssayManagerPropInstance != null).Select(x => x.AssayManagerPropInstance).ToList();
        }

        public string GetCutTemperatureUnit()
        {
            // The cut temperature and the overlap both use CutUnit.Unit.
            return CutUnit.Unit;
        }

        public string GetOverlapUnit()
        {
            return CutUnit.Unit;
        }

        /// <summary>
        /// The crude cutting results as a plain data table (see ViewContentInMaxwellDataTable).
        /// </summary>
        public System.Data.DataTable GetPropertyValueTable()
        {
            return ViewContentInMaxwellDataTable(GetPreviewTableFromPreviewViewModel());
        }

        public List<string> GetAssayCutPropertyValue(System.Data.DataTable dt, string sPropertyName, string sParameterValue, string sParameterUnit, string sCutName, string sAssayName)
        {
            // The parameter value and unit are not passed on, so they do not change the result.
            return GetAssayCutPropertyValue(dt, sPropertyName, sCutName, sAssayName);
        }

        /// <summary>
        /// Old, new and difference of the assay's value of a property on a cut, as the results
        /// table shows them; empty when the table has no such row.
        /// </summary>
        public List<string> GetAssayCutPropertyValue(System.Data.DataTable dt, string sPropertyName, string sCutName, string sAssayName)
        {
            List<string> values = new List<string>();
            if (dt == null)
            {
                return values;
            }
            foreach (System.Data.DataRow row in dt.Rows)
            {
                // Cells are compared as objects, so the cell must hold a value equal to the given
                // string. Every matching row adds its values in column order.
                if (Equals(row[VALVARIAPimsCrudesCuttingResultsColumnIndexes.Property], sPropertyName)
                    && Equals(row[VALVARIAPimsCrudesCuttingResultsColumnIndexes.Cut], sCutName))
                {
                    foreach (System.Data.DataColumn column in dt.Columns)
                    {
                        // Example: assay A1 matches columns that start with "A1 - " but not "A10 -
                        // ".
                        if (column.ColumnName.StartsWith(sAssayName + " - "))
                        {
                            values.Add(Convert.ToString(row[column]));
                        }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// The new IVT and FVT of a cut, as text in the cut unit.
        /// </summary>
        public List<string> FindCutTemperatureRangeByTag(string sTag)
        {
            List<string> range = new List<string>();
            // The first cut whose PIMSCutCode equals the tag is used. With no cut crude object or
            // no match, the list is empty.
            IValvariaCutCrudesCutInfo cutInfo = CutCrudeObject == null ? null : CutCrudeObject.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == sTag);
            if (cutInfo != null)
            {
                // The IBP is added first and the FBP second, each converted by GetUIBpFromEngine.
                range.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewIBP));
                range.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewFBP));
            }
            return range;
        }

        #endregion
    }
}
