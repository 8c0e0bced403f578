// Plain stand-in for the host engine: an in-memory assay and its description. The description keeps
// the bulk (whole-crude) values it is given, per property and parameter, and writes/reads them as XML
// for the library and case files. Characterize() copies those bulk values into the Characterization
// table as one whole-crude cut; no other engine calculation is done.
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

        private readonly List<BulkValue> _bulk = new List<BulkValue>();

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
        public ValvariaAssayStatus Status { get; set; }
        public DateTime AssayDate { get; set; }
        public DateTime SampleDate { get; set; }
        public string Country { get; set; }
        public string Region { get; set; }
        public string SampleId { get; set; }
        public string SourceReference { get; set; }
        public IValvariaPropertyInstanceList DetailProperties { get; }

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
                SampleDate = DateTime.Parse(Text("SampleDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            };
            foreach (XElement b in element.Elements("Bulk"))
            {
                string parameter = (string)b.Attribute("Parameter");
                description.SetBulkValue((string)b.Attribute("Property"), double.Parse((string)b.Attribute("ValueSI"), CultureInfo.InvariantCulture),
                    parameter == null ? (double?)null : double.Parse(parameter, CultureInfo.InvariantCulture));
            }
            return description;
        }

        private Dictionary<string, string> Texts() => new Dictionary<string, string>
        {
            { "Description", Description }, { "PIMSTag", PIMSTag }, { "FromSource", FromSource }, { "Country", Country },
            { "Region", Region }, { "SampleId", SampleId }, { "SourceReference", SourceReference }
        };
    }

    public class InMemoryAssay : IValvariaAssay
    {
        private readonly InMemoryPropertiesForCutsTable _characterization;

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
        public bool MolecularCharacterization { get; set; }
        public IValvariaMolecularCharacterization MolChar { get; set; }
        public IValvariaAssayRefsys RefsysFluidPkg { get; set; }
        public IValvariaPropertiesForCutsTable Characterization => _characterization;
        public Dictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts { get; } = new Dictionary<string, IValvariaPropertiesForCutsTable>();

        /// <summary>Copies the description's bulk values into Characterization as one whole-crude cut.</summary>
        public void Characterize()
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
        public IValvariaPropertyValue InitialBoilingPoint => throw InMemoryEngine.NotHere(nameof(InitialBoilingPoint));
        public IValvariaPropertyValue FinalBoilingPoint => throw InMemoryEngine.NotHere(nameof(FinalBoilingPoint));
        public IValvariaPropertiesForCutsTable ComponentData => throw InMemoryEngine.NotHere(nameof(ComponentData));
        public IValvariaPropertiesForCutsTable MergedRawData => throw InMemoryEngine.NotHere(nameof(MergedRawData));
        public IValvariaPropertiesForCutsTable MicroCuts => throw InMemoryEngine.NotHere(nameof(MicroCuts));
        public IValvariaPropertiesForCutsTable RefSYSPropertyTable => throw InMemoryEngine.NotHere(nameof(RefSYSPropertyTable));
        public IValvariaPropertiesForCutsTable RegressionExp => throw InMemoryEngine.NotHere(nameof(RegressionExp));
        public IValvariaPropertiesForCutsTable RegressionErr => throw InMemoryEngine.NotHere(nameof(RegressionErr));
        public Dictionary<int, IValvariaPropertyInstance> RefsysPropIDs => throw InMemoryEngine.NotHere(nameof(RefsysPropIDs));
        public Dictionary<string, IValvariaPropertyInstance> RefsysPropNames => throw InMemoryEngine.NotHere(nameof(RefsysPropNames));
        public Dictionary<string, double> PureRefsysCompProps => throw InMemoryEngine.NotHere(nameof(PureRefsysCompProps));
        public Dictionary<string, Dictionary<string, double>> PureUserValues => throw InMemoryEngine.NotHere(nameof(PureUserValues));
        public IValvariaPropertyValue CutProperty(IValvariaPropertyInstance instance, IValvariaCutDescription cut) => throw InMemoryEngine.NotHere(nameof(CutProperty));
        public IValvariaCutDescription CreateCut() => throw InMemoryEngine.NotHere(nameof(CreateCut));
        public void ReCut(IValvariaPropertiesForCutsTable table) => throw InMemoryEngine.NotHere(nameof(ReCut));
        public void ReCutPropertyAdjustment(IValvariaPropertiesForCutsTable table, string branchName, Dictionary<string, double[]> adjustments) => throw InMemoryEngine.NotHere(nameof(ReCutPropertyAdjustment));
        public List<string> UserProperties() => throw InMemoryEngine.NotHere(nameof(UserProperties));
    }
}
