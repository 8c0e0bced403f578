/*
 * Builds a re-cut preview for one assay by filling a properties-for-cuts table. Pure-component
 * cuts and the selected hypothetical cuts go into the table first, along with their
 * sharp-separation yields. The OOMF/SCD wrapper then runs, either on the whole assay when no feed
 * cuts are given or on a composition blended from earlier product compositions of the feed cuts.
 * Its distributions become per-product flows in ProdFlow, compositions in the caller's
 * dictionaries, and one value per mapped property and cut in the table. Ignore cuts are added last
 * and filled from the same property instances. Product-indexed arrays always hold pure cuts first
 * and hypothetical cuts after them, and CutCrudeObject, ProdFlow and ProdDistTemp are shared with
 * the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;

using Microsoft.Practices;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Re-cut assay preview view model class.
    /// </summary>
    public partial class VALVARIAReCutPreviewViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Clears prodComp and refills it with one micro-cut composition per hypothetical cut;
        /// prodCompDic and prodCompDicAll gain entries keyed by the hypothetical cut tags. It
        /// returns early, after the cuts are already in the table, when the fractionation records
        /// do not pair one-to-one with HypoProductCuts, or when the feed-cut yields sum to zero or
        /// less.
        /// </summary>
        public void SCDwithHeartCut_OOMF_MultiTower(IValvariaAssay assay, List<string> ProductCuts, List<string> FeedCuts, List<string> HypoProductCuts,
                                                     List<string> PureProductCuts, List<string> IgnoreCuts, string[] AllProductTag, IValvariaComponentList componentList,
                                                     IValvariaPropertiesForCutsTable table, IValvariaCalculateAssay famCalculateAssay, Dictionary<string,double[]> prodCompDicAll,
                                                     Dictionary<string, double[]> prodCompDic, System.Collections.ArrayList prodComp)
        {
            IValvariaComponent component = null;

            // re-initial resulting value
            prodComp.Clear();

            // The assay name prefixes every ProdFlow key, so assay "A" with cut "N1" is stored
            // under "AN1".
            string theAssayName = assay.Name;

            int numOfHypoCut = HypoProductCuts.Count();
            int numOfPureCut = PureProductCuts.Count();
            // HypoProdCutTag and HypoProdCutName stay empty until GetTuningParameters fills them
            // from the fractionation records.
            string[] HypoProdCutTag = new string[numOfHypoCut];
            string[] HypoProdCutName = new string[numOfHypoCut];
            // prepare the yield for products, cut by cut (volume% or weight%), including both hypothetical and pure cut 
            int NchopEU = assay.MicroCuts.Cuts.Length;
            // Every product distribution row has this width: pure-component columns come first,
            // then one column per micro cut. With 3 pure cuts and 50 micro cuts, micro cut n sits
            // in column n + 3.
            int NumPseudocomp = NchopEU + numOfPureCut;
            // Holds standard liquid densities: pure cuts at the front, hypothetical cuts after
            // them once their densities are calculated. CutYieldCalculation uses these to convert
            // between weight and volume yields.
            double[] TotalPseudoComp = new double[numOfPureCut + numOfHypoCut];

            // this data include density of the component because we need density to calculate volume distribution from weight distribution
            for (int i = 0; i < numOfPureCut; i++)
            {
                string componentName = FindComponentNameByCutTag(PureProductCuts.ElementAt(i));

                component = componentList.FindComponent(componentName);
                if (component != null)
                {
                    IValvariaPropertyValue value = component.GetPropertyByName("StdLiquidDensity");

                    // A missing or empty density leaves the entry at 0.
                    if (value != null && value.VType != ValvariaValueType.Empty)
                    {
                        TotalPseudoComp[i] = value.ValueSI;
                    }
                }
            }

            // prepare product name, pure cut only
            string[] pureCompName = new string[numOfPureCut];
            string[] pureCutTag = new string[numOfPureCut];
            for (int i = 0; i < numOfPureCut; i++)
            {
                pureCompName[i] = FindComponentNameByCutTag(PureProductCuts.ElementAt(i));
                pureCutTag[i] = PureProductCuts.ElementAt(i);
            }

            // create the tables that hold the product yields and the calculated volume and weight yields
            double[] productYield = new double[numOfPureCut + numOfHypoCut];
            // volumeYield and weightYield are outputs of CutYieldCalculation, indexed like
            // productYield.
            double[] volumeYield = new double[numOfPureCut + numOfHypoCut];
            double[] weightYield = new double[numOfPureCut + numOfHypoCut];

            // add the pure component cuts to table, using the boiling point from case.
            foreach (string cutTag in PureProductCuts)
            {
                // find basic information in case file
                string componentName = FindComponentNameByCutTag(cutTag);

                component = componentList.FindComponent(componentName);

                // Every pure cut is entered with this fixed start value, and its end value is the
                // component's own boiling point.
                double isbp = -12345.0;
                double fsbp = component.BoilingPoint.ValueSI;

                // add this pure component cut to table
                CheckCut(table, cutTag, isbp, fsbp, null);
            }


            // add hypothetical cuts to table
            for (int n = 0; n < CutCrudeObject.CutInfoList.Count(); n++)
            {
                // iSelIdx ends as n when the n-th crude cut's code equals any hypothetical tag,
                // and as -1 otherwise, so this is a membership test.
                int iSelIdx = -1;

                for (int i = 0; i < HypoProductCuts.Count(); i++)
                {
                    if (CutCrudeObject.CutInfoList[n].PIMSCutCode == HypoProductCuts[i])
                    {
                        iSelIdx = n;
                    }
                }

                if (iSelIdx >= 0)
                {
                    // For now using PIMS Code as tag
                    string theCutTag = CutCrudeObject.CutInfoList[iSelIdx].PIMSCutCode;
                    // This holds the new initial boiling point. The value -1000
                    // means the maximum boiling point of the crude, which keeps the cut open ended
                    // at the top.
                    double theNewIBP = CutCrudeObject.CutInfoList[iSelIdx].NewIBP;
                    double isbp = (Math.Abs(theNewIBP - VALVARIAPreDefineValue.PC) < VALVARIAPreDefineValue.TOL) ? CutCrudeObject.GetMaxBoilingPoint(UnityContainer) : theNewIBP;
                    double fsbp = CutCrudeObject.CutInfoList[iSelIdx].NewFBP;

                    // User input value is actually a fixed value. We should always propogate SI.
                    // Case data to be fetched in SI.
                    if (!VALVARIAComparison.CompareDoubleValue(isbp, VALVARIAPreDefineValue.FEMPTY) &&
                        !VALVARIAComparison.CompareDoubleValue(fsbp, VALVARIAPreDefineValue.FEMPTY))
                    {
                        // The cut's own temperature unit is passed to CheckCut together with the
                        // bounds.
                        string theUnit = CutCrudeObject.CutInfoList[iSelIdx].TemperatureUnit;

                        // Add cut to table.
                        CheckCut(table, theCutTag, isbp, fsbp, theUnit);
                    }
                }
            }

            // Selects the yield basis passed to GetSharpSeparationYieldForProductCut. A mapped
            // "cutyieldbyvol" tag sets 2 and "cutyieldbywt" sets 1, and the last matching tag
            // wins; with neither tag present, 2 stays.
            int theOpInstanceType = 2;

            foreach (string tag in MappedPropertyTags)
            {
                VALVARIAPropertyInstanceInformation info = GetPropertyInstanceInformation(tag);

                if (info != null)
                {
                    if (string.Equals(info.PropertyName.ToLowerInvariant(), "cutyieldbyvol"))
                    {
                        theOpInstanceType = 2;
                    }
                    else if (string.Equals(info.PropertyName.ToLowerInvariant(), "cutyieldbywt"))
                    {
                        theOpInstanceType = 1;
                    }
                }
            }

            // Holds one entry per fractionation record whose code matches a hypothetical tag. A
            // missing or duplicated record makes the count differ from numOfHypoCut, and the
            // method then stops.
            List<fractionationData> mFractionationList = GetFractionationCuts(HypoProductCuts);

            int numOfCuts = mFractionationList.Count;
            if (numOfCuts != numOfHypoCut)
            {
                return;
            }

            double[] mySCDBpLower = new double[numOfCuts];
            double[] mySCDBpUpper = new double[numOfCuts];
            double[] myDCTuningParameter = new double[numOfCuts];
            // These four arrays, along with HypoProdCutTag and HypoProdCutName, are filled in
            // fractionation-list order by GetTuningParameters.
            double[] myDCTopIndex = new double[numOfCuts];

            // prod comp & prod dist
            GetTuningParameters(mFractionationList, HypoProdCutTag, HypoProdCutName, mySCDBpLower, mySCDBpUpper, myDCTuningParameter, myDCTopIndex);

            // Is false only when PureProductCuts is empty.
            bool foundPureComps = true;
            if (PureProductCuts.Count() == 0)  // no pure comps are found and only hypo cuts
                foundPureComps = false;

            // The total number of products (pure plus hypothetical),
            // used to size the per-product arrays.
            int numOfProducts = numOfPureCut + numOfHypoCut;

            double[] mySCDYrecov = new double[numOfHypoCut];
            double[] woYield = new double[numOfHypoCut];
            double[] wtYield = new double[numOfHypoCut];
            // Per-product yield totals filled by the wrapper, then overwritten below for pure cuts
            // and, on a volume basis, for hypothetical cuts.
            double[] myYieldTotal = new double[numOfProducts];

            // Pure-component yields as fractions; despite the name, they are passed to the wrapper
            // as the pure-component input.
            double[] DCTempKnot = new double[numOfPureCut];

            double[][] prodDistTemp = new double[numOfProducts][];
            string[] ProdNameTemp = new string[numOfProducts]; // actual component or cut name
            string[] ProdCutTag = new string[numOfProducts]; // cut tag
            bool[] bPureComp = new bool[numOfProducts];


            // Both branches give the same layout, because with no pure cuts numOfPureCut is 0 and
            // row i is hypothetical cut i.
            for (int i = 0; i < numOfProducts; i++)
            {
                prodDistTemp[i] = new double[NumPseudocomp];

                // Get name and cut ID
                if (foundPureComps)
                {
                    if (i < numOfPureCut)
                    {
                        ProdNameTemp[i] = PureProductCuts[i];
                        ProdCutTag[i] = PureProductCuts[i];
                        bPureComp[i] = true;
                    }
                    else
                    {
                        ProdNameTemp[i] = HypoProductCuts[i - numOfPureCut];
                        ProdCutTag[i] = HypoProductCuts[i - numOfPureCut];
                        bPureComp[i] = false;
                    }
                }
                else
                {
                    ProdNameTemp[i] = HypoProductCuts[i];
                    ProdCutTag[i] = HypoProductCuts[i];
                    bPureComp[i] = false;
                }
            }

            // Get SCD cut yield
            for (int i = 0; i < numOfHypoCut; i++)
            {
                // Dividing by 100 turns a percent into a fraction, so 12.5 becomes 0.125. woYield
                // uses the selected basis, while wtYield always uses basis 1.
                woYield[i] = GetSharpSeparationYieldForProductCut(assay, HypoProductCuts[i], theOpInstanceType) / 100.000;  // should be overridden with UI yield
                wtYield[i] = GetSharpSeparationYieldForProductCut(assay, HypoProductCuts[i], 1) / 100.000;                  // get weight%
            }

            // total wt% of bulk comp used to create input matrix to DistillSubModel() below
            for (int i = 0; i < numOfPureCut; i++)
            {
                // Pure yields are looked up by component name, not by cut tag.
                DCTempKnot[i] = GetSharpSeparationYieldForProductCut(assay, pureCompName[i], theOpInstanceType) / 100.000;  // bulk components don't have UI yield
            }

            // get PIMS options
            string theModelName = GetPimsModelName();
            string thePathName = GetPimsModelPath();

            Dictionary<string, double[]> newProdDistTemp = new Dictionary<string, double[]>();

            // An empty FeedCuts list means the wrapper runs on the whole assay with an empty tag,
            // a null composition and the raw weight yields.
            bool isRE = false;
            if (FeedCuts.Count() == 0)  // re-cut is not executed
            {
                isRE = true;
            }

            if (isRE)
            {
                // run OOMF to produce output
                famCalculateAssay.RunOOMFWithSCD_Wrapper(assay, string.Empty, null, thePathName, theModelName, CutCrudeObject, numOfPureCut, numOfProducts, pureCompName, pureCutTag, ProdNameTemp, ProdCutTag, mySCDBpLower, mySCDBpUpper, myDCTuningParameter, myDCTopIndex, DCTempKnot, mySCDYrecov, myYieldTotal, wtYield, prodDistTemp, 1, foundPureComps, bPureComp, ref newProdDistTemp, ref ProdDistYield, ref ProdDistNum);
            }
            else
            {
                // select yield from FeedCut list in able, assuming FeedCut is definitely a comoponent in ProductCuts(array of all cut tags)
                Dictionary<string, int> cutID = new Dictionary<string, int>();
                // Maps each feed cut to its first index in AllProductTag. Feed cuts not found
                // there are left out, and a repeated feed cut makes Dictionary.Add throw.
                for (int i = 0; i < FeedCuts.Count(); i++)
                {
                    for (int j = 0; j < AllProductTag.Count(); j++)
                    {
                        if (AllProductTag[j] == FeedCuts[i])
                        {
                            //store cut id
                            cutID.Add(FeedCuts[i], j);
                            break;
                        }
                    }
                }

                // get yield for recut
                double[] recutCutYield = new double[cutID.Count()];
                // The re-cut tag is the assay name followed by each mapped feed tag, so "A" with
                // "K1" and "K2" gives "AK1K2".
                string recutTag = assay.Name;
                for (int i = 0; i < cutID.Count(); i++)
                {
                    recutCutYield[i] = GetSharpSeparationYieldForProductCut(assay, AllProductTag[cutID.ElementAt(i).Value], theOpInstanceType) / 100.0;
                    recutTag = recutTag + cutID.ElementAt(i).Key;
                }

                // calculate percentage
                double yieldSum = recutCutYield.Sum();
                // With no positive feed yield there is nothing to blend, so the method ends before
                // the wrapper runs or any flow is recorded.
                if (yieldSum <= 0)
                    return;

                // getproduct comp
                double[] productComp = new double[NchopEU];
                // Blends the feed compositions. Each one is normalised to sum 1 and weighted by
                // its share of the feed yield, then scaled to percent. For example, yields 0.2 and
                // 0.3 give shares 0.4 and 0.6; with micro-cut fractions 0.5 and 0.1 that micro cut
                // receives 100*(0.4*0.5+0.6*0.1)=26. Feed cuts missing from prodCompDicAll, or
                // with non-positive sums, add nothing, so the total can fall below 100.
                for (int i = 0; i < cutID.Count(); i++)
                {
                    if (prodCompDicAll.ContainsKey(cutID.ElementAt(i).Key))
                    {
                        double[] valueTemp = new double[NchopEU];
                        for (int j = 0; j < NchopEU; j++)
                            valueTemp[j] = prodCompDicAll[cutID.ElementAt(i).Key][j];

                        double sumTemp = valueTemp.Sum();
                        if (sumTemp <= 0)
                            continue;

                        // normalization
                        for (int j = 0; j < NchopEU; j++)
                            valueTemp[j] = valueTemp[j] / sumTemp;

                        // calculation
                        for (int j = 0; j < NchopEU; j++)
                            productComp[j] = productComp[j] + 100.0 * recutCutYield[i] * valueTemp[j] / yieldSum;
                    }
                }

                // weight assay contains the total yield
                double weightSum = wtYield.Sum();
                // Scales the weight yields to sum 1, so 0.1 and 0.3 become 0.25 and 0.75. When the
                // sum is not positive, all entries stay 0.
                double[] weightSumNormalization = new double[wtYield.Count()];
                if (weightSum > 0)
                {
                    for (int i = 0; i < wtYield.Count(); i++)
                        weightSumNormalization[i] = (wtYield[i] / weightSum);
                }
                // Runs on the blended composition with the normalised yields; the rescaling below
                // then expresses the results relative to the whole assay again.
                famCalculateAssay.RunOOMFWithSCD_Wrapper(assay, recutTag, productComp, thePathName, theModelName, CutCrudeObject, numOfPureCut, numOfProducts, pureCompName, pureCutTag, ProdNameTemp, ProdCutTag, mySCDBpLower, mySCDBpUpper, myDCTuningParameter, myDCTopIndex, DCTempKnot, mySCDYrecov, myYieldTotal, weightSumNormalization, prodDistTemp, 1, foundPureComps, bPureComp, ref newProdDistTemp, ref ProdDistYield, ref ProdDistNum);

                // The loop runs only over the hypothetical-cut count and rescales the
                // hypothetical rows, which follow the pure ones.
                if (weightSum > 0)
                {
                    for (int i = 0; i < wtYield.Count(); i++)
                    {
                        // Multiplying by weightSum restores the assay scale, so with a weightSum
                        // of 0.4 a row value of 50 becomes 20.
                        int r = i + numOfPureCut;
                        for (int j = 0; j < prodDistTemp[r].Count(); j++)
                            prodDistTemp[r][j] = prodDistTemp[r][j] * weightSum;
                        myYieldTotal[r] = myYieldTotal[r] * weightSum;
                    }
                }
            }
            // Only keys not yet in ProdDistTemp are added, so existing distributions are kept.
            if (newProdDistTemp.Count > 0)
            {
                foreach (string key in newProdDistTemp.Keys)
                {
                    if (!ProdDistTemp.ContainsKey(key))
                        ProdDistTemp.Add(key, newProdDistTemp[key]);
                }
            }



            // recording yield
            for (int i = 0; i < numOfPureCut; i++)
            {
                // Pure yield in percent, clamped at 0. It is stored in ProdFlow under the assay
                // name plus the component name and copied into productYield.
                myYieldTotal[i] = 100 * DCTempKnot[i];
                if (myYieldTotal[i] < 0)
                    myYieldTotal[i] = 0;
                double actualFlow = myYieldTotal[i];
                if (ProdFlow.ContainsKey(theAssayName + pureCompName[i]))
                    ProdFlow[theAssayName + pureCompName[i]] = actualFlow;
                else
                    ProdFlow.Add(theAssayName + pureCompName[i], actualFlow);
                productYield[i] = actualFlow;
            }

            // For each hypothetical cut, reads row numOfPureCut + k and skips the pure columns, so
            // composition entry n comes from column n + numOfPureCut. Negative entries are clamped
            // to 0.
            for (int k = 0; k < numOfHypoCut; k++)
            {
                double[] productComp = new double[NchopEU];
                int j = 0;
                int i = k;
                if (foundPureComps)
                    i = k + numOfPureCut;

                for (int n = 0; n < NchopEU; n++)
                {
                    j = n + numOfPureCut;
                    productComp[n] = prodDistTemp[i][j];
                    if (productComp[n] < 0)
                        productComp[n] = 0;
                }
                // On a volume basis the wrapper total is replaced by the sharp-separation yield in
                // percent; on a weight basis the wrapper value is kept.
                if (theOpInstanceType == 2)
                {
                    myYieldTotal[i] = 100 * woYield[k];
                }
                if (myYieldTotal[i] < 0)
                    myYieldTotal[i] = 0;
                // prodComp receives every composition, while prodCompDic keeps only the first one
                // per tag.
                prodComp.Add(productComp);
                if (!prodCompDic.ContainsKey(HypoProdCutTag[k]))
                    prodCompDic.Add(HypoProdCutTag[k], productComp);
                if (ProdFlow.ContainsKey(theAssayName + HypoProdCutTag[k]))
                    ProdFlow[theAssayName + HypoProdCutTag[k]] = myYieldTotal[i];
                else
                    ProdFlow.Add(theAssayName + HypoProdCutTag[k], myYieldTotal[i]);
                productYield[i] = myYieldTotal[i];
            }

            // Copies new compositions into prodCompDicAll, so a later call naming these tags as
            // feed cuts can blend them.
            for (int i = 0; i < prodCompDic.Count(); i++)
            {
                if (!prodCompDicAll.Keys.Contains(prodCompDic.ElementAt(i).Key))
                {
                    prodCompDicAll.Add(prodCompDic.ElementAt(i).Key, prodCompDic.ElementAt(i).Value);
                }
            }

            // The yield of cuts
            double[] mySCDYield_output = new double[numOfHypoCut];

            // At this point the array receives one density per hypothetical composition; these are
            // appended after the pure densities for the yield conversion.
            famCalculateAssay.SCDCalculateProperty(assay, prodComp, null, "StdLiquidDensity", mySCDYield_output);

            for (int i = 0; i < numOfHypoCut; i++)
            {
                TotalPseudoComp[i + numOfPureCut] = mySCDYield_output[i];
            }

            string theProperty = null;
            VALVARIAPropertyInstanceInformation theInfo = null;
            // Each property instance written below is collected so the ignore cuts get the same
            // set of properties.
            IValvariaPropertyInstance thePropertyInstance = null;

            // Note down all the opened pop-up information.
            List<IValvariaPropertyInstance> thePopOpenedInstances = new List<IValvariaPropertyInstance>();

            // Calculate properties
            foreach (string tag in MappedPropertyTags)
            {
                theInfo = GetPropertyInstanceInformation(tag);

                theProperty = theInfo.PropertyName;

                string theUnit = theInfo.PropertyUnit;

                // Composition properties are matched only by name and parameter value; all others
                // are also matched by method and parameter unit.
                if (string.Equals(theProperty, "VolumeComposition") || string.Equals(theProperty, "MassComposition") || string.Equals(theProperty, "MoleComposition"))
                {
                    thePropertyInstance = FindExistingPropertyInstance(table, theProperty, theInfo.ParameterValue);
                }
                else
                {
                    thePropertyInstance = FindExistingPropertyInstance(table, theProperty, null, theInfo.Method, theInfo.ParameterUnit, theInfo.ParameterValue);
                }

                if (thePropertyInstance == null)
                {
                    // A missing instance is created and then takes its settings from the case's
                    // matching instance through ReCutUtilities.
                    thePropertyInstance = table.Properties.CreatePropertyInstance(theProperty);

                    IValvariaPropertyInstance oldPropertyInstance = ReCutUtilities.GetPropertyInstance(ValvariaCase, ValvariaUnitTable, theInfo);
                    ReCutUtilities.CopyPropertyInstance(ValvariaUnitTable, oldPropertyInstance, thePropertyInstance);
                }

                if (string.Equals(theProperty.ToLowerInvariant(), "cutyieldbyvol"))
                {
                    // The volume branch passes 1, 1 and the weight branch 0, 0. Only the
                    // hypothetical part of the result, from index numOfPureCut on, is copied into
                    // mySCDYield_output.
                    CutYieldCalculation(1, 1, TotalPseudoComp, productYield, volumeYield, numOfPureCut, numOfPureCut + numOfHypoCut);
                    for (int i = 0; i < numOfHypoCut; i++)  // for hypo cuts only
                    {
                        mySCDYield_output[i] = volumeYield[i + numOfPureCut];
                    }
                }
                else if (string.Equals(theProperty.ToLowerInvariant(), "cutyieldbywt"))
                {
                    CutYieldCalculation(0, 0, TotalPseudoComp, productYield, weightYield, numOfPureCut, numOfPureCut + numOfHypoCut);
                    for (int i = 0; i < numOfHypoCut; i++)  // for hypo cuts only
                    {
                        mySCDYield_output[i] = weightYield[i + numOfPureCut];
                    }
                }
                else
                {
                    // Any other property is calculated from the hypothetical compositions with
                    // their lower boiling bounds, one value per hypothetical cut.
                    famCalculateAssay.SCDCalculateProperty(assay, prodComp, thePropertyInstance, theProperty, mySCDBpLower, mySCDYield_output);
                }

                int j = 0;
                int k = 0;
                // k advances only for tags found in the fractionation list, so the k-th such tag
                // in CutTags takes the k-th output value. This assumes CutTags lists those cuts in
                // the fractionation order.
                foreach (string tagName in CutTags)
                {
                    var theMode = AFAMPIMSServiceProxy.GetModeByBranchName(AssayBranchName);

                    // Pure Comp
                    double otheActualSCDYield = 0.000;
                    if (PureComponentTags.Contains(tagName))
                    {
                        // Pure-cut values are written only by the whole-assay run; a re-cut leaves
                        // pure cuts out of the table.
                        if (!isRE)
                        {
                            continue;
                        }
                        int theComponentIndex = -1;
                        // The position in ProdNameTemp equals the pure-cut index used by the yield
                        // arrays, since pure products come first.
                        theComponentIndex = ProdNameTemp.ToList().IndexOf(tagName);

                        if (theComponentIndex < 0 ||
                            theComponentIndex > weightYield.Count() - 1 ||
                            theComponentIndex > volumeYield.Count() - 1)
                        {
                            continue;
                        }

                        if (string.Equals(theProperty.ToLowerInvariant(), "cutyieldbyvol"))
                        {
                            otheActualSCDYield = volumeYield[theComponentIndex];
                        }
                        else if (string.Equals(theProperty.ToLowerInvariant(), "cutyieldbywt"))
                        {
                            otheActualSCDYield = weightYield[theComponentIndex];
                        }
                        else
                        {
                            // Properties other than yields come straight from the case component's
                            // own value, left at 0 when empty.
                            string componentName = FindComponentNameByCutTag(tagName);
                            component = componentList.FindComponent(componentName);
                            IValvariaPropertyValue value = component.GetPropertyByName(theProperty);

                            if (value != null && value.VType != ValvariaValueType.Empty)
                            {
                                otheActualSCDYield = value.ValueSI;
                            }
                        }
                    }
                    else // All cuts
                    {
                        bool foundCut = false;
                        for (int m = 0; m < mFractionationList.Count; m++)
                        {
                            if (string.Equals(mFractionationList[m].sTag, tagName))
                            {
                                foundCut = true;
                                break;
                            }
                        }

                        if (!foundCut)
                        {
                            continue;
                        }

                        otheActualSCDYield = mySCDYield_output[k];
                        k++;
                    }

                    j++;
                    IValvariaCutDescription cut = CheckCut(table, tagName);

                    // Only empty cells are filled here, so values already in the table are kept.
                    if (table[cut, thePropertyInstance] == null)
                    {
                        IValvariaPropertyValue propertyValue = table.CreateAt(cut, thePropertyInstance);
                        propertyValue.VType = ValvariaValueType.DoubleType;
                        propertyValue.ValueSI = otheActualSCDYield;
                    }
                }

                thePopOpenedInstances.Add(thePropertyInstance);

            }

            List<IValvariaCutDescription> addedCuts = new List<IValvariaCutDescription>();

            // append LVGO and VR information to output and show
            for (int i = 0; i < CutCrudeObject.CutInfoList.Count(); i++)
            {
                // Uses the same membership test and bound handling as the hypothetical-cut loop,
                // applied to IgnoreCuts.
                int iSelIdx = -1;

                for (int j = 0; j < IgnoreCuts.Count(); j++)
                {
                    if (CutCrudeObject.CutInfoList[i].PIMSCutCode == IgnoreCuts[j])
                    {
                        iSelIdx = i;
                    }
                }

                if (iSelIdx >= 0)
                {
                    // For now using PIMS Code as tag
                    string theCutTag = CutCrudeObject.CutInfoList[iSelIdx].PIMSCutCode;
                    double theNewIBP = CutCrudeObject.CutInfoList[iSelIdx].NewIBP;
                    double isbp = (Math.Abs(theNewIBP - VALVARIAPreDefineValue.PC) < VALVARIAPreDefineValue.TOL) ? CutCrudeObject.GetMaxBoilingPoint(UnityContainer) : theNewIBP;
                    double fsbp = CutCrudeObject.CutInfoList[iSelIdx].NewFBP;

                    // User input value is actually a fixed value. We should always propogate SI.
                    // Case data to be fetched in SI.
                    if (!VALVARIAComparison.CompareDoubleValue(isbp, VALVARIAPreDefineValue.FEMPTY) &&
                        !VALVARIAComparison.CompareDoubleValue(fsbp, VALVARIAPreDefineValue.FEMPTY))
                    {
                        string theUnit = CutCrudeObject.CutInfoList[iSelIdx].TemperatureUnit;

                        // Add cut to table.
                        IValvariaCutDescription cut = CheckCut(table, theCutTag, isbp, fsbp, theUnit);
                        if (cut != null)
                        {
                            addedCuts.Add(cut);
                        }

                    }
                }
            }

            // Every added ignore cut gets every collected property from the assay calculator. A
            // result that is not a double is stored as FEMPTY. Unlike the main loop, existing
            // cells are overwritten.
            foreach (IValvariaCutDescription cut in addedCuts)
            {
                foreach (IValvariaPropertyInstance instance in thePopOpenedInstances)
                {
                    IValvariaPropertyValue value = instance.CreatePropertyValue();
                    famCalculateAssay.CalculateProperty(assay, cut, instance, value);

                    double theValue = VALVARIAPreDefineValue.FEMPTY;

                    if (value != null && value.VType == ValvariaValueType.DoubleType)
                    {
                        theValue = value.ValueSI;
                    }

                    if (table[cut, instance] == null)
                    {
                        IValvariaPropertyValue emptyValue = table.CreateAt(cut, instance);
                        table[cut, instance].SetValueSI(theValue, false);
                        emptyValue.VType = ValvariaValueType.DoubleType;
                        emptyValue.ValueSI = theValue;
                    }
                    else
                    {
                        table[cut, instance].SetValueSI(theValue, false);
                    }
                }
            }
        }

        /// <summary>
        /// Add recut value.
        /// </summary>
        public void AddRecutValue(VALVARIAReCutAssayValue assayValue, string propertyTag, string cutTag, double? newValue)
        {
            // A null target or a value without content adds nothing.
            if (assayValue == null)
            {
                return;
            }

            if (!newValue.HasValue)
            {
                return;
            }

            assayValue.ValueList.Add(propertyTag, cutTag, newValue.Value);
        }

        /// <summary>
        /// Walks HypoProductCuts in order and appends one entry for each matching crude
        /// fractionation record, storing its numbers as strings. The list length equals the
        /// hypothetical count only when each tag matches exactly one record.
        /// </summary>
        private List<fractionationData> GetFractionationCuts(List<string> HypoProductCuts)
        {
            #region Fills recv information about test fractionation type.
            List<fractionationData> mFractionationList = new List<fractionationData>();
            for (int i = 0; i < HypoProductCuts.Count(); i++)
            {
                fractionationData mFractionationInfo = new fractionationData();
                for (int j = 0; j < CutCrudeObject.CrdFractionationList.Count; j++)
                {
                    if (string.Equals(CutCrudeObject.CrdFractionationList[j].PIMSCutCode, HypoProductCuts[i]))
                    {
                        mFractionationInfo.sEFCT = CutCrudeObject.CrdFractionationList[j].EffectiveCutPoint.ToString();
                        mFractionationInfo.sITop = CutCrudeObject.CrdFractionationList[j].SITop.ToString();
                        mFractionationInfo.sIButton = CutCrudeObject.CrdFractionationList[j].SIBottom.ToString();
                        mFractionationInfo.sTag = CutCrudeObject.CrdFractionationList[j].PIMSCutCode;
                        mFractionationInfo.sDescription = CutCrudeObject.CrdFractionationList[j].PIMSCutDescription;
                        mFractionationList.Add(mFractionationInfo);
                    }
                }
            }
            #endregion

            return mFractionationList;
        }

        /// <summary>
        /// Returns the cut code of every crude fractionation record in list order, keeping
        /// duplicates; an empty list gives an empty array.
        /// </summary>
        public string[] GetAllProdcutTag()
        {
            string[] ProductCuts = new string[CutCrudeObject.CrdFractionationList.Count()];
            for (int i = 0; i < CutCrudeObject.CrdFractionationList.Count(); i++)
            {
                ProductCuts[i] = CutCrudeObject.CrdFractionationList[i].PIMSCutCode;
            }
            return ProductCuts;
        }
    }
}
