/*
 * Builds and maintains the PIMS assays node of a case tree: it creates one branch child per assay
 * branch that the PIMS service reports, gives each branch a recut child, and keeps the case's PIMS
 * tables in step. Assigning EventAggregator subscribes five handlers. Setup and buy changes are
 * relayed to every other recut view model. A PIMS-tag summary change makes each recut view model
 * rebuild its assay table, and a property detail change is republished as an all-branch recut-list
 * event. A retrieve request either loads PIMS data stored as JSON in the case into the service
 * proxy or starts a live retrieval. The case, the options and the retrieval helper are all
 * obtained through UnityContainer, so it must be set before any of these paths run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Presentation.Events;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using System.ComponentModel;
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsAssayBranchesViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Fields & Properties

        /// <summary>
        /// Backing field for EventAggregator. It changes only through the setter, which keeps the
        /// handler subscriptions tied to whichever aggregator is current.
        /// </summary>
        IEventAggregator _eventAggregator;
        /// <summary>
        /// Unity can inject this property after the constructor has already assigned the same
        /// aggregator. The equality check in the setter makes that second assignment a no-op, so
        /// handlers are not subscribed twice.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                if (_eventAggregator != value)
                {
                    // Handlers are detached from the old aggregator before the new one is stored.
                    // Without this, a replaced aggregator would keep calling into this instance
                    // alongside the new one.
                    if (_eventAggregator != null) UnregisterEvents(_eventAggregator);
                    _eventAggregator = value; 
                    if (_eventAggregator != null) RegisterEvents(_eventAggregator);
                } 
            }
        }

        /// <summary>
        /// Must name exactly the same five event types and handler methods as RegisterEvents, or a
        /// swapped-out aggregator keeps some subscriptions alive.
        /// </summary>
        void UnregisterEvents(IEventAggregator aggregator)
        {
            if (aggregator == null) return;
            aggregator.GetEvent<VALVARIACutCrudesSetupInfoChangedEvent>().Unsubscribe(SetupInfoChangedEventHandler);
            aggregator.GetEvent<VALVARIACutCrudesBuyInfoChangedEvent>().Unsubscribe(BuyInfoChangedEventHandler);
            aggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Unsubscribe(AssaySummaryChangeEvenEventHandler);
            aggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>().Unsubscribe(PropertyDetailChangedEventHanlder);
            aggregator.GetEvent<VALVARIAPimsRetrievePimsDataEvent>().Unsubscribe(RetrievePimsDataEventHandler);
        }

        /// <summary>
        /// Subscribes with default Subscribe options. It is reached only from the EventAggregator
        /// setter, after the field already holds the new aggregator.
        /// </summary>
        void RegisterEvents(IEventAggregator aggregator)
        {
            if (aggregator == null) return;
            aggregator.GetEvent<VALVARIACutCrudesSetupInfoChangedEvent>()
                .Subscribe(SetupInfoChangedEventHandler);
            aggregator.GetEvent<VALVARIACutCrudesBuyInfoChangedEvent>()
                .Subscribe(BuyInfoChangedEventHandler);
            aggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>()
                .Subscribe(AssaySummaryChangeEvenEventHandler);
            aggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>()
                .Subscribe(PropertyDetailChangedEventHanlder);
            aggregator.GetEvent<VALVARIAPimsRetrievePimsDataEvent>()
                .Subscribe(RetrievePimsDataEventHandler);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one listener is attached.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        IValvariaCase _valvariaCase;
        /// <summary>
        /// Every read resolves IValvariaDocument and asks it for the current case again, so the
        /// field holds only the last result. If no case exists, it creates one with an empty name
        /// and reads it once more. If creation returns false, null is returned. If the resolve
        /// yields null, the value from the previous read comes back.
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                var valvariaServiceProxy = UnityContainer.Resolve<IValvariaDocument>();
                if (valvariaServiceProxy != null)
                {
                    _valvariaCase = valvariaServiceProxy.GetCurrentCase();
                    if (_valvariaCase == null && valvariaServiceProxy.CreateNewCase(string.Empty))
                    {
                        _valvariaCase = valvariaServiceProxy.GetCurrentCase();
                    }
                }

                return _valvariaCase;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Assigning EventAggregator here subscribes all handlers at once. Type is set to the class
        /// name, which is the same kind of string that RunCommand uses to find recut children by
        /// Type.
        /// </summary>
        public VALVARIAPimsAssayBranchesViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            UnityContainer = container;
            Type = "VALVARIAPimsAssayBranchesViewModel";
            Name = VALVARIAPimsWrapperResource.TextPIMSAssaysName;
        }

        IValvariaOptions _valvariaOptions;
        /// <summary>
        /// Resolves IValvariaOptions once and keeps that instance. The option reads at 134 and 253
        /// resolve afresh on each call instead.
        /// </summary>
        IValvariaOptions ValvariaOptions
        {
            get
            {
                if (_valvariaOptions == null)
                {
                    _valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                }
                return _valvariaOptions;
            }
        }

        /// <summary>
        /// Requires Parent to be a VALVARIAPimsTableViewModel. Any other parent makes this throw a
        /// NullReferenceException.
        /// </summary>
        IValvariaPIMSTables PimsTable
        {
            get { return (Parent as VALVARIAPimsTableViewModel).PimsTable; }
        }

        /// <summary>
        /// Created on first use by the Helper property and reused for every later live retrieval.
        /// </summary>
        VALVARIACutCrudesWizardRetrievePimsDataViewModelHelper _helper;

        #endregion

        #region Methods

        /// <summary>
        /// Adds one child branch view model per branch from the PIMS model at the configured model
        /// path. Each branch gets a consistency flag, Excel sheet sub nodes, a recut child whose
        /// kind depends on the microcut setting, and finally a SaveSericeCheckData call.
        /// </summary>
        public void AddAssayBranch()
        {
            VALVARIALogHelper.AddLog("Start to AddAssayBranch");
            // A null branch list aborts before any child is added. An empty list adds nothing but
            // still reaches the closing log entry.
            var branchs = AFAMPIMSServiceProxy.GetModelBranchs(ValvariaOptions.PimsModelPath);
            if (branchs == null)
            {
                return;
            }

            var options = UnityContainer.Resolve<IValvariaOptions>();
            // Branches whose names appear in this list are marked inconsistent (IsDataConsistent =
            // false); every other branch is marked consistent.
            var refreshBranchNames = VALVARIAUtility.GetBranchLstNeedToBeRefreshed(ValvariaCase, options, true, false);
            // Read once for all branches. The value 2 rebuilds the MICROCUT assay and adds a
            // microcut recut child. The value 1 adds a manual recut child. Any other value adds a
            // non-manual recut child.
            int createMicroCutData = AFAMPIMSServiceProxy.GetCreateMicrocutData();
            foreach (var md in branchs)
            {
                // Resolved by the registration name of the branch view model type. The casts to
                // VALVARIAPimsAssayBranchViewModel below depend on that registration producing
                // that type.
                var assayData = UnityContainer.Resolve<IValvariaViewModel>(typeof(VALVARIAPimsAssayBranchViewModel).Name);
                assayData.Name = md.BranchName;
                this.Children.Add(assayData);
                assayData.SetDataObject(md);
                assayData.Parent = this;
                // Matching is by exact branch name, because Name was just set from BranchName.
                if (refreshBranchNames.Contains(assayData.Name))
                {
                    (assayData as VALVARIAPimsAssayBranchViewModel).IsDataConsistent = false;
                }
                else
                {
                    (assayData as VALVARIAPimsAssayBranchViewModel).IsDataConsistent = true;
                }

                VALVARIALogHelper.AddLog("Start to AddAssayBranch.CreateExcelSheetSubNode");
                (assayData as VALVARIAPimsAssayBranchViewModel).CreateExcelSheetSubNode(false, 0);
                VALVARIALogHelper.AddLog("End to AddAssayBranch.CreateExcelSheetSubNode");

                // In this mode CreateMicroCutBranch runs once per branch inside the loop. Each run
                // removes and recreates the MICROCUT assay in the PIMS table, so the table is
                // rebuilt as many times as there are branches.
                if (createMicroCutData == 2)
                {
                    this.CreateMicroCutBranch();
                    var childOfMicroCutData = new VALVARIAReCutViewModel(UnityContainer, EventAggregator, true);
                    childOfMicroCutData.Parent = assayData;
                    assayData.Children.Add(childOfMicroCutData);
                    // The microcut recut child sets up its default property cut table through this
                    // named command, after it is attached to its parent branch.
                    childOfMicroCutData.RunCommand("SetupDefaultPropertyCutTableInfoDicForMicroCutTable", null);
                }
                else
                {
                    // Ensures the PIMS table has an assay entry named after the branch, using an
                    // ordinal, case-sensitive name match, and creates the entry only if none
                    // exists.
                    var microCut = PimsTable.PIMSTableAssays.FirstOrDefault(p => string.Equals(p.PIMSTableAssayName, md.BranchName));
                    if (microCut == null) (Parent as VALVARIAPimsTableViewModel).PimsTable.CreatePIMSTableAssay(md.BranchName);
                    
                    bool isManual = false;
                    if (createMicroCutData == 1)
                    {
                        isManual = true;
                    }
                    var childOfrecut = new VALVARIAReCutViewModel(UnityContainer, EventAggregator, isManual);
                    childOfrecut.Parent = assayData;
                    assayData.Children.Add(childOfrecut);
                }
                (assayData as VALVARIAPimsAssayBranchViewModel).SaveSericeCheckData();
            }
            VALVARIALogHelper.AddLog("End to AddAssayBranch");
        }

        /// <summary>
        /// Returns null when the case, its PIMS tables or its assay collection is missing. This
        /// keeps that case apart from an empty list, which means the case has no assays. Each assay
        /// becomes one PIMSModelAssayBranchData carrying its parsed Excel sheet entries.
        /// </summary>
        List<PIMSModelAssayBranchData> GetAssayBranchInfos()
        {
            List<PIMSModelAssayBranchData> assayBranchInfos = new List<PIMSModelAssayBranchData>();
            if (ValvariaCase == null || ValvariaCase.PIMSTables == null || ValvariaCase.PIMSTables.PIMSTableAssays == null)
            {
                return null;
            }

            foreach (IValvariaPIMSTableAssays assay in ValvariaCase.PIMSTables.PIMSTableAssays)
            {
                var branchName = assay.PIMSTableAssayName;
                PIMSModelAssayBranchData modelAssayData = new PIMSModelAssayBranchData(branchName);
                modelAssayData.ExcelFileList = new List<PIMSAssayExcelFileData>();
                //get excels for the branch
                foreach (var excelData in assay.PIMSTableExcelSheets)
                {
                    // Each key names a workbook and sheet together, and its integer value is the
                    // use flag; 0 marks the sheet as ignored, and any other value includes it.
                    string excelfile = excelData.Key;
                    int use = excelData.Value;
                    DateTime fileTime = DateTime.MinValue;
                    // A sheet with no recorded time keeps DateTime.MinValue.
                    if (assay.PIMSTableExcelTime.ContainsKey(excelfile))
                    {
                        fileTime = assay.PIMSTableExcelTime[excelfile];
                    }
                    // Keys take the form file[sheet]. For example, "Crudes.xlsx[Sheet1]" splits
                    // into "Crudes.xlsx" and "Sheet1]", and removing "]" leaves the sheet
                    // "Sheet1". A key with no "[" or with several yields a count other than 2 and
                    // is skipped.
                    string[] files = excelfile.Split(new string[] {"["}, StringSplitOptions.None);
                    if (files != null && files.Count() == 2)
                    {
                        string file = files.ElementAt(0);
                        string sheet = files.ElementAt(1);
                        if (sheet.Contains("]"))
                        {
                            sheet = sheet.Replace("]", string.Empty);
                        }
                        bool ignore = (use == 0);
                        string modelPath = ValvariaOptions.PimsModelPath;
                        var modelExcelData = new PIMSAssayExcelFileData(branchName, String.Empty, file, sheet, ignore, modelPath);
                        modelAssayData.ExcelFileList.Add(modelExcelData);
                    }
                }
                assayBranchInfos.Add(modelAssayData);
            }
            return assayBranchInfos;
        }
        #endregion

        #region Implementation of AFAMUIViewModel

            /// <summary>
            /// Each read builds a new config that pairs the assays screen factory key with a
            /// subject pointing at this view model. Assignments to the setter are discarded.
            /// </summary>
            public override VALVARIANodeConfig NodeConfig
            {
                get
                {
                    return new VALVARIANodeConfig()
                    {
                        MainFactoryKey = "AFAMPIMSAssaysScreenFactory",
                        MainSubject = new VALVARIAScreenSubject()
                        {
                            ViewModel = this
                        },
                        NodeDisplayText = VALVARIABasicScreensResource.TextPimsAssaysNode
                    };
                }
                set
                {
                }
            }

            /// <summary>
            /// The node is disabled only in Offline run mode. The options are resolved on every
            /// read, so a run mode change takes effect on the next check.
            /// </summary>
            public override bool IsEnable
            {
                get
                {
                    var valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                    if (valvariaOptions.RunMode == VALVARIARunMode.Offline)
                    {
                        return false;
                    }
                    return true;
                }
            }
            #endregion


        /// <summary>
        /// The view model that raised the change is skipped so its own edit is not applied back to
        /// it. Views that do not implement IValvariaCutCrudesSynchronize are skipped too.
        /// </summary>
        private void SetupInfoChangedEventHandler(VALVARIACutCrudesSetupInfoChangedEventAgrs e)
        {
            // The recut view models are fetched from the container each time the event fires. The
            // PIMS code and the new assay name are forwarded unchanged.
            VALVARIAUtility.FindAllRecutViewModels(UnityContainer).ForEach(cutCrudesVm =>
            {
                if (cutCrudesVm.DataId != e.VmGuid)
                {
                    (cutCrudesVm as IValvariaCutCrudesSynchronize)
                        ?.HandelSetupInfoChanged(e.PimsCode, e.NewAssayName);
                }
            });
        }

        /// <summary>
        /// Follows the same rules as the setup handler: the recut view model whose DataId equals
        /// the event's VmGuid is skipped, and only view models implementing
        /// IValvariaCutCrudesSynchronize receive the buy info.
        /// </summary>
        private void BuyInfoChangedEventHandler(VALVARIACutCrudesBuyInfoChangedEventArgs e)
        {
            var recutViewModels = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
            recutViewModels.ForEach(cutCrudesVm =>
            {
                if (cutCrudesVm.DataId != e.VmGuid)
                {
                    (cutCrudesVm as IValvariaCutCrudesSynchronize)
                        ?.HandelBuyInfoChanged(e.BuyInfo);
                }
            });
        }

        /// <summary>
        /// Ignores events this instance raised and every change type whose string form is not
        /// "AssayPIMSTag". Only PIMS tag changes lead to the rebuild.
        /// </summary>
        private void AssaySummaryChangeEvenEventHandler(VALVARIAAssaySummaryChangeEventArgs args)
        {
            if (args.OriginalSource == this)
            {
                return;
            }

            if (args.ChangedType.ToString() != "AssayPIMSTag")
            {
                return;
            }
            MergeCutCrudesOnPimsCodeChanged(args);
        }

        /// <summary>
        /// The incoming args are not inspected. The handler publishes a new all-branch recut-list
        /// event with HandleType PropertyDetailChanged, so its subscribers can update every branch.
        /// </summary>
        private void PropertyDetailChangedEventHanlder(VALVARIAPropertyDetailChangedEventArgs e)
        {
            var ev = new VALVARIAPimsHandleAllBranchRecutListEventArgs();
            ev.HandleType = VALVARIAPimsRecutListEditType.PropertyDetailChanged;
            EventAggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>().Publish(ev);
        }

        /// <summary>
        /// Asks every recut view model that is a VALVARIAReCutViewModel to rebuild its
        /// assay-related table. Other view model types in the list are passed over by the
        /// null-conditional call.
        /// </summary>
        private void MergeCutCrudesOnPimsCodeChanged(VALVARIAAssaySummaryChangeEventArgs args)
        {
            var recutViewModels = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
            foreach (var s in recutViewModels)
            {
                VALVARIAReCutViewModel recutViewModel = s as VALVARIAReCutViewModel;
                recutViewModel?.BuildAssayRelatedTable();
            }
        }

        /// <summary>
        /// For each changed assay id found in the case, it looks up the assay's PIMS tag among the
        /// codes in the first cut crudes setup list. A mapping is kept only when that tag has more
        /// than one candidate name. For example, candidates [A, B] produce a mapping, while [A]
        /// alone does not.
        /// </summary>
        private List<VALVARIAMapping> GetMappingList(VALVARIAAssaySummaryChangeEventArgs args)
        {
            List<VALVARIAMapping> mappingList = new List<VALVARIAMapping>();
            args.AssaysID.ToList().ForEach(id =>
            {
                var assay = ValvariaCase.Assays.FirstOrDefault(x => x.uuid == id);
                if (assay != null)
                {
                    var code = assay.Description.PIMSTag;
                    if (ExistingAssayPimsCodes.Contains(code))
                    {
                        var assayName = assay.Name;
                        var names = GetCandinateAssayNames(code);
                        var mapping = new VALVARIAMapping();
                        mapping.Tag = code;
                        mapping.Names = names;
                        mapping.OriginallySelectedName = assayName;
                        if (mapping.Names.Count > 1)
                        {
                            mappingList.Add(mapping);
                        }
                    }
                }
            });

            return mappingList;
        }

        /// <summary>
        /// Collects candidate names for a code from every setup with that code. Each setup's
        /// PIMSCrudeName is added first, then any of its AssayName entries not yet in the list. For
        /// example, one setup named N1 with AssayName [N1, N2] yields [N1, N2].
        /// </summary>
        private List<string> GetCandinateAssayNames(string assayCode)
        {
            List<string> assayNameList = new List<string>();
            var cutCrudes = GetFirstCutCrudes();
            if (cutCrudes != null && cutCrudes.SetupList != null)
            {
                cutCrudes.SetupList.ToList().ForEach(x =>
                {
                    if (x.PIMSCrudeCode == assayCode)
                    {
                        assayNameList.Add(x.PIMSCrudeName);
                        if (x.AssayName != null)
                        {
                            x.AssayName.ToList().ForEach(assayName =>
                            {
                                if (!assayNameList.Contains(assayName)) assayNameList.Add(assayName);
                            });
                        }
                    }
                });
            }

            return assayNameList;
        }

        /// <summary>
        /// Only the first recut view model is consulted. The result is null when there are none or
        /// when the first one is not a VALVARIAReCutViewModel.
        /// </summary>
        private IValvariaCutCrudes GetFirstCutCrudes()
        {
            IValvariaCutCrudes cutCrudes = null;
            var recutViewModels = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
            if (recutViewModels.Count != 0)
            {
                var firstRecutViewModel = recutViewModels.First() as VALVARIAReCutViewModel;
                if (firstRecutViewModel != null) cutCrudes = firstRecutViewModel.CutCrudeObject;
            }

            return cutCrudes;
        }

        /// <summary>
        /// Builds a new list on each read holding the distinct non-empty PIMS crude codes from the
        /// first cut crudes setup list, in first-seen order.
        /// </summary>
        private IEnumerable<string> ExistingAssayPimsCodes
        {
            get
            {
                List<string> codes = new List<string>();
                var cutCrudes = GetFirstCutCrudes();
                if (cutCrudes != null && cutCrudes.SetupList != null)
                {
                    cutCrudes.SetupList.ToList().ForEach(x =>
                    {
                        if (!string.IsNullOrEmpty(x.PIMSCrudeCode) && !codes.Contains(x.PIMSCrudeCode))
                        {
                            codes.Add(x.PIMSCrudeCode);
                        }
                    });
                }

                return codes;
            }
        }

        /// <summary>
        /// The selector must be initialised with the instruction and mappings, then shown, and only
        /// then queried. Results are read after ShowSelectorWindow returns.
        /// </summary>
        private List<VALVARIAMapping> GetMappingResultsOnPimsCodeChanged(List<VALVARIAMapping> mappingList)
        {
            VALVARIASelectorWindowHelp.InitializeSelectorWindow(
                GetInstructionForSelectorWindow(mappingList), mappingList, UnityContainer);
            VALVARIASelectorWindowHelp.ShowSelectorWindow();
            return VALVARIASelectorWindowHelp.GetSelectorResults();
        }

        /// <summary>
        /// Turns each mapping into an entry keyed by its tag, holding the originally selected name
        /// and a copy of the candidate names. Dictionary.Add throws on a repeated key, so tags must
        /// be unique across the list. A null list returns null.
        /// </summary>
        private static string GetInstructionForSelectorWindow(List<VALVARIAMapping> mappingList)
        {
            if (mappingList == null)
            {
                return null;
            }

            var valvariaMappingList = new Dictionary<string, KeyValuePair<string, List<string>>>();
            mappingList.ForEach(x =>
            {
                var firstKey = x.OriginallySelectedName;
                var seondKeyValue = new List<string>();

                if (x.Names != null)
                {
                    x.Names.ToList().ForEach(name => { seondKeyValue.Add(name); });
                }

                var kvPair = new KeyValuePair<string, List<string>>(firstKey, seondKeyValue);
                var tag = x.Tag;
                valvariaMappingList.Add(tag, kvPair);
            });

            return GetInstructionForSelectorWindow(valvariaMappingList);
        }

        /// <summary>
        /// Only the tags reach the text: they are joined and inserted into the resource format
        /// string.
        /// </summary>
        private static string GetInstructionForSelectorWindow(Dictionary<string, KeyValuePair<string, List<string>>> mappingList)
        {
            var tags = GetInstructionFromTags(mappingList.Select(x => x.Key).ToList());
            var formatStr = VALVARIABasicScreensResource.TextTagAssayNameMappingInstruction;
            return string.Format(formatStr, tags.ToString());
        }

        /// <summary>
        /// The tags come from dictionary keys and so are distinct. That lets the value comparison
        /// with the last tag place a comma between each pair, so [A, B, C] gives "A,B,C" and a
        /// single tag gives just that tag.
        /// </summary>
        private static System.Text.StringBuilder GetInstructionFromTags(List<string> tags)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var tag in tags)
            {
                sb.Append(tag);
                if (!string.Equals(tag, tags.Last()))
                {
                    sb.Append(",");
                }
            }

            return sb;
        }

        /// <summary>
        /// Names are merged into the selected setups before the other setups are removed. The merge
        /// renames each matched setup to the selected name, which is what lets it survive
        /// RemoveSetupInfo.
        /// </summary>
        private void MergeSetupAfterSelector(VALVARIAReCutViewModel cutCrudesVm, List<VALVARIAMapping> results)
        {
            if (cutCrudesVm == null) return;
            IValvariaCutCrudes cutCrudes = cutCrudesVm.CutCrudeObject;
            if (cutCrudes == null || cutCrudes.SetupList == null)
            {
                return;
            }

            AddAssayNamesToSetupInfoList(cutCrudesVm, results);
            RemoveSetupInfo(cutCrudes, results);
        }

        void AddAssayNamesToSetupInfoList(VALVARIAReCutViewModel cutCrudesVm, List<VALVARIAMapping> results)
        {
            if (cutCrudesVm == null) return;
            IValvariaCutCrudes cutCrudes = cutCrudesVm.CutCrudeObject;
            if (cutCrudes == null || cutCrudes.SetupList == null)
            {
                return;
            }
       
            var setupInfos = this.GetSelectorMappingSetupInfoList(cutCrudes, results);
            this.AddAssayNameToSetupInfoList(setupInfos, results, cutCrudesVm);
        }

        /// <summary>
        /// For each selector result, it picks the first setup whose code equals the result's tag
        /// and whose crude name equals the selected name, or whose AssayName list contains it. A
        /// result with no such setup contributes nothing.
        /// </summary>
        private List<IValvariaCutCrudesSetUp> GetSelectorMappingSetupInfoList(IValvariaCutCrudes cutCrudes, List<VALVARIAMapping> results)
        {
            List<IValvariaCutCrudesSetUp> setupInfos = new List<IValvariaCutCrudesSetUp>();
            results.ForEach(result =>
            {
                var foundSetupInfo = cutCrudes.SetupList.FirstOrDefault(setupInfo =>
                {
                    if (setupInfo.PIMSCrudeCode == result.Tag)
                    {
                        if (setupInfo.PIMSCrudeName == result.SelectedName)
                        {
                            return true;
                        }
                        else if (setupInfo.AssayName != null && setupInfo.AssayName.Contains(result.SelectedName))
                        {
                            return true;
                        }
                    }
                    return false;
                });
                if (foundSetupInfo != null)
                {
                    setupInfos.Add(foundSetupInfo);
                }
            });

            return setupInfos;
        }

        /// <summary>
        /// For each matched setup, it uses the first result with the same code. If the setup's
        /// crude name differs from the selection, event args are built with the old name before the
        /// rename, the setup is renamed, and the recut view model's handler is then called. Every
        /// candidate name is then merged into AssayName without duplicates.
        /// </summary>
        private void AddAssayNameToSetupInfoList(List<IValvariaCutCrudesSetUp> setupInfos, List<VALVARIAMapping> results,
            VALVARIAReCutViewModel cutCrudesVm)
        {
            foreach (var setupInfo in setupInfos)
            {
                var selectedMapping =
                    results.FirstOrDefault(mapping => mapping.Tag == setupInfo.PIMSCrudeCode);
                if (selectedMapping?.Names != null)
                {
                    if (setupInfo.PIMSCrudeName != selectedMapping.SelectedName)
                    {
                        var eventArgs = new VALVARIACutCrudesSetupAssayNameChangeEventArgs()
                        {
                            PimsAssayCode = setupInfo.PIMSCrudeCode,
                            OldAssayName = setupInfo.PIMSCrudeName,
                            NewAssayName = selectedMapping.SelectedName
                        };
                        // The rename must follow building the args, which capture the old name,
                        // and must precede the handler call, so the handler sees a setup already
                        // carrying the new name.
                        setupInfo.PIMSCrudeName = selectedMapping.SelectedName;
                        cutCrudesVm.CutCrudesSetupAssayNameChangeEventHandler(eventArgs);
                    }
                    if (setupInfo.AssayName == null)
                    {
                        // A setup with no AssayName list gets an empty one here, so the merge
                        // below can add to it.
                        setupInfo.AssayName = new List<string>();
                    }

                    selectedMapping.Names.ForEach(x =>
                    {
                        if (!setupInfo.AssayName.Contains(x))
                        {
                            setupInfo.AssayName.Add(x);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Iterates over a ToList snapshot so that removing from SetupList does not disturb the
        /// enumeration. For example, with setups N1 and N2 under one code and N2 selected, only N1
        /// is removed. Setups whose code has no result are kept.
        /// </summary>
        private void RemoveSetupInfo(IValvariaCutCrudes cutCrudes, List<VALVARIAMapping> results)
        {
            if (cutCrudes == null || cutCrudes.SetupList == null) return;

            cutCrudes.SetupList.ToList().ForEach(setupInfo =>
            {
                var selectedMapping = results.FirstOrDefault(mapping => mapping.Tag == setupInfo.PIMSCrudeCode);
                if ((selectedMapping != null) && (setupInfo.PIMSCrudeName != selectedMapping.SelectedName))
                {
                    cutCrudes.SetupList.Remove(setupInfo);
                }
            });
        }

        /// <summary>
        /// Applies the same snapshot-and-remove rule to the buy table, matching a row's
        /// PIMSAssayCode to a result's tag and keeping only rows whose BuyTableText equals the
        /// selected name.
        /// </summary>
        private void MergeBuyAfterSelector(IValvariaCutCrudes cutCrudes, List<VALVARIAMapping> results)
        {
            if (cutCrudes == null || cutCrudes.BuyTable == null) return;

            cutCrudes.BuyTable.ToList().ForEach(buyInfo =>
            {
                var selectedMapping = results.FirstOrDefault(mapping => mapping.Tag == buyInfo.PIMSAssayCode);
                if ((selectedMapping != null) && (buyInfo.BuyTableText != selectedMapping.SelectedName))
                {
                    cutCrudes.BuyTable.Remove(buyInfo);
                }
            });
        }

        /// <summary>
        /// Distillation rows are matched through the name that GetEstName derives from each
        /// result's tag, compared with CrdDistName, rather than through the tag itself. A matched
        /// row is removed when its CrdDistText differs from the selected name.
        /// </summary>
        private void MergeCrdDistlAfterSelector(IValvariaCutCrudes cutCrudes, List<VALVARIAMapping> results)
        {
            if (cutCrudes == null || cutCrudes.CrdDistTable == null) return;

            cutCrudes.CrdDistTable.ToList().ForEach(crdDistlInfo =>
            {
                // GetEstName fetches the recut view models again for every result tried against
                // every row.
                var selectedMapping = results.FirstOrDefault(mapping => GetEstName(mapping.Tag) == crdDistlInfo.CrdDistName);
                if ((selectedMapping != null) && (crdDistlInfo.CrdDistText != selectedMapping.SelectedName))
                {
                    cutCrudes.CrdDistTable.Remove(crdDistlInfo);
                }
            });
        }

        /// <summary>
        /// Delegates to the first recut view model when it is a VALVARIAReCutViewModel. Otherwise
        /// it returns an empty string, which matches no distillation row name unless that name is
        /// also empty.
        /// </summary>
        private string GetEstName(string assayCode)
        {
            var res = string.Empty;
            var recutViewModels = VALVARIAUtility.FindAllRecutViewModels(UnityContainer);
            if (recutViewModels.Count != 0)
            {
                var firstRecutViewModel = recutViewModels.First() as VALVARIAReCutViewModel;
                if (firstRecutViewModel != null)
                {
                    res = firstRecutViewModel.GetEstName(assayCode);
                }
            }

            return res;
        }

        /// <summary>
        /// When the proxy reports that PIMS data was retrieved, it copies the five JSON payloads
        /// stored in the case's PIMS tables into the proxy. Cases are loaded only when non-empty,
        /// and periods only when cases were loaded. Otherwise the helper performs a live retrieval.
        /// </summary>
        private void RetrievePimsDataEventHandler(VALVARIAPimsRetrievePimsDataEventArgs e)
        {
            // Resolved by registration name. RunCommand's SetIsDataRetrieved sets the same flag
            // that is checked here, so setting it true makes later retrieve events return at once.
            var servicer = UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
            if (servicer.IsDataRetrieved || servicer.IsDataRefreshed) // Avoids a retrieve loop when the assigning button is clicked repeatedly.
                return;
            if (AFAMPIMSServiceProxy.IsPIMSDataRetrieved())
            {
                // Without a case or PIMS tables there is nothing to load, and the handler returns
                // without falling back to a live retrieval.
                if (ValvariaCase == null) return;
                var pimsTables = ValvariaCase.PIMSTables;
                if (pimsTables == null) return;
                var assayExcelFiles =
                    VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.AssayExcelFiles>(pimsTables.GetPIMSDataJson("AssayExcelFiles"));
                var assayList =
                    VALVARIAUtility.DeserializeJsonStringToObject<IEnumerable<PSCAssayContract.EntityBase>>(pimsTables.GetPIMSDataJson("AssayLibraryInfoList"));
                var pimsAssays = VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.Assays>(
                        pimsTables.GetPIMSDataJson("PimsAssays"));
                var supplies =
                    VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.Supplies>(pimsTables
                        .GetPIMSDataJson("Supplies"));
                var distillationUnits =
                    VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.DistillationUnits>(
                        pimsTables.GetPIMSDataJson("DistillationUnits"));
                AFAMPIMSServiceProxy.SetPimsAssays(pimsAssays);
                AFAMPIMSServiceProxy.SetAssayExcelFiles(assayExcelFiles);
                AFAMPIMSServiceProxy.SetAssayLibraryInfoList(assayList);
                AFAMPIMSServiceProxy.SetSuppies(supplies);
                AFAMPIMSServiceProxy.SetDistillationUnits(distillationUnits);
                var casesData = pimsTables.GetPIMSDataJson("SCECases");
                if (!String.IsNullOrEmpty(casesData))
                {
                    var pscCases = VALVARIAUtility.DeserializeJsonStringToObject<PSCCase.Cases>(casesData);
                    AFAMPIMSServiceProxy.Proxy.SetCases(pscCases);
                    var periodsData = pimsTables.GetPIMSDataJson("SCEPeriods");
                    if (!String.IsNullOrEmpty(periodsData))
                    {
                        var pscPeriods = VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.Periods>(periodsData);
                        AFAMPIMSServiceProxy.Proxy.SetPeriods(pscPeriods);
                    }
                }
            }
            else
            {
                Helper.RetrievePimsData();
            }
        }

        /// <summary>
        /// Creates the retrieval helper on first use with the current container and aggregator,
        /// then keeps returning that same instance.
        /// </summary>
        VALVARIACutCrudesWizardRetrievePimsDataViewModelHelper Helper
        {
            get
            {
                if (_helper == null)
                {
                    _helper = new VALVARIACutCrudesWizardRetrievePimsDataViewModelHelper(UnityContainer, EventAggregator);
                }
                return _helper;
            }
        }

        /// <summary>
        /// Replaces the MICROCUT assay in the PIMS table with a new one. If the parent has a crude
        /// map child, every setup in the parent's PIMS table is copied into the new branch. Each
        /// pure-component cut from the first regular assay that has cuts is then recreated there,
        /// field by field.
        /// </summary>
        private void CreateMicroCutBranch()
        {
            // Only the first assay named MICROCUT is removed before the new one is created.
            var microCut = PimsTable.PIMSTableAssays.FirstOrDefault(a => string.Equals(a.PIMSTableAssayName, "MICROCUT"));
            if (microCut != null) PimsTable.PIMSTableAssays.Remove(microCut);
            //create branch
            IValvariaPIMSTableAssays assayBranch = PimsTable.CreatePIMSTableAssay("MICROCUT");
            // The crude map child is looked up by the type name of VALVARIAPimsCrudeMapViewModel.
            // Without that child, the new branch gets no setups.
            if (Parent.GetChildByType(typeof(VALVARIAPimsCrudeMapViewModel).Name) != null)
            {
                (Parent as VALVARIAPimsTableViewModel).PimsTable.SetupList.ToList().ForEach(setupInfo =>
                {
                    var newSetInfo = assayBranch.CutCrudes.CreateSetup(setupInfo.PIMSCrudeCode);
                    setupInfo.Copy(newSetInfo);
                });
            }
        
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            // The running maximum starts at VALVARIAPreDefineValue.PC. The temperature unit
            // defaults to "C" until a pure-component cut supplies its own.
            Double maxTemp = VALVARIAPreDefineValue.PC;
            string tempUnitName = "C";
            this.GetCutInfosFromNormalAssays().ForEach(number =>
            {
                // Only pure components get a counterpart cut in the MICROCUT branch; all other
                // cuts are skipped.
                if (number.IsPureComponent == true)
                {
                    var newCutInfo = assayBranch.CutCrudes.CreateCutInfo(number.PIMSCutCode);
                    newCutInfo.PIMSCutDescription = number.PIMSCutDescription;
                    newCutInfo.TemperatureUnit = number.TemperatureUnit;
                    newCutInfo.IsLossStream = number.IsLossStream;
                    newCutInfo.LossFraction = number.LossFraction;
                    newCutInfo.OldLossFraction = number.OldLossFraction;
                    newCutInfo.IsFromPIMS = number.IsFromPIMS;
                    newCutInfo.IsPureComponent = number.IsPureComponent;
                    newCutInfo.IsStarIFVT = number.IsStarIFVT;
                    newCutInfo.IsNonDistillationCut = number.IsNonDistillationCut;
                    newCutInfo.OldFBP = number.OldFBP;
                    newCutInfo.OldIBP = number.OldIBP;
                    newCutInfo.NewFBP = number.NewFBP;
                    newCutInfo.NewIBP = number.NewIBP;
                    tempUnitName = newCutInfo.TemperatureUnit;
                    VALVARIAUtility.getCompNameByDisplayName(UnityContainer, newCutInfo.PIMSCutDescription);
                    var comp = VALVARIAUtility.GetValvariaComponent(UnityContainer, newCutInfo.PIMSCutDescription);

                    // The unit is looked up by the "Temperature" dimension and the cut's own unit
                    // name, so the component's boiling point is read in that cut's unit before it
                    // is compared with the running maximum.
                    var unitValue = VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(unitTable, "Temperature", tempUnitName);
                    var tmp = comp.BoilingPoint.GetValueInUnits(unitValue);
                    if (tmp > maxTemp)
                        maxTemp = tmp;
                }
            });
        }

        /// <summary>
        /// Returns the cut list of the first assay, in collection order, that is not MICROCUT and
        /// has at least one cut, or an empty list when there is none.
        /// </summary>
        List<IValvariaCutCrudesCutInfo> GetCutInfosFromNormalAssays()
        {
            List<IValvariaCutCrudesCutInfo> cutInfoLst = new List<IValvariaCutCrudesCutInfo>();
            foreach (var normalAssay in PimsTable.PIMSTableAssays)
            {
                if (normalAssay.PIMSTableAssayName != "MICROCUT" && normalAssay.CutCrudes.CutInfoList.Any() == true)
                {
                    cutInfoLst = normalAssay.CutCrudes.CutInfoList;
                    break;
                }
            }
            return cutInfoLst;
        }

        /// <summary>
        /// An unknown or null command name does nothing. "SetIsDataRetrieved" accepts only a
        /// boolean argument. "Recut" takes a branch name and stops quietly at the first missing
        /// link in the chain from branch to recut child.
        /// </summary>
        public override void RunCommand(string commandname, Object args)
        {
            if (commandname == null) return;

            if (commandname == "SetIsDataRetrieved")
            {
                if (!(args is bool)) return;
                var status = (bool) args;
                var servicer = UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
                servicer.IsDataRetrieved = status;
                return;
            }

            if (commandname == "Recut")
            {
                if (args == null) return;
                string assayBranchName = args as string;
                if (string.IsNullOrEmpty(assayBranchName)) return;
                if (Children == null) return;
                // Branches are found by Name, which AddAssayBranch sets from the branch name, so
                // the argument must match that exactly.
                var firstChild = Children.FirstOrDefault(x => x.Name == assayBranchName);
                if (firstChild == null) return;
                if (firstChild.Children == null) return;
                // Picks the branch's first child whose Type equals the recut view model's class
                // name.
                IValvariaViewModel firstGrandChild = firstChild.Children.FirstOrDefault(x => x.Type == typeof(VALVARIAReCutViewModel).Name);
                if (firstGrandChild == null) return;
                VALVARIAReCutViewModel reCutViewModel = firstGrandChild as VALVARIAReCutViewModel;
                if (reCutViewModel == null) return;
                // The demo data is built before the preview results are calculated, since the
                // preview is computed from that data.
                reCutViewModel.RunCommand("BuildDataForDemo", null);
                reCutViewModel.CalculatePreviewResults();
            }
        }
    }
}
