/*
 * Runs crude recut calculations for a set of assays and fills the preview grid and the cut-crude
 * result list with old value, new value and percentage difference for each checked property and
 * cut. Calculate() picks the assays, and Calculate(List) opens a progress window and starts the
 * view model's CalculateInWorkThread on a worker thread. That thread initializes the result list
 * on the first run, then takes one of two paths: a sharp-separation recut, which handles one assay
 * in-process or several in parallel external worker processes whose output is imported, or a
 * short-cut distillation calculation. Most state lives on the ViewModel property, and the progress
 * window helper is shared across threads for progress, stop signals and closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Infragistics.Windows.Editors.Events;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using PSCAssayContract;


namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIARecutPreviewUpdateOnePIMSTableService : IValvariaRecutPreviewUpdatePIMSTableService
    {
        /// <summary>
        /// Every method dereferences ViewModel and most resolve services from UnityContainer, so
        /// both must be set before any call; EventAggregator is not read in this class.
        /// </summary>
        public VALVARIAReCutPreviewViewModel ViewModel { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// A new getter is built on every access, so each use inside the loops reads the
        /// ValvariaCase and CutCrudeObject current at that moment; no getter instance is kept
        /// between calls.
        /// </summary>
        private VALVARIAReCutPropertyValueGetter RecutPropertyValueGetter { get { return new VALVARIAReCutPropertyValueGetter(this.UnityContainer, this.ViewModel.ValvariaCase, this.ViewModel.CutCrudeObject); } }

        #region IValvariaRecutPreviewServices

        /// <summary>
        /// Resets the grid state first, so the UI shows no table, no status note and a collapsed
        /// crude-cutting grid while the new table is built; the table itself comes from the view
        /// model's BuildBindingDataPreview.
        /// </summary>
        public void BuildBindingDataPreviewAndSetTable()
        {
            this.ViewModel.Table = null;
            this.ViewModel.CrudeCuttingResultsStatusNote = string.Empty;
            this.ViewModel.CrudeCuttingResultsGridVisibility = System.Windows.Visibility.Collapsed;
            this.ViewModel.Table = ViewModel.BuildBindingDataPreview();
        }

        /// <summary>
        /// Builds the preview table in a fixed order: the recalculation and the cleared
        /// RawDataPreview come first, records are built and yields normalized before the table is
        /// bound to them, and masks, highlight colors, tooltips and formula shading run last
        /// because they work on the bound table. The deactivate-recut-list event is published only
        /// once the table is ready.
        /// </summary>
        public BelneLia.TorroRex.GridControls.DataTable BuildBindingDataPreview()
        {
            this.ViewModel.Calculate();
            this.ViewModel.RawDataPreview.Clear();
            var assays = this.ViewModel.GetUpdateAndAddAssays();
            // Columns and records are both derived from the same assays list, so fields and
            // records describe the same set of assays.
            var table = new BelneLia.TorroRex.GridControls.Bindings.BindingDataTable(this.ViewModel.CreateBindingFieldsForPreview(assays));
            this.ViewModel.BuildPreviewDataRecords(assays);
            this.ViewModel.NormalizeYieldByLossFraction();
            table.ItemsSource = this.ViewModel.RawDataPreview.DataRecords;
            this.ViewModel.SetMaskForCrudeCuttingResults(table);
            this.ViewModel.SetYellowBackgroudForBigDifference(table);
            this.ViewModel.SetTooltip(table);
            this.ViewModel.SetGrayBackgroundForFormulaCells(table);
            this.ViewModel.PublishDeactiveRecutListEvent();
            return table;
        }

        /// <summary>
        /// Runs short-cut distillation for each sample-ready assay across every tower of the
        /// cut-crude object, then copies each checked property and cut result into the result list
        /// and the assay value. When there is no result list it returns right after clearing the
        /// product-distribution collections. dict is created once per assay and passed to every
        /// tower's calculation, so it collects values from all towers before
        /// ReCutPropertyAdjustment reads it, while powerDictionary and bp are cleared per tower.
        /// </summary>
        public void ShortCutDistillationForAMInWorkThreadFromOOMF_MultiTower(IEnumerable<IValvariaAssay> assays)
        {
            this.ViewModel.ProdDistTemp.Clear();
            this.ViewModel.ProdDistYield.Clear();
            this.ViewModel.ProdFlow.Clear();
            this.ViewModel.ProdDistNum.Clear();

            IValvariaComponentList componentlist = UnityContainer.Resolve<IValvariaComponentList>();
            int numberOfProperties = ViewModel.MappedPropertyTags.Count();

            IValvariaCalculateAssay valvariaCalculateAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();
            var recutResult = this.ViewModel.CutCrudeObject.ResultList;

            if (recutResult == null)
            {
                return;
            }
            // NoTower stays 0 when there is no tower list; the tower loop is then skipped and only
            // the property copy below runs for the assay.
            int NoTower = 0;
            if (this.ViewModel.CutCrudeObject != null && this.ViewModel.CutCrudeObject.TowerList != null && this.ViewModel.CutCrudeObject.TowerList.Towers.Count() > 0)
            {
                NoTower = this.ViewModel.CutCrudeObject.TowerList.Towers.Count();
            }
            ArrayList bp = new ArrayList();
            ArrayList tbp = new ArrayList();
            Dictionary<string, double[]> powerDictionary = new Dictionary<string, double[]>();

            int NoAssays = assays.Count();
            // assayCounter equals ix, and progress is reported one higher, so the third assay
            // reports step 3.
            int assayCounter = -1;
            for (int ix = 0; ix < NoAssays; ix++)
            {
                tbp.Clear();
                powerDictionary.Clear();

                // Call SCD for Each Assay.
                assayCounter++;
                IValvariaAssay assay = assays.ElementAt(ix);
                VALVARIAReCutAssayValue assayvalue = this.ViewModel.AssayValueList.CreateAssayValue(assay);
                Dictionary<string, double[]> dict = new Dictionary<string, double[]>();

                string name = assay.Name;
                string engineassaytag = this.ViewModel.FindAssayTagByAssayName(assay.Name);
                VALVARIAProgressWindowHelp.RefreshProgress(name, assayCounter + 1);

                // Assays with no description, or not in SampleReady status, are skipped entirely
                // and get no recut values.
                if (assay.Description != null && assay.Description.Status == ValvariaAssayStatus.SampleReady)
                {
                    // Get Properties
                    IValvariaPropertiesForCutsTable curvetable = assay.CreatePropertiesForCutsTable("ReCutTable");

                    string[] AllProdcutTag = this.ViewModel.GetAllProdcutTag();

                    for (int towerIndex = 0; towerIndex < NoTower; towerIndex++)
                    {
                        if (bp.Count != 0) { bp.Clear(); }
                        if (powerDictionary.Count != 0) { powerDictionary.Clear(); }
                        IValvariaCutCrudesTower tower = this.ViewModel.CutCrudeObject.TowerList.Towers.ElementAt(towerIndex);
                        List<string> singularCuts = new List<string>();
                        List<string> hypoCuts = new List<string>();
                        List<string> lightInitialPointCuts = new List<string>();
                        List<string> pureCuts = new List<string>();
                        List<string> lossCuts = new List<string>();
                        List<string> swingcut = new List<string>();
                        // Cuts are sorted by type, and names are deduplicated within each list.
                        // Singular cuts are split further into pure-component cuts (pureCuts)
                        // and the rest (hypoCuts).
                        foreach (IValvariaCutCrudesTowerCut cc in tower.CutList.Cuts)
                        {
                            VALVARIACutCrudesTowerCutType ccType = VALVARIAReCutFractionationViewModel.GetCalculationCutType(cc.Type);
                            if (ccType == VALVARIACutCrudesTowerCutType.LightInitialPoint)
                            {
                                if (!lightInitialPointCuts.Contains(cc.Name))
                                    lightInitialPointCuts.Add(cc.Name);
                            }
                            if (ccType == VALVARIACutCrudesTowerCutType.SingularCut)
                            {
                                if (!singularCuts.Contains(cc.Name))
                                {
                                    singularCuts.Add(cc.Name);
                                    if (this.ViewModel.PureComponentTags.Contains(cc.Name))
                                        pureCuts.Add(cc.Name);
                                    else
                                    {
                                        hypoCuts.Add(cc.Name);
                                    }
                                }
                            }
                            if (ccType == VALVARIACutCrudesTowerCutType.SwingCut)
                            {
                                if (!swingcut.Contains(cc.Name))
                                {
                                    swingcut.Add(cc.Name);
                                }
                            } 
                            if (ccType == VALVARIACutCrudesTowerCutType.LossCut)
                            {
                                if (!lossCuts.Contains(cc.Name))
                                {
                                    lossCuts.Add(cc.Name);
                                }
                            }
                        }
                        // A tower without any singular cut is not calculated at all.
                        if (singularCuts.Count() != 0)
                        {
                            bool swmode = false;
                            // Any swing cut switches the tower to swing mode, which runs the
                            // calculation several times with swing cuts moved up or down.
                            if (swingcut.Count() > 0)
                            {
                                swmode = true;
                            }
                            if (swmode)
                            {
                                // Cut temperatures are saved before any swing and restored with
                                // SCDSimulation_SetCutCrudeObjectCutTemp after each run, so every
                                // corner case starts from the same temperatures.
                                Dictionary<string, double> SCDSimulation_storeCutTempUp = new Dictionary<string, double>();
                                Dictionary<string, double> SCDSimulation_storeCutTempDown = new Dictionary<string, double>();
                                ViewModel.SCDSimulation_GetCutCrudeObjectCutTemp(SCDSimulation_storeCutTempUp, SCDSimulation_storeCutTempDown);

                                /* Corner (0,0) Case */
                                for (int j = 0; j < swingcut.Count(); j++)
                                {
                                    string swingcut_name = swingcut[j];
                                    ViewModel.SCDSimulation_SwingUpDown(swingcut_name, "UP");
                                }

                                // The all-UP run writes into curvetable and is then copied into a
                                // separate table, which serves as the previous corner for the
                                // first swing-cut comparison.
                                this.ViewModel.SCDwithHeartCut_OOMF_MultiTower(assay, singularCuts, lightInitialPointCuts, hypoCuts, pureCuts, lossCuts, AllProdcutTag, componentlist, curvetable, valvariaCalculateAssay, dict, powerDictionary, bp);
                                IValvariaPropertiesForCutsTable curvetableswingcut1 = assay.CreatePropertiesForCutsTable("ReCutTableSwingPrevious");
                                curvetableswingcut1.MergeAndOverwrite(curvetable);
                                ViewModel.SCDSimulation_SetCutCrudeObjectCutTemp(SCDSimulation_storeCutTempUp, SCDSimulation_storeCutTempDown);

                                /* Corner (1,0) Case */
                                List<string> SwingCutCompleted = new List<string>();
                                // Swing cuts are lowered one more per step, from the last to the
                                // first, and each step is compared with the one before it. With
                                // swing cuts [A, B]: the first step runs B DOWN and A UP; the
                                // second runs A DOWN and, since B is completed, B DOWN, so at the
                                // end every swing cut is down.
                                for (int j = swingcut.Count() -1; j >= 0; j--)
                                {
                                    string swingcut_name = swingcut[j];

                                    // Swing down this 
                                    ViewModel.SCDSimulation_SwingUpDown(swingcut_name, "DOWN");

                                    // Swing up all other 
                                    for (int jv = 0; jv < swingcut.Count(); jv++)
                                    {
                                        if (jv != j)
                                        {
                                            if (SwingCutCompleted.Contains(swingcut[jv]))
                                                ViewModel.SCDSimulation_SwingUpDown(swingcut[jv], "DOWN");
                                            else
                                                ViewModel.SCDSimulation_SwingUpDown(swingcut[jv], "UP");
                                        }
                                    }
                                    if (!SwingCutCompleted.Contains(swingcut_name))
                                    SwingCutCompleted.Add(swingcut_name);

                                    // Recalculation
                                    IValvariaPropertiesForCutsTable curvetableswingcut2 = assay.CreatePropertiesForCutsTable("ReCutTableSwingDown");
                                    // Each step's result goes into its own table so it can be
                                    // compared with the previous step's table.
                                    this.ViewModel.SCDwithHeartCut_OOMF_MultiTower(assay, singularCuts, lightInitialPointCuts, hypoCuts, pureCuts, lossCuts, AllProdcutTag, componentlist, curvetableswingcut2, valvariaCalculateAssay, dict, powerDictionary, bp);
                                    ViewModel.SCDSimulation_SetCutCrudeObjectCutTemp(SCDSimulation_storeCutTempUp, SCDSimulation_storeCutTempDown);

                                    // The swing-cut property is derived from the base table, this
                                    // step's table and the previous step's table; afterwards this
                                    // step's values become the previous table for the next
                                    // iteration and this step's table is emptied.
                                    ViewModel.SCDSimulation_CalcSwingCutProperty(swingcut_name, tower, curvetable, curvetableswingcut2, curvetableswingcut1);
                                    curvetableswingcut1.Reset();
                                    curvetableswingcut1.MergeAndOverwrite(curvetableswingcut2);
                                    curvetableswingcut2.Reset();
                                }
                            }
                            else
                            {
                                 // Without swing cuts a single run writes straight into
                                 // curvetable.
                                 this.ViewModel.SCDwithHeartCut_OOMF_MultiTower(assay, singularCuts, lightInitialPointCuts, hypoCuts, pureCuts, lossCuts, AllProdcutTag, componentlist, curvetable, valvariaCalculateAssay, dict, powerDictionary, bp);
                            }
                            
                        }
                    }


                    // Modified property value for multi-tower
                    string bn = VALVARIACutCrudesExtensions.GetAssayBranchName(this.ViewModel.CutCrudeObject, this.ViewModel.ValvariaCase);
                    // Runs only after all towers, so dict holds every tower's values when the
                    // adjustment is made.
                    assay.ReCutPropertyAdjustment(curvetable, bn, dict);

                    foreach (string propertytag in this.ViewModel.MappedPropertyTags)
                    {
                        string propertyName = null;
                        VALVARIAPropertyInstanceInformation prop = null;
                        string propertyUnit = null;
                        IValvariaPropertyInstance curveprop = null;
                        IValvariaUnitValue uv = null;
                        prop = ViewModel.GetPropertyInstanceInformation(propertytag);
                        propertyName = prop.PropertyName;
                        propertyUnit = prop.PropertyUnit;
                        // Composition properties are matched only by their parameter value, while
                        // all other properties are matched by method, parameter unit and parameter
                        // value.
                        if(string.Equals(propertyName,"VolumeComposition") || string.Equals(propertyName,"MassComposition")|| string.Equals(propertyName,"MoleComposition"))
                        {
                            curveprop = this.ViewModel.FindExistingPropertyInstance(curvetable, propertyName, prop.ParameterValue, null, null, null);
                        }
                        else
                        {
                            curveprop = this.ViewModel.FindExistingPropertyInstance(curvetable, propertyName, null, prop.Method, prop.ParameterUnit, prop.ParameterValue);
                        }
                            

                        // A property missing from curvetable is created there and filled from the
                        // case's matching property instance, so the value lookups below have an
                        // instance to read.
                        if (curveprop == null)
                        {
                            curveprop = curvetable.Properties.CreatePropertyInstance(propertyName);
                            IValvariaPropertyInstance sourceProp = ReCutUtilities.GetPropertyInstance(ViewModel.ValvariaCase, ViewModel.ValvariaUnitTable, prop);
                            ReCutUtilities.CopyPropertyInstance(ViewModel.ValvariaUnitTable, sourceProp, curveprop);
                        }
                        // uv stays null when the property has no unit dimension or the mapped unit
                        // is the empty string, and GetNewCutPropertyValue then receives null for
                        // the unit.
                        if (curveprop.Property.UnitDimensionName != null&&!string.Equals(propertyUnit, ""))
                        {
                            uv = ViewModel.ValvariaUnitTable.FindDimension(curveprop.Property.UnitDimensionName).FindValue(propertyUnit);
                        }
                        foreach (string cutname in this.ViewModel.CutTags)
                        {

                            // Cuts not checked for this property, or without a result entry, are
                            // skipped and get no recut value.
                            if (!this.RecutPropertyValueGetter.IsCutPropertyChecked(cutname, propertytag)) continue;
                            var result = recutResult.Find(propertytag, cutname);
                            if (result == null) continue;
                            IValvariaCutDescription curvecutdescription = ViewModel.CheckCut(curvetable, cutname, Double.NaN, Double.NaN,null);
                            Mode mode = AFAMPIMSServiceProxy.GetModeByBranchName(ViewModel.AssayBranchName);
                            string cutassaytag = this.ViewModel.FindAssayTagByAssayName(assay.Name);
                            double? oldValue = this.RecutPropertyValueGetter.GetCutPropertyValue(mode, cutassaytag, cutname, propertytag);
                            double? newValue = this.ViewModel.GetNewCutPropertyValue(assay, curvetable, cutname, propertytag, curvecutdescription, curveprop, uv);
                            // The difference is taken from engine values before they are converted
                            // for the UI; Diff scales it by 100, so a diff of 0.05 gives 5, and a
                            // null diff stays null.
                            double? diff = this.RecutPropertyValueGetter.GetDiff(oldValue, newValue);
                            var Diff = diff * 100;
                            if (oldValue != null)
                            {
                                oldValue = VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine(oldValue.Value);
                            }
                            if (newValue != null)
                            {
                                newValue = VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine(newValue.Value);
                            }
                            // The result value is looked up by the assay's engine tag; when none
                            // exists the result list is left unchanged, but AddRecutValue still
                            // records the new value.
                            BelneLia.TorroRex.Infrastructure.IValvariaCutCrudesResultValue value = result.ValueList.Find(engineassaytag);
                            if (value != null)
                            {
                                value.OldValue = oldValue;
                                value.NewValue = newValue;
                                value.Diff = Diff;
                            }

                            this.ViewModel.AddRecutValue(assayvalue, propertytag, cutname, newValue);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Fills old, new and difference values without running a calculation here: the new value
        /// is read from the assay through the getter and the old value from the PIMS mode of the
        /// assay branch. Unlike the short-cut distillation path, values are stored without UI
        /// conversion.
        /// </summary>
        public void CalculateOneAssayInWorkThead(List<IValvariaAssay> assays)
        {
            Mode mode = AFAMPIMSServiceProxy.GetModeByBranchName(ViewModel.AssayBranchName);
            var recutResult = this.ViewModel.CutCrudeObject.ResultList;
            foreach (string propertytag in this.ViewModel.MappedPropertyTags)
            {
                foreach (var cutname in this.ViewModel.CutTags)
                {
                    if (!this.ViewModel.GetCutPropertyIsChecked(cutname, propertytag)) continue;
                    var result = recutResult.Find(propertytag, cutname);
                    if (result == null) continue;
                    foreach (IValvariaAssay assay in assays)
                    {
                        // Progress uses the assay's zero-based position found by IndexOf, so the
                        // first assay reports step 0 and a duplicate reports its first position.
                        VALVARIAProgressWindowHelp.RefreshProgress(assay.Name, assays.ToList().IndexOf(assay));
                        string engineassaytag = this.ViewModel.FindAssayTagByAssayName(assay.Name);
                        double? oldValue = this.RecutPropertyValueGetter.GetCutPropertyValue(mode, engineassaytag, cutname, propertytag);
                        double? newValue = this.RecutPropertyValueGetter.GetCutPropertyValue(assay, cutname, propertytag);
                        double? diff = this.RecutPropertyValueGetter.GetDiff(oldValue, newValue);
                        var Diff = diff * 100;
                        IValvariaCutCrudesResultValue value = result.ValueList.Find(engineassaytag);
                        if (value != null)
                        {
                            value.OldValue = oldValue;
                            value.NewValue = newValue;
                            value.Diff = Diff;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the assays into groups keyed by an index, using the processor count as the
        /// degree, exports each group's input to the temp folder, runs the groups in parallel
        /// through the view model's RecutInParallel, and imports results only for assays whose
        /// groups were not stopped.
        /// </summary>
        public void CalculateMutipleAssaysInWorkThread(List<IValvariaAssay> assays)
        {
            var mapper = UnityContainer.Resolve<IValvariaOptions>();
            Mode assaymode = AFAMPIMSServiceProxy.GetModeByBranchName(ViewModel.AssayBranchName);
            var options = new ParallelOptions();
            options.MaxDegreeOfParallelism = Environment.ProcessorCount;
            Dictionary<int, List<IValvariaAssay>> assayListDic = new Dictionary<int, List<IValvariaAssay>>();
            int degree = options.MaxDegreeOfParallelism;

            VALVARIAUtility.AssignAssayToProcess(assays, degree, assayListDic);

            string temppath =mapper.TempPath;
        
            // The folder must exist before ExportAssayByProcess writes the group files into it.
            if (!System.IO.Directory.Exists(temppath))
            {
                System.IO.Directory.CreateDirectory(temppath);
            }

            //Save config files to temp dir
            ViewModel.ExportAssayByProcess(assayListDic, temppath);

            int progress = 0;
            List<int> stopIndexList = new List<int>();
            List<int> completedIndexList = new List<int>();
            var stopTokenSource = VALVARIAProgressWindowHelp.GetStopSource();
            // The stop source is optional; without it the options keep their default token and the
            // loop cannot be canceled.
            if (stopTokenSource != null)
            {
                CancellationToken cancelToken = stopTokenSource.Token;
                options.CancellationToken = stopTokenSource.Token;
            }

            try
            {
                Parallel.ForEach(assayListDic, options, (indexkvp, state) =>
                {
                    this.ViewModel.RecutInParallel(indexkvp.Value);
                    // Cancellation is checked only after the group's run returns, so a stop
                    // request marks this group stopped even when its run finished, and its assays
                    // are then not imported.
                    if (options.CancellationToken.IsCancellationRequested)
                    {
                        state.Stop();
                        // stopIndexList is a plain List, so writes from parallel bodies take a lock.
                        lock (stopIndexList)
                        {
                            stopIndexList.Add(indexkvp.Key);
                        }
                        return;
                    }

                    // completedIndexList is guarded by the same lock object as stopIndexList, so
                    // both lists share one lock.
                    lock (stopIndexList)
                    {
                        completedIndexList.Add(indexkvp.Key);
                    }

                    foreach (var assay in indexkvp.Value)
                    {
                        // Interlocked keeps the shared counter exact across threads; progress
                        // advances by one for each assay of a completed group.
                        int mprogress = Interlocked.Increment(ref progress);
                        VALVARIAProgressWindowHelp.RefreshProgress(assay.Name, mprogress);
                    }
                });
            }
            catch (OperationCanceledException)
            {
                // Parallel.ForEach throws OperationCanceledException once the token is canceled;
                // any group in neither list is then treated as stopped. This runs after the loop
                // has ended, so no lock is taken.
                foreach (var key in assayListDic.Keys)
                {
                    if (!completedIndexList.Contains(key) && !stopIndexList.Contains(key))
                    {
                        stopIndexList.Add(key);
                    }
                }
            }

            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIAPimsWrapperResource.TextPrepareData, progress);

            // ToList copies the list, so removing the stopped groups' assays leaves the caller's
            // list unchanged.
            List<IValvariaAssay> availbleassays = assays.ToList();
            foreach (var index in stopIndexList)
            {
                assayListDic[index].ForEach(a =>
                {
                    availbleassays.Remove(a);
                });
            }

            // Only assays from groups that completed are imported from the temp folder.
            this.ViewModel.ImportRecutData(availbleassays, assaymode, temppath);
        }

        /// <summary>
        /// Runs the recut for one group of assays in an external VALVARIATaskWorker process and
        /// blocks until the process exits or the progress window's stop event is set. The first
        /// assay supplies the names of the .valvaria and XML files on the command line.
        /// </summary>
        public void RecutInParallel(List<IValvariaAssay> assays)
        {
            var mapper = UnityContainer.Resolve<IValvariaOptions>();
            string temppath =mapper.TempPath;

            if (!System.IO.Directory.Exists(temppath))
            {
                System.IO.Directory.CreateDirectory(temppath);
            }

            // An empty group returns after the temp folder is ensured, and no process is started.
            if (assays.Count() <= 0) return;
            IValvariaAssay AmAssay = assays.First();
            if (AmAssay == null ) return;

            string assayname = AmAssay.Name;
            // temppath is joined by plain concatenation, so it needs a trailing separator for the
            // file to land inside the folder.
            string fname = temppath + AmAssay.uuid.ToString() +"_"+ ViewModel.AssayBranchName + ".valvaria";
            IValvariaDocument document = UnityContainer.Resolve<IValvariaDocument>();
            // In ForBlend run mode, a first assay with an invalid fluid package stops the whole
            // group from being recut.
            if (mapper.RunMode == VALVARIARunMode.ForBlend && !AmAssay.RefsysFluidPkg.IsValid)
            {
                return;
            }
            List<string> names = new List<string>();
            
            foreach(var a in assays)
            {
                names.Add(a.Name);
            }

            // Arguments, each in quotes, are the .valvaria file, the assay name, the XML file and
            // the current PIMS branch; only the assay name goes through EscapeArgument.
            string args = "/recut \"" + fname + "\" \"" + EscapeArgument(assayname) + "\" \"" + temppath+ AmAssay.uuid.ToString() + ".xml\" \"" + mapper.CurrentPimsBranch + "\"";

            //Add correction for refersys to change curstomized database path begin
            String asmPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);

            args = args + " /a " + "\"" + asmPath + "\"";
            //Add correction for refersys to change curstomized database path end
            if(!string.IsNullOrEmpty(mapper.DownloadWorkerStartArg))
            {
                args = args + " /l " + mapper.DownloadWorkerStartArg;
            }
            else
            {
                args = args + " /l RunInRefsys";
            }
            // The worker executable is looked up next to the assembly that holds
            // VALVARIAReCutViewModel, not next to the entry assembly.
            FileInfo fi = new FileInfo(Assembly.GetAssembly(typeof(VALVARIAReCutViewModel)).Location);

            var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fi.Directory + @"\VALVARIATaskWorker.exe", args));
            // ownsHandle is false, so the wait handle does not close the process handle, which
            // stays owned by the Process object.
            var safeProcHandle = new Microsoft.Win32.SafeHandles.SafeWaitHandle(p.Handle,false);
            var processWaitHandle = new System.Threading.ManualResetEvent(false);
            // Giving the event the process handle makes it signal when the process exits, so
            // WaitAny can wait on the process and the stop event together.
            processWaitHandle.SafeWaitHandle = safeProcHandle;
            
            var stopEvent = VALVARIAProgressWindowHelp.GetStopEvent();

            // WaitAny returns the index of the signaled handle: 0 means the worker exited and 1
            // means a stop was requested, and only in that case is a still-running worker killed.
            if(WaitHandle.WaitAny(new WaitHandle[] { processWaitHandle, stopEvent }) == 1)
            {
                if(!p.HasExited)
                {
                    p.Kill();
                }
            }
        }

        /// <summary>
        /// Escapes a value for use inside a double-quoted Windows command-line argument:
        /// backslashes stay literal unless they precede a quote or the end, and a quote gets one
        /// extra escaping backslash. For example a, backslash, quote, b becomes a, three
        /// backslashes, quote, b (1 times 2 plus 1). Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            var builder = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    builder.Append('\\', backslashes);
                }
                builder.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they do not escape the closing quote the caller
            // appends, so a value ending in one backslash ends in two.
            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }

        /// <summary>
        /// Worker-thread body: it stops with the progress window closed when crude codes cannot be
        /// obtained, initializes the result list once, picks the calculation path, and finishes
        /// with loss fractions and balance values before closing the progress window.
        /// </summary>
        public void CalculateInWorkThread(List<IValvariaAssay> assays)
        {
            // Null or empty input returns without closing the progress window.
            if (assays == null || assays.Count == 0) return;

            #region Get Crude code for recut.
            var names = ViewModel.GetCrudeCodes(ViewModel.GetUpdateAndAddAssays());
            if (names == null)
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                return;
            }
            
            // HasBeenRecut makes the result list initialization with all mapped property tags, cut
            // tags and initial crude codes run once; later runs reuse that list.
            if (!ViewModel.HasBeenRecut)
            {
                var initializeCodes = ViewModel.GetInitializeCrudeCodes();
                if (initializeCodes == null)
                {
                    VALVARIAProgressWindowHelp.CloseProgressWindow();
                    return;
                }
                ViewModel.CutCrudeObject.ResultList.Intialize(ViewModel.MappedPropertyTags, ViewModel.CutTags, initializeCodes);
                ViewModel.HasBeenRecut = true;
            }
            #endregion Get Crude code for recut.
            ViewModel.UpdateResultList();
            ViewModel.SetDescription();
            // recutmode defaults to true and is replaced only when the parent command returns a
            // bool; true takes the sharp-separation recut path and false the short-cut
            // distillation calculation.
            var recutmode = true;
            if (ViewModel.Parent != null)
            {
                VALVARIACommandGeneralResult commandresult = new VALVARIACommandGeneralResult();
                ViewModel.Parent.RunCommand("GetValvariaTemplateIsSharpSeparation", commandresult);
                if (commandresult.Result != null)
                {
                    if ((commandresult.Result as bool?).HasValue)
                    {
                        recutmode = (commandresult.Result as bool?).Value;
                    }
                }
            }

            if (recutmode)
            {
                // One assay goes through the view model's single-assay method, several assays
                // through its multi-assay method.
                if (assays.Count == 1)
                {
                    ViewModel.CalculateOneAssayInWorkThead(assays);
                }
                else
                {
                    ViewModel.CalculateMutipleAssaysInWorkThread(assays);
                }
            }
            else
            {
                if (assays.Count == 1)
                {
                    ViewModel.SCDCalculationOneAssayInWorkThread(assays);
                }
                else
                {
                    ViewModel.SCDCalculationOneAssayInWorkThread(assays);
                }
            }
            // Loss fractions and balance values for loss cuts are set after either path, so they
            // see the values just written.
            ViewModel.SetLossFractions();

            ViewModel.SetBalValuesForLossCuts();
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressWindow_PreviewFinished,
                assays.Count());
            // The half-second pause leaves the finished message visible before the window closes.
            System.Threading.Thread.Sleep(500);
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }
        #endregion

        #region IValvariaPimsUpdateSevices

        /// <summary>
        /// Starts a calculation from the UI thread: it clears the parent's property-changed tags,
        /// sets up the progress window with one step per assay, starts the view model's
        /// CalculateInWorkThread on a worker thread with the list as argument, and then shows the
        /// window. Null or empty input does nothing.
        /// </summary>
        public void Calculate(List<IValvariaAssay> assays)
        {
            if (assays == null || assays.Count <= 0)
            {
                return;
            }

            if (ViewModel.Parent != null)
            {
                ViewModel.Parent.RunCommand("ClearPropertyChangedTags", null);
            }

            string runningText = VALVARIABasicScreensResource.ProgressWindow_PreviewPromptText;
            VALVARIAProgressWindowHelp.Initialize(null);
            // The prompt is formatted with the name of the parent's parent, or with an empty
            // string when there is no parent.
            VALVARIAProgressWindowHelp.InitializeProgressWindow(
                string.Format(runningText, ViewModel.Parent != null ? ViewModel.Parent.Parent.Name : string.Empty),
                assays.Count());
            VALVARIAProgressWindowHelp.StartWorkThread(new ParameterizedThreadStart(ViewModel.CalculateInWorkThread), assays);
            VALVARIAProgressWindowHelp.ShowProgressWindow();
        }

        /// <summary>
        /// Thread entry point that takes the list as object; anything other than a
        /// List&lt;IValvariaAssay&gt; is ignored without closing the progress window, while an
        /// empty list closes it.
        /// </summary>
        public void CalculateInWorkThread(object args)
        {
            if (!(args is List<IValvariaAssay>)) return;
            IEnumerable<IValvariaAssay> assays = args as List<IValvariaAssay>;
            if (assays == null || assays.Count() == 0)
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                return;
            }

            var hashTableAssays = assays as List<IValvariaAssay>;
            ViewModel.CalculateInWorkThread(hashTableAssays);
        }

        /// <summary>
        /// Chooses which assays to calculate: every update and add assay before the first recut,
        /// and afterwards only assays whose recut entry is flagged for the current mode and whose
        /// setup action is Update or Add.
        /// </summary>
        public void Calculate()
        {
            var assays = ViewModel.GetUpdateAndAddAssays();
            // Recut crudes are recalculated even when a crude returns to a previous value
            List<IValvariaAssay> changedassays = new List<IValvariaAssay>();
            if (ViewModel.RecutList != null)
            {
                foreach (VALVARIAPimsCutCrudesSetupInfo recutsetup in ViewModel.RecutList)
                {
                    if ((ViewModel.IsSharpSeparation() && recutsetup.IsSharpseperationRecutNeeded) ||
                        (!ViewModel.IsSharpSeparation() && recutsetup.IsDistillationRecutNeeded))
                    {
                        string crude = recutsetup.SetupInfo.PIMSCrudeCode;

                        if (ViewModel.IsSharpSeparation())
                        {
                            recutsetup.ResultType = ResultTypeOfSetupInfo.SharpSeperation;
                        }
                        else
                        {
                            recutsetup.ResultType = ResultTypeOfSetupInfo.SCD;
                        }

                        // The matching setup is found in the cut-crude object by PIMS crude code,
                        // and its crude name is copied onto the recut entry before the assay is
                        // collected.
                        var recutsetups = ViewModel.CutCrudeObject.SetupList.Find(x => string.Equals(x.PIMSCrudeCode, crude));
                        // The Update action is compared through its constant, while Add is
                        // compared with a literal string.
                        if (string.Equals(recutsetups.GetUiAction(), VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update) || string.Equals(recutsetups.GetUiAction(), "Add"))
                        {
                            recutsetup.SetupInfo.PIMSCrudeName = recutsetups.PIMSCrudeName;
                            changedassays.Add(recutsetup.GetCorrespondingAssay(ViewModel.ValvariaCase));
                        }
                    }
                }
            }

            // Before the first recut the full update and add list is calculated; after it, only
            // the changed assays.
            if (!ViewModel.HasBeenRecut)
            {
                ViewModel.Calculate(assays);
            }
            else
            {
                ViewModel.Calculate(changedassays);
            }

            // After a run, the flag for the current mode is cleared and the flag for the other
            // mode is set, so that switching modes forces a recut. A null RecutList is skipped.
            if (ViewModel.RecutList != null)
            foreach (VALVARIAPimsCutCrudesSetupInfo recutsetup in ViewModel.RecutList)
            {
                if (ViewModel.IsSharpSeparation())
                {
                    recutsetup.IsSharpseperationRecutNeeded = false;
                    recutsetup.IsDistillationRecutNeeded = true;
                }
                else
                {
                    recutsetup.IsDistillationRecutNeeded = false;
                    recutsetup.IsSharpseperationRecutNeeded = true;
                }
            }
        }
        #endregion
    }
}
