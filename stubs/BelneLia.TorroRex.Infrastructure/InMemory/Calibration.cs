// Plain stand-in for the host engine: the SCD calibration of a branch, which the calculator (Calculate.cs) runs.
// Each tower of the branch gets a calibration tower: tables of the measured light and heavy products
// (one heavy product per product cut of the tower), the tower's configuration read from its cuts, and
// the results of the last run. The arithmetic works on the heavy products that have a mass flow and at
// least two points of a distillation curve, from light to heavy as the tower lists them: their blend is
// the feed, the SCD stand-in splits it at each product's effective cut point (its lower cut point, as
// the branch's mapping sets it) with a spread per cut point, and the run tunes cut points and spreads
// until the column gives the measured flows and curves.
// Cut points are in the product cut's temperature unit, spreads in degC (the recut reads their
// reciprocals as the SCD sloppiness). Light products are kept for the screens only.
using System;
using System.Collections.Generic;
using System.Linq;
using SCDVisualization.SCDAccess;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    public class InMemorySCDCalib : IValvariaCutCrudesSCDCalib
    {
        private readonly IValvariaCutCrudes _cutCrudes;
        private readonly InMemoryPropertyList _catalogue;

        public InMemorySCDCalib(IValvariaCutCrudes cutCrudes, InMemoryPropertyList catalogue)
        {
            _cutCrudes = cutCrudes;
            _catalogue = catalogue ?? new InMemoryPropertyList(null);
        }

        public Dictionary<string, IValvariaCutCrudesSCDCalibTower> Towers { get; } = new Dictionary<string, IValvariaCutCrudesSCDCalibTower>();

        public IValvariaCutCrudesSCDCalibTower CreateTower(IValvariaCutCrudesTower tower) => Towers[tower.Name] = new InMemorySCDCalibTower(tower, _cutCrudes, _catalogue);
    }

    public class InMemorySCDCalibTower : IValvariaCutCrudesSCDCalibTower, IValvariaCutCrudesSCDCalibInput
    {
        /// <summary>Cut types that are no product of the column.</summary>
        private static readonly VALVARIACutCrudesTowerCutType[] NoProduct =
        {
            VALVARIACutCrudesTowerCutType.Feed, VALVARIACutCrudesTowerCutType.Ignored, VALVARIACutCrudesTowerCutType.Empty,
            VALVARIACutCrudesTowerCutType.LossCut, VALVARIACutCrudesTowerCutType.LightInitialPoint
        };

        private readonly IValvariaCutCrudes _cutCrudes;
        private readonly InMemoryPropertiesForCutsTable _heavy;

        public InMemorySCDCalibTower(IValvariaCutCrudesTower tower, IValvariaCutCrudes cutCrudes, InMemoryPropertyList catalogue)
        {
            _cutCrudes = cutCrudes;
            Name = tower.Name;
            LightStreamInput = new InMemoryPropertiesForCutsTable(catalogue);
            _heavy = new InMemoryPropertiesForCutsTable(catalogue);
            TowerConfiguration = new InMemorySCDCalibConfg(cutCrudes, () => tower.CutList.Cuts);
            TowerCalibConfiguration = new InMemorySCDCalibConfg(cutCrudes,
                () => tower.CutList.Cuts.Where(c => !NoProduct.Contains(c.Type) && FracModel(c.Name) != null));
        }

        public string Name { get; }
        public IValvariaCutCrudesSCDCalibInput TowerInput => this;
        public IValvariaCutCrudesSCDCalibConfg TowerConfiguration { get; }
        public IValvariaCutCrudesSCDCalibConfg TowerCalibConfiguration { get; }
        public IValvariaCutCrudesSCDCalibResults TowerCalibResults { get; } = new InMemorySCDCalibResults();
        public IValvariaPropertiesForCutsTable LightStreamInput { get; }

        /// <summary>One heavy product per product cut of the tower; cuts that became products get theirs when asked.</summary>
        public IValvariaPropertiesForCutsTable HeavyStreamInput
        {
            get
            {
                foreach (string code in TowerCalibConfiguration.PIMSCutCodes.Where(c => _heavy.Cuts.Cuts.All(x => x.Name != c)).ToList())
                {
                    _heavy.Cuts.CreateCut().Name = code;
                }
                return _heavy;
            }
        }

        /// <summary>Writes into the fractionation model the cut point and spread of each pair of measured
        /// neighbours: the heavier one's cut point halfway between the lighter one's last and its own first
        /// curve point, the spread their overlap. Callers pass mode 0, the only one there is.</summary>
        public void GenerateCalibInitialGuess(int mode)
        {
            List<CalibrationProduct> products = MeasuredProducts();
            (double[] cuts, double[] spreads) = Guess(products);
            for (int i = 0; i < cuts.Length; i++)
            {
                products[i + 1].Frac.EffectiveCutPoint = FromCelsius(cuts[i], products[i + 1].Unit);
                products[i].Frac.SIBottom = products[i + 1].Frac.SITop = spreads[i];
            }
        }

        /// <summary>Writes the tuned parameters of the last run into the fractionation model.</summary>
        public void TransferTuningParams()
        {
            foreach (KeyValuePair<string, IValvariaCutCrudesFracModelInfo> tuned in TowerCalibResults.TuningParameters)
            {
                IValvariaCutCrudesFracModelInfo frac = FracModel(tuned.Key);
                if (frac != null)
                {
                    frac.EffectiveCutPoint = tuned.Value.EffectiveCutPoint;
                    frac.SITop = tuned.Value.SITop;
                    frac.SIBottom = tuned.Value.SIBottom;
                }
            }
        }

        /// <summary>Tunes the column from the fractionation model's values (the initial guess where it has
        /// none) and keeps the tuned parameters as the results; false when fewer than two products are measured.</summary>
        internal bool Calibrate()
        {
            List<CalibrationProduct> products = MeasuredProducts();
            TowerCalibResults.TuningParameters.Clear();
            if (products.Count < 2)
            {
                return false;
            }
            (double[] guessCuts, double[] guessSpreads) = Guess(products);
            int n = guessCuts.Length;
            double[] x = new double[2 * n];
            for (int i = 0; i < n; i++)
            {
                double cut = ToCelsius(products[i + 1].Frac.EffectiveCutPoint, products[i + 1].Unit);
                x[i] = double.IsNaN(cut) ? guessCuts[i] : cut;
                double spread = !double.IsNaN(products[i].Frac.SIBottom) ? products[i].Frac.SIBottom : products[i + 1].Frac.SITop;
                x[n + i] = double.IsNaN(spread) || spread < 0 ? guessSpreads[i] : spread;
            }
            if (!Ordered(x, n))
            {
                Array.Copy(guessCuts, x, n);
            }

            var column = new CalibrationColumn(products);
            x = column.Tune(x, n);
            for (int i = 0; i <= n; i++)
            {
                IValvariaCutCrudesFracModelInfo frac = products[i].Frac;
                TowerCalibResults.TuningParameters[products[i].Code] = new InMemoryCutCrudesFracModelInfo(products[i].Code)
                {
                    PIMSCutDescription = frac.PIMSCutDescription,
                    EffectiveCutPoint = i > 0 ? FromCelsius(x[i - 1], products[i].Unit) : frac.EffectiveCutPoint,
                    SITop = i > 0 ? x[n + i - 1] : frac.SITop,
                    SIBottom = i < n ? x[n + i] : frac.SIBottom
                };
            }
            return true;
        }

        internal static bool Ordered(double[] x, int n)
        {
            for (int i = 0; i < n; i++)
            {
                if (double.IsNaN(x[i]) || (i > 0 && x[i] <= x[i - 1]) || x[n + i] < 0)
                {
                    return false;
                }
            }
            return true;
        }

        private IValvariaCutCrudesFracModelInfo FracModel(string code) => _cutCrudes.CrdFractionationList.FirstOrDefault(f => f.PIMSCutCode == code);

        private static (double[], double[]) Guess(List<CalibrationProduct> products)
        {
            int n = Math.Max(0, products.Count - 1);
            double[] cuts = new double[n];
            double[] spreads = new double[n];
            for (int i = 0; i < n; i++)
            {
                double end = products[i].Temperatures.Last();
                double start = products[i + 1].Temperatures.First();
                cuts[i] = (end + start) / 2;
                spreads[i] = Math.Max(0, end - start);
            }
            return (cuts, spreads);
        }

        /// <summary>The product cuts with a positive mass flow and a curve of two points or more.</summary>
        private List<CalibrationProduct> MeasuredProducts()
        {
            var products = new List<CalibrationProduct>();
            IValvariaPropertiesForCutsTable heavy = HeavyStreamInput;
            foreach (string code in TowerCalibConfiguration.PIMSCutCodes)
            {
                IValvariaCutDescription cut = heavy.Cuts.Cuts.FirstOrDefault(c => c.Name == code);
                if (cut == null)
                {
                    continue;
                }
                Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue> values = heavy.ValuesForCut(cut)
                    .Where(v => v.Value.VType == ValvariaValueType.Double && !double.IsNaN(v.Value.ValueSI)).ToDictionary(v => v.Key, v => v.Value);
                double flow = values.Where(v => v.Key.Property.Name == "MassFlow").Select(v => v.Value.ValueSI).FirstOrDefault();
                var curve = values.Where(v => v.Key.Property.GroupName == "Distillation" && v.Key.Parameter != null && v.Key.Parameter.VType == ValvariaValueType.Double)
                    .Select(v => (Percent: v.Key.Parameter.ValueSI, Temperature: v.Value.ValueSI - 273.15)).OrderBy(p => p.Percent).ToList();
                if (flow > 0 && curve.Count >= 2 && curve.Last().Percent > curve.First().Percent)
                {
                    double weight;
                    products.Add(new CalibrationProduct
                    {
                        Code = code,
                        Flow = flow,
                        Fractions = curve.Select(p => (p.Percent - curve.First().Percent) / (curve.Last().Percent - curve.First().Percent)).ToArray(),
                        Temperatures = curve.Select(p => p.Temperature).ToArray(),
                        Weight = TowerCalibConfiguration.Weights.TryGetValue(code, out weight) ? weight : 1,
                        Frac = FracModel(code),
                        Unit = _cutCrudes.CutInfoList.Where(c => c.PIMSCutCode == code).Select(c => c.TemperatureUnit).FirstOrDefault()
                    });
                }
            }
            return products;
        }

        private static double ToCelsius(double t, string unit) =>
            unit == "F" ? (t - 32) * 5 / 9 : unit == "K" ? t - 273.15 : unit == "R" ? (t - 491.67) * 5 / 9 : t;

        private static double FromCelsius(double t, string unit) =>
            unit == "F" ? t * 9 / 5 + 32 : unit == "K" ? t + 273.15 : unit == "R" ? t * 9 / 5 + 491.67 : t;
    }

    /// <summary>A measured heavy product: its flow, its curve (fractions 0..1 of its mass, degC) and its fractionation model entry.</summary>
    internal class CalibrationProduct
    {
        public string Code;
        public double Flow;
        public double[] Fractions;
        public double[] Temperatures;
        public double Weight;
        public IValvariaCutCrudesFracModelInfo Frac;
        public string Unit;
    }

    /// <summary>
    /// The column of a calibration on the SCD stand-in: the slate holds the measured products' curves in
    /// narrow pieces, each with its share of the products' mass, and the products leave the column at the
    /// cut points being tuned.
    /// </summary>
    internal class CalibrationColumn
    {
        private const int PiecesPerSpan = 200;
        private const int MaxIterations = 2000;
        private const double Tolerance = 1e-4;

        private readonly CSCDWrapper _scd = new CSCDWrapper();
        private readonly List<CalibrationProduct> _products;
        private readonly string[] _names;
        private readonly double[] _flows;
        private readonly double _span;

        public CalibrationColumn(List<CalibrationProduct> products)
        {
            _products = products;
            _names = products.Select(p => p.Code).ToArray();
            double total = products.Sum(p => p.Flow);
            _flows = products.Select(p => 100 * p.Flow / total).ToArray();
            double low = products.Min(p => p.Temperatures.Min());
            _span = Math.Max(products.Max(p => p.Temperatures.Max()) - low, 1);
            var yields = new List<double>();
            foreach (CalibrationProduct product in products)
            {
                for (int k = 0; k + 1 < product.Temperatures.Length; k++)
                {
                    double lower = product.Temperatures[k];
                    double upper = Math.Max(lower, product.Temperatures[k + 1]);
                    int pieces = Math.Max(1, (int)Math.Ceiling((upper - lower) / _span * PiecesPerSpan));
                    double mass = product.Flow / total * 100 * (product.Fractions[k + 1] - product.Fractions[k]) / pieces;
                    for (int j = 0; j < pieces; j++)
                    {
                        _scd.AddMicroCutDefToSlate("Calibration", product.Code + k + "_" + j,
                            lower + (j + 1) * (upper - lower) / pieces, lower + j * (upper - lower) / pieces, false);
                        yields.Add(mass);
                    }
                }
            }
            _scd.AddCrudeDefinition("Feed", 0);
            _scd.SetCrudeProperty("Feed", "Yield", yields.ToArray());
        }

        /// <summary>Pattern search from x (n cut points, then n spreads): each parameter in turn moves a
        /// step either way while that lowers the error; with no move left the step halves.</summary>
        public double[] Tune(double[] x, int n)
        {
            double best = Error(x, n);
            double step = _span / 10;
            for (int iteration = 0; iteration < MaxIterations && step > _span * Tolerance; iteration++)
            {
                bool moved = false;
                for (int j = 0; j < x.Length && !moved; j++)
                {
                    foreach (double direction in new[] { 1.0, -1.0 })
                    {
                        double[] trial = (double[])x.Clone();
                        trial[j] += direction * step;
                        double error = InMemorySCDCalibTower.Ordered(trial, n) ? Error(trial, n) : double.MaxValue;
                        if (error < best)
                        {
                            best = error;
                            x = trial;
                            moved = true;
                            break;
                        }
                    }
                }
                if (!moved)
                {
                    step /= 2;
                }
            }
            return x;
        }

        /// <summary>The weighted squares of the flow misses (mass %) and the mean squared curve misses (degC).</summary>
        private double Error(double[] x, int n)
        {
            double[] reciprocals = new double[_names.Length];
            for (int i = 0; i < n; i++)
            {
                reciprocals[i] = x[n + i] > 0 ? 1 / x[n + i] : 0;
            }
            double[] siTops = new double[_names.Length];
            Array.Copy(reciprocals, 0, siTops, 1, n);
            _scd.AddColumn("Feed", "Calibration", _names, x.Take(n).Prepend(double.MinValue).ToArray(), siTops, reciprocals);
            _scd.ProcessConfiguration();
            _scd.GenerateXLPMatrix();
            _scd.ReInitializeModelVariables();
            double error = 0;
            for (int p = 0; p < _names.Length; p++)
            {
                CalibrationProduct product = _products[p];
                double[] flow = new double[1];
                _scd.GetCrudeColProdCutComp(_names[p], new double[0], flow, 0);
                double[] temperatures = new double[product.Fractions.Length];
                _scd.GetColumnProductDistCurve(_names[p], 0, product.Fractions, temperatures, temperatures.Length);
                double curve = temperatures.Select((t, k) => (t - product.Temperatures[k]) * (t - product.Temperatures[k])).Average();
                error += product.Weight * ((flow[0] - _flows[p]) * (flow[0] - _flows[p]) + curve);
            }
            return double.IsNaN(error) ? double.MaxValue : error;
        }
    }

    public class InMemorySCDCalibConfg : IValvariaCutCrudesSCDCalibConfg
    {
        private readonly IValvariaCutCrudes _cutCrudes;
        private readonly Func<IEnumerable<IValvariaCutCrudesTowerCut>> _cuts;

        /// <summary>The cuts are read each time, so the configuration follows the tower.</summary>
        public InMemorySCDCalibConfg(IValvariaCutCrudes cutCrudes, Func<IEnumerable<IValvariaCutCrudesTowerCut>> cuts)
        {
            _cutCrudes = cutCrudes;
            _cuts = cuts;
        }

        public IEnumerable<string> PIMSCutCodes => _cuts().Select(c => c.Name).Distinct().ToList();
        public Dictionary<string, string> CutTypes => Map(c => c.Type.ToString());
        public Dictionary<string, string> PIMSCutdes => Map(c => _cutCrudes.CutInfoList.Where(i => i.PIMSCutCode == c.Name).Select(i => i.PIMSCutDescription)
            .Concat(_cutCrudes.CrdFractionationList.Where(f => f.PIMSCutCode == c.Name).Select(f => f.PIMSCutDescription)).FirstOrDefault(d => d != null));
        public Dictionary<string, double> Weights { get; } = new Dictionary<string, double>();

        private Dictionary<string, string> Map(Func<IValvariaCutCrudesTowerCut, string> value)
        {
            var map = new Dictionary<string, string>();
            foreach (IValvariaCutCrudesTowerCut cut in _cuts().Where(c => c.Name != null))
            {
                map[cut.Name] = value(cut);
            }
            return map;
        }
    }

    public class InMemorySCDCalibResults : IValvariaCutCrudesSCDCalibResults
    {
        public IEnumerable<string> PIMSCutCodes => TuningParameters.Keys.ToList();
        public Dictionary<string, IValvariaCutCrudesFracModelInfo> TuningParameters { get; } = new Dictionary<string, IValvariaCutCrudesFracModelInfo>();
    }
}
