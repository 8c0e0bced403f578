/*
 * Recomputes cut property values for the re-cut preview. For each base assay it builds a cuts
 * table holding pure-component cuts and the re-cut ranges, then runs the calculation engine once
 * per simulation model in FractionationOverlapModel and writes per-cut property values into that
 * table. Flows and yields are kept in arrays laid out with pure-component entries first and
 * product cuts after them, and engine densities let CutYieldCalculation turn volume flows into
 * mass percent. Results go into the shared ProdDistTemp, ProdDistYield, ProdDistNum and ProdFlow
 * dictionaries, which are cleared at the start of each run. After the assay adjusts the table,
 * each checked cut and mapped property gets its old value, new value and scaled difference in the
 * CutCrudeObject result list, with CheckCut, FindExistingPropertyInstance and
 * GetNewCutPropertyValue locating cuts, instances and values.
 */
#pragma warning disable RCS1235 // Optimize method call.

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;

    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;


    public partial class VALVARIAReCutPreviewViewModel : VALVARIABasicViewModel
    {
        /// <summary>
        /// Runs the re-cut for every base assay and fills the shared product dictionaries and the
        /// result list. The progress window is refreshed once per assay and closed at the end.
        /// </summary>
        private void ShortCutDistillationForAMInWorkThreadFromOOMF(IEnumerable<IValvariaAssay> assays)
        {
            // Results from an earlier run are dropped, so the dictionaries hold only this run's
            // assays. ProdDistYield and ProdDistNum are refilled through ref by the engine call,
            // and the other two further down.
            this.ProdDistTemp.Clear();
            this.ProdDistYield.Clear();
            this.ProdFlow.Clear();
            this.ProdDistNum.Clear();

            int num_pmap_rows = this.MappedPropertyTags.Count();
            int num_comp_cutmap_rows = this.PureComponentTags.Count();
            string[] comp_names = new string[num_comp_cutmap_rows];
            string[] comp_cuts = new string[num_comp_cutmap_rows];

            // comp_names and comp_cuts are parallel: index ii holds the component name and its cut
            // tag, in PureComponentTags order. The same order is reused for density, comp_frac and
            // the first rows of every engine array.
            for (int ii = 0; ii < num_comp_cutmap_rows; ii++)
            {
                comp_names[ii] = this.FindComponentNameByCutTag(this.PureComponentTags.ElementAt(ii));
                comp_cuts[ii] = this.PureComponentTags.ElementAt(ii);
            }

            // The component list is resolved once and serves densities, boiling points and the
            // component property values written into the table.
            IValvariaComponentList ComponentList = this._container.Resolve<IValvariaComponentList>();
            double[] density = new double[num_comp_cutmap_rows];

            for (int i = 0; i < num_comp_cutmap_rows; i++)
            {
                // Standard liquid density in SI for each pure component. A missing value, or one
                // of type None, gives 0.0, which the volume-to-mass conversion later turns into
                // zero mass for that component.
                BelneLia.TorroRex.Infrastructure.IValvariaPropertyValue pv = (ComponentList.FindComponent(comp_names[i]).GetPropertyByName("StdLiquidDensity")) as BelneLia.TorroRex.Infrastructure.IValvariaPropertyValue;

                if (pv != null && pv.VType != BelneLia.TorroRex.Infrastructure.ValvariaValueType.None)
                {
                    density[i] = pv.ValueSI;
                }
                else
                {
                    density[i] = 0.0;
                }
            }

            // The model count is read before UpdateFractionation, which only rewrites strings
            // inside the existing model cuts and leaves the count unchanged.
            int num_sim_model = this.FractionationOverlapModel.Count;

            // Copies the current effective cut points and the top and bottom values from
            // CrdFractionationList into the model cuts before GetTuningParameters reads them.
            this.UpdateFractionation();

            int num_prod_cut = 0;

            // The product cut count sizes density_in_out and the flow arrays. It comes from the
            // first model, else from CrdFractionationList, else it is 0. Each model writes at
            // num_comp_cutmap_rows + k for k below its own cut count, so no model may have more
            // cuts than this value.
            if (this.FractionationOverlapModel.Count != 0)
            {
                num_prod_cut = this.FractionationOverlapModel[0].Count;
            }
            else if (this.CutCrudeObject != null && this.CutCrudeObject.CrdFractionationList != null)
            {
                num_prod_cut = this.CutCrudeObject.CrdFractionationList.Count;
            }

            string[] prod_names = new string[num_prod_cut];
            string[] prod_cuts = new string[num_prod_cut];

            int num_assays = assays.Count();
            // Requires at least one assay, since First throws on an empty sequence. The micro-cut
            // count of the first assay is used for every assay.
            int num_model_cut = assays.First().MicroCuts.Cuts.Length;
            // This is the width of each engine result row: component columns first, then one
            // column per micro cut. For example, 3 components and 20 micro cuts give rows of 23,
            // and TBP reads columns 3 to 22.
            int num_prop_dim = num_model_cut + num_comp_cutmap_rows;

            // Holds component densities in the first num_comp_cutmap_rows slots, followed by
            // product cut densities that each model overwrites after its density calculation.
            double[] density_in_out = new double[num_comp_cutmap_rows + num_prod_cut];

            for (int i = 0; i < num_comp_cutmap_rows; i++)
            {
                density_in_out[i] = density[i];
            }

            ArrayList prop_names = new ArrayList();
            Dictionary<string, double[]> cut_props = new Dictionary<string, double[]>();

            double[] comp_flow, propVol, propMass;

            // These three share one layout: component entries first, product cuts after them.
            // comp_flow is the input to CutYieldCalculation, and propVol or propMass is its
            // output.
            comp_flow = new double[num_comp_cutmap_rows + num_prod_cut];
            propVol = new double[num_comp_cutmap_rows + num_prod_cut];
            propMass = new double[num_comp_cutmap_rows + num_prod_cut];

            IValvariaCalculateAssay CalEngine = this._container.Resolve<IValvariaCalculateAssay>();
            // Without a result list there is nothing to update, so the method returns before any
            // assay is processed.
            var cutCrudesResultList = this.CutCrudeObject.ResultList;
            if (cutCrudesResultList == null)
            {
                return;
            }

            // assayIndex stays equal to i, and the progress helper gets the one-based position,
            // e.g. 1 for the first assay.
            int assayIndex = -1;
            for (int i = 0; i < num_assays; i++)
            {
                prop_names.Clear();
                cut_props.Clear();
                assayIndex = assayIndex + 1;
                IValvariaAssay assay = assays.ElementAt(i);
                string assayName = assay.Name;
                // The assay tag later selects which value entry of each result receives the old
                // value, new value and diff.
                string assayBaseTag = this.FindAssayTagByAssayName(assay.Name);

                VALVARIAProgressWindowHelp.RefreshProgress(assayName, assayIndex + 1);

                // Only assays whose description has Base status are re-cut. The others are skipped
                // but are still counted in the progress display.
                if (assay.Description != null && assay.Description.Status == BelneLia.TorroRex.Infrastructure.ValvariaAssayStatus.Base)
                {
                    // Every cut and property value written below goes into this table. The table
                    // is later handed to ReCutPropertyAdjustment and read back by
                    // GetNewCutPropertyValue.
                    IValvariaPropertiesForCutsTable pTable = assay.CreatePropertiesForCutsTable("ReCutTable");

                    // Each pure component gets its own cut, with the fixed lower bound -12345.0
                    // and the component boiling point in SI as the upper bound. No unit is passed,
                    // so CheckCut applies its default temperature unit. An existing cut with that
                    // name is reused unchanged.
                    foreach (string cut_tag in this.PureComponentTags)
                    {
                        string name = this.FindComponentNameByCutTag(cut_tag);
                        IValvariaComponent comp = ComponentList.FindComponent(name);

                        double IBP = -12345.0;
                        double FBP = comp.BoilingPoint.ValueSI;

                        this.CheckCut(pTable, cut_tag, IBP, FBP, null);
                    }

                    // Re-cut ranges come from CutInfoList. An entry whose new IBP or FBP compares
                    // equal to FEMPTY gets no cut here, so later CheckCut calls with NaN bounds
                    // return null for that tag unless the table already held it.
                    for (int j = 0; j < this.CutCrudeObject.CutInfoList.Count(); j++)
                    {
                        string cutTag = this.CutCrudeObject.CutInfoList[j].PIMSCutCode;
                        double startPoint = this.CutCrudeObject.CutInfoList[j].NewIBP;
                        double endPoint = this.CutCrudeObject.CutInfoList[j].NewFBP;

                        if (VALVARIAComparison.CompareDoubleValue(startPoint, VALVARIAPreDefineValue.FEMPTY) || VALVARIAComparison.CompareDoubleValue(endPoint, VALVARIAPreDefineValue.FEMPTY))
                        {
                            continue;
                        }

                        string tempUnit = this.CutCrudeObject.CutInfoList[j].TemperatureUnit;

                        this.CheckCut(pTable, cutTag, startPoint, endPoint, tempUnit);
                    }

                    // yieldBasis becomes 2 for cutyieldbyvol and 1 for cutyieldbywt, and the last
                    // such mapped property decides. For example, tags mapping to cutyieldbywt and
                    // then cutyieldbyvol give 2, and with no yield property the value stays 2.
                    int yieldBasis = 2;

                    foreach (string mappedPropertyTag in this.MappedPropertyTags)
                    {
                        VALVARIAPropertyInstanceInformation instanceInfo = this.GetPropertyInstanceInformation(mappedPropertyTag);

                        if (instanceInfo != null)
                        {
                            if (string.Equals(instanceInfo.PropertyName.ToLowerInvariant(), "cutyieldbyvol"))
                            {
                                yieldBasis = 2;
                            }
                            else if (string.Equals(instanceInfo.PropertyName.ToLowerInvariant(), "cutyieldbywt"))
                            {
                                yieldBasis = 1;
                            }
                        }
                    }

                    // Calculate properties for each simulation cut
                    Dictionary<string, double[]> assayProp = new Dictionary<string, double[]>();
                    // One pass per simulation model, each running the engine with the model's own
                    // cut list. Table cells are only written while still empty, so a cut that
                    // appears in several models keeps the value from the first model that wrote
                    // it.
                    for (int j = 0; j < num_sim_model; j++)
                    {
                        if (prop_names.Count != 0)
                        {
                            prop_names.Clear();
                        }

                        if (cut_props.Count != 0)
                        {
                            cut_props.Clear();
                        }

                        var sim_model = this.FractionationOverlapModel[j];
                        int num_cut = this.FractionationOverlapModel[j].Count;

                        double[] ITop = new double[num_cut];
                        double[] IButton = new double[num_cut];
                        double[] ITop_user = new double[num_cut];
                        double[] IButton_user = new double[num_cut];

                        // prod_cuts and prod_names are read after this call as the model's cut ids
                        // and names, and the tuning arrays go to the engine. Whatever this call
                        // writes into them is therefore what the engine and the TBP loop see.
                        this.GetTuningParameters(sim_model, prod_cuts, prod_names, ITop, IButton, ITop_user, IButton_user);

                        bool hasModelPrefix = true;
                        // With the prefix, rows hold components first and then model cuts. For
                        // example, 2 components and 5 cuts give 7 rows: rows 0-1 for components
                        // and rows 2-6 for prod_cuts[0..4].
                        int num_cuts = num_comp_cutmap_rows + num_cut;

                        if (!hasModelPrefix)
                        {
                            num_cuts = num_cut;
                        }

                        // Manage return array of engine call
                        double[][] ret = new double[num_cuts][];

                        string[] cut_cutids = new string[num_cuts];
                        string[] cut_names = new string[num_cuts];
                        bool[] isPureComp = new bool[num_cuts];
                        double[] prodMass = new double[num_cut];
                        double[] prodVol = new double[num_cuts];

                        // Each row is allocated at the full width num_prop_dim before the engine
                        // writes into it, and isPureComp marks which rows are components.
                        for (int m = 0; m < num_cuts; m++)
                        {
                            ret[m] = new double[num_prop_dim];

                            if (hasModelPrefix)
                            {
                                if (m < num_comp_cutmap_rows)
                                {
                                    cut_cutids[m] = comp_cuts[m];
                                    cut_names[m] = comp_cuts[m];

                                    isPureComp[m] = true;
                                }
                                else
                                {
                                    cut_cutids[m] = prod_cuts[m - num_comp_cutmap_rows];
                                    cut_names[m] = prod_names[m - num_comp_cutmap_rows];
                                    isPureComp[m] = false;
                                }
                            }
                            else
                            {
                                cut_cutids[m] = prod_cuts[m];
                                cut_names[m] = prod_names[m];
                                isPureComp[m] = false;
                            }
                        }

                        // Sharp-separation yields come back in percent and are stored as
                        // fractions, e.g. 12.5 becomes 0.125. They are multiplied back by 100 when
                        // placed into prodVol.
                        double[] yields = new double[num_cut];

                        for (int k = 0; k < num_cut; k++)
                        {
                            yields[k] = this.GetSharpSeparationYieldForProductCut(assay, prod_cuts[k], yieldBasis) / 100.0;
                        }

                        double[] yieldsVol = new double[num_cut];

                        for (int k = 0; k < num_cut; k++)
                        {
                            // Basis 2 is passed here, while `yields` uses yieldBasis. These values
                            // go into the engine call as yieldsVol.
                            yieldsVol[k] = this.GetSharpSeparationYieldForProductCut(assay, prod_cuts[k], 2) / 100.0;
                        }

                        // Component fractions are looked up by component name rather than by cut
                        // tag, on the chosen yieldBasis.
                        double[] comp_frac = new double[num_comp_cutmap_rows];

                        for (int k = 0; k < num_comp_cutmap_rows; k++)
                        {
                            comp_frac[k] = this.GetSharpSeparationYieldForProductCut(assay, comp_names[k], yieldBasis) / 100.0;
                        }

                        string pimsModelName = this.GetPimsModelName();
                        string pimsModelPath = this.GetPimsModelPath();

                        Dictionary<string, double[]> cutTemp = new Dictionary<string, double[]>();
                        // After this call the method reads the TBP columns from ret, reads prodVol
                        // product rows when yieldBasis is not 2, and reads cutTemp. ProdDistYield
                        // and ProdDistNum are passed by ref straight into the shared fields.
                        CalEngine.RunOOMFWithSCD_Wrapper(assay, string.Empty, null, pimsModelPath, pimsModelName, this.CutCrudeObject, num_comp_cutmap_rows, num_cuts, comp_names, comp_cuts, cut_cutids, cut_names, ITop, IButton, ITop_user, IButton_user, comp_frac, prodMass, prodVol, yieldsVol, ret, 1, hasModelPrefix, isPureComp, ref cutTemp, ref this.ProdDistYield, ref this.ProdDistNum);

                        // Distribution temperatures are merged by cut tag only. A tag already
                        // present from an earlier model or assay keeps its first entry.
                        if (cutTemp.Count > 0)
                        {
                            foreach (string cutTagTemp in cutTemp.Keys)
                            {
                                if (!this.ProdDistTemp.ContainsKey(cutTagTemp))
                                {
                                    this.ProdDistTemp.Add(cutTagTemp, cutTemp[cutTagTemp]);
                                }
                            }
                        }

                        // Component flows are percents taken from comp_frac and clamped at zero.
                        // ProdFlow is keyed by the assay name followed directly by the component
                        // name, e.g. "A1" and "C3" give "A1C3". Each model overwrites the entry,
                        // so the last model's value stays.
                        for (int k = 0; k < num_comp_cutmap_rows; k++)
                        {
                            prodVol[k] = 100.0 * comp_frac[k];

                            if (prodVol[k] < 0.0)
                            {
                                prodVol[k] = 0.0;
                            }

                            double compFlow = prodVol[k];

                            if (this.ProdFlow.ContainsKey(assayName + comp_names[k]))
                            {
                                this.ProdFlow[assayName + comp_names[k]] = compFlow;
                            }
                            else
                            {
                                this.ProdFlow.Add(assayName + comp_names[k], compFlow);
                            }

                            comp_flow[k] = compFlow;
                        }

                        // For each model cut, the TBP curve is taken from its result row and
                        // stored for property calculation. Its flow goes into prodVol and
                        // comp_flow at row cut_counter, which comes after the component rows.
                        for (int k = 0; k < num_cut; k++)
                        {
                            // Manage output properties
                            double[] TBP = new double[num_model_cut];
                            int offset = 0;
                            int cut_counter = k;

                            if (hasModelPrefix)
                            {
                                cut_counter = k + num_comp_cutmap_rows;
                            }

                            // Micro-cut values sit after the component columns of the row, and
                            // negative engine values are clamped to 0.0.
                            for (int l = 0; l < num_model_cut; l++)
                            {
                                offset = l + num_comp_cutmap_rows;
                                TBP[l] = ret[cut_counter][offset];

                                if (TBP[l] < 0.0)
                                {
                                    TBP[l] = 0.0;
                                }
                            }

                            // On volume basis the flow is the sharp-separation yield in percent.
                            // On weight basis the value the engine call left in prodVol is used as
                            // is. In both cases a negative flow becomes 0.0.
                            if (yieldBasis == 2)
                            {
                                prodVol[cut_counter] = 100.0 * yields[k];
                            }

                            if (prodVol[cut_counter] < 0.0)
                            {
                                prodVol[cut_counter] = 0.0;
                            }

                            // des is read back by the same index k, so prop_names keeps the TBP
                            // arrays in prod_cuts order. cut_props maps the same arrays by tag,
                            // and its Add throws if prod_cuts repeats a tag within one model.
                            prop_names.Add(TBP);
                            cut_props.Add(prod_cuts[k], TBP);

                            // Same key rule as for component flows: the assay name plus the cut
                            // tag, overwritten by each model.
                            if (this.ProdFlow.ContainsKey(assayName + prod_cuts[k]))
                            {
                                this.ProdFlow[assayName + prod_cuts[k]] = prodVol[cut_counter];
                            }
                            else
                            {
                                this.ProdFlow.Add(assayName + prod_cuts[k], prodVol[cut_counter]);
                            }

                            comp_flow[cut_counter] = prodVol[cut_counter];
                        }

                        // Copies this model's TBP arrays into assayProp, skipping tags added by an
                        // earlier model, so ReCutPropertyAdjustment gets the first model's curve
                        // for each cut.
                        for (int k = 0; k < cut_props.Count(); k++)
                        {
                            Dictionary<string, double[]>.KeyCollection keyCol = assayProp.Keys;
                            KeyValuePair<string, double[]> pair = cut_props.ElementAt(k);

                            if (!keyCol.Contains(pair.Key))
                            {
                                assayProp.Add(cut_props.ElementAt(k).Key, cut_props.ElementAt(k).Value);
                            }
                        }

                        // Calculate properties
                        double[] des = new double[num_cut];
                        // Computes the density of each model cut from its TBP curve, with no
                        // instance. The values fill density_in_out after the component entries so
                        // that CutYieldCalculation can weight the flows.
                        CalEngine.SCDCalculateProperty(assay, prop_names, null, "StdLiquidDensity", des);

                        for (int k = 0; k < num_cut; k++)
                        {
                            density_in_out[k + num_comp_cutmap_rows] = des[k];
                        }

                        string propName = null;

                        VALVARIAPropertyInstanceInformation instanceInfo = null;
                        BelneLia.TorroRex.Infrastructure.IValvariaPropertyInstance instance = null;
                        // Each mapped property is computed into des for all model cuts, then
                        // written cut by cut into pTable.
                        foreach (string mappedPropertyTag in this.MappedPropertyTags)
                        {
                            instanceInfo = this.GetPropertyInstanceInformation(mappedPropertyTag);
                            propName = instanceInfo.PropertyName;
                            string unitName = instanceInfo.PropertyUnit;

                            // Composition properties match an instance by a string parameter:
                            // ParameterValue is passed in the paraName position. Other properties
                            // match by method, parameter unit and numeric parameter value.
                            if (string.Equals(propName, "VolumeComposition") || string.Equals(propName, "MassComposition") || string.Equals(propName, "MoleComposition"))
                            {
                                instance = this.FindExistingPropertyInstance(pTable, propName, instanceInfo.ParameterValue);
                            }
                            else
                            {
                                instance = this.FindExistingPropertyInstance(pTable, propName, null, instanceInfo.Method, instanceInfo.ParameterUnit, instanceInfo.ParameterValue);
                            }

                            // A property the table does not yet hold is created in pTable and
                            // filled from the case instance that matches instanceInfo.
                            if (instance == null)
                            {
                                instance = pTable.Properties.CreatePropertyInstance(propName);
                                BelneLia.TorroRex.Infrastructure.IValvariaPropertyInstance modelInstance = ReCutUtilities.GetPropertyInstance(this.ValvariaCase, this.ValvariaUnitTable, instanceInfo);
                                ReCutUtilities.CopyPropertyInstance(this.ValvariaUnitTable, modelInstance, instance);
                            }

                            if (string.Equals(propName.ToLowerInvariant(), "cutyieldbyvol"))
                            {
                                // Volume in and volume out is a plain copy, so propVol equals
                                // comp_flow for every row. des then takes the product part, e.g.
                                // propVol[2] for k = 0 with two components.
                                this.CutYieldCalculation(1, 1, density_in_out, comp_flow, propVol, num_comp_cutmap_rows, num_comp_cutmap_rows + num_cut); // As volume % of feed

                                for (int k = 0; k < num_cut; k++)
                                {
                                    des[k] = propVol[k + num_comp_cutmap_rows];
                                }
                            }
                            else if (string.Equals(propName.ToLowerInvariant(), "cutyieldbywt"))
                            {
                                // Volume flows are converted to mass percent using the densities.
                                // The input basis is volume and the output basis is mass.
                                this.CutYieldCalculation(1, 0, density_in_out, comp_flow, propMass, num_comp_cutmap_rows, num_comp_cutmap_rows + num_cut); // As mass % of feed

                                // des takes the product part of propMass. The component rows of
                                // propMass are read further down through line_ind.
                                for (int k = 0; k < num_cut; k++)
                                {
                                    des[k] = propMass[k + num_comp_cutmap_rows];
                                }
                            }
                            else
                            {
                                // Any other property is computed by the engine from the TBP curves
                                // for this instance.
                                CalEngine.SCDCalculateProperty(assay, prop_names, instance, propName, des);
                            }

                            int line_ind = 0;
                            int cut_ind = 0;
                            // CutTags drives the table writes. Component tags take their value
                            // from propVol, propMass or the component list, and model cuts take
                            // the next des entry. Tags that are neither a component nor part of
                            // this model are skipped.
                            foreach (var cutTag in this.CutTags)
                            {
                                AFAMPIMSServiceProxy.GetModeByBranchName(this.AssayBranchName);

                                double prop_val = 0.0;

                                if (this.PureComponentTags.Contains(cutTag))
                                {
                                    // Component cells are written only in the first model pass,
                                    // and later passes skip them without advancing line_ind.
                                    if (j > 0)
                                    {
                                        continue;
                                    }

                                    // line_ind counts written tags from the start of CutTags. It
                                    // lines up with the component rows of propVol and propMass
                                    // only when CutTags lists the components before any model cut.
                                    if (string.Equals(propName.ToLowerInvariant(), "cutyieldbyvol"))
                                    {
                                        prop_val = propVol[line_ind];
                                    }
                                    else if (string.Equals(propName.ToLowerInvariant(), "cutyieldbywt"))
                                    {
                                        prop_val = propMass[line_ind];
                                    }
                                    else
                                    {
                                        // Other component properties come straight from the
                                        // component list in SI, and a missing value leaves 0.0.
                                        string compName = this.FindComponentNameByCutTag(cutTag);

                                        IValvariaPropertyValue ProductMapped = ComponentList.FindComponent(compName).GetPropertyByName(propName) as IValvariaPropertyValue;

                                        if (ProductMapped != null && ProductMapped.VType != BelneLia.TorroRex.Infrastructure.ValvariaValueType.None)
                                        {
                                            prop_val = ProductMapped.ValueSI;
                                        }
                                    }
                                }
                                else
                                {
                                    // cut_ind advances only for tags in this model, so the k-th
                                    // such tag in CutTags receives des[k]. This requires CutTags
                                    // to list the model cuts in prod_cuts order.
                                    bool find = false;
                                    for (int k = 0; k < sim_model.Count; k++)
                                    {
                                        if (string.Equals(sim_model[k].sTag, cutTag))
                                        {
                                            find = true;
                                            break;
                                        }
                                    }

                                    if (!find)
                                    {
                                        continue;
                                    }

                                    prop_val = des[cut_ind];
                                    cut_ind++;
                                }

                                line_ind++;

                                // Insert to A table
                                IValvariaCutDescription cutDescription = this.CheckCut(pTable, cutTag, double.NaN, double.NaN, null);
                                if (pTable[cutDescription, instance] == null)
                                {
                                    IValvariaPropertyValue property = pTable.CreateAt(cutDescription, instance);
                                    property.VType = ValvariaValueType.Real;
                                    property.ValueSI = prop_val;
                                }
                            }
                        }
                    }

                    // Once all models are done, the assay adjusts the table for its branch, using
                    // the first-model TBP curve per cut collected in assayProp.
                    string assayBranch = this.CutCrudeObject.GetAssayBranchName(this.ValvariaCase);

                    assay.ReCutPropertyAdjustment(pTable, assayBranch, assayProp);

                    // Update ReCut Preview UI content
                    foreach (string mappedPropertyTag in this.MappedPropertyTags)
                    {
                        string propName = null;
                        string UnitName = null;

                        VALVARIAPropertyInstanceInformation instanceInfo = null;
                        BelneLia.TorroRex.Infrastructure.IValvariaPropertyInstance instance = null;

                        IValvariaUnitValue unit = null;

                        // The instance is located or created exactly as in the model loop, so it
                        // refers to the same table column that received the values.
                        instanceInfo = this.GetPropertyInstanceInformation(mappedPropertyTag);
                        propName = instanceInfo.PropertyName;
                        UnitName = instanceInfo.PropertyUnit;

                        if (string.Equals(propName, "VolumeComposition") || string.Equals(propName, "MassComposition") || string.Equals(propName, "MoleComposition"))
                        {
                            instance = this.FindExistingPropertyInstance(pTable, propName, instanceInfo.ParameterValue);
                        }
                        else
                        {
                            instance = this.FindExistingPropertyInstance(pTable, propName, null, instanceInfo.Method, instanceInfo.ParameterUnit, instanceInfo.ParameterValue);
                        }

                        if (instance == null)
                        {
                            instance = pTable.Properties.CreatePropertyInstance(propName);
                            BelneLia.TorroRex.Infrastructure.IValvariaPropertyInstance modelInstance = ReCutUtilities.GetPropertyInstance(this.ValvariaCase, this.ValvariaUnitTable, instanceInfo);
                            ReCutUtilities.CopyPropertyInstance(this.ValvariaUnitTable, modelInstance, instance);
                        }

                        // A unit is resolved only when the property has a dimension name and the
                        // unit name is not empty. Otherwise null is passed on as the unit to
                        // GetNewCutPropertyValue.
                        if (instance.Property.UnitDimensionName != null && !string.Equals(UnitName, string.Empty))
                        {
                            unit = this.ValvariaUnitTable.FindDimension(instance.Property.UnitDimensionName).FindValue(UnitName);
                        }

                        foreach (var cutTag in this.CutTags)
                        {
                            // Only cells that are checked in the preview and present in the result
                            // list are updated.
                            if (this.RecutPropertyValueGetter.IsCutPropertyChecked(cutTag, mappedPropertyTag))
                            {
                                IValvariaCutCrudesResult result = cutCrudesResultList.Find(mappedPropertyTag, cutTag);

                                if (result != null)
                                {
                                    IValvariaCutDescription cut = this.CheckCut(pTable, cutTag, double.NaN, double.NaN, null);

                                    PSCAssayContract.Mode mod = AFAMPIMSServiceProxy.GetModeByBranchName(this.AssayBranchName);

                                    string assayTag = this.FindAssayTagByAssayName(assay.Name);

                                    // The old value is read for the branch's current PIMS mode and
                                    // this assay's tag. The new value comes from pTable, with the
                                    // fallbacks in GetNewCutPropertyValue.
                                    double? oldValue = this.RecutPropertyValueGetter.GetCutPropertyValue(mod, assayTag, cutTag, mappedPropertyTag);

                                    double? newValue = this.GetNewCutPropertyValue(assay, pTable, cutTag, mappedPropertyTag, cut, instance, unit);

                                    // The diff is taken from the engine values before UI
                                    // conversion and then scaled by 100. A null diff stays null,
                                    // because lifted multiplication propagates null.
                                    double? diff = this.RecutPropertyValueGetter.GetDiff(oldValue, newValue);

                                    const double DivisionFactor = 100.0;
                                    double? newDiff = diff * DivisionFactor;

                                    if (oldValue != null)
                                    {
                                        oldValue = VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine((double)oldValue);
                                    }

                                    if (newValue != null)
                                    {
                                        newValue = VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine((double)newValue);
                                    }

                                    // Update the underlying memory model
                                    IValvariaCutCrudesResultValue temp = result.ValueList.Find(assayBaseTag);

                                    if (temp != null)
                                    {
                                        temp.OldValue = oldValue;
                                        temp.NewValue = newValue;
                                        temp.Diff = newDiff;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        /// <summary>
        /// Falls back to a fixed default name when the option is null or empty.
        /// </summary>
        private string GetPimsModelName()
        {
            string modelName = this.ValvariaOptions.PimsModelName;
            if (string.IsNullOrEmpty(modelName))
            {
                modelName = "VolumnSample";
            }

            return modelName;
        }

        /// <summary>
        /// The PIMS model path option is used unless the named servicer's run type is AztecPIMS, in
        /// which case the SCD calculation path is used.
        /// </summary>
        private string GetPimsModelPath()
        {
            string modelPath = this.ValvariaOptions.PimsModelPath;
            if (this.UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer").RunType == VALVARIAPimsServicerRunType.AztecPIMS)
            {
                modelPath = this.ValvariaOptions.ScdCalculationPath;
            }

            return modelPath;
        }

        /// <summary>
        /// Loss cuts with a balance property code return the cut's loss fraction, which is NaN when
        /// no cut info matches. Otherwise the table cell is read in propunit. A missing cell or a
        /// NaN value falls back to the assay's own cut property, which can itself be NaN.
        /// </summary>
        public double? GetNewCutPropertyValue(IValvariaAssay assay, IValvariaPropertiesForCutsTable table, string cutTag, string propertyTag, IValvariaCutDescription cuti, IValvariaPropertyInstance ins, IValvariaUnitValue propunit)
        {
            double? newValue = null;
            if (PimsRecutHelper.IsLossCut(cutTag, this.CutCrudeObject) && VALVARIAPimsPropertyMapSupport.BalPropCodes.Contains(propertyTag))
            {
                newValue = this.GetLossFraction(cutTag);
            }
            else
            {
                if (table[cuti, ins] != null)
                {
                    newValue = table[cuti, ins].GetValueInUnits(propunit);
                }

                if (newValue == null || double.IsNaN((double)newValue))
                {
                    // Find the properties cut values from the assay.
                    newValue = GetCutPropertyValue(assay, ins, cuti);
                }
            }

            return newValue;
        }

        /// <summary>
        /// Uses the first CutInfoList entry whose PIMSCutCode equals the tag. Returns NaN when
        /// there is no cut object, no list or no match.
        /// </summary>
        private double GetLossFraction(string cutTag)
        {
            double lossFraction = double.NaN;
            if (this.CutCrudeObject != null && this.CutCrudeObject.CutInfoList != null)
            {
                IValvariaCutCrudesCutInfo cutCrudesCutInfo = this.CutCrudeObject.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutTag);
                if (cutCrudesCutInfo != null)
                {
                    lossFraction = cutCrudesCutInfo.LossFraction;
                }
            }

            return lossFraction;
        }

        /// <summary>
        /// Returns NaN when the assay has no value for this instance and cut. Otherwise the value
        /// is read through VALVARIAUtility.GetPropertyValue.
        /// </summary>
        private static double GetCutPropertyValue(IValvariaAssay assay, IValvariaPropertyInstance ins, IValvariaCutDescription cuti)
        {
            double value = double.NaN;
            IValvariaPropertyValue pv = assay.CutProperty(ins, cuti);
            if (pv != null)
            {
                value = VALVARIAUtility.GetPropertyValue(pv, ins);
            }

            return value;
        }

        /// <summary>
        /// Returns the first table instance whose property name matches and whose method is empty
        /// or equal to method. A String parameter must equal paraName exactly. A Real parameter
        /// requires paraValue to parse as a double within TOL of the parameter, compared in
        /// paraunit when the instance has a parameter unit and in SI otherwise. Returns null for an
        /// empty name, a missing table or no match.
        /// </summary>
        public IValvariaPropertyInstance FindExistingPropertyInstance(IValvariaPropertiesForCutsTable table, string propName, string paraName = null, string method = null, string paraunit = null, string paraValue = null)
        {
            if (string.IsNullOrEmpty(propName) || table == null || table.Properties == null)
            {
                return null;
            }

            foreach (IValvariaPropertyInstance e in table.Properties.PropertyInstances)
            {
                if (string.Equals(e.Property.Name, propName))
                {
                    if (string.IsNullOrEmpty(e.Method) || string.Equals(e.Method, method))
                    {
                        if (e.Parameter != null && e.Parameter.VType != ValvariaValueType.None)
                        {
                            if (e.Parameter.VType == ValvariaValueType.String)
                            {
                                if (!string.Equals(e.Parameter.StringValue, paraName))
                                {
                                    continue;
                                }
                            }
                            else if (e.Parameter.VType == ValvariaValueType.Real)
                            {
                                double paraV = double.NaN;
                                // An unparsable or null paraValue rejects every Real-parameter
                                // instance. So the composition lookup, which passes no paraValue,
                                // never matches an instance with a Real parameter.
                                if (!double.TryParse(paraValue, out paraV))
                                {
                                    continue;
                                }

                                if (e.ParameterUnitValue != null)
                                {
                                    // An instance with a parameter unit cannot match unless the
                                    // caller names a unit that exists in the instance's parameter
                                    // dimension.
                                    if (string.IsNullOrEmpty(paraunit))
                                    {
                                        continue;
                                    }

                                    var paraUnit = this.UnityContainer.Resolve<IValvariaUnitTable>().FindDimension(e.Property.ParameterUnitDimensionName).FindValue(paraunit);
                                    if (paraUnit == null)
                                    {
                                        continue;
                                    }

                                    if (Math.Abs(paraV - e.Parameter.GetValueInUnits(paraUnit)) > VALVARIAPreDefineValue.TOL)
                                    {
                                        continue;
                                    }
                                }
                                else if (Math.Abs(paraV - e.Parameter.ValueSI) > VALVARIAPreDefineValue.TOL)
                                {
                                    continue;
                                }
                            }
                        }

                        return e;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the cut named sTag, creating it only when it is absent and both bounds are
        /// numbers. Callers that pass NaN bounds therefore never create a cut and get null for an
        /// unknown tag. The temperature unit defaults to C and is resolved before the search.
        /// </summary>
        public IValvariaCutDescription CheckCut(IValvariaPropertiesForCutsTable table, string sTag, double IBP = double.NaN, double FBP = double.NaN, string TempUnit = null)
        {
            if (string.IsNullOrEmpty(TempUnit))
            {
                TempUnit = "C";
            }

            IValvariaUnitValue templitu = this.ValvariaUnitTable.FindDimension("Temperature").FindValue(TempUnit);
            IValvariaCutDescription cut = null;

            int colnum = table.Cuts.Length;
            for (int i = 0; i < colnum; i++)
            {
                // The loop does not stop at a match, so with duplicate names the last cut is
                // returned.
                if (string.Equals(sTag, table.Cuts[i].Name))
                {
                    cut = table.Cuts[i];
                }
            }

            if (cut == null)
            {
                if (double.IsNaN(IBP) || double.IsNaN(FBP))
                {
                    return cut;
                }

                // Bounds are stored in templitu, which is the given or default temperature unit.
                cut = table.Cuts.CreateCut();
                cut.Name = sTag;
                cut.LowerTemperature.SetValueInUnits(IBP, templitu);
                cut.UpperTemperature.SetValueInUnits(FBP, templitu);
            }

            return cut;
        }

        /// <summary>
        /// For each model cut, the first CrdFractionationList entry with the same PIMS cut code
        /// supplies the effective cut point and the top and bottom values, stored as strings. Cuts
        /// with no match keep their previous strings. CutCrudeObject and its list must not be null.
        /// </summary>
        private void UpdateFractionation()
        {
            int fraNum = this.FractionationOverlapModel.Count;
            for (int i = 0; i < fraNum; i++)
            {
                List<fractionationData> sim_cut = this.FractionationOverlapModel[i];
                for (int j = 0; j < sim_cut.Count; j++)
                {
                    string cutTag = sim_cut[j].sTag;
                    for (int k = 0; k < this.CutCrudeObject.CrdFractionationList.Count; k++)
                    {
                        if (string.Equals(this.CutCrudeObject.CrdFractionationList[k].PIMSCutCode, cutTag))
                        {
                            sim_cut[j].sEFCT = this.CutCrudeObject.CrdFractionationList[k].EffectiveCutPoint.ToString();
                            sim_cut[j].sITop = this.CutCrudeObject.CrdFractionationList[k].SITop.ToString();
                            sim_cut[j].sIButton = this.CutCrudeObject.CrdFractionationList[k].SIBottom.ToString();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts flows between the bases named in the case labels, 0 for mass and 1 for volume.
        /// Only product entries from num_pure up to num_prod - 1 form the total, but every entry
        /// below num_prod is divided by it, so component yields are relative to the product total.
        /// Entries with a flow at or below zero keep whatever cutyield already held, and basis
        /// pairs other than those handled leave cutyield untouched.
        /// </summary>
        private void CutYieldCalculation(int inbasis, int outbasis, double[] density, double[] flow, double[] cutyield, int num_pure, int num_prod)
        {
            // For example, the cutyieldbyvol path (1, 1) copies all num_prod entries, components
            // included.
            if (inbasis == outbasis) // Copy the input to output
            {
                for (int i = 0; i < num_prod; i++)
                {
                    cutyield[i] = flow[i];
                }

                return;
            }

            switch (inbasis)
            {
                case 0: // Mass basis
                    if (outbasis == 1) // Mass to Volumn
                    {
                        // Example: num_pure 1, flow [0, 50, 50] and density [0, 0.5, 1.0] give
                        // temp = 100 + 50 = 150, so yields are 66.67 and 33.33, while entry 0 is
                        // skipped for its zero flow.
                        double temp = 0.0;

                        for (int i = num_pure; i < num_prod; i++)
                        {
                            if (flow[i] <= 0.0)
                            {
                                continue;
                            }

                            temp += flow[i] / density[i];
                        }

                        for (int i = 0; i < num_prod; i++)
                        {
                            if (flow[i] <= 0.0)
                            {
                                continue;
                            }

                            cutyield[i] = flow[i] / density[i] / temp * 100.0;
                        }
                    }

                    break;

                case 1: // Volumn basis
                    if (outbasis == 0) // Volumn to Mass
                    {
                        // Example: num_pure 1, num_prod 3, flow [10, 40, 60] and density [700,
                        // 800, 900] give temp = 32000 + 54000 = 86000. The yields are 8.14, 37.21
                        // and 62.79, so the product entries sum to 100.
                        double temp = 0.0;

                        for (int i = num_pure; i < num_prod; i++)
                        {
                            if (flow[i] <= 0.0)
                            {
                                continue;
                            }

                            temp += (flow[i] * density[i]);
                        }

                        for (int i = 0; i < num_prod; i++)
                        {
                            if (flow[i] <= 0.0)
                            {
                                continue;
                            }

                            cutyield[i] = (flow[i] * density[i]) / temp * 100.0;
                        }
                    }

                    break;
            }
        }
    }
}
