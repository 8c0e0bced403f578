using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Interop.Word;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Modularity;
using VALVARIA.Host;
using VALVARIA.McPlotAutoGenerator;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace VALVARIA.Tests
{
    [Collection("Library configuration")]
    public class Part002And006Tests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ModulesRegisterTheirPlugIns()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IUnityContainer>(container);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            HostStandIns.Register(container, _folder);

            ((IModule)container.Resolve<VALVARIA.McPlotAutoGenerator.Module>()).Initialize();
            ((IModule)container.Resolve<VALVARIA.DataGather.Module>()).Initialize();
            var plugIns = container.ResolveAll<IValvariaPlugIn>().ToList();

            // Their command lists name WPF's ImageSource, so the ribbon commands cannot be had here.
            Assert.Equal(new[] { "DataGatherIntegrator", "VALVARIAMcPlotAutoGeneratorPlugin" }, plugIns.Select(p => p.GetType().Name).OrderBy(n => n));
            Assert.All(plugIns, p => Assert.True(p.Initialize(null)));
        }

        [Fact]
        public void GatherReadsValidBulkValuesOfBuiltInLibraries()
        {
            var container = new UnityContainer();
            HostStandIns.Register(container, _folder);
            var catalogue = (InMemoryPropertyList)container.Resolve<IValvariaPropertyList>();
            catalogue.Add(new InMemoryProperty("SulfurByWt") { UnitDimensionName = "Fraction", DefaultUnit = new InMemoryUnitValue("ppmwt", 1e-4), LowerLimit = 0, UpperLimit = 100 });
            var library = new InMemoryAssayLibrary("Crudes");
            foreach (var (assay, sulfur) in new[] { ("Arab Light", 1.8), ("Maya", 150.0), ("Brent", double.NaN) })
            {
                var description = new InMemoryAssayDescription(assay, catalogue);
                if (!double.IsNaN(sulfur)) description.SetBulkValue("SulfurByWt", sulfur);
                library.AddAssay(description);
            }
            var manager = (InMemoryAssayLibraryManager)container.Resolve<IValvariaAssayLibraryManager>();
            manager.AddBuiltInLibrary("CrudesFile", library);
            VALVARIALibraryConfiguration.Libraries = new LibraryConfigs<LibraryConfig>
            {
                new LibraryConfig { Name = "Crudes 2020", FileName = "CrudesFile", IsBuildIn = true },
                new LibraryConfig { Name = "Mine", FileName = "Mine", FilePath = _folder }
            };
            IValvariaUnitSet units = container.Resolve<IValvariaDocument>().GetCurrentCase().CurrentUnits;

            Assert.Equal(new[] { "Crudes 2020" }, VALVARIALibraryConfiguration.GetBuildInLibraryNames());
            IValvariaAssayLibrary found = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, "Crudes 2020");
            Assert.Same(library, found);
            Assert.Null(VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, "CrudesFile"));
            var values = found.AssayNames.Select(name =>
            {
                IValvariaAssayDescription description = found.AssayDescription(name);
                IValvariaPropertyInstance sulfur = description.DetailProperties.CreatePropertyInstance("SulfurByWt");
                return VALVARIAUtility.GetValidateValue(description.DetailBulkValue(sulfur), sulfur, units);
            }).ToList();
            // 1.8 % in ppm; 150 % is above the limit; Brent has no value.
            Assert.Equal(18000, values[0].Value, 6);
            Assert.Null(values[1]);
            Assert.Null(values[2]);
        }

        [Fact]
        public void WordOperatorWritesTextPictureAndBreak()
        {
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            Microsoft.Office.Interop.Word.Application.ClipboardPicture = () => png;
            object path = Path.Combine(_folder, "plots.doc"), m = Missing.Value, format = WdSaveFormat.wdFormatDocument;
            var app = new Microsoft.Office.Interop.Word.Application();
            Document doc = app.Documents.Add(ref m, ref m, ref m, ref m);
            doc.SaveAs2(ref path, ref format, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m);
            // CreateApp does the lines above but names MessageBox, so the test hands them in.
            var word = new WordOperator(path);
            typeof(WordOperator).GetField("_app", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(word, app);
            typeof(WordOperator).GetField("_doc", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(word, doc);

            word.WriteText("----------Arab Light----------");
            word.WriteText("Distillation plot:");
            word.PasteData();
            word.InsertBreak();
            // QuitApp saves and closes first, then calls Marshal.ReleaseComObject, which Linux does not support.
            Assert.Throws<PlatformNotSupportedException>(() => word.QuitApp());

            using (var read = WordprocessingDocument.Open((string)path, false))
            {
                var paragraphs = read.MainDocumentPart.Document.Body.Elements<W.Paragraph>().Select(p =>
                    p.Descendants<W.Drawing>().Any() ? "[picture]" : p.Descendants<W.Break>().Any(b => b.Type == W.BreakValues.Page) ? "[break]" : p.InnerText);
                Assert.Equal(new[] { "----------Arab Light----------", "Distillation plot:", "[picture]", "[break]", "" }, paragraphs);
                Assert.Single(read.MainDocumentPart.ImageParts);
            }
        }

        [Fact]
        public void FileHeldOpenElsewhereCountsAsOpen()
        {
            string file = Path.Combine(_folder, "plots.doc");
            File.WriteAllText(file, "old");

            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.True(FileHelper.IsOpen(file));
            Assert.False(FileHelper.IsOpen(file));
        }
    }
}
