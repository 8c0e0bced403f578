/*
 * Handles the recut screen's cut temperature units, its property-cut map, the fractionation and
 * recut events, distillation yields and temperatures, and assay lookup for the current branch.
 * Most operations find a child view model by its type name through GetChildByType and send it a
 * named command through RunCommand. Where an answer is expected, a VALVARIACommandGeneralResult or
 * VALVARIACommandComplexResult is passed in and its Result or Results is read back afterwards.
 * CutCrudeObject is looked up again on every read from the case's PIMS tables, so each access
 * reflects the current branch. Event subscriptions come in Register/Unregister pairs that should
 * be called on the same aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel
    {
        /// <summary>
        /// Copies the first cut's temperature unit into CutUnit. Nothing changes when there is no
        /// crude object, the cut list is null or empty, or the first entry's unit is null or empty.
        /// Later cuts are never consulted, even if their units differ.
        /// </summary>
        public void InitializeCutUnit()
        {
            if (null != CutCrudeObject)
            {
                if (null != CutCrudeObject.CutInfoList 
                    && CutCrudeObject.CutInfoList.Count > 0
                    && !string.IsNullOrEmpty(CutCrudeObject.CutInfoList[0].TemperatureUnit))
                {
                    CutUnit.Unit = CutCrudeObject.CutInfoList[0].TemperatureUnit;
                }
            }
        }

        /// <summary>
        /// Applies the current _cutUnit.Unit to every cut in CutInfoList and marks every RecutList
        /// entry as needing a recut. Whether the sharp-separation flag or the distillation flag is
        /// set depends on IsSharpSeparation. The tooltip refresh commands at the end run whether or
        /// not the unit was applied.
        /// </summary>
        private void CutUnit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (null != _cutUnit && !string.IsNullOrEmpty(_cutUnit.Unit))
            {
                if (null != CutCrudeObject)
                {
                    if (null != CutCrudeObject.CutInfoList)
                    {
                        // ToList is used here so that ForEach is available on the cut list.
                        CutCrudeObject.CutInfoList.ToList().ForEach(x => x.TemperatureUnit = _cutUnit.Unit);

                        // Only one of the two recut-needed flags is set on each entry; the other
                        // flag keeps its previous value.
                        if (IsSharpSeparation())
                        {
                            foreach (VALVARIAPimsCutCrudesSetupInfo info in RecutList)
                            {
                                info.IsSharpseperationRecutNeeded = true;
                            }
                        }
                        else
                        {
                            foreach (VALVARIAPimsCutCrudesSetupInfo info in RecutList)
                            {
                                info.IsDistillationRecutNeeded = true;
                            }    
                        }
                    }
                }
            }

            // These refreshes run even when the unit is empty or no crude object exists, so the
            // tooltips are refreshed on every property change of the unit.
            IValvariaViewModel cutInfoViewModel = GetChildByType("VALVARIAReCutCutInfoViewModel");
            if (null != cutInfoViewModel)
            {
                cutInfoViewModel.RunCommand("SetPcToolTip", null);
            }

            IValvariaViewModel fracModelViewModel = GetChildByType("VALVARIAReCutFractionationViewModel");
            if (null != fracModelViewModel)
            {
                fracModelViewModel.RunCommand("SetFracModelPcToolTip", null);
            }
        }

        /// <summary>
        /// Publishes a SavePimsRecutResultNeeded request tagged with the branch held in
        /// ValvariaOptions.CurrentPimsBranch, which is not necessarily this view model's
        /// AssayBranchName.
        /// </summary>
        private void PublishRecutResultUpdateNeeded()
        {
            VALVARIAPimsHandleCurrentBranchRecutListEventArgs args = new VALVARIAPimsHandleCurrentBranchRecutListEventArgs();

            args.HandleType = VALVARIAPimsRecutListEditType.SavePimsRecutResultNeeded;
            args.CurrentBranchName = ValvariaOptions.CurrentPimsBranch;
            EventAggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Publish(args);
        }

        /// <summary>
        /// The getter returns the backing list itself, and the setter replaces the reference
        /// without raising PropertyChanged.
        /// </summary>
        public List<string> PropertyChangedCutTags { get { return _propertyChangedCutTags; } set { _propertyChangedCutTags = value;} }

        #region model fractionation events

        /// <summary>
        /// A null aggregator is ignored. Each subscription here should be removed by
        /// UnregisterFractionationModelEvents on the same aggregator.
        /// </summary>
        private void RegisterFractionationModelEvents(Microsoft.Practices.Composite.Events.IEventAggregator aggregator)
        {
            if (null == aggregator)
            {
                return;
            }
            aggregator.GetEvent<VALVARIAValidateFractionationModelEvent>().Subscribe(ValidateFactionationModelEventHandler);
            aggregator.GetEvent<VALVARIAUpdateFractionationModelEvent>().Subscribe(UpdateFactionationModelEventHandler);
        }

        /// <summary>
        /// Unsubscribes the same two handler methods that RegisterFractionationModelEvents
        /// subscribed.
        /// </summary>
        private void UnregisterFractionationModelEvents(Microsoft.Practices.Composite.Events.IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAValidateFractionationModelEvent>().Unsubscribe(ValidateFactionationModelEventHandler);
            aggregator.GetEvent<VALVARIAUpdateFractionationModelEvent>().Unsubscribe(UpdateFactionationModelEventHandler);
        }

        /// <summary>
        /// The event arguments are not used. Validation is forwarded as the
        /// ValidateFractionationModel command, and nothing happens if the fractionation child is
        /// absent.
        /// </summary>
        private void ValidateFactionationModelEventHandler(VALVARIAValidateFractionationModelEventArgs args)
        {
            IValvariaViewModel fracModelViewModel = GetChildByType("VALVARIAReCutFractionationViewModel");
            if (null != fracModelViewModel)
            {
                fracModelViewModel.RunCommand("ValidateFractionationModel", null);
            }
        }

        /// <summary>
        /// The event arguments are not used. The fractionation child simply rebuilds its data, and
        /// nothing happens if it is absent.
        /// </summary>
        private void UpdateFactionationModelEventHandler(VALVARIAUpdateFractionationModelEventArgs args)
        {
            IValvariaViewModel fracModelViewModel = GetChildByType("VALVARIAReCutFractionationViewModel");
            if (null != fracModelViewModel)
            {
                fracModelViewModel.BuildData();
            }
        }

        #endregion

        /// <summary>
        /// Not cached: each read resolves the document from the container and takes the current
        /// case's PIMS tables, so the value follows a change of case.
        /// </summary>
        private IValvariaPIMSTables PimsTable
        {
            get
            {
                return UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            }
        }

        /// <summary>
        /// Asks the cut-info child for GetIsValidHeartCut and copies a boolean answer into
        /// e.IsValid. If the child is missing or the answer is not a bool, e.IsValid keeps the
        /// value it had when the event was raised.
        /// </summary>
        private void GetRecutPropertyCutMapIsValidEventHandler(VALVARIAPimsGetRecutPropertyCutMapIsValidEventArgs e)
        {
            IValvariaViewModel propertyCutMapViewModel = GetChildByType("VALVARIAReCutCutInfoViewModel");
            if (null != propertyCutMapViewModel)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                propertyCutMapViewModel.RunCommand("GetIsValidHeartCut", result);
                if (null != result.Result)
                {
                    // The as bool? cast yields null for a result of any other type, so HasValue is
                    // false, for example, for a string result.
                    if ((result.Result as bool?).HasValue)
                    {
                        e.IsValid = (result.Result as bool?).Value;
                    }
                }
            }
        }

        /// <summary>
        /// The crude object's map is rebuilt before the property cut map child rebuilds its data,
        /// so the child reads the map that was just updated.
        /// </summary>
        private void PropertyMapUpdatedEventHandler(VALVARIAPimsPropertyMapUpdatedEventArgs e)
        {
            UpdatePropertyCutMapInEngine();

            IValvariaViewModel propertyCutMapViewModel = GetChildByType("VALVARIARecutPropertyCutMapViewModel");
            if (null != propertyCutMapViewModel)
            {
                propertyCutMapViewModel.BuildData();
            }
        }

        /// <summary>
        /// Builds a fresh property-cut table for the micro cut table. Its rows are "All cuts" plus
        /// each distinct code of the distillation cuts, and its columns are the distinct property
        /// codes that have an assay manager property instance. Every cut/property cell is then
        /// checked, except that the DBAL property is unchecked. The "All cuts" row is never visited
        /// by the checking loop. Example: cut codes A, B, A with properties SPG and DBAL give the
        /// rows All cuts, A and B; the cells A/SPG and B/SPG are checked, while A/DBAL and B/DBAL
        /// are unchecked.
        /// </summary>
        private void SetupDefaultPropertyCutTableInfoDicForMicroCutTable()
        {
            List<string> allCutTags = new List<string>();
            allCutTags.Add("All cuts");
            // Requires a non-null CutCrudeObject and CutInfoList, since neither is checked before
            // this line.
            var cutInfosExpectNonDist = CutCrudeObject.CutInfoList.Where(x => x.IsNonDistillationCut == false).Select(x => x.PIMSCutCode);
            List<string> pureCompOrCutTags = new List<string>();
            cutInfosExpectNonDist.ToList().ForEach((tag) =>
            {
                if (!pureCompOrCutTags.Contains(tag))
                {
                    pureCompOrCutTags.Add(tag);
                }
            });
            // Skipping tags already present keeps a cut code that is literally "All cuts" from
            // being added twice.
            pureCompOrCutTags.ToList().ForEach(x =>
                {
                    if (allCutTags.Contains(x))
                    {
                        return;
                    }
                    allCutTags.Add(x);
                });

            var microPropWithAsssayInfo = ValvariaCase.PIMSTables.PropInfoList.Where(x => x.AssayManagerPropInstance != null)
                                                          .Select(x => x.PIMSPropertyCode);

            List<string> propertyTags = new List<string>();
            microPropWithAsssayInfo.ToList().ForEach((tag) =>
            {
                if (!propertyTags.Contains(tag))
                {
                    propertyTags.Add(tag);
                }
            });

            // Assigning a new dictionary replaces the previous table, so any earlier check state
            // is discarded.
            CutCrudeObject.PropertyCutTableInfoDic = CutCrudeObject.CreatePropertyCutTableInfoDic(allCutTags, propertyTags);
            foreach (string cutTag in pureCompOrCutTags)
            {
                foreach (string propTag in propertyTags)
                {
                    bool matched = true;
                    if (string.Equals(propTag, "DBAL"))
                    {
                        matched = false;
                    }
                    // The ContainsKey tests skip any cell that CreatePropertyCutTableInfoDic did
                    // not create.
                    if (CutCrudeObject.PropertyCutTableInfoDic.ContainsKey(cutTag) &&
                        CutCrudeObject.PropertyCutTableInfoDic[cutTag].ContainsKey(propTag))
                    {
                        CutCrudeObject.PropertyCutTableInfoDic[cutTag][propTag].IsChecked = matched;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the property-cut table from the cut tags that the property cut map child
        /// reports as adjusted, crossed with MappedPropertyTags. A cell that existed before keeps
        /// its old settings through CopyFromDatum. A new cell is checked only when the service
        /// proxy reports that cut/property pair as existing for the assay branch. Example: the old
        /// map holds X/SPG, the adjusted tags are X and Y, and the properties are SPG and SUL;
        /// X/SPG is copied, while X/SUL, Y/SPG and Y/SUL are each queried.
        /// </summary>
        private void UpdatePropertyCutMapInEngine()
        {
            if (null == CutCrudeObject || CutCrudeObject.PropertyCutTableInfoDic == null)
            {
                return;
            }

            // The snapshot must be taken before the Clear below, otherwise the previous cell
            // settings would be lost.
            Dictionary<string, Dictionary<string, VALVARIARecutPropertyCutAdjustmentDatum>> oldPropertyCutTableDic
                = VALVARIAPimsCutCrudesExtensions.CopyPropertyCutTableDic(CutCrudeObject);

            CutCrudeObject.PropertyCutTableInfoDic.Clear();
            // If the child is absent, or returns anything but a List<string>, this list stays
            // empty and the table is left cleared.
            List<string> adjustCutTags = new List<string>();

            IValvariaViewModel propertyCutMapViewModel = GetChildByType("VALVARIARecutPropertyCutMapViewModel");
            if (null != propertyCutMapViewModel)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                propertyCutMapViewModel.RunCommand("GetAdjustedCutTags", result);
                if (null != result.Result && result.Result is List<string>)
                {
                    adjustCutTags = result.Result as List<string>;
                }
            }

            foreach (string cutTag in adjustCutTags)
            {
                // A duplicate cut tag creates its row only once.
                if (!CutCrudeObject.PropertyCutTableInfoDic.ContainsKey(cutTag))
                {
                    Dictionary<string, IValvariaPropertyCutTableInfo> dic = new Dictionary<string, IValvariaPropertyCutTableInfo>();
                    CutCrudeObject.PropertyCutTableInfoDic.Add(cutTag, dic);
                }

                foreach (var propTag in MappedPropertyTags)
                {
                    var newInfo = CutCrudeObject.CreatePropertyCutTableInfo(cutTag, propTag);

                    if (oldPropertyCutTableDic.ContainsKey(cutTag) && oldPropertyCutTableDic[cutTag].ContainsKey(propTag))
                    {
                        var oldDatum = oldPropertyCutTableDic[cutTag][propTag];
                        VALVARIAPimsPropertyCutTableInfoExtensions.CopyFromDatum(newInfo, oldDatum);
                    }
                    else
                    {
                        // Each cell without a previous entry makes its own service call, so the
                        // number of calls grows with the number of new cut/property pairs.
                        bool isOldInfoExisting = AFAMPIMSServiceProxy.IsCutPropertyExisting(AssayBranchName, cutTag, propTag);
                        newInfo.IsChecked = isOldInfoExisting;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the property codes of PimsTable entries that have an assay manager property
        /// instance, keeping duplicates and list order. Unlike the micro cut table setup, no
        /// de-duplication is done. An empty list is returned when the tables or the property list
        /// are null.
        /// </summary>
        private IEnumerable<string> MappedPropertyTags
        {
            get
            {
                List<string> propertyTags = new List<string>();
                if (null != PimsTable && null != PimsTable.PropInfoList)
                {
                    PimsTable.PropInfoList.Where(x => x.AssayManagerPropInstance != null).Select(x => x.PIMSPropertyCode).ToList()
                        .ForEach((tag) =>
                        {
                            propertyTags.Add(tag);
                        });
                }
                return propertyTags;
            }
        }
        /// <summary>
        /// Set yield value
        /// </summary>
        /// <param name="assayName">current calling assay name</param>
        /// <param name="distYield">yield value</param>
        public void SetDistYield(string assayName, string prodName, double[] distYield, int numDist)
        {
            // The values are added to Parameters in the order assayName, prodName, distYield,
            // numDist, and that is the order in which the SetDistYield command receives them.
            IValvariaViewModel previewViewModel = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (null != previewViewModel)
            {
                VALVARIACommandComplexResult result = new VALVARIACommandComplexResult();
                result.Parameters.Add(assayName);
                result.Parameters.Add(prodName);
                result.Parameters.Add(distYield);
                result.Parameters.Add(numDist);
                previewViewModel.RunCommand("SetDistYield", result);
            }
        }

        /// <summary>
        /// Get distillate temperature
        /// </summary>
        /// <param name="assayName">current calling assay name</param>
        /// <param name="disTemp">temperature for each distillate cut</param>        
        public void GetDistTemp(string assayName, string prodName, string feedName, out double[] disTemp, out double wtFlow)
        {
            //first key: assayName + feedName + prodName,  the value is disttemperature array 
            Dictionary<string, double[]> disTempDic = new Dictionary<string, double[]>();
            //the key is assayName + prodName + feedName, the value is Weight
            Dictionary<string, double> wtFlowDic = new Dictionary<string, double>();
            // Both dictionaries start out empty, so the lookups below still work when the preview
            // child is missing or does not answer.
            IValvariaViewModel previewViewModel = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (null != previewViewModel)
            {
                VALVARIACommandComplexResult results = new VALVARIACommandComplexResult();
                previewViewModel.RunCommand("GetDistTempAndFlow", results);
                // The answer is taken only when Results has exactly two entries: first the
                // temperature dictionary, then the flow dictionary.
                if (null != results.Results && results.Results.Count == 2)
                {
                    disTempDic = results.Results[0] as Dictionary<string, double[]>;
                    wtFlowDic = results.Results[1] as Dictionary<string, double>;
                }
            }
            string disTempKey = string.Empty;
            // The temperature key includes feedName only when it is non-empty, while the flow key
            // never includes it. Example: assay A1, feed F and product P give the temperature key
            // "A1FP" and the flow key "A1P"; with no feed, both keys are "A1P".
            if (!string.IsNullOrEmpty(feedName))
            {
                disTempKey = assayName + feedName + prodName;
            }
            else
            {
                disTempKey = assayName + prodName;
            }
            string wtFlowKey = assayName + prodName;
            // A missing key yields a null temperature array and a flow of 0.0 rather than an
            // exception, so callers have to handle the null array.
            if (disTempDic.ContainsKey(disTempKey))
            {
                disTemp = disTempDic[disTempKey];
            }
            else
            {
                disTemp = null;
            }
            if (wtFlowDic.ContainsKey(wtFlowKey))
            {
                wtFlow = wtFlowDic[wtFlowKey];
            }
            else
            {
                wtFlow = 0.0;
            }
        }

        /// <summary>
        /// Update cutting result.
        /// </summary>
        /// <param name="updateassays">only update the assays that changed </param>
        public void UpdateCuttingResult(IEnumerable<IValvariaAssay> updateassays)
        {
            // The updateassays argument is not used; the preview child rebuilds all of its binding
            // data on every call.
            IValvariaViewModel previewViewModel = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (null != previewViewModel)
            {
                previewViewModel.RunCommand("BuildBindingDataPreview", null);
            }
        }

        /// <summary>
        /// Returns the codes of the distillation cuts in list order, keeping duplicates. The list
        /// is empty when there is no crude object or no cut list.
        /// </summary>
        private IEnumerable<string> CutTags
        {
            get
            {
                List<string> tags = new List<string>();
                if (null == CutCrudeObject || CutCrudeObject.CutInfoList == null)
                {
                    return tags;
                }
                CutCrudeObject.CutInfoList.ToList().ForEach(x =>
                    {
                        if (!x.IsNonDistillationCut)
                        {
                            tags.Add(x.PIMSCutCode);
                        }
                    });
                return tags;
            }
        }

        /// <summary>
        /// Wraps each setup of the branch named AssayBranchName in a setup-info object. An entry is
        /// marked as needing a recut when its UI action is Update or the literal "Add", and as not
        /// needing one otherwise. Returns null, not an empty list, when the branch, its cut crudes
        /// or its setup list is missing.
        /// </summary>
        private List<VALVARIAPimsCutCrudesSetupInfo> InitializeRecutList()
        {
            IValvariaPIMSTableAssays branch = ValvariaCase.PIMSTables.PIMSTableAssays.Find(x => x.PIMSTableAssayName == AssayBranchName);
            if (null == branch)
            {
                return null;
            }

            IValvariaCutCrudes cuts = branch.CutCrudes;
            if (null == cuts)
            {
                return null;
            }

            if (null == cuts.SetupList)
            {
                return null;
            }

            List<VALVARIAPimsCutCrudesSetupInfo> recutList = new List<VALVARIAPimsCutCrudesSetupInfo>();
            foreach (IValvariaCutCrudesSetUp setup in cuts.SetupList)
            {
                VALVARIAPimsCutCrudesSetupInfo recutInfo = new VALVARIAPimsCutCrudesSetupInfo(setup);
                string action = setup.GetUiAction();
                // Update is compared against the support constant, while Add is compared against a
                // string literal.
                if (action == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update || action == "Add")
                {
                    PimsRecutHelper.SetRecutNeededAsTrue(recutInfo);
                }
                else
                {
                    PimsRecutHelper.SetRecutNeededAsFalse(recutInfo);
                }

                recutList.Add(recutInfo);
            }
            return recutList;
        }

        public bool IsDuringUpdateAssay { get; set; }

        #region the crude cutting results event subsrcibe and unsubscribe

        /// <summary>
        /// A null aggregator is ignored. This removes the handler added by
        /// RegisterCrudeCuttingResultsEvent.
        /// </summary>
        private void UnregisterCrudeCuttingResultsEvent(Microsoft.Practices.Composite.Events.IEventAggregator eventAggregator )
        {
            if (null == eventAggregator)
            {
                return;
            }
            eventAggregator.GetEvent<VALVARIAExecuteRecutEvent>().Unsubscribe(ExecutRecutEventHandler);
        }

        /// <summary>
        /// A null aggregator is ignored. This subscription should be matched by
        /// UnregisterCrudeCuttingResultsEvent on the same aggregator.
        /// </summary>
        private void RegisterCrudeCuttingResultsEvent(Microsoft.Practices.Composite.Events.IEventAggregator eventAggregator )
        {
            if (null == eventAggregator)
            {
                return;
            }
            eventAggregator.GetEvent<VALVARIAExecuteRecutEvent>().Subscribe(ExecutRecutEventHandler);
        }

        /// <summary>
        /// Runs a recut only for events aimed at this view model's AssayBranchName that carry at
        /// least one assay. The assay value list is handed to the preview child before
        /// ExecuteRecut, so the recut uses the values from this event. Both commands go to the same
        /// child instance, which is looked up once.
        /// </summary>
        private void ExecutRecutEventHandler(VALVARIAExecuteRecutEventEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (e.AssayBranchName != AssayBranchName)
            {
                return;
            }

            // Count() enumerates e.Assays here, and ToList enumerates it again below.
            if (e.Assays == null || e.Assays.Count() == 0)
            {
                return;
            }

            IValvariaViewModel previewViewModel = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (null != previewViewModel)
            {
                VALVARIACommandGeneralResult setValueListResult = new VALVARIACommandGeneralResult();
                setValueListResult.Parameter = e.AssayValueList;
                previewViewModel.RunCommand("SetAssayValueList", setValueListResult);
            }

            if (null != previewViewModel)
            {
                previewViewModel.RunCommand("ExecuteRecut", e.Assays.ToList());
            }
        }

        #endregion

        /// <summary>
        /// Defaults to true: the table is reported as null when the preview child is missing or
        /// does not answer with a bool.
        /// </summary>
        public bool IsPreviewTableNull()
        {
            bool isNull = true;
            IValvariaViewModel previewViewModel = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (null != previewViewModel)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();

                previewViewModel.RunCommand("IsPreviewTableNull", result);

                if (null != result.Result)
                {
                    if ((result.Result as bool?).HasValue)
                    {
                        isNull = (result.Result as bool?).Value;
                    }
                }
            }
            return isNull;
        }

        /// <summary>
        /// Returns null when the preview child is missing or its answer is not a
        /// GridControls.DataTable.
        /// </summary>
        private GridControls.DataTable GetPreviewTableFromPreviewViewModel()
        {
            GridControls.DataTable table = null;
            IValvariaViewModel previewViewModel = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (null != previewViewModel)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();

                previewViewModel.RunCommand("GetPreviewTable", result);

                if (null != result.Result)
                {
                    if (result.Result is GridControls.DataTable)
                    {
                        table = result.Result as GridControls.DataTable;
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsGenerateCuttingResultsEnabled
        {
            get 
            {
                return _isGenerateCuttingResultsEnabled; 
            }
            set
            {
                _isGenerateCuttingResultsEnabled = value;
                OnPropertyChanged("IsGenerateCuttingResultsEnabled");
            }
        }

        public string TitleSaveTemplatePath
        {
            get
            {
                return VALVARIABasicScreensResource.TitleSaveTemplatePath;
            }
        }

        /// <summary>
        /// Resolved from the Unity container on the first read and cached, so later reads return
        /// the same instance.
        /// </summary>
        public IValvariaUnitTable ValvariaUnitTable
        {
            get
            {
                if (null == _valvariaUnitTable)
                {
                    _valvariaUnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                }
                return _valvariaUnitTable;
            }
        }

        /// <summary>
        /// Resolved lazily on the first read and cached in _pureComponentList, in the same way as
        /// ValvariaUnitTable.
        /// </summary>
        public IValvariaComponentList PureComponentList
        {
            get
            {
                if (null == _pureComponentList)
                {
                    _pureComponentList = UnityContainer.Resolve<IValvariaComponentList>();
                }
                return _pureComponentList;
            }

        }

        /// <summary>
        /// Not cached between reads: every get repeats the branch lookup and overwrites
        /// _cutCrudeObject. A method that reads it several times does the lookup each time and can
        /// see null if the parent or the tables change in between.
        /// </summary>
        public IValvariaCutCrudes CutCrudeObject
        {
            get
            {
                _cutCrudeObject = GetCutCrudeObjectOfCurrentBranch();
                return _cutCrudeObject;
            }
        }

        /// <summary>
        /// Returns the CutCrudes of the first PIMS table assay whose name equals Parent.Name, not
        /// AssayBranchName. Returns null when the tables are missing or empty, when Parent is null,
        /// or when no name matches.
        /// </summary>
        private IValvariaCutCrudes GetCutCrudeObjectOfCurrentBranch()
        {
            IValvariaPIMSTables pims = ValvariaCase.PIMSTables;

            if (null == pims)
            {
                return null;
            }

            if (null == pims.PIMSTableAssays || pims.PIMSTableAssays.Count == 0)
            {
                return null;
            }

            foreach (IValvariaPIMSTableAssays pimsAssay in pims.PIMSTableAssays)
            {
                if (null != Parent && string.Equals(pimsAssay.PIMSTableAssayName, Parent.Name))
                {
                    return pimsAssay.CutCrudes;
                }
            }
            return null;
        }

        /// <summary>
        /// Only checks that the PIMS tables exist and hold at least one table assay; no branch name
        /// is compared.
        /// </summary>
        public bool IsCutCrudeObjectOfOtherBranchExist()
        {
            IValvariaPIMSTables pims = ValvariaCase.PIMSTables;

            if (null == pims)
            {
                return false;
            }

            if (null == pims.PIMSTableAssays || pims.PIMSTableAssays.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Find assays based on library source and pims tag.
        /// </summary>
        /// <param name="source">library source</param>
        /// <param name="tag">pims tag</param>
        public List<string> FindAssayByTag(string source, string tag)
        {
            // Dispatches on source. A library UI text searches that library. The current model
            // source collects case assays whose description PIMSTag equals tag and whose name is
            // not empty. The PIMS source text maps crudes of the first mode named tag to assay
            // names through RecutService. Any other source gives an empty list. Null is returned
            // when the case is missing for the current model source or when the library is not
            // found, so callers must handle both null and empty.
            List<string> assayNameList = new List<string>();
            if (VALVARIALibraryConfiguration.IsLibraryUIText(source))
            {
                assayNameList = FindAssayFromLibrary(source,tag);
                return assayNameList;
            }

            if (string.Equals(source, VALVARIAPimsAssayFinder.CurrentModelSource))
            {
                if (ValvariaCase == null)
                {
                    return null;
                }
                foreach (IValvariaAssay assay in ValvariaCase.Assays)
                {
                    if (!String.IsNullOrEmpty(assay.Description.PIMSTag) && string.Equals(assay.Description.PIMSTag, tag)
                        && !string.IsNullOrEmpty(assay.Name))
                    {
                        assayNameList.Add(assay.Name);
                    }
                }
                return assayNameList;
            }

            if (string.Equals(source, VALVARIABasicScreensResource.TextPIMSSource))
            {
                string crudeName = tag;
                string assayName = string.Empty;
                // Only the first mode's crudes are searched, and a crude name that appears more
                // than once can add several entries.
                if (null != PimsStructure && null != PimsStructure.Modes && PimsStructure.Modes.Count > 0 && PimsStructure.Modes[0].Crudes != null)
                {
                    foreach (VALVARIACrude crude in PimsStructure.Modes[0].Crudes)
                    {
                        if (string.Equals(crude.Name, crudeName))
                        {
                            assayName = RecutService.GetAssayNameFromCrude(crudeName, crude);
                            if (!string.IsNullOrEmpty(assayName))
                            {
                                assayNameList.Add(assayName);
                            }
                        }
                    }
                }
                return assayNameList;
            }

            return assayNameList;
        }

        /// <summary>
        /// Converts the UI text to a library name and then to the engine library object, returning
        /// null when no library is found. Otherwise it returns the non-empty names of the assay
        /// descriptions that match the PIMS code, or an empty list when the lookup yields nothing.
        /// </summary>
        private List<string> FindAssayFromLibrary(string Libsource, string tag)
        {
            var LibManager = _container.Resolve<IValvariaAssayLibraryManager>();

            string libraryName = VALVARIALibraryConfiguration.GetLibraryNameByUIText(Libsource);

            IValvariaAssayLibrary eLibrary = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(LibManager,
                libraryName);

            if (null == eLibrary)
            {
                return null;
            }

            List<string> assayNameList = new List<string>();

            var assays = VALVARIAUtility.GetLibraryAssaysByPimsCode(eLibrary, tag);

            if (null != assays)
            {
                foreach (IValvariaAssayDescription desc in assays)
                {
                    if (!String.IsNullOrEmpty(desc.Name))
                    {
                        assayNameList.Add(desc.Name);
                    }
                }
            }

            return assayNameList;
        }
    }
}
