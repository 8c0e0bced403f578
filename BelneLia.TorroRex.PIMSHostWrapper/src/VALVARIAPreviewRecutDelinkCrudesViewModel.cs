/*
 * Computes a recut preview and writes old, new and difference values into the cut-crude result
 * list, one cell per mapped property tag, cut tag and assay tag. Calculate() picks the assays to
 * recut and hands them to the ViewModel's Calculate and CalculateInWorkThread methods. The work
 * then takes one of three paths: read values from a single assay, recut groups of assays in
 * parallel worker processes, or run a tower-by-tower short-cut distillation. Every method reads
 * the ViewModel and UnityContainer properties without null checks, so both must be assigned before
 * any call. Calculate() also flips each recut item's separation-mode flags after each run, so the
 * next run depends on this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using PSCAssayContract;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System.Threading;
using System.Reflection;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPreviewRecutDelinkCrudesViewModel : IValvariaRecutPreviewUpdatePIMSTableService
    {
        /// <summary>
        /// Shared state for every method: the cut-crude object and its result list, property and
        /// cut tags, the case, the unit table and the HasBeenRecut flag.
        /// </summary>
        public VALVARIAReCutPreviewViewModel ViewModel { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// A new getter is built from the container, case and cut-crude object on every read, so it
        /// always sees the ViewModel's current state. The per-cell loops below therefore construct
        /// one getter per call.
        /// </summary>
        private VALVARIAReCutPropertyValueGetter RecutPropertyValueGetter
        {
            get
            {
                return new VALVARIAReCutPropertyValueGetter(UnityContainer, ViewModel.ValvariaCase, ViewModel.CutCrudeObject);
            }
        }

        public void BuildBindingDataPreviewAndSetTable()
        {
            this.ViewModel.BuildBindingDataPreview();
        }

        /// <summary>
        /// Starts the ViewModel's calculation and always returns null, so callers get no table from
        /// here; they must read the result list instead.
        /// </summary>
        public DataTable BuildBindingDataPreview()
        {
            this.ViewModel.Calculate();
            return null;
        }

        /// <summary>
        /// Recuts each assay with status OK tower by tower into one "ReCutTable" properties table.
        /// The table is then adjusted for the assay's branch, and each checked result cell gets its
        /// old value, new value and difference in percent. Towers with swing cuts are simulated
        /// once with every swing cut up, then once per swing cut as the cuts are moved down one at
        /// a time.
        /// </summary>
        public void ShortCutDistillationForAMInWorkThreadFromOOMF_MultiTower(IEnumerable<IValvariaAssay> assays)
        {
            // The four product distribution collections are emptied first so results from a
            // previous run do not mix with this one.
            this.ViewModel.ProdDistTemp.Clear();
            this.ViewModel.ProdDistYield.Clear();
            this.ViewModel.ProdFlow.Clear();
            this.ViewModel.ProdDistNum.Clear();
            IValvariaComponentList valvariaComponentList = UnityContainer.Resolve<IValvariaComponentList>();
            int totalNumberOfYields = this.ViewModel.MappedPropertyTags.Count();
            IValvariaCalculateAssay calculateAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();
            IValvariaCutCrudesResultList resultList = this.ViewModel.CutCrudeObject.ResultList;
            // Without a result list there are no cells to fill; the product collections have
            // already been cleared at this point.
            if (resultList == null)
            {
                return;
            }

            // Stays 0 when there is no tower list or it is empty. The tower loop is then skipped,
            // but the adjustment and value write-out still run for each OK assay.
            int numberOFTower = 0;
            if (this.ViewModel.CutCrudeObject != null
                && this.ViewModel.CutCrudeObject.TowerList != null
                && this.ViewModel.CutCrudeObject.TowerList.Towers.Count() > 0)
            {
                numberOFTower = this.ViewModel.CutCrudeObject.TowerList.Towers.Count();
            }

            ArrayList crudeHeartMassArray = new ArrayList();
            // These two buffers are passed by reference into every SCD run and cleared per assay
            // and per tower, so values never carry over between towers.
            ArrayList crudeTopCutFractionArray = new ArrayList();
            var baseCrudeValueDictionary = new Dictionary<string, double[]>();

            int numberOfAssays = assays.Count();
            int assaysindex = -1;
            for (int j = 0; j < numberOfAssays; j++)
            {
                crudeTopCutFractionArray.Clear();
                baseCrudeValueDictionary.Clear();
                assaysindex++;
                var assay = assays.ElementAt(j);
                // Collects this assay's new values through AddRecutValue at the end of the
                // property loop.
                VALVARIAReCutAssayValue assayValue = this.ViewModel.AssayValueList.CreateAssayValue(assay);
                // Unlike the buffers above, this dictionary is filled across all towers of one
                // assay and then consumed by ReCutPropertyAdjustment.
                Dictionary<string, double[]> correctinfluencevalue = new Dictionary<string, double[]>();
                string currentAssayName = assay.Name;

                // Key used to find this assay's value object inside each result cell.
                string assayTag = this.ViewModel.FindAssayTagByAssayName(assay.Name);
                VALVARIAProgressWindowHelp.RefreshProgress(currentAssayName);
                // Assays with no description or a status other than OK are skipped entirely, so
                // their result cells keep whatever values they held before.
                if ((assay.Description != null)
                    && (assay.Description.Status == ValvariaAssayStatus.OK))
                {
                    // One table per assay, shared by all its towers; each tower's SCD run writes
                    // its cuts into it.
                    IValvariaPropertiesForCutsTable recutTable = assay.CreatePropertiesForCutsTable("ReCutTable");
                    var tags = this.ViewModel.GetAllProdcutTag();
                    for (int k = 0; k < numberOFTower; k++)
                    {
                        if (crudeTopCutFractionArray.Count != 0)
                        {
                            crudeTopCutFractionArray.Clear();
                        }

                        if (baseCrudeValueDictionary.Count != 0)
                        {
                            baseCrudeValueDictionary.Clear();
                        }

                        IValvariaCutCrudesTower tower = this.ViewModel.CutCrudeObject.TowerList.Towers.ElementAt(k);
                        List<string> alleccetcuts = new List<string>();
                        List<string> SideStripperheartcuts = new List<string>();
                        List<string> SideStrippertopcuts = new List<string>();
                        List<string> Bottomheartcuts = new List<string>();
                        List<string> bottomTopcuts = new List<string>();
                        List<string> swingCuts = new List<string>();
                        // Sorts the tower's cuts by calculation type into the lists passed to the
                        // SCD run. Each check uses Contains, so a cut name appears at most once
                        // per list even if the tower repeats it.
                        foreach (IValvariaCutCrudesTowerCut cc in tower.CutList.Cuts)
                        {
                            if (VALVARIAReCutFractionationViewModel.GetCalculationCutType(cc.Type) == VALVARIACutCrudesTowerCutType.SideStripperHeart
                                && !SideStrippertopcuts.Contains(cc.Name))
                            {
                                SideStrippertopcuts.Add(cc.Name);
                            }

                            // SideStripperTop cuts are also split by whether their name is a pure
                            // component tag: those go to bottomTopcuts, the rest to
                            // Bottomheartcuts.
                            if (VALVARIAReCutFractionationViewModel.GetCalculationCutType(cc.Type) == VALVARIACutCrudesTowerCutType.SideStripperTop
                                && !SideStripperheartcuts.Contains(cc.Name))
                            {
                                SideStripperheartcuts.Add(cc.Name);
                                if (this.ViewModel.PureComponentTags.Contains(cc.Name))
                                {
                                    bottomTopcuts.Add(cc.Name);
                                }
                                else
                                {
                                    Bottomheartcuts.Add(cc.Name);
                                }
                            }

                            if (VALVARIAReCutFractionationViewModel.GetCalculationCutType(cc.Type) == VALVARIACutCrudesTowerCutType.SMPSwingCut
                                && !swingCuts.Contains(cc.Name))
                            {
                                swingCuts.Add(cc.Name);
                            }

                            // BottomHeart cuts are gathered into alleccetcuts.
                            if (VALVARIAReCutFractionationViewModel.GetCalculationCutType(cc.Type) == VALVARIACutCrudesTowerCutType.BottomHeart
                                && !alleccetcuts.Contains(cc.Name))
                            {
                                alleccetcuts.Add(cc.Name);
                            }
                        }

                        bool needToSwing = false;
                        if (swingCuts.Count() > 0)
                        {
                            needToSwing = true;
                        }

                        if (needToSwing)
                        {
                            // Snapshot of the current cut temperatures, restored after every
                            // simulation so each swing scenario starts from the same tower
                            // settings.
                            Dictionary<string, double> oldCutOODestillationIdic = new Dictionary<string, double>();
                            Dictionary<string, double> oldCutOOSimulationIdic = new Dictionary<string, double>();
                            this.ViewModel.SCDSimulation_GetCutCrudeObjectCutTemp(oldCutOODestillationIdic, oldCutOOSimulationIdic);
                            // First scenario: every swing cut is set "UP", one SCD run fills
                            // recutTable, and a copy is kept as the swing baseline.
                            for (int curswingcutindex = 0; curswingcutindex < swingCuts.Count(); curswingcutindex++)
                            {
                                string cutname = swingCuts[curswingcutindex];
                                this.ViewModel.SCDSimulation_SwingUpDown(cutname, "UP");
                            }

                            this.ViewModel.SCDwithHeartCut_OOMF_MultiTower(assay, SideStripperheartcuts, SideStrippertopcuts, Bottomheartcuts, bottomTopcuts, alleccetcuts, tags, valvariaComponentList, recutTable, calculateAssay, correctinfluencevalue, baseCrudeValueDictionary, crudeTopCutFractionArray);
                            IValvariaPropertiesForCutsTable previousrecutTable = assay.CreatePropertiesForCutsTable("ReCutTableSwingPrevious");
                            previousrecutTable.MergeAndOverwrite(recutTable);
                            this.ViewModel.SCDSimulation_SetCutCrudeObjectCutTemp(oldCutOODestillationIdic, oldCutOOSimulationIdic);
                            var hasclculateswingcuts = new List<string>();
                            // Walks the swing cuts in reverse. The current cut is set DOWN, cuts
                            // already handled stay DOWN, and cuts not yet handled are set UP. With
                            // swing cuts [A, B], the first pass sets B DOWN and A UP, and the
                            // second pass sets A DOWN and B DOWN, so one more cut moves down each
                            // step.
                            for (int curswingcutindex = swingCuts.Count() - 1; curswingcutindex >= 0; curswingcutindex--)
                            {
                                string currentswingcut = swingCuts[curswingcutindex];
                                this.ViewModel.SCDSimulation_SwingUpDown(currentswingcut, "DOWN");
                                for (int otherswwingcut = 0; otherswwingcut < swingCuts.Count(); otherswwingcut++)
                                {
                                    if (otherswwingcut != curswingcutindex)
                                    {
                                        if (hasclculateswingcuts.Contains(swingCuts[otherswwingcut]))
                                        {
                                            this.ViewModel.SCDSimulation_SwingUpDown(swingCuts[otherswwingcut], "DOWN");
                                        }
                                        else
                                        {
                                            this.ViewModel.SCDSimulation_SwingUpDown(swingCuts[otherswwingcut], "UP");
                                        }
                                    }
                                }

                                if (!hasclculateswingcuts.Contains(currentswingcut))
                                {
                                    hasclculateswingcuts.Add(currentswingcut);
                                }

                                IValvariaPropertiesForCutsTable swingsecondRecutTable = assay.CreatePropertiesForCutsTable("ReCutTableSwingDown");
                                // Runs this scenario into its own table, restores the
                                // temperatures, and lets CalcSwingCutProperty derive the current
                                // swing cut's properties. It uses the all-up table, this
                                // scenario's table and the previous scenario's table.
                                this.ViewModel.SCDwithHeartCut_OOMF_MultiTower(assay, SideStripperheartcuts, SideStrippertopcuts, Bottomheartcuts, bottomTopcuts, alleccetcuts, tags, valvariaComponentList, swingsecondRecutTable, calculateAssay, correctinfluencevalue, baseCrudeValueDictionary, crudeTopCutFractionArray);
                                this.ViewModel.SCDSimulation_SetCutCrudeObjectCutTemp(oldCutOODestillationIdic, oldCutOOSimulationIdic);
                                this.ViewModel.SCDSimulation_CalcSwingCutProperty(currentswingcut, tower, recutTable, swingsecondRecutTable, previousrecutTable);
                                // Previous is reset before the merge so it holds only this step's
                                // results for the next comparison; the scenario table is then
                                // emptied for the next step.
                                previousrecutTable.Reset();
                                previousrecutTable.MergeAndOverwrite(swingsecondRecutTable);
                                swingsecondRecutTable.Reset();
                            }
                        }
                        else
                        {
                            // With no swing cuts a single SCD run writes straight into recutTable.
                            this.ViewModel.SCDwithHeartCut_OOMF_MultiTower(assay, SideStripperheartcuts, SideStrippertopcuts, Bottomheartcuts, bottomTopcuts, alleccetcuts, tags, valvariaComponentList, recutTable, calculateAssay, correctinfluencevalue, baseCrudeValueDictionary, crudeTopCutFractionArray);
                        }
                    }

                    // The adjustment runs once per assay, after every tower has written into the
                    // table and added its influence values, and before any value is read back.
                    string branchName = this.ViewModel.CutCrudeObject.GetAssayBranchName(this.ViewModel.ValvariaCase);
                    assay.ReCutPropertyAdjustment(recutTable, branchName, correctinfluencevalue);
                    foreach (string currentPropertyTag in this.ViewModel.MappedPropertyTags)
                    {
                        string propertyName = null;
                        VALVARIAPropertyInstanceInformation instanceInfo = null;
                        string propertyUnit = null;
                        IValvariaPropertyInstance propertyInstance = null;
                        IValvariaUnitValue units = null;

                        instanceInfo = this.ViewModel.GetPropertyInstanceInformation(currentPropertyTag);
                        propertyName = instanceInfo.PropertyName;
                        propertyUnit = instanceInfo.PropertyUnit;

                        // Composition properties are matched by parameter value alone; all others
                        // are matched by method, parameter unit and parameter value.
                        if (string.Equals(propertyName, "VolumeComposition")
                        || string.Equals(propertyName, "MassComposition")
                        || string.Equals(propertyName, "MoleComposition"))
                        {
                            propertyInstance = this.ViewModel.FindExistingPropertyInstance(recutTable, propertyName, instanceInfo.ParameterValue, null, null, null);
                        }
                        else
                        {
                            propertyInstance = this.ViewModel.FindExistingPropertyInstance(recutTable, propertyName, null, instanceInfo.Method, instanceInfo.ParameterUnit, instanceInfo.ParameterValue);
                        }

                        // When the table has no matching instance, one is created and its settings
                        // are copied from the case's existing instance, so new values are read
                        // with the same definition.
                        if (propertyInstance == null)
                        {
                            propertyInstance = recutTable.Properties.CreatePropertyInstance(propertyName);
                            var oldPropertyInstance = ReCut.Utilities.ReCutUtilities.GetPropertyInstance(this.ViewModel.ValvariaCase, this.ViewModel.ValvariaUnitTable, instanceInfo);
                            ReCut.Utilities.ReCutUtilities.CopyPropertyInstance(this.ViewModel.ValvariaUnitTable, oldPropertyInstance, propertyInstance);
                        }

                        // Units are resolved only when the property has a unit dimension and a
                        // non-empty unit string; otherwise null is passed on to
                        // GetNewCutPropertyValue.
                        if (propertyInstance.Property.UnitDimensionName != null
                        && !string.Equals(propertyUnit, ""))
                        {
                            units = this.ViewModel.ValvariaUnitTable.FindDimension(propertyInstance.Property.UnitDimensionName).FindValue(propertyUnit);
                        }

                        foreach (string currentCutTag in this.ViewModel.CutTags)
                        {
                            // Only cells that are checked and already have an entry in the result
                            // list are written.
                            if (this.RecutPropertyValueGetter.IsCutPropertyChecked(currentCutTag, currentPropertyTag))
                            {
                                var cutPropertyResult = resultList.Find(currentPropertyTag, currentCutTag);
                                if (cutPropertyResult != null)
                                {
                                    IValvariaCutDescription cutDescription = this.ViewModel.CheckCut(recutTable, currentCutTag, Double.NaN, Double.NaN, null);
                                    Mode mode = AFAMPIMSServiceProxy.GetModeByBranchName(this.ViewModel.AssayBranchName);
                                    string basedAssayTag = this.ViewModel.FindAssayTagByAssayName(assay.Name);
                                    var oldDataValue = this.RecutPropertyValueGetter.GetCutPropertyValue(mode, basedAssayTag, currentCutTag, currentPropertyTag);
                                    var newDataValue = this.ViewModel.GetNewCutPropertyValue(assay, recutTable, currentCutTag, currentPropertyTag, cutDescription, propertyInstance, units);
                                    // The difference is computed from engine values and then
                                    // scaled by 100, so a GetDiff result of 0.05 is stored as 5.
                                    var diff = this.RecutPropertyValueGetter.GetDiff(oldDataValue, newDataValue);
                                    double persenttimes = 100;
                                    var diffpersented = diff == null ? (double?)null : (diff * persenttimes);
                                    // The UI conversion happens after the difference is taken.
                                    // OldValue and NewValue therefore hold UI values, while Diff
                                    // was computed from engine values.
                                    if (oldDataValue != null)
                                    {
                                        oldDataValue = VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine((double)oldDataValue);
                                    }

                                    if (newDataValue != null)
                                    {
                                        newDataValue = VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine((double)newDataValue);
                                    }

                                    // If the cell has no value object for this assay tag, the cell
                                    // is left unchanged, but the new value is still recorded in
                                    // assayValue.
                                    var valueObject = cutPropertyResult.ValueList.Find(assayTag);
                                    if (valueObject != null)
                                    {
                                        valueObject.OldValue = oldDataValue;
                                        valueObject.NewValue = newDataValue;
                                        valueObject.Diff = diffpersented;
                                    }

                                    this.ViewModel.AddRecutValue(assayValue, currentPropertyTag, currentCutTag, newDataValue);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills each checked result cell for the given assays, reading the stored value by mode
        /// and assay tag and the new value directly from the assay. No recut table or UI conversion
        /// is involved. Because the loops run property, then cut, then assay, progress is refreshed
        /// once per assay for every cell.
        /// </summary>
        public void CalculateOneAssayInWorkThead(List<IValvariaAssay> assays)
        {
            var mode = AFAMPIMSServiceProxy.GetModeByBranchName(this.ViewModel.AssayBranchName);
            IValvariaCutCrudesResultList resultList = this.ViewModel.CutCrudeObject.ResultList;
            foreach (string currentPropertyTag in this.ViewModel.MappedPropertyTags)
            {
                foreach (string currentCutTag in this.ViewModel.CutTags)
                {
                    // The checked state comes from the ViewModel here, while the SCD path asks the
                    // value getter instead.
                    if (this.ViewModel.GetCutPropertyIsChecked(currentCutTag, currentPropertyTag))
                    {
                        var cutPropertyResult = resultList.Find(currentPropertyTag, currentCutTag);
                        if (cutPropertyResult != null)
                        {
                            foreach (var assay in assays)
                            {
                                VALVARIAProgressWindowHelp.RefreshProgress(assay.Name);
                                string assayTag = this.ViewModel.FindAssayTagByAssayName(assay.Name);
                                var oldDataValue = this.RecutPropertyValueGetter.GetCutPropertyValue(mode, assayTag, currentCutTag, currentPropertyTag);
                                var newDataValue = this.RecutPropertyValueGetter.GetCutPropertyValue(assay, currentCutTag, currentPropertyTag);
                                var diff = this.RecutPropertyValueGetter.GetDiff(oldDataValue, newDataValue);
                                double persenttimes = 100;
                                var diffpersented = diff == null ? (double?)null : (diff * persenttimes);
                                var valueObject = cutPropertyResult.ValueList.Find(assayTag);
                                if (valueObject != null)
                                {
                                    valueObject.OldValue = oldDataValue;
                                    valueObject.NewValue = newDataValue;
                                    valueObject.Diff = diffpersented;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the assays into groups keyed by an integer id, using the processor count, and
        /// exports each group under TempPath. It then runs one worker process per group through
        /// Parallel.ForEach and imports results only for assays whose group was not stopped.
        /// </summary>
        public void CalculateMutipleAssaysInWorkThread(List<IValvariaAssay> assays)
        {
            var paramOptions = this.UnityContainer.Resolve<IValvariaOptions>();
            var mode = AFAMPIMSServiceProxy.GetModeByBranchName(this.ViewModel.AssayBranchName);
            var parallelOptions = new ParallelOptions();
            parallelOptions.MaxDegreeOfParallelism = Environment.ProcessorCount;
            Dictionary<int, List<IValvariaAssay>> assayByProcessID = new Dictionary<int, List<IValvariaAssay>>();
            int numberofprocess = parallelOptions.MaxDegreeOfParallelism;
            VALVARIAUtility.AssignAssayToProcess(assays, numberofprocess, assayByProcessID);
            // The export and the workers both write under this path, so it must exist first.
            string mainPath = paramOptions.TempPath;
            if (!Directory.Exists(mainPath))
            {
                Directory.CreateDirectory(mainPath);
            }

            this.ViewModel.ExportAssayByProcess(assayByProcessID, mainPath);
            int progress = 0;
            List<int> stopIndexList = new List<int>();
            List<int> completedIndexList = new List<int>();
            // When the progress window offers a stop source, its token cancels the parallel loop;
            // without one, the loop cannot be cancelled from here.
            var stopsourse = VALVARIAProgressWindowHelp.GetStopSource();
            if (stopsourse != null)
            {
                var canceltoken = stopsourse.Token;
                parallelOptions.CancellationToken = stopsourse.Token;
            }

            try
            {
                // Each body blocks in RecutInParallel until its worker exits or the stop event
                // fires. A group that returns after cancellation was requested is recorded as
                // stopped, so its results are not imported even if the worker finished.
                Parallel.ForEach(assayByProcessID, parallelOptions, (indexkvp, state) =>
                {
                    this.ViewModel.RecutInParallel(indexkvp.Value);
                    if (parallelOptions.CancellationToken.IsCancellationRequested)
                    {
                        state.Stop();
                        // Both lists are guarded by the same lock object, stopIndexList, because
                        // bodies run concurrently.
                        lock (stopIndexList)
                        {
                            stopIndexList.Add(indexkvp.Key);
                        }

                        return;
                    }

                    lock (stopIndexList)
                    {
                        completedIndexList.Add(indexkvp.Key);
                    }

                    foreach (IValvariaAssay assay in indexkvp.Value)
                    {
                        Interlocked.Increment(ref progress);
                        VALVARIAProgressWindowHelp.RefreshProgress(assay.Name);
                    }
                });
            }
            catch (OperationCanceledException)
            {
                // Parallel.ForEach throws this when the token is cancelled. Groups that neither
                // completed nor were recorded as stopped, such as ones never started, are marked
                // stopped here. No lock is needed because the loop has already ended.
                foreach (var key in assayByProcessID.Keys)
                {
                    if (!completedIndexList.Contains(key) && !stopIndexList.Contains(key))
                    {
                        stopIndexList.Add(key);
                    }
                }
            }

            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIAPimsWrapperResource.TextPrepareData);
            // A copy is made so that removing stopped groups does not alter the caller's list; the
            // remaining assays are imported from mainPath.
            List<IValvariaAssay> availbleassays = assays.ToList();
            foreach (var index in stopIndexList)
            {
                assayByProcessID[index].ForEach(a => availbleassays.Remove(a));
            }

            this.ViewModel.ImportRecutData(availbleassays, mode, mainPath);
        }

        /// <summary>
        /// Recuts one group by starting VALVARIATaskWorker.exe, found beside the assembly that
        /// defines VALVARIAReCutViewModel, with paths derived from the group's first assay. It
        /// blocks until the worker exits or the progress window's stop event is signalled.
        /// </summary>
        public void RecutInParallel(List<IValvariaAssay> assays)
        {
            var paramOptions = this.UnityContainer.Resolve<IValvariaOptions>();
            string mainPath = paramOptions.TempPath;
            if (!Directory.Exists(mainPath))
            {
                Directory.CreateDirectory(mainPath);
            }

            // An empty group returns only after the temp directory has been ensured.
            if (assays.Count() <= 0)
            {
                return;
            }

            var anassay = assays.First();
            if (anassay != null)
            {
                string refSysBKPath = anassay.Name;
                // Built by plain concatenation, so TempPath needs a trailing separator for the
                // file to land inside that directory; the xml argument below follows the same
                // rule.
                string tempVALVARIAPath = mainPath + anassay.uuid.ToString() + "_" + this.ViewModel.AssayBranchName + ".valvaria";
                IValvariaDocument cdocument = this.UnityContainer.Resolve<IValvariaDocument>();
                // In Submit run mode, a group whose first assay has an invalid fluid package is
                // not started at all.
                if ((paramOptions.RunMode == VALVARIARunMode.Submit)
                && !anassay.RefsysFluidPkg.IsValid)
                {
                    return;
                }

                List<string> assaynames = new List<string>();
                foreach (var assay in assays)
                {
                    assaynames.Add(assay.Name);
                }

                // Four quoted arguments follow "/recut": the output .valvaria path, the assay
                // name, the uuid-named xml path and the current PIMS branch. Each is escaped
                // before being wrapped in quotes.
                string option = "/recut " + "\"" + EscapeArgument(tempVALVARIAPath) + "\"" + " \"" + EscapeArgument(refSysBKPath) + "\" \"" + EscapeArgument(mainPath + anassay.uuid.ToString() + ".xml") + "\" \"" + EscapeArgument(paramOptions.CurrentPimsBranch) + "\"";
                option = option + " /a " + '"' + EscapeArgument(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)) + '"';
                // The /l value is appended without quotes or escaping; "RunInRefsys" is used when
                // no start argument is configured.
                if (!string.IsNullOrEmpty(paramOptions.DownloadWorkerStartArg))
                {
                    option = option + " /l " + paramOptions.DownloadWorkerStartArg;
                }
                else
                {
                    option += " /l RunInRefsys";
                }

                var currentAssembly = System.Reflection.Assembly.GetAssembly(typeof(VALVARIAReCutViewModel));
                var thisFileInfo = new FileInfo(currentAssembly.Location);
                var processHandle = Process.Start(new ProcessStartInfo(thisFileInfo.Directory + "\\VALVARIATaskWorker.exe", option));
                // The process handle is wrapped so it can be waited on together with the stop
                // event. Passing false for ownsHandle leaves the Process object owning its handle.
                SafeWaitHandle sfh = new SafeWaitHandle(processHandle.Handle, false);
                ManualResetEvent processEnd = new ManualResetEvent(false);
                processEnd.SafeWaitHandle = sfh;
                var stopEvent = VALVARIAProgressWindowHelp.GetStopEvent();
                // WaitAny returns 1 when the stop event wins, and the worker is then killed if
                // still running. A normal exit (index 0) needs no further action here because
                // results are read later by ImportRecutData.
                if (WaitHandle.WaitAny(new WaitHandle[] { processEnd, stopEvent }) == 1)
                {
                    if (!processHandle.HasExited)
                    {
                        processHandle.Kill();
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Escapes a value for use inside double quotes on a Windows command line, following the
        /// Microsoft C runtime argument rules. Backslashes stay literal unless they come before a
        /// quote; before a quote they are doubled and one more is added. For example, a\"b becomes
        /// a\\\"b. Trailing backslashes are doubled because the caller appends a closing quote, so
        /// C:\dir\ becomes C:\dir\\.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            // Null and empty values come back unchanged; the caller's concatenation then yields an
            // empty quoted argument.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                builder.Append('\\', ch == '"' ? (backslashes * 2) + 1 : backslashes);
                builder.Append(ch);
                backslashes = 0;
            }

            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }

        /// <summary>
        /// Validates the input, creates the result grid once, refreshes it, and then picks the
        /// calculation path from the template's sharp-separation setting. Loss fractions and
        /// balance values are set afterward on every path.
        /// </summary>
        public void CalculateInWorkThread(List<IValvariaAssay> assays)
        {
            if (assays == null || assays.Count == 0)
            {
                return;
            }

            // Stops when no crude codes can be obtained for the assays to update or add.
            if (this.ViewModel.GetCrudeCodes(this.ViewModel.GetUpdateAndAddAssays()) == null)
            {
                return;
            }

            // On the first run only, the result list is shaped as mapped property tags by cut tags
            // by crude codes. HasBeenRecut is then set so later runs only update the existing
            // grid.
            if (this.ViewModel.HasBeenRecut == false)
            {
                List<string> addCrudeCodes = this.ViewModel.GetInitializeCrudeCodes();
                if (addCrudeCodes == null)
                {
                    return;
                }

                this.ViewModel.CutCrudeObject.ResultList.Intialize(
                    this.ViewModel.MappedPropertyTags,
                    this.ViewModel.CutTags,
                    addCrudeCodes);
                this.ViewModel.HasBeenRecut = true;
            }

            this.ViewModel.UpdateResultList();
            this.ViewModel.SetDescription();
            // Sharp separation is assumed unless the parent returns a bool saying otherwise; with
            // no parent, or a non-bool result, it stays true.
            bool sharpsepration = true;
            if (this.ViewModel.Parent != null)
            {
                VALVARIACommandGeneralResult valvaRiaCommandGeneralResult = new VALVARIACommandGeneralResult();
                this.ViewModel.Parent.RunCommand("GetValvariaTemplateIsSharpSeparation", valvaRiaCommandGeneralResult);
                if (valvaRiaCommandGeneralResult.Result != null)
                {
                    bool? sharpResult = valvaRiaCommandGeneralResult.Result as bool?;
                    if (sharpResult.HasValue)
                    {
                        sharpsepration = sharpResult.Value;
                    }
                }
            }

            if (sharpsepration)
            {
                // A single assay reads values directly, while several assays go through the
                // parallel worker-process path.
                if (assays.Count == 1)
                {
                    this.ViewModel.CalculateOneAssayInWorkThead(assays);
                }
                else
                {
                    this.ViewModel.CalculateMutipleAssaysInWorkThread(assays);
                }
            }
            else
            {
                if (assays.Count == 1)
                {
                    this.ViewModel.SCDCalculationOneAssayInWorkThread(assays);
                }
                else
                {
                    this.ViewModel.SCDCalculationOneAssayInWorkThread(assays);
                }
            }

            this.ViewModel.SetLossFractions();
            this.ViewModel.SetBalValuesForLossCuts();
            Thread.Sleep(500);
        }

        /// <summary>
        /// Asks the parent to clear its property-changed tags before recalculating, so changes seen
        /// during this run are tracked from a clean state.
        /// </summary>
        public void Calculate(List<IValvariaAssay> assays)
        {
            if (assays == null || assays.Count <= 0)
            {
                return;
            }

            if (this.ViewModel.Parent != null)
            {
                this.ViewModel.Parent.RunCommand("ClearPropertyChangedTags", null);
            }

            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIAPimsWrapperResource.TextPrepareData);
            this.ViewModel.CalculateInWorkThread(assays);
        }

        /// <summary>
        /// Overload for thread-start callers. Anything other than a non-empty
        /// List&lt;IValvariaAssay&gt; is ignored.
        /// </summary>
        public void CalculateInWorkThread(object args)
        {
            if (args is List<IValvariaAssay> == false)
            {
                return;
            }

            var assays = args as List<IValvariaAssay>;
            if (assays == null || assays.Count == 0)
            {
                return;
            }

            this.ViewModel.CalculateInWorkThread(assays);
        }

        /// <summary>
        /// Chooses which assays to recut, calculates them, and then resets the per-item recut
        /// flags. An item qualifies when the flag for the current separation mode is set and its
        /// matching setup's action is Update or "Add".
        /// </summary>
        public void Calculate()
        {
            var assaysneedtobecalculated = this.ViewModel.GetUpdateAndAddAssays();
            List<IValvariaAssay> assaysneedtoberecut = new List<IValvariaAssay>();
            if (this.ViewModel.RecutList != null)
            {
                foreach (var item in this.ViewModel.RecutList)
                {
                    if ((this.ViewModel.IsSharpSeparation() && item.IsSharpseperationRecutNeeded)
                        || (!this.ViewModel.IsSharpSeparation() && item.IsDistillationRecutNeeded))
                    {
                        // The crude code links the recut item to its setup entry. The result of
                        // Find is dereferenced directly, so a setup with the same code is expected
                        // to exist.
                        var code = item.SetupInfo.PIMSCrudeCode;
                        if (this.ViewModel.IsSharpSeparation())
                        {
                            item.ResultType = ResultTypeOfSetupInfo.SharpSeperation;
                        }
                        else
                        {
                            item.ResultType = ResultTypeOfSetupInfo.SCD;
                        }

                        var matchedsetup = this.ViewModel.CutCrudeObject.SetupList.Find(x => string.Equals(x.PIMSCrudeCode, code));
                        if (string.Equals(matchedsetup.GetUiAction(), VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update)
                       || string.Equals(matchedsetup.GetUiAction(), "Add"))
                        {
                            // The setup's crude name is copied onto the item before its assay is
                            // queued.
                            item.SetupInfo.PIMSCrudeName = matchedsetup.PIMSCrudeName;
                            assaysneedtoberecut.Add(item.GetCorrespondingAssay(this.ViewModel.ValvariaCase));
                        }
                    }
                }
            }

            // Before the first recut, every update/add assay is calculated so the result list gets
            // initialized; afterwards only the flagged items are recut.
            if (this.ViewModel.HasBeenRecut == false)
            {
                this.ViewModel.Calculate(assaysneedtobecalculated);
            }
            else
            {
                this.ViewModel.Calculate(assaysneedtoberecut);
            }

            // The current mode's flag is cleared and the other mode's flag is set. After a
            // sharp-separation run, every item therefore needs a distillation recut, but no
            // further sharp recut unless its flag is set again.
            if (this.ViewModel.RecutList != null)
            {
                foreach (var item in this.ViewModel.RecutList)
                {
                    if (this.ViewModel.IsSharpSeparation())
                    {
                        item.IsSharpseperationRecutNeeded = false;
                        item.IsDistillationRecutNeeded = true;
                    }
                    else
                    {
                        item.IsDistillationRecutNeeded = false;
                        item.IsSharpseperationRecutNeeded = true;
                    }
                }
            }
        }
    }
}
