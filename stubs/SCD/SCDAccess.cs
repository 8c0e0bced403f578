// Stands in for the host's short-cut distillation (SCD) engine: a slate of components (pure
// components and micro-cuts by boiling range), a crude feed over the slate, and one column that
// splits the feed into products at cut points, sharply or with a sloppiness per cut.
namespace BelneLia.TorroRex.Infrastructure
{
    // The engine's namespace: the preview files that fill these (ReCutPreview .4/.5) import only it.
    /// <summary>One product of a fractionation model: tag, description, cut point and the two sloppiness tokens.</summary>
    public class fractionationData
    {
        public string sTag;
        public string sDescription;
        public string sEFCT;
        public string sITop;
        public string sIButton;
    }
}

namespace SCDVisualization.SCDAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Temperatures are in degC, except pure-component boiling points, which come in K (SI) as the
    /// callers pass them. Yields and flows are in mass % of feed.
    /// </summary>
    public class CSCDWrapper
    {
        private class SlateComponent
        {
            public string Name;
            public double Lower;
            public double Upper;
        }

        private readonly Dictionary<string, List<SlateComponent>> _slates = new Dictionary<string, List<SlateComponent>>();
        private readonly Dictionary<string, Dictionary<string, double[]>> _crudeProperties = new Dictionary<string, Dictionary<string, double[]>>();
        private List<SlateComponent> _slate;
        private string _crude;
        private string[] _products;
        private double[] _cutPoints;
        private double[] _sloppiness;
        private double[] _feed;
        private double[,] _split;
        private double[,] _productFlows;

        public void AddMicroCutDefToSlate(string slateName, string componentName, double upperTemperature, double lowerTemperature, bool isPureComponent)
        {
            if (!_slates.TryGetValue(slateName, out _slate))
                _slates[slateName] = _slate = new List<SlateComponent>();

            double offset = isPureComponent ? 273.15 : 0;
            _slate.Add(new SlateComponent
            {
                Name = componentName,
                Lower = Math.Min(lowerTemperature, upperTemperature) - offset,
                Upper = Math.Max(lowerTemperature, upperTemperature) - offset
            });
        }

        /// <summary>Defines a crude on the slate last added to; its components keep the slate's order.</summary>
        public void AddCrudeDefinition(string crudeName, int componentOrder)
        {
            _crude = crudeName;
            _crudeProperties[crudeName] = new Dictionary<string, double[]>();
        }

        /// <summary>Sets one property of the crude per slate component; "Yield" (mass %) is the feed.</summary>
        public void SetCrudeProperty(string crudeName, string propertyName, double[] values)
        {
            _crudeProperties[crudeName][propertyName] = (double[])values.Clone();
        }

        /// <summary>
        /// Defines the column on the crude: products from light to heavy, each starting at its cut
        /// point (the first's is not read); siTops/siBottoms are 1/temperature spread, 0 for sharp.
        /// </summary>
        public void AddColumn(string crudeName, string columnName, string[] productNames, double[] cutPoints, double[] siTops, double[] siBottoms)
        {
            _crude = crudeName;
            _products = (string[])productNames.Clone();
            _cutPoints = (double[])cutPoints.Clone();
            _sloppiness = new double[_products.Length];
            for (int i = 0; i + 1 < _products.Length; i++)
                _sloppiness[i] = (siBottoms[i] + siTops[i + 1]) / 2;
        }

        /// <summary>Reads the crude's feed over the slate.</summary>
        public void ProcessConfiguration()
        {
            if (_slate == null || _crude == null || _products == null
                || !_crudeProperties[_crude].TryGetValue("Yield", out double[] yields))
                throw new InvalidOperationException("SCD: slate, crude yield and column must be defined first.");

            _feed = new double[_slate.Count];
            Array.Copy(yields, _feed, Math.Min(yields.Length, _feed.Length));
        }

        /// <summary>Builds the split matrix: the fraction of each slate component that goes to each product.</summary>
        public void GenerateXLPMatrix()
        {
            _split = new double[_products.Length, _slate.Count];
            for (int j = 0; j < _slate.Count; j++)
            {
                double left = 1;
                for (int p = 0; p < _products.Length; p++)
                {
                    double below = p + 1 < _products.Length ? FractionBelow(_slate[j], _cutPoints[p + 1], _sloppiness[p]) : 1;
                    _split[p, j] = left * below;
                    left -= _split[p, j];
                }
            }
        }

        /// <summary>Solves the column for the current feed.</summary>
        public void ReInitializeModelVariables()
        {
            _productFlows = new double[_products.Length, _slate.Count];
            for (int p = 0; p < _products.Length; p++)
                for (int j = 0; j < _slate.Count; j++)
                    _productFlows[p, j] = _split[p, j] * _feed[j];
        }

        /// <summary>Gives the product's mass fraction of each slate component and its flow (mass % of feed).</summary>
        public void GetCrudeColProdCutComp(string productName, double[] composition, double[] flow, int count)
        {
            int p = Array.IndexOf(_products, productName);
            double total = Enumerable.Range(0, _slate.Count).Sum(j => _productFlows[p, j]);
            for (int j = 0; j < Math.Min(count, _slate.Count); j++)
                composition[j] = total > 0 ? _productFlows[p, j] / total : 0;
            flow[0] = total;
        }

        /// <summary>Gives the product's true boiling points at the given fractions (0..1) of its mass, on a mass basis.</summary>
        public void GetColumnProductDistCurve(string productName, int basis, double[] yieldFractions, double[] temperatures, int count)
        {
            int p = Array.IndexOf(_products, productName);
            var pieces = Enumerable.Range(0, _slate.Count).Where(j => _productFlows[p, j] > 0).OrderBy(j => _slate[j].Lower).ToList();
            double total = pieces.Sum(j => _productFlows[p, j]);
            for (int i = 0; i < count; i++)
            {
                double wanted = yieldFractions[i] * total;
                double reached = 0;
                temperatures[i] = double.NaN;
                foreach (int j in pieces)
                {
                    double amount = _productFlows[p, j];
                    if (reached + amount >= wanted || j == pieces.Last())
                    {
                        double within = amount > 0 ? Math.Min(1, Math.Max(0, (wanted - reached) / amount)) : 0;
                        temperatures[i] = _slate[j].Lower + within * (_slate[j].Upper - _slate[j].Lower);
                        break;
                    }

                    reached += amount;
                }
            }
        }

        public void XSCDdestroy()
        {
            _slates.Clear();
            _crudeProperties.Clear();
            _slate = null;
            _crude = null;
            _products = null;
            _split = null;
            _productFlows = null;
        }

        private static double FractionBelow(SlateComponent component, double cutPoint, double sloppiness)
        {
            double middle = (component.Lower + component.Upper) / 2;
            if (sloppiness > 0)
                return 1 / (1 + Math.Exp((middle - cutPoint) * sloppiness));
            if (component.Upper <= component.Lower)
                return middle <= cutPoint ? 1 : 0;
            return Math.Min(1, Math.Max(0, (cutPoint - component.Lower) / (component.Upper - component.Lower)));
        }
    }
}
