/*
 * Builds the PIMS tables node of the tree and keeps the case's PIMS tables in step with the PIMS
 * model. The constructor attaches five child view models (crude map, property map, buy table,
 * crude distillation table and assay branches). It then checks the case's assay branches against
 * the branches the PIMS model reports, warning on mismatches or missing micro cut data and
 * dropping stored Excel entries whose folders the model no longer lists. Next it merges each
 * branch's cut crude setup, property, buy and crude distillation entries into the shared PIMS
 * table and clears the per-branch copies. The case is read through the document resolved from the
 * Unity container, and is created when none exists. RunCommand can remove every PIMS-sourced
 * assay, publishing one deletion event, or empty the PIMS tables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using System.ComponentModel;
using System.Windows;
using BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler;


namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsTableViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
       
        /// <summary>
        /// Unity fills this property when it builds up the object, which runs the setter below. The
        /// constructor also assigns it, so if Unity injects that same instance again, the setter
        /// does nothing.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                // Assigning the instance already held is a no-op. On a real change, the old
                // aggregator goes to UnregisterEvents before the field is replaced, and the new
                // one goes to RegisterEvents afterwards. A null on either side skips that call, so
                // clearing the property only unregisters.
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

        private void UnregisterEvents(IEventAggregator aggregator)
        {

        }

        private void RegisterEvents(IEventAggregator aggregator)
        {

        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property name and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        IEventAggregator _eventAggregator;
        IValvariaOptions _valvariaOptions;

        /// <summary>
        /// Resolves the document again on every read rather than caching the case. Callers such as
        /// CheckExcelData and GetIsFromOpenCase read it several times, and each read repeats this
        /// lookup.
        /// </summary>
        IValvariaCase ValvariaCase
        {
            get
            {
                IValvariaCase curValvariaCase = null;
                IValvariaDocument curValvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                if (curValvariaDocument != null)
                {
                    curValvariaCase = curValvariaDocument.GetCurrentCase();
                    if (curValvariaCase == null)
                    {
                        // When the document has no current case, one is created with an empty name
                        // and read back. If creation fails, the property returns null, and so do
                        // later reads until a case exists.
                        if (curValvariaDocument.CreateNewCase(string.Empty))
                        {
                            curValvariaCase = curValvariaDocument.GetCurrentCase();
                        }
                    }
                }
                return curValvariaCase;
            }
        }

        /// <summary>
        /// Resolved once on first use and cached. NodeConfig and IsEnable resolve the options
        /// themselves instead of using this cache.
        /// </summary>
        IValvariaOptions ValvariaOptions
        {
            get
            {
                if (this._valvariaOptions == null)
                {
                    this._valvariaOptions = this.UnityContainer.Resolve<IValvariaOptions>();
                }
                return this._valvariaOptions;
            }
        }

        public string CurrentPimsBranchName
        {
            get
            {
                return _currentPimsBranchName;
            }
            set
            {
                // Only a real change does anything, so the options write and the two validation
                // events are not repeated when the same name is set twice.
                if(_currentPimsBranchName != value)
                {
                    _currentPimsBranchName = value;
                    // The options are written only when they hold a different name. When the
                    // constructor copies the options value in, this check finds them equal and
                    // skips the write.
                    if(ValvariaOptions.CurrentPimsBranch != _currentPimsBranchName)
                    {
                        ValvariaOptions.CurrentPimsBranch = _currentPimsBranchName;
                    }
                    // Both validation events are published after the options already hold the new
                    // branch name. Without an aggregator the name still changes, but no event is
                    // sent.
                    if(this.EventAggregator != null)
                    {
                        this.EventAggregator.GetEvent<VALVARIAPimsValidateBuyTableEvent>().Publish(new VALVARIAPimsValidateBuyTableEventArgs());
                        this.EventAggregator.GetEvent<VALVARIAPimsValidateCrdDistlTableEvent>().Publish(new VALVARIAPimsValidateCrdDistlTableEventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Starts empty, so the first assignment of any non-empty branch name counts as a change
        /// and publishes the validation events. For example, an options value of "B1" set in the
        /// constructor changes "" to "B1" and publishes both events, while an empty options value
        /// publishes nothing.
        /// </summary>
        private string _currentPimsBranchName = string.Empty;

        public VALVARIAAddAssaysHandler AddAssaysHandler
        {
            get
            {
                return _addAssaysHandler;
            }
        }

        /// <summary>
        /// Created with the object, but its dependencies are filled in only by the BuildUp call at
        /// the end of the constructor.
        /// </summary>
        private VALVARIAAddAssaysHandler _addAssaysHandler = new VALVARIAAddAssaysHandler();

        /// <summary>
        /// Step order matters here. UnityContainer must be set before CheckExcelData, because
        /// ValvariaOptions and ValvariaCase resolve through it. The children are attached before
        /// the branch name is set, so the validation events it publishes go out once all table view
        /// models exist. Cut crudes are merged before the default tower check and before the buy
        /// and crude distillation tables are saved.
        /// </summary>
        public VALVARIAPimsTableViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;

            UnityContainer = container;

            Type = "VALVARIAPimsTableViewModel";
            Name = VALVARIAPimsWrapperResource.TextPIMSTablesName;

            // Runs before any child exists. It can remove Excel sheet entries from the case's
            // branches and show warnings while the node is still being built.
            CheckExcelData();

            var pimsCrudeMapViewModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPimsCrudeMapViewModel");
            pimsCrudeMapViewModel.Parent = (IValvariaViewModel)this;
            Children.Add(pimsCrudeMapViewModel);

            var pimsPropertyMapViewModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPimsPropertyMapViewModel");
            pimsPropertyMapViewModel.Parent = (IValvariaViewModel)this;
            Children.Add(pimsPropertyMapViewModel);

            // The buy and crude distillation tables are children too: the PIMS data retrieval
            // refreshes their nodes here, and they send their tables back to PIMS.
            foreach (string tableViewModelName in new[] { "VALVARIAPimsBuyTableViewModel", "VALVARIAPimsCrdDistlTableViewModel" })
            {
                var tableViewModel = UnityContainer.Resolve<IValvariaViewModel>(tableViewModelName);
                tableViewModel.Parent = (IValvariaViewModel)this;
                Children.Add(tableViewModel);
            }

            // The assay branches child is resolved last, and AddAssayBranch is called on it at
            // once, through a cast to its concrete type. RunCommand later finds this child by its
            // type name.
            var valvariaPimsSplitRateViewModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPimsAssayBranchesViewModel");
            valvariaPimsSplitRateViewModel.Parent = (IValvariaViewModel)this;
            Children.Add(valvariaPimsSplitRateViewModel);
            (valvariaPimsSplitRateViewModel as VALVARIAPimsAssayBranchesViewModel).AddAssayBranch();
            // Copies the branch stored in the options into the property, so the setter's change
            // check and validation events run once during construction.
            CurrentPimsBranchName = ValvariaOptions.CurrentPimsBranch;
            // Moves the per-branch cut crude lists into the shared PimsTable before the default
            // tower check below reads the branches' cut infos.
            ManageCutCrudes();
            // Create defalut tower
            if (GetIsFromOpenCase())
            {
                ValvariaCase.CreateDefaultTower();
            }

            // Initialize the pims table buy and cruddist
            VALVARIAPimsHostWrapperUtility.SaveBuyTable(PimsTable);

            VALVARIAPimsHostWrapperUtility.SaveCrdDistTable(PimsTable);
            // Injects the container's dependencies into the handler instance that was created at
            // field initialisation.
            this.UnityContainer.BuildUp(this.AddAssaysHandler);

        }

        [Conditional("DEBUG")]
        private void InvokeMethod()
        {
            VALVARIAPimsTablesViewModelHelp p = new VALVARIAPimsTablesViewModelHelp();
            UnityContainer.BuildUp(p);
            string filepath = "C:\\debug2.txt";
            if (File.Exists(filepath))
            {
                using (var fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                {
                    string methodName = new StreamReader(fs).ReadLine();
                    var method = p.GetType().GetMethod(methodName);
                    if(method != null)
                        method.Invoke(p, null);
                }
            }
        }

        /// <summary>
        /// Returns true when at least one assay branch of the case has one or more cut infos. For
        /// example, with branches A (0 cut infos) and B (3), FirstOrDefault stops at B and the
        /// result is true. It returns false when there is no case, no PIMS tables or no branch
        /// list.
        /// </summary>
        private bool GetIsFromOpenCase()
        {
            if (ValvariaCase == null || ValvariaCase.PIMSTables == null || ValvariaCase.PIMSTables.PIMSTableAssays == null)
            {
                return false;
            }

            IValvariaPIMSTableAssays basePimsTableAssays = ValvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault((x) =>
            {
                return x.CutCrudes.CutInfoList.Count > 0;
            });

            if (basePimsTableAssays != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The copy must come first. The clear step empties each branch's property, buy and crude
        /// distillation lists, so running it first would leave nothing to copy.
        /// </summary>
        private void ManageCutCrudes()
        {
            CopyCutCrudesToPimsTable();
            ClearOldCutCrudes();
        }

        private void CopyCutCrudesToPimsTable()
        {
            if (PimsTable == null)
            {
                return;
            }

            List<IValvariaCutCrudes> allCutCrudes = GetCutCrudesList();
            if (allCutCrudes == null || allCutCrudes.Count == 0)
            {
                return;
            }

            // Branches are processed in PIMSTableAssays order. Because the copy helpers never
            // overwrite an existing key, the first branch that holds a given code decides that
            // entry's values.
            allCutCrudes.ForEach((cutCrudes) =>
            {
                CopySetupList(cutCrudes);
                // Merge runs after the setup list is copied and before the other lists, so the
                // property, buy, crude distillation and cut dictionary copies read the branch's
                // merged state.
                cutCrudes.Merge();
                CopyPropInfoList(cutCrudes);
                CopyBuyInfoList(cutCrudes);
                CopyCrdDistInfoList(cutCrudes);
                CopyProperyCutDic(cutCrudes);
            });
        }

        /// <summary>
        /// Adds each setup entry whose PIMSCrudeCode the shared table lacks, creating it by code
        /// and then copying the source into it. An existing entry with the same code is left
        /// untouched. So if branches A and B both hold code "X", only A's values end up in the
        /// table.
        /// </summary>
        private void CopySetupList(IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }

            if (cutCrudes.SetupList == null || cutCrudes.SetupList.Count == 0)
            {
                return;
            }

            cutCrudes.SetupList.ForEach((sourceSetupInfo) =>
            {
                IValvariaCutCrudesSetUp destSetupInfo = PimsTable.SetupList.FirstOrDefault((x) => x.PIMSCrudeCode == sourceSetupInfo.PIMSCrudeCode);
                if (destSetupInfo == null)
                {
                    destSetupInfo = PimsTable.CreateSetup(sourceSetupInfo.PIMSCrudeCode);
                    sourceSetupInfo.Copy(destSetupInfo);
                }
            });
        }

        /// <summary>
        /// Same first-wins merge keyed by PIMSPropertyCode. New entries are created with the
        /// current case passed in, so reading ValvariaCase here can create a case.
        /// </summary>
        private void CopyPropInfoList(IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }

            if (cutCrudes.PropInfoList == null || cutCrudes.PropInfoList.Count == 0)
            {
                return;
            }

            cutCrudes.PropInfoList.ForEach((sourcePropInfo) =>
            {
                IValvariaCutCrudesPropertyInfo destPropInfo = PimsTable.PropInfoList.FirstOrDefault((x) => x.PIMSPropertyCode == sourcePropInfo.PIMSPropertyCode);
                if (destPropInfo == null)
                {
                    destPropInfo = PimsTable.CreatePropertyInfo(sourcePropInfo.PIMSPropertyCode, ValvariaCase);
                    sourcePropInfo.Copy(destPropInfo);
                }
            });
        }

        /// <summary>
        /// First-wins merge keyed by PIMSAssayCode. ToList gives a List whose ForEach walks a
        /// snapshot of the branch's buy table.
        /// </summary>
        private void CopyBuyInfoList(IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }

            if (cutCrudes.BuyTable == null || cutCrudes.BuyTable.Count == 0)
            {
                return;
            }

            cutCrudes.BuyTable.ToList().ForEach((sourceBuyInfo) =>
            {
                IValvariaCutCrudesBuyTable destBuyInfo = PimsTable.BuyTable.FirstOrDefault((x) => x.PIMSAssayCode == sourceBuyInfo.PIMSAssayCode);
                if (destBuyInfo == null)
                {
                    destBuyInfo = PimsTable.CreateBuyTable(sourceBuyInfo.PIMSAssayCode);
                    sourceBuyInfo.Copy(destBuyInfo);
                }
            });            
        }

        /// <summary>
        /// First-wins merge keyed by CrdDistName, creating each missing entry with false as its
        /// second argument before copying the source into it.
        /// </summary>
        private void CopyCrdDistInfoList(IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }

            if (cutCrudes.CrdDistTable == null || cutCrudes.CrdDistTable.Count == 0)
            {
                return;
            }

            cutCrudes.CrdDistTable.ToList().ForEach((sourceCrdDistInfo) =>
            {
                IValvariaCutCrudesCrdDistTable destCrdDistInfo = PimsTable.CrdDistTable.FirstOrDefault((x) => x.CrdDistName == sourceCrdDistInfo.CrdDistName);
                if (destCrdDistInfo == null)
                {
                    destCrdDistInfo = PimsTable.CreateCrdDistTable(sourceCrdDistInfo.CrdDistName, false);
                    sourceCrdDistInfo.Copy(destCrdDistInfo);
                }
            });
        }

        /// <summary>
        /// Rebuilds the branch's PropertyCutTableInfoDic from PropertyCutTableDic (title, then cut
        /// name, then a flag) and carries each true flag over as IsChecked on the matching cell.
        /// </summary>
        private void CopyProperyCutDic(IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }

            if (cutCrudes.PropertyCutTableDic == null || cutCrudes.PropertyCutTableDic.Count == 0)
            {
                return;
            }

            List<String> titles = cutCrudes.PropertyCutTableDic.Keys.ToList();
            // The cut names come only from the first title's inner dictionary, so every title is
            // built with those same cuts. A cut that appears only under a later title has no cell
            // and is skipped below.
            List<string> cutNames = cutCrudes.PropertyCutTableDic.Values.First().Keys.ToList();
            // An "All cuts" title is always placed first in the rebuilt table. For example, source
            // titles ["API", "Sulfur"] become ["All cuts", "API", "Sulfur"], and an existing "All
            // cuts" key is not added twice.
            if (!titles.Contains("All cuts"))
            {
                titles.Insert(0, "All cuts");
            }

            // Replaces any earlier info dictionary, so the checked state comes only from the flags
            // copied below and from whatever the factory sets.
            cutCrudes.PropertyCutTableInfoDic = cutCrudes.CreatePropertyCutTableInfoDic(titles, cutNames);
            foreach (var title in cutCrudes.PropertyCutTableDic.Keys)
            {
                if (cutCrudes.PropertyCutTableInfoDic.ContainsKey(title))
                {
                    foreach (var cutName in cutCrudes.PropertyCutTableDic[title].Keys)
                    {
                        if (cutCrudes.PropertyCutTableInfoDic[title].ContainsKey(cutName))
                        {
                            // Only true flags are copied. For example, {"API": {"Naphtha": true,
                            // "Kero": false}} sets API/Naphtha to checked and leaves API/Kero as
                            // the factory created it.
                            if (cutCrudes.PropertyCutTableDic[title][cutName])
                            {
                                cutCrudes.PropertyCutTableInfoDic[title][cutName].IsChecked = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties the property, buy and crude distillation lists of every branch once they have
        /// been copied into the shared table. Setup lists and the property cut dictionaries are not
        /// cleared here.
        /// </summary>
        private void ClearOldCutCrudes()
        {
            if (PimsTable == null)
            {
                return;
            }

            List<IValvariaCutCrudes> allCutCrudes = GetCutCrudesList();
            if (allCutCrudes == null || allCutCrudes.Count == 0)
            {
                return;
            }

            allCutCrudes.ForEach((cutCrudes) =>
            {
                ClearOldPropInfoList(cutCrudes);

                ClearOldBuyInfoList(cutCrudes);

                ClearOldCrdDistInfoList(cutCrudes);
            });
        }

        private void ClearOldPropInfoList(IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }
            cutCrudes.ClearPropInfos();
        }

        private void ClearOldBuyInfoList(IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }
            cutCrudes.ClearBuyInfos();
        }

        private void ClearOldCrdDistInfoList(IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }
            cutCrudes.ClearCrdDistlInfos();
        }

        /// <summary>
        /// Returns null when there is no table or branch list, and an empty list when there are no
        /// branches; callers treat both the same. The list holds each branch's CutCrudes object
        /// itself, in branch order.
        /// </summary>
        private List<IValvariaCutCrudes> GetCutCrudesList()
        {
            if (PimsTable == null || PimsTable.PIMSTableAssays == null)
            {
                return null;
            }
            List<IValvariaCutCrudes> list = new List<IValvariaCutCrudes>();
            foreach(var tableAssay in PimsTable.PIMSTableAssays)
            {
                list.Add(tableAssay.CutCrudes);
            }
            return list;
        }

        #region IValvariaViewModel properties
        /// <summary>
        /// Once set, the cached table is kept even if the document's current case changes later,
        /// until the setter replaces it.
        /// </summary>
        IValvariaPIMSTables _pimsTable;
        public IValvariaPIMSTables PimsTable
        {
            get
            {
                // The table is resolved lazily from the current case. Unlike ValvariaCase, this
                // path never creates a case. When the case has no tables, a container-resolved
                // instance is used instead.
                if (_pimsTable == null)
                {
                    IValvariaDocument valvariaDoc = UnityContainer.Resolve<IValvariaDocument>();
                    IValvariaCase curCase = valvariaDoc.GetCurrentCase();
                    _pimsTable = curCase.PIMSTables;

                    if (_pimsTable == null)
                    {
                        _pimsTable = _container.Resolve<IValvariaPIMSTables>();
                    }
                }
                return _pimsTable;
            }
            set
            {
                _pimsTable = value;
            }
        }
        #endregion

        #region IValvariaProperty properties
        /// <summary>
        /// Builds a new config on each read. The node text is the PIMS model name from the options,
        /// and the screen subject points back to this view model.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                IValvariaOptions valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = "AFAMPIMSTablesScreenFactory",
                    MainSubject = new VALVARIAScreenSubject()
                    {
                        ViewModel = this
                    },
                    NodeDisplayText = valvariaOptions.PimsModelName,
                };
            }
            set
            {
            }
        }

        /// <summary>
        /// The node is disabled only when the application runs in ePIMS mode; every other run mode
        /// enables it.
        /// </summary>
        public override bool IsEnable
        {
            get
            {
                IValvariaOptions valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                if (valvariaOptions.RunMode == VALVARIARunMode.ePIMS)
                {
                    return false;
                }
                else
                {
                    return true;
                }                
            }
        }
        #endregion

        /// <summary>
        /// Compares the case's assay branches with the branches the PIMS model at the options'
        /// model path reports, matching by exact, case-sensitive name. It warns about mismatches or
        /// missing micro cut data, then removes Excel sheet and time entries whose folder is
        /// neither the model folder nor a folder the model lists for that branch.
        /// </summary>
        void CheckExcelData()
        {
            // A null branch list from the service ends the check before the case is read. An empty
            // list still continues.
            List<PIMSModelAssayBranchData> pimsModelBranchsList = AFAMPIMSServiceProxy.GetModelBranchs(this.ValvariaOptions.PimsModelPath);
            if (pimsModelBranchsList == null)
            {
                return;
            }
            if (ValvariaCase.PIMSTables == null || ValvariaCase.PIMSTables.PIMSTableAssays == null)
            {
                return;
            }
            // A case with no branches yet is only checked for micro cut data. When the service
            // reports micro cut creation as enabled (non-zero) and no Excel file is named
            // "MICROCUT", a message is shown; no folder cleanup happens.
            if (ValvariaCase.PIMSTables.PIMSTableAssays.Count == 0)
            {
                if (AFAMPIMSServiceProxy.GetCreateMicrocutData() != 0)
                {
                    PSCAssayContract.AssayExcelFile assayExcel = AFAMPIMSServiceProxy.GetAssayExcelFiles().FirstOrDefault((e) => { return String.Equals(e.AssayName, "MICROCUT"); });
                    if (assayExcel == null)
                    {
                        VALVARIAMessageService.HandleMessage("There is no data for Micro Cuts. Please check out 'Enable Shortcut Distillation' in PIMS side and run Assay Manager's 'Setup Wizard' to generate data.");
                    }
                }
                return;
            }
            string modelFolder = Path.GetDirectoryName(this.ValvariaOptions.PimsModelPath);
            // Collects case branches that the model does not list.
            List<IValvariaPIMSTableAssays> remainBrachList = new List<IValvariaPIMSTableAssays>();
            foreach (IValvariaPIMSTableAssays branch in this.ValvariaCase.PIMSTables.PIMSTableAssays)
            {
                PIMSModelAssayBranchData modelBranch = pimsModelBranchsList.FirstOrDefault((bi) => { return String.Equals(bi.BranchName, branch.PIMSTableAssayName); });
                if (modelBranch == null)
                {
                    remainBrachList.Add(branch);
                }
            }
            // Collects model branches that the case lacks. Together the two lists describe a
            // mismatch in either direction.
            List<PIMSModelAssayBranchData> newBranchesInModelList = new List<PIMSModelAssayBranchData>();
            foreach (PIMSModelAssayBranchData branch in pimsModelBranchsList)
            {
                IValvariaPIMSTableAssays pimstableBranch = this.ValvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault((bi) => { return String.Equals(bi.PIMSTableAssayName, branch.BranchName); });
                if (pimstableBranch == null)
                {
                    newBranchesInModelList.Add(branch);
                }
            }
            if (newBranchesInModelList.Count > 0 || remainBrachList.Count > 0)
            {
                if (AFAMPIMSServiceProxy.GetCreateMicrocutData() == 0)
                {
                    // With micro cut creation off, the mismatch warning is skipped when the only
                    // case branch missing from the model is one named "MICROCUT", whatever new
                    // model branches exist. For example, case {A, MICROCUT} against model {A}
                    // gives no warning, while case {A, C} against model {A} gives one.
                    if (remainBrachList.Count != 1 || !String.Equals(remainBrachList[0].PIMSTableAssayName, "MICROCUT"))
                    {
                        VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIAPimsWrapperResource.WarningMsgMismatchBranchNumber, VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Warning);
                    }
                }
                else
                {
                    PSCAssayContract.AssayExcelFile assayExcel = AFAMPIMSServiceProxy.GetAssayExcelFiles().FirstOrDefault((e) => { return String.Equals(e.AssayName, "MICROCUT"); });
                    List<IValvariaCutCrudesCutInfo> cutInfos = GetCutInfosFromNormalAssays();
                    // With micro cut creation on, the message appears only when there is neither a
                    // "MICROCUT" Excel file nor cut infos on any regular branch.
                    if (assayExcel == null && cutInfos.Count <= 0)
                    {
                        //there is no data for pims microcut branch and regular assay branch.
                        VALVARIAMessageService.HandleMessage("There is no data for Micro Cuts. Please check out 'Enable Shortcut Distillation' in PIMS side and run Assay Manager's 'Setup Wizard' to generate data.");
                    }
                }
            }
            // Folder cleanup runs for every model branch that matches a case branch holding at
            // least one Excel sheet entry, whether or not a mismatch was found above.
            foreach (var branch in pimsModelBranchsList)
            {
                IValvariaPIMSTableAssays assayBranch = this.ValvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault((p) => { return String.Equals(p.PIMSTableAssayName, branch.BranchName); });
                if (assayBranch != null && assayBranch.PIMSTableExcelSheets != null && assayBranch.PIMSTableExcelSheets.Count > 0)
                {
                    List<string> allFolders = new List<string>();
                    foreach (PIMSAssayExcelFileData excelInfo in branch.ExcelFileList)
                    {
                        // An Excel file with no path stands for the model's own folder. Any other
                        // FilePath is added as it stands and compared later with the folder part
                        // of the stored keys.
                        if (String.IsNullOrEmpty(excelInfo.FilePath) && !allFolders.Contains(modelFolder))
                        {
                            allFolders.Add(modelFolder);
                        }
                        else if (!allFolders.Contains(excelInfo.FilePath))
                        {
                            allFolders.Add(excelInfo.FilePath);
                        }
                    }
                    // The folder of each stored time key and sheet key is checked against the
                    // allowed folders. Keys with no folder part are never marked. For example,
                    // allowed ["F1"] with keys "F1\a.xls" and "F2\b.xls" marks only "F2".
                    List<string> wrongFolders = new List<string>();
                    foreach (string wrongSheetKey in assayBranch.PIMSTableExcelTime.Keys)
                    {
                        string folder = Path.GetDirectoryName(wrongSheetKey);
                        if (!String.IsNullOrEmpty(folder) && !allFolders.Contains(folder) && !wrongFolders.Contains(folder))
                        {
                            wrongFolders.Add(folder);
                        }
                    }
                    foreach (string wrongSheetKey in assayBranch.PIMSTableExcelSheets.Keys)
                    {
                        string folder = Path.GetDirectoryName(wrongSheetKey);
                        if (!String.IsNullOrEmpty(folder) && !allFolders.Contains(folder) && !wrongFolders.Contains(folder))
                        {
                            wrongFolders.Add(folder);
                        }
                    }
                    if (wrongFolders.Count != 0)
                    {
                        foreach (string wrongFile in wrongFolders)
                        {
                            // Matching keys are copied with ToList before removal, because
                            // removing entries from a dictionary while enumerating its Keys
                            // throws. Sheet and time entries are removed for the same folders,
                            // even when a folder was found in only one of the two dictionaries.
                            List<string> keys = assayBranch.PIMSTableExcelSheets.Keys.Where(p => String.Equals(Path.GetDirectoryName(p), wrongFile)).ToList();
                            if (keys != null && keys.Count() > 0)
                            {
                                foreach (string key in keys)
                                {
                                    assayBranch.PIMSTableExcelSheets.Remove(key);
                                }
                            }
                            keys = assayBranch.PIMSTableExcelTime.Keys.Where(p => String.Equals(Path.GetDirectoryName(p), wrongFile)).ToList();
                            if (keys != null && keys.Count() > 0)
                            {
                                foreach (string key in keys)
                                {
                                    assayBranch.PIMSTableExcelTime.Remove(key);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the CutInfoList of the first branch not named "MICROCUT" that has any cut infos,
        /// as the same list object rather than a copy. Otherwise it returns a new empty list.
        /// CheckExcelData only checks its count.
        /// </summary>
        private List<IValvariaCutCrudesCutInfo> GetCutInfosFromNormalAssays()
        {
            List<IValvariaCutCrudesCutInfo> cutInfoList = new List<IValvariaCutCrudesCutInfo>();
            if(ValvariaCase.PIMSTables == null || ValvariaCase.PIMSTables.PIMSTableAssays == null)
            {
                return cutInfoList;
            }
            foreach (var tableAssay in ValvariaCase.PIMSTables.PIMSTableAssays)
            {
                if (tableAssay.PIMSTableAssayName != "MICROCUT")
                {
                    if (tableAssay.CutCrudes.CutInfoList.Any())
                    {
                        cutInfoList = tableAssay.CutCrudes.CutInfoList;
                        break;
                    }
                }
            }
            return cutInfoList;
        }

        /// <summary>
        /// Handles two command names, and any other name is ignored. The args value is not used by
        /// either command.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch(commandname)
            {
                case "RemoveAllAssays":
                    RemoveAllAssays();
                    break;
                case "ClearPimsTable":
                    // Removes every branch node from the assay branches child before the branch
                    // data in the case is deleted.
                    var pimsTable = GetChildByType("VALVARIAPimsAssayBranchesViewModel");
                    pimsTable.Children.Clear();

                    // Branch names are gathered first so that PIMSTableAssays is not changed while
                    // it is being enumerated, since RemovePIMSTableAssay removes from it.
                    List<String> pimsAssayBranchNames = new List<string>();
                    foreach(IValvariaPIMSTableAssays assay in this.ValvariaCase.PIMSTables.PIMSTableAssays)
                    {
                        pimsAssayBranchNames.Add(assay.PIMSTableAssayName);
                    }

                    foreach(string name in pimsAssayBranchNames)
                    {
                        this.ValvariaCase.PIMSTables.RemovePIMSTableAssay(name);
                    }

                    // After the branches are gone, the shared setup, property, buy and crude
                    // distillation lists are emptied too.
                    this.ValvariaCase.PIMSTables.SetupList.Clear();
                    this.ValvariaCase.PIMSTables.PropInfoList.Clear();
                    foreach (IValvariaPIMSTableAssays assay in this.ValvariaCase.PIMSTables.PIMSTableAssays)
                    {
                        assay.CutCrudes.Clear();
                    }

                    this.ValvariaCase.PIMSTables.BuyTable.Clear();
                    this.ValvariaCase.PIMSTables.CrdDistTable.Clear();
                    break;
            }         
            
        }

        /// <summary>
        /// Removes every assay of the case whose description marks it as coming from the PIMS
        /// table, and reports all of them in one AssayDeleted event.
        /// </summary>
        private void RemoveAllAssays()
        {
            // Ids are collected before any removal, while the assays still exist. The event args
            // carry them together with the case's uuid.
            List<Guid> removedAssayIds = ValvariaCase.Assays.Where((x) => x.Description.FromSource == VALVARIABasicScreensResource.Text_AssaySource_PIMSTable).Select((x) => { return x.uuid; }).ToList<Guid>();

            VALVARIAAssayChangeEventArgs delArgs = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.AssayDeleted, removedAssayIds, this.ValvariaCase.uuid);
            ValvariaCase.Assays.ToList().ForEach((selAssay) =>
            {
                if (selAssay.Description.FromSource == VALVARIABasicScreensResource.Text_AssaySource_PIMSTable)
                {
                    delArgs.NameItemList.AddItem(selAssay.uuid, selAssay.Name);
                }
            });

            // Walks a ToList snapshot, because RemoveAssay changes the case's Assays collection
            // during the loop.
            ValvariaCase.Assays.ToList().ForEach((assay) =>
            {
                if (assay.Description.FromSource == VALVARIABasicScreensResource.Text_AssaySource_PIMSTable)
                {
                    ValvariaCase.RemoveAssay(assay);
                }
            });

            // Listeners are told after the removal, so they see the case without the assays.
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(delArgs);
        }
    }
}
