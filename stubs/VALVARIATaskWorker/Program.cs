// Stands in for the external worker VALVARIATaskWorker.exe that the recut preview starts:
//   /recut <case file> <assay name> <result .xml> <branch> [/a <folder>] [/l <args>]
//   /scd   <case file> <assay name> <result .xml> <branch> <model path> <model name> [/a ...] [/l ...]
// It reads the exported case file (XML):
//   <Case><Branch Name=".."><Cut Tag=".." FBP=".." SITop=".." SIBottom=".."/>...</Branch>
//         <Assay Name=".."><MicroCut Lower=".." Upper=".."><Property Tag=".." Value=".."/>...</MicroCut>...</Assay></Case>
// (cuts from light to heavy, each ending at its FBP; SITop/SIBottom are temperature spreads, absent
// or 0 for a sharp cut and always sharp for /recut; the micro-cut properties WBAL and VBAL are its
// mass and volume yields, the others blend by volume). It cuts the named assay with the SCD engine
// and writes for every cut WBAL and VBAL (in the unit the micro-cuts give them) and the blended
// properties as
//   /recut: <RecutData><RecutValue PropertyTag CutTag Value/>...</RecutData>
//   /scd:   <Data><RecutData>...</RecutData> plus ProdDistTemp, ProdDistYield (Item KeyName=assay+cut,
//           Value DoubleValue), ProdFlow (Item KeyName DoubleValue) and ProdDistNum (Item KeyName=cut IntValue)</Data>
// An unreadable case file gives a result without values and exit code 1.
namespace VALVARIATaskWorker
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using SCDVisualization.SCDAccess;

    public static class Program
    {
        private const int YieldPoints = 21;

        public static int Main(string[] args)
        {
            if (args.Length < 5 || (args[0] != "/scd" && args[0] != "/recut"))
            {
                Console.Error.WriteLine("usage: VALVARIATaskWorker /recut|/scd <case file> <assay name> <result file> <branch> ...");
                return 2;
            }

            bool scd = args[0] == "/scd";
            var recutData = new XElement("RecutData");
            var data = new XElement("Data", recutData, new XElement("ProdDistTemp"), new XElement("ProdDistYield"),
                new XElement("ProdFlow"), new XElement("ProdDistNum"));
            int exitCode = 0;
            try
            {
                XElement caseFile = XElement.Load(args[1]);
                XElement branch = caseFile.Elements("Branch").First(b => (string)b.Attribute("Name") == args[4]);
                XElement assay = caseFile.Elements("Assay").First(a => (string)a.Attribute("Name") == args[2]);
                Cut(assay, branch.Elements("Cut").OrderBy(c => Number(c, "FBP")).ToList(), scd, args[2], data);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                exitCode = 1;
            }

            (scd ? data : recutData).Save(args[3]);
            return exitCode;
        }

        private static void Cut(XElement assay, List<XElement> cuts, bool scd, string assayName, XElement data)
        {
            List<XElement> microCuts = assay.Elements("MicroCut").ToList();
            Func<XElement, string, double> value = (microCut, tag) =>
                microCut.Elements("Property").Where(p => (string)p.Attribute("Tag") == tag).Select(p => Number(p, "Value")).DefaultIfEmpty(0).First();
            double[] mass = microCuts.Select(m => value(m, "WBAL")).ToArray();
            double[] volume = microCuts.Select(m => value(m, "VBAL")).ToArray();
            if (mass.Sum() <= 0)
                mass = volume;
            if (volume.Sum() <= 0)
                volume = mass;

            var engine = new CSCDWrapper();
            foreach (XElement microCut in microCuts)
                engine.AddMicroCutDefToSlate("Slate", "MC", Number(microCut, "Upper"), Number(microCut, "Lower"), false);
            engine.AddCrudeDefinition("Crude", 0);
            engine.SetCrudeProperty("Crude", "Yield", mass);
            string[] products = cuts.Select(c => (string)c.Attribute("Tag")).ToArray();
            Func<string, double[]> spreads = name => cuts.Select(c => scd && Number(c, name) > 0 ? 1 / Number(c, name) : 0).ToArray();
            // Each cut starts where the lighter one ends.
            engine.AddColumn("Crude", "Column", products, cuts.Select(c => Number(c, "FBP")).Prepend(double.MinValue).ToArray(), spreads("SITop"), spreads("SIBottom"));
            engine.ProcessConfiguration();
            engine.GenerateXLPMatrix();
            engine.ReInitializeModelVariables();

            List<string> tags = microCuts.SelectMany(m => m.Elements("Property")).Select(p => (string)p.Attribute("Tag"))
                .Where(t => t != "WBAL" && t != "VBAL").Distinct().ToList();
            double[] yields = Enumerable.Range(0, YieldPoints).Select(i => i * 100.0 / (YieldPoints - 1)).ToArray();
            foreach (string product in products)
            {
                double[] composition = new double[microCuts.Count];
                double[] flow = new double[1];
                engine.GetCrudeColProdCutComp(product, composition, flow, microCuts.Count);
                // The share of each micro-cut that goes into this cut.
                double[] share = composition.Select((x, j) => mass[j] > 0 ? x * flow[0] / mass[j] : 0).ToArray();
                double cutVolume = share.Select((s, j) => s * volume[j]).Sum();
                Add(data, "RecutData", new XElement("RecutValue", new XAttribute("PropertyTag", "WBAL"), new XAttribute("CutTag", product), Text(flow[0])));
                Add(data, "RecutData", new XElement("RecutValue", new XAttribute("PropertyTag", "VBAL"), new XAttribute("CutTag", product), Text(cutVolume)));
                foreach (string tag in tags)
                {
                    var holders = Enumerable.Range(0, microCuts.Count).Where(j => share[j] > 0
                        && microCuts[j].Elements("Property").Any(p => (string)p.Attribute("Tag") == tag)).ToList();
                    double weight = holders.Sum(j => share[j] * volume[j]);
                    if (weight > 0)
                        Add(data, "RecutData", new XElement("RecutValue", new XAttribute("PropertyTag", tag), new XAttribute("CutTag", product),
                            Text(holders.Sum(j => share[j] * volume[j] * value(microCuts[j], tag)) / weight)));
                }

                double[] temperatures = new double[YieldPoints];
                engine.GetColumnProductDistCurve(product, 0, yields.Select(y => y / 100).ToArray(), temperatures, YieldPoints);
                Add(data, "ProdDistTemp", new XElement("Item", new XAttribute("KeyName", assayName + product),
                    temperatures.Select(t => new XElement("Value", new XAttribute("DoubleValue", t.ToString("R", CultureInfo.InvariantCulture))))));
                Add(data, "ProdDistYield", new XElement("Item", new XAttribute("KeyName", assayName + product),
                    yields.Select(y => new XElement("Value", new XAttribute("DoubleValue", y.ToString("R", CultureInfo.InvariantCulture))))));
                Add(data, "ProdFlow", new XElement("Item", new XAttribute("KeyName", assayName + product), new XAttribute("DoubleValue", flow[0].ToString("R", CultureInfo.InvariantCulture))));
                Add(data, "ProdDistNum", new XElement("Item", new XAttribute("KeyName", product), new XAttribute("IntValue", YieldPoints)));
            }

            engine.XSCDdestroy();
        }

        private static void Add(XElement data, string section, XElement item)
        {
            data.Element(section).Add(item);
        }

        private static XAttribute Text(double value)
        {
            return new XAttribute("Value", value.ToString("R", CultureInfo.InvariantCulture));
        }

        private static double Number(XElement element, string name)
        {
            string text = (string)element.Attribute(name);
            return text == null ? 0 : double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
