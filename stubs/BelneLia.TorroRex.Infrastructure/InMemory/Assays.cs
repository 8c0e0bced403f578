// Plain stand-in for the host engine: an in-memory assay and its description. The description keeps
// the bulk (whole-crude) values it is given, per property and parameter, the TBP distillation
// (cumulative mass and volume yields by temperature) and measured cut data (property values of cuts
// between two temperatures), and writes/reads them as XML for the library and case files.
// Characterize() copies the bulk values into the Characterization table as one whole-crude cut.
// The micro-cuts are the slices between neighbouring TBP points, with their mass and volume yields
// (CutYieldByWt, CutYieldByVol, in %) and each measured property at the slice's middle temperature,
// interpolated linearly between the middles of the measured cuts. A cut's yield is the sum of the
// micro-cuts between its cut points (a micro-cut cut through counts by the part inside); its other
// properties are their average weighted by those volume yields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    public class InMemoryAssayDescription : IValvariaAssayDescription
    {
        private class BulkValue
        {
            public string Property;
            public double? Parameter;
            public double ValueSI;
        }

        private class CutValue : BulkValue
        {
            public double Lower;
            public double Upper;
        }

        private readonly List<BulkValue> _bulk = new List<BulkValue>();
        private readonly List<CutValue> _cutData = new List<CutValue>();
        private readonly SortedDictionary<double, (double Mass, double Volume)> _tbp = new SortedDictionary<double, (double Mass, double Volume)>();

        public InMemoryAssayDescription(string name, InMemoryPropertyList catalogue)
        {
            Name = name;
            Catalogue = catalogue;
            DetailProperties = new InMemoryPropertyInstanceList(catalogue);
        }

        public InMemoryPropertyList Catalogue { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PIMSTag { get; set; }
        public string FromSource { get; set; }
        public ValvariaAssayStatus Status { get; set; } = ValvariaAssayStatus.NotCharacterized;
        public DateTime AssayDate { get; set; }
        public DateTime SampleDate { get; set; }
        public string Country { get; set; }
        public string Region { get; set; }
        public string SampleId { get; set; }
        public string SourceReference { get; set; }
        public IValvariaPropertyInstanceList DetailProperties { get; }
        public bool MolecularCharacterization { get; set; }

        /// <summary>TBP points: temperature (K) to cumulative mass and volume yields (%).</summary>
        public IReadOnlyDictionary<double, (double Mass, double Volume)> Distillation => _tbp;

        public void SetDistillationPoint(double temperatureSI, double massPercent, double volumePercent) => _tbp[temperatureSI] = (massPercent, volumePercent);

        /// <summary>Keeps a measured value (SI) of the cut between lowerSI and upperSI (K).</summary>
        public void SetCutValue(double lowerSI, double upperSI, string property, double valueSI, double? parameterSI = null)
        {
            _cutData.RemoveAll(c => c.Lower == lowerSI && c.Upper == upperSI && c.Property == property && c.Parameter == parameterSI);
            _cutData.Add(new CutValue { Lower = lowerSI, Upper = upperSI, Property = property, Parameter = parameterSI, ValueSI = valueSI });
        }

        /// <summary>The measured cut data per property and parameter: (middle temperature, value) sorted by temperature.</summary>
        internal IEnumerable<(string Property, double? Parameter, List<(double Middle, double ValueSI)> Points)> CutData() =>
            _cutData.GroupBy(c => (c.Property, c.Parameter))
                .Select(g => (g.Key.Property, g.Key.Parameter, g.Select(c => ((c.Lower + c.Upper) / 2, c.ValueSI)).OrderBy(p => p.Item1).ToList()));

        /// <summary>Keeps a bulk value in SI; parameterSI is the parameter (for example a temperature) when the property has one.</summary>
        public void SetBulkValue(string property, double valueSI, double? parameterSI = null)
        {
            _bulk.RemoveAll(b => b.Property == property && b.Parameter == parameterSI);
            _bulk.Add(new BulkValue { Property = property, Parameter = parameterSI, ValueSI = valueSI });
        }

        /// <summary>The kept bulk value for the instance's property and parameter, or null when none is kept.</summary>
        public IValvariaPropertyValue DetailBulkValue(IValvariaPropertyInstance instance)
        {
            double? parameter = instance.Parameter == null || instance.Parameter.VType == ValvariaValueType.Empty ? (double?)null : instance.Parameter.ValueSI;
            BulkValue bulk = _bulk.FirstOrDefault(b => b.Property == instance.Property.Name
                && (b.Parameter.HasValue == parameter.HasValue) && (!parameter.HasValue || Math.Abs(b.Parameter.Value - parameter.Value) < 1e-9));
            if (bulk == null)
            {
                return null;
            }
            return new InMemoryPropertyValue(instance.UnitValue, instance.Property.DefaultUnit) { ValueSI = bulk.ValueSI };
        }

        /// <summary>Creates an instance per kept bulk value in the given list, with its parameter set.</summary>
        internal IEnumerable<(IValvariaPropertyInstance, double)> BulkInstances(IValvariaPropertyInstanceList list)
        {
            foreach (BulkValue bulk in _bulk)
            {
                IValvariaPropertyInstance instance = list.CreatePropertyInstance(bulk.Property);
                if (instance.Parameter != null && bulk.Parameter.HasValue)
                {
                    instance.Parameter.ValueSI = bulk.Parameter.Value;
                }
                yield return (instance, bulk.ValueSI);
            }
        }

        public InMemoryAssayDescription CopyAs(string name)
        {
            var copy = (InMemoryAssayDescription)FromXml(ToXml(), Catalogue);
            copy.Name = name;
            return copy;
        }

        public XElement ToXml()
        {
            var element = new XElement("Assay",
                new XAttribute("Name", Name ?? string.Empty),
                new XAttribute("Status", Status),
                new XAttribute("MolecularCharacterization", MolecularCharacterization),
                new XAttribute("AssayDate", AssayDate.ToString("o", CultureInfo.InvariantCulture)),
                new XAttribute("SampleDate", SampleDate.ToString("o", CultureInfo.InvariantCulture)));
            foreach (var text in Texts())
            {
                if (text.Value != null)
                {
                    element.Add(new XAttribute(text.Key, text.Value));
                }
            }
            foreach (BulkValue bulk in _bulk)
            {
                var b = new XElement("Bulk", new XAttribute("Property", bulk.Property), new XAttribute("ValueSI", bulk.ValueSI.ToString("R", CultureInfo.InvariantCulture)));
                if (bulk.Parameter.HasValue)
                {
                    b.Add(new XAttribute("Parameter", bulk.Parameter.Value.ToString("R", CultureInfo.InvariantCulture)));
                }
                element.Add(b);
            }
            foreach (var point in _tbp)
            {
                element.Add(new XElement("Tbp", new XAttribute("Temperature", Number(point.Key)), new XAttribute("Mass", Number(point.Value.Mass)),
                    new XAttribute("Volume", Number(point.Value.Volume))));
            }
            foreach (CutValue cut in _cutData)
            {
                var c = new XElement("CutData", new XAttribute("Lower", Number(cut.Lower)), new XAttribute("Upper", Number(cut.Upper)),
                    new XAttribute("Property", cut.Property), new XAttribute("ValueSI", Number(cut.ValueSI)));
                if (cut.Parameter.HasValue)
                {
                    c.Add(new XAttribute("Parameter", Number(cut.Parameter.Value)));
                }
                element.Add(c);
            }
            return element;
        }

        public static InMemoryAssayDescription FromXml(XElement element, InMemoryPropertyList catalogue)
        {
            string Text(string name) => (string)element.Attribute(name);
            var description = new InMemoryAssayDescription(Text("Name"), catalogue)
            {
                Description = Text("Description"),
                PIMSTag = Text("PIMSTag"),
                FromSource = Text("FromSource"),
                Country = Text("Country"),
                Region = Text("Region"),
                SampleId = Text("SampleId"),
                SourceReference = Text("SourceReference"),
                Status = (ValvariaAssayStatus)Enum.Parse(typeof(ValvariaAssayStatus), Text("Status")),
                AssayDate = DateTime.Parse(Text("AssayDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                SampleDate = DateTime.Parse(Text("SampleDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                MolecularCharacterization = (bool?)element.Attribute("MolecularCharacterization") ?? false
            };
            foreach (XElement b in element.Elements("Bulk"))
            {
                string parameter = (string)b.Attribute("Parameter");
                description.SetBulkValue((string)b.Attribute("Property"), double.Parse((string)b.Attribute("ValueSI"), CultureInfo.InvariantCulture),
                    parameter == null ? (double?)null : double.Parse(parameter, CultureInfo.InvariantCulture));
            }
            foreach (XElement t in element.Elements("Tbp"))
            {
                description.SetDistillationPoint((double)t.Attribute("Temperature"), (double)t.Attribute("Mass"), (double)t.Attribute("Volume"));
            }
            foreach (XElement c in element.Elements("CutData"))
            {
                description.SetCutValue((double)c.Attribute("Lower"), (double)c.Attribute("Upper"), (string)c.Attribute("Property"),
                    (double)c.Attribute("ValueSI"), (double?)c.Attribute("Parameter"));
            }
            return description;
        }

        private static string Number(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        private Dictionary<string, string> Texts() => new Dictionary<string, string>
        {
            { "Description", Description }, { "PIMSTag", PIMSTag }, { "FromSource", FromSource }, { "Country", Country },
            { "Region", Region }, { "SampleId", SampleId }, { "SourceReference", SourceReference }
        };
    }

    public class InMemoryAssay : IValvariaAssay
    {
        private const string MassYield = "CutYieldByWt";
        private const string VolumeYield = "CutYieldByVol";
        private readonly InMemoryPropertiesForCutsTable _characterization;
        private InMemoryPropertiesForCutsTable _microCuts;

        public InMemoryAssay(InMemoryAssayDescription description)
        {
            Description = description;
            _characterization = new InMemoryPropertiesForCutsTable(description.Catalogue);
        }

        public Guid uuid { get; } = Guid.NewGuid();
        public string Name => Description.Name;
        public InMemoryAssayDescription Description { get; }
        IValvariaAssayDescription IValvariaAssay.Description => Description;
        public ValvariaAssayType AssayType { get; set; } = ValvariaAssayType.Assay;
        public bool AdjustBulk { get; set; }
        public int OverWriteType { get; set; }
        public bool IsBackBlend { get; set; }
        public bool IsEditInput { get; set; }
        public bool IsFromLibrary { get; set; }
        public bool MCFineTune { get; set; }
        public bool MolecularCharacterization { get => Description.MolecularCharacterization; set => Description.MolecularCharacterization = value; }
        public IValvariaMolecularCharacterization MolChar { get; set; }

        /// <summary>The case the assay is in (set when it is added to one).</summary>
        public InMemoryCase Case { get; internal set; }
        public IValvariaAssayRefsys RefsysFluidPkg { get; set; }
        public IValvariaPropertiesForCutsTable Characterization => _characterization;
        public Dictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts { get; } = new Dictionary<string, IValvariaPropertiesForCutsTable>();

        /// <summary>Characterizes the assay from its bulk values (FillCharacterization) and marks it Characterized.</summary>
        public void Characterize()
        {
            FillCharacterization();
            Description.Status = ValvariaAssayStatus.Characterized;
        }

        /// <summary>Copies the description's bulk values into Characterization as one whole-crude cut.</summary>
        internal void FillCharacterization()
        {
            _characterization.Reset();
            IValvariaCutDescription cut = _characterization.Cuts.Cuts.FirstOrDefault(c => c.Name == "WholeCrude");
            if (cut == null)
            {
                cut = _characterization.Cuts.CreateCut();
                cut.Name = "WholeCrude";
            }
            var bulk = new InMemoryPropertiesForCutsTable(Description.Catalogue);
            foreach (var (instance, valueSI) in Description.BulkInstances(bulk.Properties))
            {
                _characterization.CreateAt(cut, _characterization.FindOrAddInstance(instance)).ValueSI = valueSI;
            }
        }

        /// <summary>The mass yield (%) of each micro-cut, in their order.</summary>
        internal double[] MicroCutMassYields()
        {
            IValvariaPropertiesForCutsTable microCuts = MicroCuts;
            IValvariaPropertyInstance mass = microCuts.Properties.PropertyInstancesForProperty(MassYield).FirstOrDefault();
            return microCuts.Cuts.Cuts.Select(c => mass == null ? 0 : microCuts[c, mass]?.ValueSI ?? 0).ToArray();
        }

        /// <summary>The micro-cuts made from the description's TBP points and cut data (see the top of this file).</summary>
        public IValvariaPropertiesForCutsTable MicroCuts
        {
            get
            {
                if (_microCuts != null)
                {
                    return _microCuts;
                }
                _microCuts = new InMemoryPropertiesForCutsTable(Description.Catalogue);
                var points = Description.Distillation.ToList();
                IValvariaPropertyInstance mass = _microCuts.Properties.CreatePropertyInstance(MassYield);
                IValvariaPropertyInstance volume = _microCuts.Properties.CreatePropertyInstance(VolumeYield);
                var measured = Description.CutData().Select(d => (Instance: _microCuts.Properties.CreatePropertyInstance(d.Property), d.Parameter, d.Points))
                    .Where(d => d.Instance != null).ToList();
                foreach (var d in measured.Where(d => d.Parameter.HasValue && d.Instance.Parameter != null))
                {
                    d.Instance.Parameter.ValueSI = d.Parameter.Value;
                }
                for (int i = 1; i < points.Count; i++)
                {
                    IValvariaCutDescription cut = _microCuts.Cuts.CreateCut();
                    cut.Name = "MC" + i;
                    cut.LowerTemperature.ValueSI = points[i - 1].Key;
                    cut.UpperTemperature.ValueSI = points[i].Key;
                    SetValue(cut, mass, points[i].Value.Mass - points[i - 1].Value.Mass);
                    SetValue(cut, volume, points[i].Value.Volume - points[i - 1].Value.Volume);
                    foreach (var d in measured)
                    {
                        SetValue(cut, d.Instance, Interpolate(d.Points, (points[i - 1].Key + points[i].Key) / 2));
                    }
                }
                return _microCuts;
            }
        }

        private void SetValue(IValvariaCutDescription cut, IValvariaPropertyInstance instance, double valueSI)
        {
            if (instance != null)
            {
                _microCuts.CreateAt(cut, instance).ValueSI = valueSI;
            }
        }

        private static double Interpolate(List<(double Middle, double ValueSI)> points, double temperature)
        {
            int above = points.FindIndex(p => p.Middle >= temperature);
            if (above <= 0)
            {
                return points[above < 0 ? points.Count - 1 : 0].ValueSI;
            }
            var (t0, v0) = points[above - 1];
            var (t1, v1) = points[above];
            return v0 + (v1 - v0) * (temperature - t0) / (t1 - t0);
        }

        /// <summary>The cut's value of the instance's property from the micro-cuts between its cut points
        /// (an unset bound is open); null for a pure-component cut or when no micro-cut there has a value.</summary>
        public IValvariaPropertyValue CutProperty(IValvariaPropertyInstance instance, IValvariaCutDescription cut)
        {
            if (instance == null || cut == null || !string.IsNullOrEmpty(cut.ComponentName))
            {
                return null;
            }
            double lower = double.IsNaN(cut.LowerTemperature.ValueSI) ? double.MinValue : cut.LowerTemperature.ValueSI;
            double upper = double.IsNaN(cut.UpperTemperature.ValueSI) ? double.MaxValue : cut.UpperTemperature.ValueSI;
            double value = Blend(instance, (microCut, index) =>
            {
                double low = microCut.LowerTemperature.ValueSI, high = microCut.UpperTemperature.ValueSI;
                return Math.Max(0, Math.Min(upper, high) - Math.Max(lower, low)) / (high - low);
            });
            // The plug-ins read a calculated cut value as a Value.
            return double.IsNaN(value) ? null
                : new InMemoryPropertyValue(instance.UnitValue, instance.Property.DefaultUnit) { ValueSI = value, VType = ValvariaValueType.Value };
        }

        /// <summary>The instance's property (SI) of a blend that takes the given share (0..1) of each
        /// micro-cut: yields add up, other properties average by the volume taken. NaN when no micro-cut
        /// in the blend has a value.</summary>
        internal double Blend(IValvariaPropertyInstance instance, Func<IValvariaCutDescription, int, double> share)
        {
            IValvariaPropertiesForCutsTable microCuts = MicroCuts;
            IValvariaPropertyInstance own = microCuts.Properties.PropertyInstances.OfType<InMemoryPropertyInstance>().FirstOrDefault(i => i.SameAs(instance));
            IValvariaPropertyInstance weight = microCuts.Properties.PropertyInstancesForProperty(VolumeYield).FirstOrDefault();
            double sum = 0, weights = 0;
            for (int index = 0; index < microCuts.Cuts.Length; index++)
            {
                IValvariaCutDescription microCut = microCuts.Cuts[index];
                double taken = share(microCut, index);
                IValvariaPropertyValue value = own == null ? null : microCuts[microCut, own];
                if (taken <= 0 || value == null)
                {
                    continue;
                }
                if (instance.Property.Name.StartsWith("CutYield", StringComparison.Ordinal))
                {
                    sum += taken * value.ValueSI;
                    weights = 1;
                }
                else
                {
                    double w = taken * (weight == null ? 1 : microCuts[microCut, weight]?.ValueSI ?? 0);
                    sum += w * value.ValueSI;
                    weights += w;
                }
            }
            return weights > 0 ? sum / weights : double.NaN;
        }

        /// <summary>A new cut with no cut points, for CutProperty.</summary>
        public IValvariaCutDescription CreateCut() => new InMemoryCutDescription(Description.Catalogue.Units);

        public IValvariaPropertyValue InitialBoilingPoint => new InMemoryPropertyValue { ValueSI = Description.Distillation.Keys.DefaultIfEmpty(double.NaN).First() };
        public IValvariaPropertyValue FinalBoilingPoint => new InMemoryPropertyValue { ValueSI = Description.Distillation.Keys.DefaultIfEmpty(double.NaN).Last() };

        /// <summary>Adds the branch's numeric adjustment of a cut property (PropertyCutTableInfoDic, in the
        /// mapped instance's unit) to that cut's value in the table; cuts and properties without one keep theirs.</summary>
        public void ReCutPropertyAdjustment(IValvariaPropertiesForCutsTable table, string branchName, Dictionary<string, double[]> adjustments)
        {
            IValvariaCutCrudes branch = Case?.PIMSTables.PIMSTableAssays.FirstOrDefault(b => b.PIMSTableAssayName == branchName)?.CutCrudes;
            if (branch?.PropertyCutTableInfoDic == null)
            {
                return;
            }
            foreach (IValvariaCutDescription cut in table.Cuts.Cuts.Where(c => c.Name != null && branch.PropertyCutTableInfoDic.ContainsKey(c.Name)))
            {
                foreach (var cell in branch.PropertyCutTableInfoDic[cut.Name].Where(c => c.Value.AdjustmentValue.HasValue))
                {
                    IValvariaPropertyInstance mapped = Case.PIMSTables.PropInfoList.FirstOrDefault(p => p.PIMSPropertyCode == cell.Key)?.AssayManagerPropInstance;
                    IValvariaPropertyInstance own = mapped == null ? null
                        : table.Properties.PropertyInstances.OfType<InMemoryPropertyInstance>().FirstOrDefault(i => i.SameAs(mapped));
                    IValvariaPropertyValue value = own == null ? null : table[cut, own];
                    if (value != null)
                    {
                        value.SetValueInUnits(value.GetValueInUnits(mapped.UnitValue) + cell.Value.AdjustmentValue.Value, mapped.UnitValue);
                    }
                }
            }
        }

        /// <summary>Gives each cut of the table its value of each of the table's properties, as CutProperty does.</summary>
        public void ReCut(IValvariaPropertiesForCutsTable table)
        {
            foreach (IValvariaCutDescription cut in table.Cuts.Cuts.ToList())
            {
                foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances.ToList())
                {
                    IValvariaPropertyValue value = CutProperty(instance, cut);
                    if (value != null)
                    {
                        table.CreateAt(cut, instance).ValueSI = value.ValueSI;
                    }
                }
            }
        }

        public IValvariaPropertyValue BulkProperty(IValvariaPropertyInstance instance) => Description.DetailBulkValue(instance);

        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName)
        {
            IValvariaProperty property = Description.Catalogue.Find(propertyName);
            return property == null ? null : new InMemoryPropertyInstance(property, Description.Catalogue.Units);
        }

        public IValvariaPropertiesForCutsTable CreatePropertiesForCutsTable(string name) => new InMemoryPropertiesForCutsTable(Description.Catalogue);

        public IValvariaPropertiesForCutsTable CreateRawDataTable(string name)
        {
            var table = new InMemoryPropertiesForCutsTable(Description.Catalogue);
            namedRawDataCuts[name] = table;
            return table;
        }

        public IValvariaBackBlend BackBlend => throw InMemoryEngine.NotHere(nameof(BackBlend));
        public IValvariaAssayAdvancedSetting AdvSetting => throw InMemoryEngine.NotHere(nameof(AdvSetting));
        public IValvariaPropertiesForCutsTable ComponentData => throw InMemoryEngine.NotHere(nameof(ComponentData));
        public IValvariaPropertiesForCutsTable MergedRawData => throw InMemoryEngine.NotHere(nameof(MergedRawData));
        public IValvariaPropertiesForCutsTable RefSYSPropertyTable => throw InMemoryEngine.NotHere(nameof(RefSYSPropertyTable));
        public IValvariaPropertiesForCutsTable RegressionExp => throw InMemoryEngine.NotHere(nameof(RegressionExp));
        public IValvariaPropertiesForCutsTable RegressionErr => throw InMemoryEngine.NotHere(nameof(RegressionErr));
        public Dictionary<int, IValvariaPropertyInstance> RefsysPropIDs => throw InMemoryEngine.NotHere(nameof(RefsysPropIDs));
        public Dictionary<string, IValvariaPropertyInstance> RefsysPropNames => throw InMemoryEngine.NotHere(nameof(RefsysPropNames));
        public Dictionary<string, double> PureRefsysCompProps => throw InMemoryEngine.NotHere(nameof(PureRefsysCompProps));
        public Dictionary<string, Dictionary<string, double>> PureUserValues => throw InMemoryEngine.NotHere(nameof(PureUserValues));
        public List<string> UserProperties() => throw InMemoryEngine.NotHere(nameof(UserProperties));
    }
}
