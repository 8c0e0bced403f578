/*
 * Holds static helpers for validating, characterizing and navigating assays in the current case.
 * The parallel characterization path runs in a fixed order: the assays are grouped, each non-empty
 * group is exported to a temporary file, the groups are characterized concurrently, and each
 * finished group's assays are replaced in the case by reimporting from that file. Two dictionaries
 * keyed by the group number connect these steps: one holds the groups and one holds the file
 * paths. The other helpers parse colon- and '@'-separated property and method strings, and convert
 * between plot and parameter records. They also find, add or remove view models in the document
 * tree by matching type-name strings and assay uuids.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.Controls.Plot;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BelneLia.TorroRex.Utility
{
    public partial class VALVARIAUtility
    {
        /// <summary>
        /// Returns true when there is nothing to check: molecular characterization, or no component
        /// data, cuts or property instances. Otherwise the result is false as soon as one cut's
        /// mole composition values do not add up to 100 within VALVARIAPreDefineValue.TOL.
        /// </summary>
        public static bool CheckAssayInput(IValvariaAssay Assay)
        {
            // Assays with molecular characterization pass without any of their cuts being
            // inspected.
            if (Assay.MolecularCharacterization)
            {
                return true;
            }

            // Each missing level of component data, cuts or property instances means there is
            // nothing to validate, so the method passes instead of failing.
            if (Assay.ComponentData == null)
            {
                return true;
            }

            if (Assay.ComponentData.Cuts == null)
            {
                return true;
            }

            if (Assay.ComponentData.Cuts.Cuts == null || Assay.ComponentData.Cuts.Cuts.Count() == 0)
            {
                return true;
            }

            if (Assay.ComponentData.Properties == null)
            {
                return true;
            }

            if (Assay.ComponentData.Properties.PropertyInstances == null || Assay.ComponentData.Properties.PropertyInstances.Count() == 0)
            {
                return true;
            }

            bool correct = true;
            foreach (IValvariaCutDescription aCutDescription in Assay.ComponentData.Cuts.Cuts)
            {
                // The running total and the flag are reset for every cut, so each cut is judged
                // only on its own sum.
                double totalVal = 0;
                bool bisExitMoleCon = false;

                // Maps each property instance to its value for this cut; every entry is scanned,
                // and only the description text decides whether it counts.
                Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue> apidicCutAsy = Assay.ComponentData.ValuesForCut(aCutDescription);
                foreach (KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue> KVP in apidicCutAsy)
                {
                    // Mass, volume and mole composition descriptions all pass this test, but only
                    // those containing "Mole" are summed below, so mass and volume entries have no
                    // effect on the result.
                    if (KVP.Key.Description.Contains("MassComposition") || KVP.Key.Description.Contains("VolumeComposition") || KVP.Key.Description.Contains("MoleComposition"))
                    {
                        if (KVP.Key.Description.Contains("Mole"))
                        {
                            bisExitMoleCon = true;
                            // A null or non-double value still marks the cut as having mole
                            // composition but adds nothing, so a cut whose only mole entry is
                            // empty sums to 0 and fails.
                            if (KVP.Value != null && KVP.Value.VType == ValvariaValueType.Double)
                            {
                                totalVal += KVP.Value.ValueInCurrentUnits;
                            }
                        }

                    }
                }
                // For example, mole values 60 and 40.2 give 100.2, and the cut fails if 0.2
                // exceeds TOL. A cut with no mole entries is never judged, whatever its total.
                if (bisExitMoleCon && Math.Abs(totalVal - 100) > VALVARIAPreDefineValue.TOL)
                {
                    correct = false;
                    // The first failing cut decides the result, so later cuts are not examined.
                    break;
                }
            }
            return correct;
        }

        /// <summary>
        /// Characterizes the assays group by group. Each group is exported to its own temporary
        /// .valvaria file, characterized in parallel, and imported back into the current case in place
        /// of the original assays.
        /// </summary>
        public static void CalculatePropertyTableInParallel(List<IValvariaAssay> targetassays, IValvariaCharaterization ca, IValvariaDocument doc, IValvariaCaseManager cm, VALVARIARunMode runmode, bool Overwrite = true)
        {
            ParallelOptions poOptions = new ParallelOptions();
            // Each group is one work item, so when there are fewer groups than processors, some
            // processors stay idle.
            poOptions.MaxDegreeOfParallelism = Environment.ProcessorCount;
            //Gather object by process
            Dictionary<int, List<IValvariaAssay>> indexarr = new Dictionary<int, List<IValvariaAssay>>();
            int assaycount = targetassays.Count();
            // Fills indexarr with the assay groups. Their integer keys are reused as keys in files
            // and in stopIndexList below.
            AssignAssayToProcess(targetassays, assaycount, indexarr);

            //Create temporary folder to store temporary afams
            string entryFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\BelneLia\\Aspen Assay Management\\" + "7.0.0.389" + "\\";
            // Temporary export files go under the per-user local application data folder.
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(entryFolder))
            {
                Directory.CreateDirectory(entryFolder);
            }

            Dictionary<int, string> files = new Dictionary<int, string>();
            //exporting assay
            ExportAssayByProcess(indexarr, entryFolder, doc, runmode, cm, files, Overwrite);

            //setting cancellation status
            CancellationTokenSource stopSource = VALVARIAProgressWindowHelp.GetStopSource();
            // Without a stop source, the loop keeps the default token, which is never cancelled,
            // so every group runs to the end.
            if (stopSource != null)
            {
                CancellationToken stopHandle = stopSource.Token;
                poOptions.CancellationToken = stopSource.Token;
            }

            //execute charaterization in parallel
            int progress = 0;
            List<int> stopIndexList = new List<int>();
            try
            {
                Parallel.ForEach<KeyValuePair<int, List<IValvariaAssay>>>(indexarr, poOptions, (indexkvp, state) =>
                {
                    // Passing the token's WaitHandle lets the characterizer observe the same stop
                    // request as the loop.
                    ca.CharacterizeAssayInParallel(indexkvp.Value, poOptions.CancellationToken.WaitHandle, false, Overwrite, true);

                    // The token is checked after the group's call returns, so a stop request marks
                    // the current group as stopped. state.Stop asks the loop to start no further
                    // groups.
                    if (poOptions.CancellationToken.IsCancellationRequested)
                    {
                        state.Stop();
                        // List<T> is not thread-safe, so concurrent loop bodies take a lock before
                        // adding to it.
                        lock (stopIndexList)
                        {
                            stopIndexList.Add(indexkvp.Key);
                        }
                    }
                    else
                    {
                        foreach (IValvariaAssay w_assay in indexkvp.Value)
                        {
                            // Interlocked gives each assay a distinct running count across
                            // threads. For example, two groups of three assays report values 1 to
                            // 6, in whatever order they finish.
                            int value = Interlocked.Increment(ref progress);
                            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.MessageCharacterizedAssay + " " + w_assay.Name + " ... ", value);
                        }
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }

            //import all temporary assays to the document
            IValvariaCase curcase = doc.GetCurrentCase();
            // Parallel.ForEach throws OperationCanceledException once the token is cancelled. The
            // empty catch above swallows it, so this import still runs for groups that were not
            // marked as stopped.
            foreach (KeyValuePair<int, List<IValvariaAssay>> perpress in indexarr)
            {
                // A group is skipped when it was marked as stopped, is empty, or has no exported
                // file.
                if (stopIndexList.Contains(perpress.Key) || perpress.Value.Count <= 0||!files.ContainsKey(perpress.Key))
                    continue;
                string file = files[perpress.Key];
                foreach (IValvariaAssay assay in perpress.Value)
                {
                    string assayname = assay.Name;
                    // The position is read before RemoveAssay, so the reimported assay is inserted
                    // at the index the original held.
                    int index = GetAssayIndex(curcase, assay);
                    // AdjustBulk is saved from the original and copied onto the imported assay
                    // below, so reimporting keeps that setting.
                    bool bisAdjustBulk = assay.AdjustBulk;
                    curcase.RemoveAssay(assay);
                    IValvariaAssay newassay = cm.ImportCaseGuid(curcase, assayname, file, index, false);
                    // The view model is found by the old assay's uuid and rebound to the imported
                    // object, so the existing navigation node now shows the new assay.
                    IValvariaViewModel casemodel = doc.GetAssayViewModelByUUID(assay.uuid);
                    if (casemodel != null)
                    {
                        casemodel.SetDataObject(newassay);
                    }
                    newassay.AdjustBulk = bisAdjustBulk;
                }
                // The temporary file is deleted only after every assay in its group has been
                // imported from it.
                File.Delete(file);
            }
            // The final progress report uses the full assay count, whatever number of groups were
            // actually imported.
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.MessageCharacterizeFinish, targetassays.Count());
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        public static int GetAssayIndex(IValvariaCase curcase, IValvariaAssay assay)
        {
            // The index starts at -1 and is incremented before each comparison, which makes the
            // result the zero-based position of the matching assay. An empty case returns -1.
            int index = -1;
            foreach (IValvariaAssay iAsy in curcase.Assays)
            {
                index++;
                // Assays are matched by uuid value, not by object reference.
                if (object.Equals(iAsy.uuid, assay.uuid))
                {
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Writes one .valvaria file per non-empty group and records its path in files under the
        /// group's key.
        /// </summary>
        public static void ExportAssayByProcess(Dictionary<int, List<IValvariaAssay>> indexarr, string entryFolder, IValvariaDocument doc, VALVARIARunMode runmode, IValvariaCaseManager cm, Dictionary<int, string> files, bool Overwrite = true)
        {
            foreach (KeyValuePair<int, List<IValvariaAssay>> persindex in indexarr)
            {
                List<IValvariaAssay> indexAssay = persindex.Value;
                // Empty groups produce no file and no entry in files, so the import loop skips
                // them.
                if (indexAssay.Count() > 0)
                {
                    IValvariaAssay firstassay = indexAssay.First();
                    if (firstassay != null)
                    {
                        string sassayfamname = firstassay.Name;
                        // The file is named after the group's first assay uuid, so two groups get
                        // different names as long as their first uuids differ.
                        string Assayfile = entryFolder + firstassay.uuid.ToString() + ".valvaria";
                        IValvariaCase curcase = doc.GetCurrentCase();
                        List<string> assaynames = new List<string>();
                        foreach (IValvariaAssay assay in indexAssay)
                        {
                            // Blend assays are left out of the exported names. In ChangeAssayPSD
                            // mode, assays whose RefsysFluidPkg is not valid are also left out.
                            if (assay.AssayType != ValvariaAssayType.BlendAssay)
                            {
                                if (runmode != VALVARIARunMode.ChangeAssayPSD || assay.RefsysFluidPkg.IsValid)
                                {
                                    if (Overwrite)
                                    {
                                        assay.OverWriteType = -1;
                                    }
                                    assaynames.Add(assay.Name);
                                }
                            }
                        }
                        // Only the collected names are exported from the current case into
                        // Assayfile.
                        cm.ExportCase(curcase, Assayfile, assaynames, true, "");
                        // Dictionary.Add throws on a duplicate key, but these keys come from
                        // indexarr and are therefore distinct.
                        files.Add(persindex.Key, Assayfile);
                    }
                }
            }
        }

        public static StringBuilder BuildStringForEnumerable(IEnumerable<string> enumerables)
        {
            StringBuilder strshow = new StringBuilder();
            // Joins the items with line breaks and adds none after the last one. For example,
            // {"a","b"} gives "a", a newline, then "b". An empty sequence gives an empty builder.
            for (int i = 0; i < enumerables.Count(); i++)
            {
                strshow.Append(enumerables.ElementAt(i));
                if (i != enumerables.Count() - 1)
                {
                    strshow.AppendLine();
                }
            }
            return strshow;
        }

        public static IDataSeries CreateDataSeries(IUnityContainer container, Graph graph)
        {
            IDataSeries series = graph.NewDataSeries();
            // The options are resolved from the container on every call, so each new series takes
            // the PlotSymbolScale that is current at that moment.
            IValvariaOptions options = container.Resolve<IValvariaOptions>();
            series.SymbolScale = options.PlotSymbolScale;
            return series;
        }

        public static List<PlotProperty> ParameterConvertToPlotProperty(List<VALVARIAPropertyParameter> parameter)
        {
            List<PlotProperty> ret = new List<PlotProperty>();
            foreach (VALVARIAPropertyParameter para in parameter)
            {
                PlotProperty prop = new PlotProperty
                {
                    DimensionName = para.DimensionName,
                    Group = para.Group,
                    Method = para.Method,
                    ParaName = para.ParameterName,
                    ParaUnitValue = para.ParameterUnitValue
                };

                // When the parameter has no value, ParaValue keeps the value PlotProperty starts
                // with.
                if (para.ParameterValue.HasValue)
                {
                    // The number is formatted with the current culture, which matches the
                    // current-culture parse in PropertyConvertToParameter.
                    prop.ParaValue = para.ParameterValue.ToString();
                }
                prop.Property = para.PropertyName;
                prop.Unit = para.UnitValue;
                ret.Add(prop);
            }
            return ret;
        }
        
        public static List<VALVARIAPropertyParameter> PropertyConvertToParameter(List<PlotProperty> property)
        {
            List<VALVARIAPropertyParameter> ret = new List<VALVARIAPropertyParameter>();
            foreach (PlotProperty prop in property)
            {
                VALVARIAPropertyParameter para = new VALVARIAPropertyParameter
                {
                    DimensionName = prop.DimensionName,
                    Group = prop.Group,
                    Method = prop.Method,
                    ParameterName = prop.ParaName,
                    ParameterUnitValue = prop.ParaUnitValue
                };

                // TryParse returns false for null, empty or non-numeric text, which leaves
                // ParameterValue unset. For example, "12.5" becomes 12.5 under a culture that uses
                // "." as its decimal separator.
                if (Double.TryParse(prop.ParaValue, out double d))
                {
                    para.ParameterValue = d;
                }
                para.PropertyName = prop.Property;
                para.UnitValue = prop.Unit;
                ret.Add(para);
            }
            return ret;
        }
        /// <summary>
        /// Get the property and parameter information from IValvariaPropertyInstance
        /// The format of IValvariaPropertyInstance should be like "PropertyName:PropertyUnit:ParameterValue:ParameterUnit:Method"
        /// </summary>
        /// <param name="independentPropIns">IValvariaPropertyInstance</param>
        /// <param name="propertyName">Result property name</param>
        /// <param name="propertyUnit">Result property unit</param>
        /// <param name="parameterValue">Result parameter value</param>
        /// <param name="parameterUnit">Result parameter unit</param>
        /// <param name="method">Result method</param>
        public static void GetIndependentPropertyDetailInfo(string independentPropIns, out string propertyName, out string propertyUnit, out string parameterValue, out string parameterUnit, out string method)
        {
            propertyName = string.Empty;
            propertyUnit = string.Empty;
            parameterValue = string.Empty;
            parameterUnit = string.Empty;
            method = string.Empty;

            // For example, "A:u:15:C:M" fills all five outputs in order. Text with fewer than five
            // fields leaves every output empty, and fields after the fifth are ignored. Each field
            // is trimmed, and empty fields leave their output empty.
            string[] parameterdetail = independentPropIns.Split(new char[] { ':' });
            if (parameterdetail.Count() >= 5)
            {
                if (!string.IsNullOrEmpty(parameterdetail[0]))
                {
                    propertyName = parameterdetail[0].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[1]))
                {
                    propertyUnit = parameterdetail[1].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[2]))
                {
                    parameterValue = parameterdetail[2].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[3]))
                {
                    parameterUnit = parameterdetail[3].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[4]))
                {
                    method = parameterdetail[4].Trim();
                }
            }
        }
        /// <summary>
        /// Get the property and parameter information from IValvariaPropertyInstance
        /// The format of IValvariaPropertyInstance should be like "PropertyName:PropertyUnit:ParameterValue:ParameterUnit:Method:IBP:FBP:CutTemperatureUnit"
        /// </summary>
        /// <param name="independentPropIns">IValvariaPropertyInstance</param>
        /// <param name="propertyName">Result property name</param>
        /// <param name="propertyUnit">Result property unit</param>
        /// <param name="parameterValue">Result parameter value</param>
        /// <param name="parameterUnit">Result parameter unit</param>
        /// <param name="method">Result method</param>
        /// <param name="IBP">Result IBP</param>
        /// <param name="FBP">Result FBP</param>
        /// <param name="CutTemperatureUnit">Result CutTemperatureUnit</param>
        public static void GetIndependentPropertyDetailInfo(string independentPropIns, out string propertyName, out string propertyUnit, out string parameterValue, out string parameterUnit, out string method, out string IBP, out string FBP, out string CutTemperatureUnit)
        {
            propertyName = string.Empty;
            propertyUnit = string.Empty;
            parameterValue = string.Empty;
            parameterUnit = string.Empty;
            method = string.Empty;
            IBP = string.Empty;
            FBP = string.Empty;
            CutTemperatureUnit = string.Empty; 

            // The first five fields are read exactly as in the five-output overload.
            string[] parameterdetail = independentPropIns.Split(new char[] { ':' });
            if (parameterdetail.Count() >= 5)
            {
                if (!string.IsNullOrEmpty(parameterdetail[0]))
                {
                    propertyName = parameterdetail[0].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[1]))
                {
                    propertyUnit = parameterdetail[1].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[2]))
                {
                    parameterValue = parameterdetail[2].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[3]))
                {
                    parameterUnit = parameterdetail[3].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[4]))
                {
                    method = parameterdetail[4].Trim();
                }
            }

            // This block is tested separately from the one above, so the temperature fields are
            // set only when there are eight or more fields. For example, "A:u:15:C:M:100:200:C"
            // sets IBP to "100", FBP to "200" and CutTemperatureUnit to "C". With five to seven
            // fields, only the first five outputs are filled.
            if (parameterdetail.Count() >= 8)
            {
                if (!string.IsNullOrEmpty(parameterdetail[5]))
                {
                    IBP = parameterdetail[5].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[6]))
                {
                    FBP = parameterdetail[6].Trim();
                }
                if (!string.IsNullOrEmpty(parameterdetail[7]))
                {
                    CutTemperatureUnit = parameterdetail[7].Trim();
                }
            }
        }

        public static VALVARIAUserMethodInformation GetUserMethodInformation(string userMethod)
        {
            // Expected layout, separated by '@': method name, formula, engine formula, then zero
            // or more property elements. Fewer than three elements returns null. For example,
            // "M@f@e" gives a method whose property list is empty.
            string[] methodElements = userMethod.Split(new char[] { '@' });
            if (methodElements == null || methodElements.Count() == 0 || methodElements.Count() < 3)
            {
                return null;
            }
            VALVARIAUserMethodInformation userMethodInformation = new VALVARIAUserMethodInformation
            {
                MethodName = methodElements[0],
                FormulaString = methodElements[1],
                EngineFormulaString = methodElements[2],
                IndependentProperties = new List<VALVARIAPropertyInstanceInformation>()
            };

            // Each element from the fourth onward becomes one independent property, kept in input
            // order.
            for (int i = 3; i < methodElements.Count(); i++)
            {
                string propertyName, propertyUnit, parameterValue, parameterUnit, method;

                // Each property element is read as GetIndependentPropertyDetailInfo reads it: an
                // element with fewer than five colon-separated fields leaves every value empty.
                GetIndependentPropertyDetailInfo(methodElements[i], out propertyName, out propertyUnit, out parameterValue, out parameterUnit, out method);
                VALVARIAPropertyInstanceInformation information = new VALVARIAPropertyInstanceInformation
                {
                    PropertyName = propertyName,
                    PropertyUnit = propertyUnit,
                    ParameterValue = parameterValue,
                    ParameterUnit = parameterUnit,
                    Method = method
                };
                userMethodInformation.IndependentProperties.Add(information);
            }

            return userMethodInformation;
        }

        public static string GetAutoNavigatorToArgsPathOfAssayVM(IValvariaAssay assay, IValvariaViewModel assaymodel)
        {
            string specifiedpath = null;
            IValvariaViewModel autoNavigateModel = null;
            // The branches are tested in order. The first two cover every VALVARIAAssayViewModel, so
            // the back-blend branches apply only to other view model types.
            if (string.Equals(assaymodel.Type, "VALVARIAAssayViewModel") && assay.Description.Status == ValvariaAssayStatus.NotCharacterized)
            {
                // Find returns null when no child has this type, which sends control to the
                // fallback below.
                autoNavigateModel = assaymodel.Children.ToList().Find(x => string.Equals(x.Type, "ValvariaCharacterizationViewModel"));
            }
            else if (string.Equals(assaymodel.Type, "VALVARIAAssayViewModel") && assay.Description.Status != ValvariaAssayStatus.NotCharacterized)
            {
                autoNavigateModel = assaymodel.Children.ToList().Find(x => string.Equals(x.Type, "VALVARIAInputViewModel"));
            }
            else if (assay.IsBackBlend && assay.Description.Status != ValvariaAssayStatus.NotCharacterized)
            {
                autoNavigateModel = assaymodel.Children.ToList().Find(x => string.Equals(x.Type, "BackBlendingViewModel"));
            }
            else if (assay.IsBackBlend && assay.Description.Status == ValvariaAssayStatus.NotCharacterized)
            {
                autoNavigateModel = assaymodel.Children.ToList().Find(x => string.Equals(x.Type, "BackBlendingConventionalResultViewModel"));
            }

            // When no branch matched, or the matched child type is absent, the path falls back to
            // the assay view model's own DataId.
            if (autoNavigateModel != null)
            {
                specifiedpath = autoNavigateModel.DataId.ToString();
            }
            else
            {
                specifiedpath = assaymodel.DataId.ToString();
            }

            return specifiedpath;
        }

        /// <summary>
        /// Locates the recut view model under the given branch of the PIMS table
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public static IValvariaViewModel FindCutCrudesViewModel(IUnityContainer container, string branchName)
        {
            // Each level is found by comparing type-name strings. A missing level anywhere in the
            // chain yields null rather than an exception.
            IValvariaViewModel recutViewModel = null;
            //Find PIMS Table
            IValvariaViewModel pimsTable = container.Resolve<IValvariaDocument>().Models.FirstOrDefault(x => x.Type == "VALVARIAPimsTableViewModel");
            if (pimsTable != null)
            {
                //Find all branches
                IValvariaViewModel allBranches = pimsTable.Children.FirstOrDefault(x => x.Type == "VALVARIAPimsAssayBranchesViewModel");
                if(allBranches != null)
                {
                    //Find specific branch
                    IValvariaViewModel specBranch = allBranches.Children.FirstOrDefault(x => x.Name == branchName);
                    if (specBranch!=null)
                    {
                        //Find redux VM under specific branch
                        recutViewModel = specBranch.Children.FirstOrDefault(x => x.Type == "VALVARIAReCutViewModel");
                    }
                }
            }
            return recutViewModel;
        }

        public static void AddAssayViewModelToNavigationPane(IUnityContainer container, IValvariaAssay valvariaAssay)
        {
            // The new view model is attached under the current case's assays node.
            IValvariaViewModel valvariaAssayVM_Parent = FindAssaysViewModel(container);

            // Nothing is added when a child of that node already carries an assay with the same
            // uuid, so repeated calls do not create duplicate nodes.
            if (!IsThisAssayVMExisting(valvariaAssay, valvariaAssayVM_Parent) && valvariaAssay != null)
            {
                //Add new VALVARIA assay, should have only one.
                IValvariaViewModel newAssayVM = null;
                // Only the Assay and BlendAssay types get a view model. Any other type leaves
                // newAssayVM null, and nothing is added.
                if (valvariaAssay.AssayType == ValvariaAssayType.Assay)
                {
                    // View models are resolved from the container by their registration name.
                    newAssayVM = container.Resolve<IValvariaViewModel>("VALVARIAAssayViewModel");
                }
                else if (valvariaAssay.AssayType == ValvariaAssayType.BlendAssay)
                {
                    newAssayVM = container.Resolve<IValvariaViewModel>("VALVARIABlendAssayViewModel");
                }

                if (newAssayVM != null)
                {
                    newAssayVM.Name = valvariaAssay.Name;
                    newAssayVM.IsLoaded = false;
                    newAssayVM.Parent = valvariaAssayVM_Parent;
                    newAssayVM.SetDataObject(valvariaAssay);
                    valvariaAssayVM_Parent.Children.Add(newAssayVM);
                    // Status listeners are notified only after the new child is in place.
                    valvariaAssayVM_Parent.RaiseStatusChanged();
                }
            }
        }

        private static IValvariaViewModel FindAssaysViewModel(IUnityContainer container)
        {
            // Finds the assays node among the current case model's children by its type string.
            // The result is null when no such child exists.
            IValvariaViewModel assaysModel = container.Resolve<IValvariaDocument>().GetCurrentCaseModel().Children.FirstOrDefault(x => x.Type == "VALVARIAAssaysViewModel");
            return assaysModel;
        }

        private static bool IsThisAssayVMExisting(IValvariaAssay valvariaAssay, IValvariaViewModel assaysVM)
        {
            // Children whose data object is not an assay are skipped, and the rest are matched by
            // uuid.
            IValvariaViewModel foundAssayVM = assaysVM.Children.FirstOrDefault(x => (x.GetDataObject() as IValvariaAssay) != null && (x.GetDataObject() as IValvariaAssay).uuid == valvariaAssay.uuid);

            if (foundAssayVM != null)
            {
                return true;
            }

            return false;
        }
                
        /// <summary>
        /// Removes the view model of the given assay from the navigation pane
        /// </summary>
        /// <param name="container"></param>
        /// <param name="matchedAssay"></param>
        public static void RemoveAssayViewModelFromNavigationPane(IUnityContainer container, IValvariaAssay matchedAssay)
        {
            IValvariaViewModel assaysVM = FindAssaysViewModel(container);

            if (assaysVM != null)
            {
                // The first child whose data object is an assay with the matching uuid is chosen.
                // Nothing happens when the assays node or a matching child is missing.
                IValvariaViewModel foundAssayVM = assaysVM.Children.FirstOrDefault(v => {
                    IValvariaAssay assayTmp = v.GetDataObject() as IValvariaAssay;
                    if (assayTmp != null)
                    {
                        if(assayTmp.uuid.Equals(matchedAssay.uuid))
                        {
                            return true;
                        }
                    }
                    return false;
                });

                if (foundAssayVM != null)
                {
                    assaysVM.Children.Remove(foundAssayVM);
                }
            }
        }
    }
}
