// Plain stand-in for the host engine: the calculation engine. A cut's property is read off the assay's
// micro-cuts (InMemoryAssay.CutProperty); the distillation of the recut preview runs the assay's
// micro-cuts through one column of the SCD stand-in and blends each product's property from the
// micro-cuts it takes, as the cuts do; the branch's SCD calibration is in Calibration.cs. Temperatures
// of the column are in degC, flows and amounts in mass % of its feed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SCDVisualization.SCDAccess;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    public class InMemoryCalculateAssay : IValvariaCalculateAssay
    {
        /// <summary>Points of a product's distillation curve: 0, 5 ... 100 mass % of the product.</summary>
        private const int CurvePoints = 21;

        /// <summary>Calibrates every tower of the branch's calibration: 0 when one or more towers were
        /// calibrated, 1 when no tower has two measured products.</summary>
        public int RunSCDCalibration(IValvariaCase valvariaCase, IValvariaCutCrudes cutCrudes, string modelPath, string modelName)
        {
            bool calibrated = false;
            foreach (InMemorySCDCalibTower tower in cutCrudes.SCDCalib.Towers.Values.OfType<InMemorySCDCalibTower>())
            {
                calibrated |= tower.Calibrate();
            }
            return calibrated ? 0 : 1;
        }

        /// <summary>The cut's value from the assay's micro-cuts; the value is left as it is when the assay has none.</summary>
        public void CalculateProperty(IValvariaAssay assay, IValvariaCutDescription cut, IValvariaPropertyInstance instance, IValvariaPropertyValue value)
        {
            IValvariaPropertyValue calculated = assay.CutProperty(instance, cut);
            if (calculated != null && value != null)
            {
                value.ValueSI = calculated.ValueSI;
                value.VType = ValvariaValueType.avtCalculated;
            }
        }

        /// <summary>Each product's property blended from the micro-cuts it takes (NaN when none has a value).</summary>
        public void SCDCalculateProperty(IValvariaAssay assay, ArrayList cutComponents, IValvariaPropertyInstance instance, string propertyName, double[] output)
        {
            var inMemory = (InMemoryAssay)assay;
            IValvariaPropertyInstance property = instance ?? assay.CreatePropertyInstance(propertyName);
            double[] massYields = inMemory.MicroCutMassYields();
            for (int p = 0; p < cutComponents.Count && p < output.Length; p++)
            {
                double[] amounts = (double[])cutComponents[p];
                output[p] = property == null ? double.NaN
                    : inMemory.Blend(property, (microCut, j) => j < amounts.Length && massYields[j] > 0 ? amounts[j] / massYields[j] : 0);
            }
        }

        /// <summary>As the other overload: a product's property follows from the micro-cuts it takes, whatever its cut points.</summary>
        public void SCDCalculateProperty(IValvariaAssay assay, ArrayList cutComponents, IValvariaPropertyInstance instance, string propertyName, double[] lowerBoilingPoints, double[] output) =>
            SCDCalculateProperty(assay, cutComponents, instance, propertyName, output);

        /// <summary>See IValvariaCalculateAssay. The column's products come from light to heavy, as the
        /// tower lists them; each starts at its cut point, the lightest takes what boils below the next.</summary>
        public void RunOOMFWithSCD_Wrapper(IValvariaAssay assay, string feedTag, double[] feed, string modelPath, string modelName, IValvariaCutCrudes cutCrudes,
            int numPure, int numProducts, string[] pureNames, string[] pureTags, string[] productTags, string[] productNames,
            double[] cutPoints, double[] cutPointOffsets, double[] siTops, double[] siBottoms, double[] pureFractions, double[] columnFlows, double[] productFlows, double[] sharpYields,
            double[][] compositions, int basis, bool hasPure, bool[] isPure,
            ref Dictionary<string, double[]> prodDistTemp, ref Dictionary<string, double[]> prodDistYield, ref Dictionary<string, int> prodDistNum)
        {
            var inMemory = (InMemoryAssay)assay;
            List<IValvariaCutDescription> microCuts = assay.MicroCuts.Cuts.Cuts.ToList();
            int first = hasPure ? numPure : 0;
            for (int i = 0; i < first; i++)
            {
                productFlows[i] = compositions[i][i] = 100 * pureFractions[i];
            }

            var scd = new CSCDWrapper();
            foreach (IValvariaCutDescription microCut in microCuts)
            {
                scd.AddMicroCutDefToSlate("Slate", microCut.Name, microCut.UpperTemperature.ValueSI - 273.15, microCut.LowerTemperature.ValueSI - 273.15, false);
            }
            scd.AddCrudeDefinition("Feed", 0);
            scd.SetCrudeProperty("Feed", "Yield", feed ?? inMemory.MicroCutMassYields());
            int columnProducts = numProducts - first;
            scd.AddColumn("Feed", "Column", productTags.Skip(first).Take(columnProducts).ToArray(),
                Enumerable.Range(0, columnProducts).Select(k => cutPoints[k] + cutPointOffsets[k]).ToArray(), siTops, siBottoms);
            scd.ProcessConfiguration();
            scd.GenerateXLPMatrix();
            scd.ReInitializeModelVariables();

            double[] yields = Enumerable.Range(0, CurvePoints).Select(n => n * 100.0 / (CurvePoints - 1)).ToArray();
            for (int k = 0; k < columnProducts; k++)
            {
                string tag = productTags[first + k];
                double[] composition = new double[microCuts.Count];
                double[] flow = new double[1];
                scd.GetCrudeColProdCutComp(tag, composition, flow, microCuts.Count);
                productFlows[first + k] = flow[0];
                if (k < columnFlows.Length)
                {
                    columnFlows[k] = flow[0];
                }
                for (int j = 0; j < microCuts.Count; j++)
                {
                    compositions[first + k][first + j] = composition[j] * flow[0];
                }
                double[] temperatures = new double[CurvePoints];
                scd.GetColumnProductDistCurve(tag, 0, yields.Select(y => y / 100).ToArray(), temperatures, CurvePoints);
                string key = (string.IsNullOrEmpty(feedTag) ? assay.Name : feedTag) + tag;
                prodDistTemp[key] = temperatures;
                prodDistYield[key] = yields;
                prodDistNum[tag] = CurvePoints;
            }
            scd.XSCDdestroy();
        }

        public bool IsInputDataValid(IValvariaAssay assay) => throw InMemoryEngine.NotHere(nameof(IsInputDataValid));
        public double GetCompViscIdx(IValvariaComponent component, double temperatureSI) => throw InMemoryEngine.NotHere(nameof(GetCompViscIdx));
        public double ConvertFromIndex(double index, string propertyName) => throw InMemoryEngine.NotHere(nameof(ConvertFromIndex));
    }
}
