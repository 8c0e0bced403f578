// Plain stand-in for the host engine: an in-memory case (its assays, current unit set and PIMS tables)
// and a case manager that writes a case file as XML and reads assays back from it. The file holds the
// assays (description, bulk values, TBP and cut data, and their micro-cuts) and the cut map of each
// PIMS branch, in the form the recut worker (stubs/VALVARIATaskWorker) reads:
//   <Case><Branch Name=".."><Cut Tag=".." FBP=".." SITop=".." SIBottom=".."/>...</Branch>
//         <Assay Name=".." ...><MicroCut Lower=".." Upper=".."><Property Tag=".." Value=".."/>...</MicroCut>...</Assay></Case>
// Temperatures are in K. A micro-cut carries the value of each property the PIMS property map maps,
// under its PIMS code, in the mapped instance's unit, and WBAL and VBAL (its mass and volume yields,
// in % where the map does not map them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    public class InMemoryCase : IValvariaCase
    {
        private readonly InMemoryPropertyList _catalogue;

        public InMemoryCase(InMemoryPropertyList catalogue, IValvariaUnitSet currentUnits)
        {
            _catalogue = catalogue;
            CurrentUnits = currentUnits;
            PIMSTables = new InMemoryPIMSTables(catalogue);
        }

        public Guid uuid { get; } = Guid.NewGuid();
        public List<IValvariaAssay> Assays { get; } = new List<IValvariaAssay>();
        public IValvariaUnitSet CurrentUnits { get; set; }
        public bool IsDirty { get; set; }
        public string FileName { get; set; }
        public IValvariaPIMSTables PIMSTables { get; }
        public string DefaultRefsysFP { get; set; }
        public List<IValvariaAssayRefsys> FluidPackages { get; } = new List<IValvariaAssayRefsys>();

        public IValvariaAssayRefsys FindFluidPackage(string name) => FluidPackages.FirstOrDefault(f => f.FluidPackageName == name);
        public IValvariaAssay FindAssay(string name) => Assays.FirstOrDefault(a => a.Name == name);

        /// <summary>Adds the assay at index, or at the end when index is outside the list.</summary>
        public void AddAssay(IValvariaAssay assay, int index)
        {
            Assays.Insert(index >= 0 && index <= Assays.Count ? index : Assays.Count, assay);
            if (assay is InMemoryAssay inMemory)
            {
                inMemory.Case = this;
            }
            IsDirty = true;
        }

        public IValvariaAssay CreateAssay(string name)
        {
            var assay = new InMemoryAssay(new InMemoryAssayDescription(name, _catalogue));
            AddAssay(assay, -1);
            return assay;
        }

        public IValvariaAssay CopyAssay(IValvariaAssay assay, string name, int index)
        {
            if (!(assay is InMemoryAssay source))
            {
                throw InMemoryEngine.NotHere("Copying an assay that is not an InMemoryAssay");
            }
            var copy = new InMemoryAssay(source.Description.CopyAs(name));
            AddAssay(copy, index);
            return copy;
        }

        public void RemoveAssay(string name) => RemoveAssay(FindAssay(name));

        public void RemoveAssay(IValvariaAssay assay)
        {
            if (assay != null && Assays.Remove(assay))
            {
                IsDirty = true;
            }
        }

        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName)
        {
            IValvariaProperty property = _catalogue.Find(propertyName);
            return property == null ? null : new InMemoryPropertyInstance(property, _catalogue.Units);
        }

        /// <summary>The in-memory case keeps no tracking keys, so there is none to check out.</summary>
        public void CheckOutTrackingKeyInCase()
        {
        }
    }

    public class InMemoryCaseManager : IValvariaCaseManager
    {
        private readonly InMemoryPropertyList _catalogue;

        public InMemoryCaseManager(InMemoryPropertyList catalogue) { _catalogue = catalogue; }

        /// <summary>Saves to the file the case was last saved as; a case with no file yet saves nothing.</summary>
        public void SaveCase(IValvariaCase valvariaCase)
        {
            string fileName = (valvariaCase as InMemoryCase)?.FileName;
            if (fileName != null)
            {
                SaveCaseAs(valvariaCase, fileName, string.Empty);
            }
        }

        public void SaveCaseAs(IValvariaCase valvariaCase, string fileName, string password)
        {
            Write(valvariaCase, fileName, valvariaCase.Assays);
            if (valvariaCase is InMemoryCase inMemoryCase)
            {
                inMemoryCase.FileName = fileName;
                inMemoryCase.IsDirty = false;
            }
        }

        /// <summary>Writes the named assays of the case to a case file.</summary>
        public void ExportCase(IValvariaCase valvariaCase, string fileName, List<string> assayNames, bool overwrite, string password)
        {
            if (!overwrite && File.Exists(fileName))
            {
                throw new IOException("The file " + fileName + " already exists.");
            }
            Write(valvariaCase, fileName, valvariaCase.Assays.Where(a => assayNames.Contains(a.Name)));
        }

        /// <summary>Reads the named assay from a case file into the case at index; with overwrite, an assay of that name in the case is replaced.</summary>
        public IValvariaAssay ImportCaseGuid(IValvariaCase valvariaCase, string assayName, string fileName, int index, bool overwrite)
        {
            XElement element = XDocument.Load(fileName).Root.Elements("Assay").FirstOrDefault(a => (string)a.Attribute("Name") == assayName);
            if (element == null)
            {
                return null;
            }
            if (overwrite)
            {
                valvariaCase.RemoveAssay(assayName);
            }
            var assay = new InMemoryAssay(InMemoryAssayDescription.FromXml(element, _catalogue));
            ((InMemoryCase)valvariaCase).AddAssay(assay, index);
            return assay;
        }

        private void Write(IValvariaCase valvariaCase, string fileName, IEnumerable<IValvariaAssay> assays)
        {
            var root = new XElement("Case", new XAttribute("Id", valvariaCase.uuid));
            foreach (IValvariaAssay assay in assays)
            {
                if (!(assay is InMemoryAssay inMemory))
                {
                    throw InMemoryEngine.NotHere("Saving an assay that is not an InMemoryAssay");
                }
                XElement element = inMemory.Description.ToXml();
                element.Add(MicroCuts(inMemory, valvariaCase.PIMSTables));
                root.Add(element);
            }
            foreach (IValvariaPIMSTableAssays branch in valvariaCase.PIMSTables.PIMSTableAssays)
            {
                root.Add(new XElement("Branch", new XAttribute("Name", branch.PIMSTableAssayName ?? string.Empty), CutMap(branch.CutCrudes)));
            }
            new XDocument(root).Save(fileName);
        }

        /// <summary>The distillation cuts of the branch's cut map, each with its new FVT and, when set, its
        /// separation indexes (pure-component, non-distillation, loss and balance sub-cuts left out).</summary>
        private IEnumerable<XElement> CutMap(IValvariaCutCrudes cutCrudes)
        {
            IValvariaUnitDimension temperature = _catalogue.Units.FindDimension("Temperature");
            foreach (IValvariaCutCrudesCutInfo cut in cutCrudes.CutInfoList.Where(c => !c.IsPureComponent && !c.IsNonDistillationCut && !c.IsLossStream && c.ParentCut == null))
            {
                IValvariaUnitValue unit = temperature?.FindValue(string.IsNullOrEmpty(cut.TemperatureUnit) ? "C" : cut.TemperatureUnit);
                var element = new XElement("Cut", new XAttribute("Tag", cut.PIMSCutCode), new XAttribute("FBP", unit == null ? cut.NewFBP : unit.ConvertToSI(cut.NewFBP)));
                IValvariaCutCrudesFracModelInfo fractionation = cutCrudes.CrdFractionationList.FirstOrDefault(f => f.PIMSCutCode == cut.PIMSCutCode);
                if (fractionation != null && !double.IsNaN(fractionation.SITop) && !double.IsNaN(fractionation.SIBottom))
                {
                    element.Add(new XAttribute("SITop", fractionation.SITop), new XAttribute("SIBottom", fractionation.SIBottom));
                }
                yield return element;
            }
        }

        private static IEnumerable<XElement> MicroCuts(InMemoryAssay assay, IValvariaPIMSTables pimsTables)
        {
            IValvariaPropertiesForCutsTable microCuts = assay.MicroCuts;
            var tags = pimsTables.PropInfoList.Where(p => p.AssayManagerPropInstance != null).Select(p => (Tag: p.PIMSPropertyCode, Mapped: p.AssayManagerPropInstance)).ToList();
            foreach (var (tag, yield) in new[] { ("WBAL", "CutYieldByWt"), ("VBAL", "CutYieldByVol") }.Where(y => tags.All(t => t.Tag != y.Item1)))
            {
                tags.Add((tag, microCuts.Properties.PropertyInstancesForProperty(yield).FirstOrDefault()));
            }
            foreach (IValvariaCutDescription cut in microCuts.Cuts.Cuts)
            {
                var element = new XElement("MicroCut", new XAttribute("Lower", cut.LowerTemperature.ValueSI), new XAttribute("Upper", cut.UpperTemperature.ValueSI));
                foreach (var (tag, mapped) in tags.Where(t => t.Mapped != null))
                {
                    IValvariaPropertyValue value = assay.CutProperty(mapped, cut);
                    if (value != null)
                    {
                        element.Add(new XElement("Property", new XAttribute("Tag", tag), new XAttribute("Value", value.GetValueInUnits(mapped.UnitValue))));
                    }
                }
                yield return element;
            }
        }
    }
}
