/*
 * Runs a short-cut distillation over a set of assays and appends reference, calculated and
 * percent-difference values to matching preview data records. ShortCutDistillation checks the
 * fractionation model and the update-or-preview state, opens a progress window and passes a
 * six-item argument list to a work thread. ShortCutDistillationForStandaloneInWorkThread builds a
 * slate of pure components and micro-cuts on pWrapper, then for each normal assay it normalizes
 * feed yields, derives densities, configures a crude and a column, reads product flows and
 * distillation curves, and evaluates mapped properties per cut. Its results go into the shared
 * ProdFlow and ProdDistTemp dictionaries and into RawDataPreview records. The remaining helpers
 * turn fractionation tuning text into Celsius and reciprocal values, compute a sharp-separation
 * yield for one product cut, and map viscosity to and from a double-log index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;

using SCDVisualization.SCDAccess;
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutPreviewViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        public VALVARIAReCutAssayValueList AssayValueList
        {
            get
            {
                return _assayValueList;
            }
        }
        /// <summary>
        /// Every per-component and per-cut array built here is allocated once and reused for each
        /// assay in turn, so an entry that is not overwritten for an assay keeps the value from the
        /// previous one. pWrapper must be used in this order: initializeSCD, slate definitions,
        /// then per assay the crude, column and configuration calls, and finally XSCDdestroy.
        /// </summary>
        private void ShortCutDistillationForStandaloneInWorkThread(IEnumerable<IValvariaAssay> assays)
        {
            // Clears the shared result dictionaries so that keys from an earlier run are gone
            // before the Add calls further down, which throw on a key that is already present.
            ProdDistTemp.Clear();
            ProdDistYield.Clear();
            ProdFlow.Clear();
            ProdDistNum.Clear();
            // The assays sequence is counted here and later read with ElementAt, so it is
            // enumerated more than once.
            int allAassyFeeds = assays.Count();
            int allCounts = PureComponentTags.Count();
            // componentOrig and compNameTags run in parallel: index i holds the component name
            // looked up from the cut tag and the tag itself.
            string[] componentOrig = new string[allCounts];
            string[] compNameTags = new string[allCounts];

            for (int i = 0; i < allCounts; i++)
            {
                componentOrig[i] = FindComponentNameByCutTag(PureComponentTags.ElementAt(i));
                compNameTags[i] = PureComponentTags.ElementAt(i);
            }
            IValvariaComponentList compList = _container.Resolve<IValvariaComponentList>();

            IValvariaComponent newComp = null;
            double[] BP = new double[allCounts];
            double[] wSI = new double[allCounts];
            // A component whose boiling point or StdLiquidDensity is not available keeps 0 in BP
            // or wSI.
            for (int i = 0; i < allCounts; i++)
            {
                newComp = compList.FindComponent(componentOrig[i]);
                BP[i] = 0;
                if (newComp.BoilingPoint.VType != ValvariaValueType.avtNotAvailable)
                {
                    BP[i] = newComp.BoilingPoint.ValueSI;
                }
                IValvariaPropertyValue tmpWSI = newComp.GetPropertyByName("StdLiquidDensity");
                if (tmpWSI != null && tmpWSI.VType != ValvariaValueType.avtNotAvailable)
                {
                    wSI[i] = tmpWSI.ValueSI;
                }
                else
                {
                    wSI[i] = 0;
                }
            }

            int numCol = NormalFracCutTags.Count();
            string[] colName = new string[numCol];
            string[] colNameTag = new string[numCol];

            // The micro-cut count comes from the first assay only. Per-assay arrays place the pure
            // components first and the micro-cuts after them; with 3 components and 50 micro-cuts,
            // nExpProp is 53 and micro-cut i sits at index 3 + i.
            int numMicroCuts = assays.First().MicroCuts.Cuts.Length;
            int nExpProp = numMicroCuts + allCounts;
            double[] zFeedYield = new double[nExpProp];
            double[] dSpGUCyield = new double[nExpProp];
            double[] xVisKCYield = new double[nExpProp];
            double[] yVisK40 = new double[nExpProp];
            double[] dSpPerf = new double[nExpProp];
            // wSI_tmp and the CrudeBulk arrays use a different layout: pure components first, then
            // one entry per product column cut from NormalFracCutTags.
            double[] wSI_tmp = new double[allCounts + numCol];
            for (int i = 0; i < allCounts; i++)
            {
                // Component yields start at 0 and are filled from mass composition per assay,
                // while component densities are seeded once from the component list and never
                // overwritten.
                zFeedYield[i] = 0.0;
                dSpGUCyield[i] = wSI[i];
                wSI_tmp[i] = wSI[i];
            }
            ArrayList ABulkVect = new ArrayList();
            ArrayList ABulkVectCutComp = new ArrayList();
            Dictionary<string, double[]> ABulkCompMap = new Dictionary<string, double[]>();
            ArrayList ACutYield = new ArrayList();
            double[] CrudeBulkSG = new double[allCounts + numCol];
            double[] CrudeBulkSG2 = new double[allCounts + numCol];
            double[] CrudeVolumeSG = new double[allCounts + numCol];
            string CrudeName = "SCDSLATE";
            // The slate must exist before any micro-cut definition is added to it.
            initializeSCD(CrudeName);
            for (int i = 0; i < allCounts; i++)
            {
                // Each pure component is added with its boiling point as both temperature
                // arguments and the flag set to true.
                pWrapper.AddMicroCutDefToSlate(CrudeName, componentOrig[i], BP[i], BP[i], true); //adding pure components
            }
            var deltaTemperatures = assays.First();
            for (int i = 0; i < deltaTemperatures.MicroCuts.Cuts.Length; i++)
            {
                // The micro-cut name uses the upper temperature truncated to an int in current
                // units, so 350.7 gives "NBP-350"; two cuts whose upper temperatures truncate to
                // the same value get the same name.
                var temperatureDelta = (int)deltaTemperatures.MicroCuts.Cuts[i].UpperTemperature.ValueInCurrentUnits;
                pWrapper.AddMicroCutDefToSlate(CrudeName, "NBP-" + temperatureDelta, deltaTemperatures.MicroCuts.Cuts[i].UpperTemperature.ValueInCurrentUnits, deltaTemperatures.MicroCuts.Cuts[i].LowerTemperature.ValueInCurrentUnits, false);
            }
            IValvariaCalculateAssay engine = _container.Resolve<IValvariaCalculateAssay>();
            // y is incremented for every assay, skipped or not, so the progress step passed below
            // is always j + 1.
            int y = -1;
            for (int j = 0; j < allAassyFeeds; j++)
            {
                // Only the per-assay cut collections are cleared; ABulkVect is not cleared and
                // keeps growing across assays.
                ABulkVectCutComp.Clear();
                ABulkCompMap.Clear();
                y++;
                IValvariaAssay aAssay = assays.ElementAt(j);
                // An assay with no description or a non-normal status adds nothing to ProdFlow,
                // ProdDistTemp or any data record.
                if (aAssay.Description == null || aAssay.Description.Status != ValvariaAssayStatus.asNormal)
                {
                    // keep orginal value;
                }
                else
                {
                    string assayName = aAssay.Name;

                    VALVARIAProgressWindowHelp.RefreshProgress(assayName, y + 1);

                    #region microcuts
                    // Micro-cut weight yields come from the first CutYieldByWt property instance;
                    // a micro-cut with no value keeps whatever its entry already held.
                    var pis = aAssay.MicroCuts.Properties.PropertyInstancesForProperty("CutYieldByWt");
                    if (pis != null && pis.Count() > 0)
                    {
                        for (int i = 0; i < numMicroCuts; i++)
                        {
                            IValvariaPropertyValue pv = aAssay.MicroCuts[aAssay.MicroCuts.Cuts[i], pis.First()];
                            if (pv != null)
                            {
                                zFeedYield[allCounts + i] = pv.ValueInCurrentUnits;
                            }
                        }
                    }
                    #endregion
                    #region Calc req'd props
                    // A bulk cut spanning -12345 to 12345 in SI covers the whole crude, so
                    // MassComposition evaluated on it gives each component's share of the feed.
                    IValvariaCutDescription cutDescription = aAssay.CreateCut();
                    cutDescription.Name = "Bulk";
                    cutDescription.LowerTemperature.ValueSI = -12345;
                    cutDescription.UpperTemperature.ValueSI = 12345;
                    IValvariaPropertyInstance propInstance = aAssay.CreatePropertyInstance("MassComposition");
                    IValvariaPropertyValue propValue = propInstance.CreatePropertyValue();
                    // One property instance and one value object are reused for every component;
                    // only the parameter string changes between engine calls.
                    for (int i = 0; i < allCounts; i++)
                    {
                        propInstance.Parameter.StringValue = compNameTags[i];
                        engine.CalculateProperty(aAssay, cutDescription, propInstance, propValue);
                        if (propValue != null && propValue.VType != ValvariaValueType.avtNotAvailable)
                        {
                            zFeedYield[i] = propValue.ValueSI;
                        }
                    }
                    // This sums all nExpProp entries of zFeedYield and rescales them to
                    // percent. Example: entries 2, 3, 5 sum to 10 and become 20, 30, 50. A zero
                    // sum gives NaN or infinity in every entry.
                    double wtssum = 0.0;
                    /* sum */
                    for (int i = 0; i < nExpProp; i++)
                    {
                        wtssum += zFeedYield[i];
                    }
                    for (int i = 0; i < nExpProp; i++)
                    {
                        zFeedYield[i] = zFeedYield[i] / wtssum * 100.0;
                    }
                    #region StdLiquidDensity
                    // Micro-cut densities come from the first StdLiquidDensity instance, in
                    // current units, filling the entries after the components.
                    var pis1 = aAssay.MicroCuts.Properties.PropertyInstancesForProperty("StdLiquidDensity");
                    if (pis1 != null && pis1.Count() > 0)
                    {
                        for (int i = 0; i < numMicroCuts; i++)
                        {
                            IValvariaPropertyValue pv2 = aAssay.MicroCuts[aAssay.MicroCuts.Cuts[i], pis1.First()];
                            if (pv2 != null)
                            {
                                dSpGUCyield[allCounts + i] = pv2.ValueInCurrentUnits;
                            }
                        }
                    }
                    // dSpPerf and yVisK40 are fixed multiples of the density and xVisKCYield is
                    // the reciprocal of dSpPerf, so a zero density gives infinity in xVisKCYield.
                    for (int i = 0; i < nExpProp; i++)
                    {
                        dSpPerf[i] = dSpGUCyield[i] * 0.00100201615670891;
                        xVisKCYield[i] = 1.0 / dSpPerf[i];
                        yVisK40[i] = dSpGUCyield[i] * 997.9879;
                    }

                    #endregion
                    #endregion

                    // The crude definition, the column and the matrix are created only when j is
                    // 0; later assays reuse them and only push new properties, process the
                    // configuration and reinitialize model variables before results are read.
                    string crudeName = "AtmCrudeBase";
                    if (j == 0)
                    {
                        var crudeComponentOrder = 0;
                        pWrapper.AddCrudeDefinition(crudeName, crudeComponentOrder);
                    }
                    UpdateCrudeAssayProperty(crudeName, zFeedYield, dSpPerf, xVisKCYield, yVisK40);
                    string colTag = "T_100";
                    if (j == 0)
                    {
                        // CreateColumn fills colName and colNameTag, which the result reads below
                        // depend on.
                        CreateColumn(crudeName, colTag, colName, colNameTag, numCol, componentOrig, compNameTags, allCounts);
                    }
                    pWrapper.ProcessConfiguration();
                    if (j == 0)
                    {
                        pWrapper.GenerateXLPMatrix();
                    }
                    pWrapper.ReInitializeModelVariables();
                    #region Retrieve Yield
                    // The first column product returns its total flow in colflow[0] and its
                    // composition in prodResult. Each component flow is total flow times fraction:
                    // a flow of 200 with fraction 0.05 gives 10.
                    double[] colflow = new double[1];
                    double[] prodResult = new double[nExpProp];
                    pWrapper.GetCrudeColProdCutComp(colName[0], prodResult, colflow, nExpProp);

                    for (int col = 0; col < allCounts; col++)
                    {
                        double[] flow = new double[1];
                        flow[0] = colflow[0] * prodResult[col];
                        // ProdFlow keys join the assay name and the component name with no
                        // separator; an existing key is overwritten.
                        if (ProdFlow.ContainsKey(assayName + componentOrig[col]))
                        {
                            ProdFlow[assayName + componentOrig[col]] = flow[0];
                        }
                        else
                        {
                            ProdFlow.Add(assayName + componentOrig[col], flow[0]);
                        }
                        // CrudeBulkSG receives component flows at indexes below allCounts and
                        // product cut flows after them, matching the wSI_tmp layout.
                        CrudeBulkSG[col] = flow[0];
                    }
                    // For each product cut the full composition is read, and its micro-cut part
                    // (indexes allCounts onward) is copied into prodMCuts, which feeds the
                    // engine's per-cut property calculation.
                    for (int cut = 0; cut < numCol; cut++)
                    {
                        double[] cFlow = new double[1];
                        double[] prodCut = new double[nExpProp];
                        double[] prodMCuts = new double[numMicroCuts];

                        pWrapper.GetCrudeColProdCutComp(colName[cut], prodCut, cFlow, nExpProp);
                        ABulkVect.Add(prodCut);
                        int k = 0;
                        for (int mc = 0; mc < numMicroCuts; mc++)
                        {
                            k = mc + allCounts;
                            prodMCuts[mc] = prodCut[k];
                        }

                        ABulkVectCutComp.Add(prodMCuts);
                        ABulkCompMap.Add(colName[cut], prodMCuts);

                        // Product cut flows are added with Add, so the assay name plus cut name
                        // key must not already be present.
                        ProdFlow.Add(assayName + colName[cut], cFlow[0]);
                        CrudeBulkSG[cut + allCounts] = cFlow[0];
                    }
                    // Yield points are divided by 100 to turn percent into fractions before the
                    // curve call, so 50 becomes 0.5; the returned temperatures are stored under
                    // the assay name plus cut name.
                    for (int cut = 0; cut < numCol; cut++)
                    {
                        int nYieldPoint = 0;
                        double[] distTemp = null;
                        double[] tsimP = null;
                        // With no yields stored, the point count is numYield and fresh arrays are
                        // built; otherwise the count and the yield array come from ProdDistNum and
                        // ProdDistYield for this cut.
                        if (ProdDistYield == null || ProdDistYield.Count() == 0)
                        {
                            nYieldPoint = numYield;
                            distTemp = new double[nYieldPoint];
                            tsimP = new double[nYieldPoint];
                            for (int n = 0; n < numYield; n++)
                            {
                                tsimP[n] = YieldPoints31[n];
                            }
                        }
                        else
                        {
                            nYieldPoint = ProdDistNum[colName[cut]];
                            tsimP = ProdDistYield[assayName + colName[cut]];
                            distTemp = new double[nYieldPoint];
                        }
                        for (int n = 0; n < nYieldPoint; n++)
                        {
                            tsimP[n] = YieldPoints31[n] / 100.0;
                        }

                        pWrapper.GetColumnProductDistCurve(colName[cut], 1, tsimP, distTemp, nYieldPoint);
                        ProdDistTemp.Add(assayName + colName[cut], distTemp);
                    }
                    // Density per product cut is computed from the micro-cut vectors and stored
                    // after the component densities in wSI_tmp, which the cut-yield calculations
                    // below read.
                    double[] netvDouble = new double[numCol];
                    engine.SCDCalculateProperty(aAssay, ABulkVectCutComp, null, "StdLiquidDensity", netvDouble);
                    for (int cut = 0; cut < numCol; cut++)
                    {
                        wSI_tmp[cut + allCounts] = netvDouble[cut];
                    }

                    string compName = null;
                    string unitName = null;

                    // A properties table holding one cut over the full -12345 to 12345 range lets
                    // each SI value be written and read back in the chosen display unit.
                    IValvariaPropertiesForCutsTable pcMap = aAssay.CreatePropertiesForCutsTable("");
                    IValvariaPropertyInstance evalProp = null;
                    IValvariaCutDescription optCutTemp = pcMap.Cuts.CreateCut();
                    optCutTemp.Name = string.Empty;
                    optCutTemp.UpperTemperature.ValueSI = 12345.0;
                    optCutTemp.LowerTemperature.ValueSI = -12345.0;
                    foreach (string propertyTag in MappedPropertyTags)
                    {
                        var propertyInstanceInformation = GetPropertyInstanceInformation(propertyTag);
                        compName = propertyInstanceInformation.PropertyName;
                        unitName = propertyInstanceInformation.PropertyUnit;
                        evalProp = pcMap.Properties.CreatePropertyInstance(compName);
                        pcMap.CreateAt(optCutTemp, evalProp);

                        // Volume and weight cut yields come from CutYieldCalculation with second
                        // argument 1 or 0, writing into CrudeBulkSG2 or CrudeVolumeSG; the product
                        // cut part starts at index allCounts. Every other property is computed by
                        // the engine from the micro-cut vectors.
                        if (string.Equals(compName.ToLower(System.Globalization.CultureInfo.InvariantCulture), "cutyieldbyvol"))
                        {
                            CutYieldCalculation(0, 1, wSI_tmp, CrudeBulkSG, CrudeBulkSG2, allCounts, allCounts + numCol);
                            for (int i = 0; i < numCol; i++)
                            {
                                netvDouble[i] = CrudeBulkSG2[i + allCounts];
                            }
                        }
                        else if (string.Equals(compName.ToLower(System.Globalization.CultureInfo.InvariantCulture), "cutyieldbywt"))
                        {
                            CutYieldCalculation(0, 0, wSI_tmp, CrudeBulkSG, CrudeVolumeSG, allCounts, allCounts + numCol);
                            for (int i = 0; i < numCol; i++)
                            {
                                netvDouble[i] = CrudeVolumeSG[i + allCounts];
                            }
                        }
                        else
                        {
                            engine.SCDCalculateProperty(aAssay, ABulkVectCutComp, evalProp, compName, netvDouble);
                        }

                        IValvariaUnitValue unitVal = null;
                        // unitVal stays null when the property has no unit dimension or the unit
                        // name is empty.
                        if (evalProp.Property.UnitDimensionName != null && !string.Equals(unitName, "", StringComparison.Ordinal))
                        {
                            unitVal = ValvariaUnitTable.FindDimension(evalProp.Property.UnitDimensionName).FindValue(unitName);
                        }
                        for (int i = 0; i < numCol; i++)
                        {
                            // NaN results are left as NaN; every other value is set in SI and
                            // replaced by its value in unitVal.
                            if (!double.IsNaN(netvDouble[i]))
                            {
                                pcMap[optCutTemp, evalProp].ValueSI = netvDouble[i];
                                netvDouble[i] = pcMap[optCutTemp, evalProp].GetValueInUnits(unitVal);
                            }
                        }
                        // rtnColumnWiseIndex advances for every checked cut that has a record and
                        // indexes the full component-plus-cut yield arrays; refineryTypeIndex
                        // advances only for cuts that are not pure components and indexes
                        // netvDouble. With CutTags [C1, N1] and C1 pure, C1 reads index 0 of the
                        // yield array and N1 reads netvDouble[0].
                        var rtnColumnWiseIndex = 0;
                        var refineryTypeIndex = 0;
                        foreach (var cutTag in CutTags)
                        {
                            if (RecutPropertyValueGetter.IsCutPropertyChecked(cutTag, propertyTag))
                            {
                                int itemIndex = VALVARIAReCutColumnIndexes.PreviewColumns.Property;
                                int indexCut = VALVARIAReCutColumnIndexes.PreviewColumns.Cut;
                                // The preview record is located by matching the property tag and
                                // cut tag in the preview's property and cut columns; without a
                                // record, neither index advances.
                                VALVARIADataRecord dataRecord = RawDataPreview.DataRecords.FirstOrDefault(x => x[itemIndex] as string == propertyTag && x[indexCut] as string == cutTag);
                                if (dataRecord != null)
                                {
                                    PSCAssayContract.Mode mode = AFAMPIMSServiceProxy.GetModeByBranchName(AssayBranchName);
                                    string assayTag = FindAssayTagByAssayName(aAssay.Name);
                                    double? refineryTypeAssayPropertyValue = RecutPropertyValueGetter.GetCutPropertyValue(mode, assayTag, cutTag, propertyTag);
                                    // Starts as NaN, so a pure component whose property is not
                                    // available shows NaN.
                                    double? rtnColumnValue = double.NaN;
                                    if (PureComponentTags.Contains(cutTag))
                                    {
                                        if (string.Equals(compName.ToLower(System.Globalization.CultureInfo.InvariantCulture), "cutyieldbyvol"))
                                        {
                                            rtnColumnValue = CrudeBulkSG2[rtnColumnWiseIndex];
                                        }
                                        else if (string.Equals(compName.ToLower(System.Globalization.CultureInfo.InvariantCulture), "cutyieldbywt"))
                                        {
                                            rtnColumnValue = CrudeVolumeSG[rtnColumnWiseIndex];
                                        }
                                        else
                                        {
                                            var rtnColumnComponent = FindComponentNameByCutTag(cutTag);
                                            newComp = compList.FindComponent(rtnColumnComponent);
                                            IValvariaPropertyValue property = newComp.GetPropertyByName(compName);
                                            if (property != null && property.VType != ValvariaValueType.avtNotAvailable)
                                            {
                                                rtnColumnValue = property.ValueSI;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        rtnColumnValue = netvDouble[refineryTypeIndex];
                                        refineryTypeIndex++;
                                    }
                                    rtnColumnWiseIndex++;
                                    // The difference is taken on the engine values before they are
                                    // converted for display, then scaled by 100 to a percentage.
                                    var diff = RecutPropertyValueGetter.GetDiff(refineryTypeAssayPropertyValue, rtnColumnValue);
                                    double scale = 100d;
                                    double? diffPercentage = diff * scale;
                                    if (refineryTypeAssayPropertyValue.HasValue)
                                    {
                                        refineryTypeAssayPropertyValue = VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine(refineryTypeAssayPropertyValue.Value);
                                    }
                                    if (rtnColumnValue.HasValue)
                                    {
                                        rtnColumnValue = VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine(rtnColumnValue.Value);
                                    }
                                    // Three columns are appended in this order: reference value,
                                    // calculated value, percent difference.
                                    dataRecord.DataColumns.Add(refineryTypeAssayPropertyValue);
                                    dataRecord.DataColumns.Add(rtnColumnValue);
                                    dataRecord.DataColumns.Add(diffPercentage);
                                }
                            }
                        }
                    }
                    #endregion
                }

            }

            // The slate is destroyed only after every assay has been processed, then the progress
            // window is closed.
            pWrapper.XSCDdestroy();
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }
        /// <summary>
        /// Returns early, with no progress window, when there is no fractionation overlap model or
        /// the fractionation child reports an invalid model.
        /// </summary>
        private void ShortCutDistillation(IEnumerable<IValvariaAssay> assays, GridControls.DataTable allCutsInformation,
            System.Data.DataTable allPropertiesInformation, GridControls.DataTable allPropertiesCutsMap, GridControls.DataTable dtReturn, int model)
        {
            if (FractionationOverlapModel == null || FractionationOverlapModel.Count == 0)
            {
                return;
            }

            bool fractionModelIsValid = true;
            // The fractionation child is asked for validity through a command; a missing child or
            // a result that is not a bool leaves the model treated as valid.
            IValvariaViewModel fractionation = GetChildByType("VALVARIAReCutFractionationViewModel");
            if (fractionation != null)
            {
                VALVARIACommandGeneralResult validateResult = new VALVARIACommandGeneralResult();
                fractionation.RunCommand("GetvalidateFractionationModel", validateResult);
                if (validateResult.Result != null)
                {
                    if ((validateResult.Result as bool?).HasValue)
                    {
                        fractionModelIsValid = (validateResult.Result as bool?).Value;
                    }
                }

            }
            if (fractionModelIsValid == false)
            {
                System.Windows.MessageBox.Show(VALVARIAShellResource.Message_InputIncomplete, VALVARIAShellResource.Shell_ProductName);
                return;
            }

            // The update prompt is used when there is no Parent or its answer is not a bool; only
            // an explicit false picks the preview prompt.
            bool updateOrPreview = true;
            if (Parent != null)
            {
                VALVARIACommandGeneralResult isDuringUpdateAssay = new VALVARIACommandGeneralResult();
                Parent.RunCommand("GetIsDuringUpdateAssay", isDuringUpdateAssay);
                if (isDuringUpdateAssay.Result != null)
                {
                    if ((isDuringUpdateAssay.Result as bool?).HasValue)
                    {
                        updateOrPreview = (isDuringUpdateAssay.Result as bool?).Value;
                    }
                }

            }
            string progressString = updateOrPreview ? VALVARIABasicScreensResource.ProgressWindow_UpdatePromptText : VALVARIABasicScreensResource.ProgressWindow_PreviewPromptText;
            VALVARIAProgressWindowHelp.Initialize(null);
            // The progress window is sized with one step per assay.
            VALVARIAProgressWindowHelp.InitializeProgressWindow(progressString, assays.Count());


            // The order of this list must match the indexes read in the work-thread method:
            // assays, cut table, property table, property-cut map, return table, model.
            var paraList = new List<object> { assays, allCutsInformation, allPropertiesInformation, allPropertiesCutsMap, dtReturn, model };



            VALVARIAProgressWindowHelp.StartWorkThread(ShortCutDistillationForAMInWorkThread, paraList);
            VALVARIAProgressWindowHelp.ShowProgressWindow();
        }
        /// <summary>
        /// Adapts the object-typed thread argument to the list overload; any other argument type is
        /// ignored.
        /// </summary>
        private void ShortCutDistillationForAMInWorkThread(object parameter)
        {
            List<object> parameterList = parameter as List<object>;
            if (parameterList != null)
            {
                ShortCutDistillationForAMInWorkThread(parameterList);
            }
        }

        /// <summary>
        /// Arguments are unpacked only when exactly six are present; model stays -1 when the sixth
        /// entry is null.
        /// </summary>
        private void ShortCutDistillationForAMInWorkThread(List<object> args)
        {
            if (args != null && args.Count == 6)
            {
                IEnumerable<IValvariaAssay> assays = args[0] as IEnumerable<IValvariaAssay>;
                GridControls.DataTable allCutsInformation = args[1] as GridControls.DataTable;


                System.Data.DataTable allPropertiesInformation = args[2] as System.Data.DataTable;
                GridControls.DataTable allPropertiesCutsMap = args[3] as GridControls.DataTable;
                GridControls.DataTable dtReturn = args[4] as GridControls.DataTable;
                int model = -1;

                if (args[5] != null)
                {
                    model = (int)args[5];
                }
            }
        }




        /// <summary>
        /// The caller allocates every output array with at least fcutlist.Count entries. Product
        /// names come from each entry's tag, display tags from its description with the tag as
        /// fallback, and every offset is set to 0.
        /// </summary>
        private void GetTuningParameters(List<fractionationData> fcutlist, string[] prodName, string[] prodNameTag, double[] ecpTemp,
            double[] ecpOffset, double[] siTops, double[] siBottoms)
        {
            int numProds = fcutlist.Count;
            string tunitType = CutUnit.Unit;
            for (int i = 0; i < numProds; i++)
            {
                fractionationData fCut = fcutlist[i];
                prodName[i] = fCut.sTag;
                prodNameTag[i] = fCut.sDescription;
                if (string.IsNullOrEmpty(prodNameTag[i]) == true) prodNameTag[i] = prodName[i];
                ecpOffset[i] = 0.0;
            }

            //convert tokens into double values
            for (int i = 0; i < numProds; i++)
            {
                fractionationData fCut = fcutlist[i];

                double tmpValue;

                // A failed TryParse leaves tmpValue at 0, so unparsable text becomes 0; parsing
                // uses the current culture.
                double.TryParse(fCut.sEFCT, out tmpValue);
                ecpTemp[i] = tmpValue;

                // Top and bottom values are stored as reciprocals, so "4" becomes 0.25, while 0 or
                // unparsable text stays 0.
                double.TryParse(fCut.sITop, out tmpValue);
                if (tmpValue != 0)
                    siTops[i] = 1.0 / tmpValue;
                else siTops[i] = tmpValue;

                double.TryParse(fCut.sIButton, out tmpValue);
                if (tmpValue != 0)
                    siBottoms[i] = 1.0 / tmpValue;
                else siBottoms[i] = tmpValue;

            }

            //convert temp units to C
            switch (tunitType)
            {
                case "F":
                    {
                        for (int i = 0; i < numProds; i++)
                        {
                            ecpTemp[i] = (ecpTemp[i] - 32.0) * 5.0 / 9.0;
                        }
                        break;
                    }
                case "K":
                    {
                        for (int i = 0; i < numProds; i++)
                        {
                            ecpTemp[i] = ecpTemp[i] - 273.15;

                        }
                        break;
                    }
                case "R":
                    {
                        for (int i = 0; i < numProds; i++)
                        {
                            ecpTemp[i] = (ecpTemp[i] - 491.67) * 5.0 / 9.0;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns 0 when there is no CutCrudeObject, when no property instance is created, or when
        /// the engine result is not marked as calculated.
        /// </summary>
        private double GetSharpSeparationYieldForProductCut(IValvariaAssay assay, string prodName, int basis)
        {
            double result = 0;
            if (CutCrudeObject == null) return result;

            double IBP = VALVARIAPreDefineValue.FEMPTY;
            double FBP = VALVARIAPreDefineValue.FEMPTY;
            string cutUnitValue = "C";
            bool isPureComponent = false;
            int cutIndex = -1;
            // The loop does not stop at the first match, so if several entries share the code, the
            // last one wins.
            for (int j = 0; j < CutCrudeObject.CutInfoList.Count(); j++)
            {
                if (prodName == CutCrudeObject.CutInfoList[j].PIMSCutCode)
                {
                    cutIndex = j;
                    var newIbp = CutCrudeObject.CutInfoList[j].NewIBP;
                    // An IBP within TOL of PC is replaced by the maximum boiling point from
                    // CutCrudeObject.
                    IBP = Math.Abs(newIbp - VALVARIAPreDefineValue.PC) < VALVARIAPreDefineValue.TOL
                        ? CutCrudeObject.GetMaxBoilingPoint(UnityContainer)
                        : newIbp;
                    FBP = CutCrudeObject.CutInfoList[j].NewFBP;
                    isPureComponent = CutCrudeObject.CutInfoList[j].IsPureComponent;
                    cutUnitValue = CutCrudeObject.CutInfoList[j].TemperatureUnit;
                }
            }
            // A product name with no matching cut entry is treated as a pure component.
            if (cutIndex < 0)
            {
                isPureComponent = true;
            }

            IValvariaCalculateAssay engine = _container.Resolve<IValvariaCalculateAssay>();
            if (cutUnitValue == string.Empty) cutUnitValue = "C";
            IValvariaUnitValue unitValue = ValvariaUnitTable.FindDimension("Temperature").FindValue(cutUnitValue);
            IValvariaCutDescription cutDescription = assay.CreateCut();
            cutDescription.Name = prodName;
            double uppre = FBP;
            double lowre = IBP;
            // -12345 and 12345 mark open bounds; these, and all pure-component bounds, are first
            // replaced by the assay's initial and final boiling points in the cut's unit.
            if ((IBP == -12345.0) | isPureComponent)
            {
                IBP = assay.InitialBoilingPoint.GetValueInUnits(unitValue);
            }
            if ((FBP == 12345.0) | isPureComponent)
            {
                FBP = assay.FinalBoilingPoint.GetValueInUnits(unitValue);
            }

            if (isPureComponent)
            {
                IBP -= 10.0;
                FBP += 10.0;
            }
            cutDescription.LowerTemperature.SetValueInUnits(IBP, unitValue);
            cutDescription.UpperTemperature.SetValueInUnits(FBP, unitValue);
            // After the bounds are set in units, open bounds of ordinary cuts are restored in SI,
            // and pure components get the full -12345 to 12345 SI range, overriding the widened
            // values set above.
            if (uppre == 12345.0 && !isPureComponent)
            {
                cutDescription.UpperTemperature.ValueSI = uppre;
            }
            if (lowre == -12345.0 && !isPureComponent)
            {
                cutDescription.LowerTemperature.ValueSI = lowre;
            }
            if (isPureComponent)
            {
                cutDescription.LowerTemperature.ValueSI = -12345.0;
                cutDescription.UpperTemperature.ValueSI = 12345.0;

            }
            IValvariaPropertyInstance propInstance = null;

            // A basis of 2 selects the volume-based property and any other basis the mass or
            // weight one; a pure component's composition is requested by its product name.
            if (isPureComponent)
            {
                if (basis == 2)
                {
                    propInstance = assay.CreatePropertyInstance("VolumeComposition");
                }
                else
                {
                    propInstance = assay.CreatePropertyInstance("MassComposition");
                }
                propInstance.Parameter.StringValue = prodName;
            }
            else
            {
                if (basis == 2)
                {
                    propInstance = assay.CreatePropertyInstance("CutYieldByVol");
                }
                else
                {
                    propInstance = assay.CreatePropertyInstance("CutYieldByWt");
                }
            }

            if (propInstance == null) return result;

            IValvariaPropertyValue propValue = propInstance.CreatePropertyValue();
            engine.CalculateProperty(assay, cutDescription, propInstance, propValue);
            if (propValue != null && propValue.VType == ValvariaValueType.avtCalculated)
                result = propValue.ValueSI;
            return result;
        }
        /// <summary>
        /// The multi-tower run is passed to _service with the same assays.
        /// </summary>
        private void ShortCutDistillationForAMInWorkThreadFromOOMF_MultiTower(IEnumerable<IValvariaAssay> assays)
        {
            _service.ShortCutDistillationForAMInWorkThreadFromOOMF_MultiTower(assays);
        }

        /// <summary>
        /// Double natural log of viscosity plus 0.8: 10 gives ln(10.8) = 2.3795 and then 0.8669. A
        /// viscosity of 0.2 gives negative infinity, and anything lower gives NaN.
        /// </summary>
        private double ConvertViscosityToViscIndex(double viscosity)
        {
            return Math.Log(Math.Log(viscosity + 0.8));
        }
        /// <summary>
        /// Inverse of ConvertViscosityToViscIndex: 0.8669 gives exp(exp(0.8669)) = 10.8, minus 0.8
        /// is 10.
        /// </summary>
        private double ConvertViscIndexToViscosity(double index)
        {
            return Math.Exp(Math.Exp(index)) - 0.8;
        }
    }
}
