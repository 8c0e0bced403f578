using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Interop.Word;
using VALVARIA.DataGather;
using VALVARIA.Host;
using VALVARIA.McPlotAutoGenerator;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace VALVARIA.Tests
{
    /// <summary>
    /// The auto-plot and data-gather commands name WPF types (file dialog, message box, clipboard, plot
    /// control), so they cannot run here: the tests start the program as the example does and run the
    /// WPF-free methods the commands call.
    /// </summary>
    [Collection("Library configuration")]
    public class PlotAndDataGatherTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public PlotAndDataGatherTests()
        {
            VALVARIALibraryConfiguration.Libraries = null;
        }

        public void Dispose()
        {
            VALVARIALibraryConfiguration.Libraries = null;
            Directory.Delete(_folder, true);
        }

        /// <summary>The sample, stubs/SampleData, which the example copies beside the program.</summary>
        internal static string SampleFolder()
        {
            string folder = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "stubs", "SampleData")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return Path.Combine(folder, "stubs", "SampleData");
        }

        /// <summary>The start with one part's module and the sample's built-in library; returns its one plug-in.</summary>
        private T Start<T>(IUnityContainer container, Type module)
        {
            return (T)HostStart.Start(container, new[] { module }, null, SampleFolder()).Single();
        }

        [Fact]
        public void AutoPlotWritesTheCaseAssayAndThePlotsItHasDataFor()
        {
            IUnityContainer container = HostStart.CreateContainer(_folder);
            var plugIn = Start<VALVARIAMcPlotAutoGeneratorPlugin>(container, typeof(VALVARIA.McPlotAutoGenerator.Module));
            container.Resolve<IValvariaDocument>().SendLibraryAssaysToCase(new List<string> { "WTI" }, "SampleCrudes");
            IValvariaAssay assay = plugIn.ValvariaCase.Assays.Single();

            // A property plot is pasted only when the assay has the property; else its heading stands alone.
            MethodInfo getDataTags = typeof(VALVARIAMcPlotAutoGeneratorPlugin).GetMethod("GetDataTags", Private);
            var sulfur = (List<VALVARIADataTag>)getDataTags.Invoke(plugIn, new object[] { assay, "SulfurByWt" });
            var basicNitrogen = (List<VALVARIADataTag>)getDataTags.Invoke(plugIn, new object[] { assay, "BasicNitrogenByWt" });
            Assert.Equal("SulfurByWt", sulfur.Single().PropertyParameter.PropertyName);
            Assert.Null(basicNitrogen.Single().PropertyParameter);

            // CreateApp names MessageBox: the test opens and saves the document as it does.
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            Microsoft.Office.Interop.Word.Application.ClipboardPicture = () => png;
            object path = Path.Combine(_folder, "plots.doc"), m = Missing.Value, format = WdSaveFormat.wdFormatDocument;
            var app = new Microsoft.Office.Interop.Word.Application();
            Document doc = app.Documents.Add(ref m, ref m, ref m, ref m);
            doc.SaveAs2(ref path, ref format, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m);
            var word = new WordOperator(path);
            typeof(WordOperator).GetField("_app", Private).SetValue(word, app);
            typeof(WordOperator).GetField("_doc", Private).SetValue(word, doc);

            word.WriteText(assay.Name);
            word.PasteData();
            word.InsertBreak();
            // QuitApp saves and closes the document, then releases the Word objects, which the stand-in's
            // are not (README): that last step fails on every machine and is not what this test checks.
            Record.Exception(() => word.QuitApp());

            using (var read = WordprocessingDocument.Open((string)path, false))
            {
                var paragraphs = read.MainDocumentPart.Document.Body.Elements<W.Paragraph>().Select(p =>
                    p.Descendants<W.Drawing>().Any() ? "[picture]" : p.Descendants<W.Break>().Any(b => b.Type == W.BreakValues.Page) ? "[break]" : p.InnerText);
                Assert.Equal(new[] { "WTI", "[picture]", "[break]", "" }, paragraphs);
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

        [Fact]
        public void GatherReadsTheBulkPropertiesOfTheBuiltInLibraryAssays()
        {
            IUnityContainer container = HostStart.CreateContainer(_folder);
            var gather = Start<DataGatherIntegrator>(container, typeof(VALVARIA.DataGather.Module));

            // The gather command names MessageBox: the test takes the library and the property
            // instances as it does, and reads the first assay's values as it does for each.
            string name = Assert.Single(VALVARIALibraryConfiguration.GetBuildInLibraryNames());
            IValvariaAssayLibrary library = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(container.Resolve<IValvariaAssayLibraryManager>(), name);
            IValvariaAssayDescription arl = library.AssayDescription(library.AssayNames.First());
            object names = typeof(DataGatherIntegrator).GetField("propnames", Private).GetValue(gather);
            var instances = (List<IValvariaPropertyInstance>)typeof(DataGatherIntegrator).GetMethod("GeneratePropertyInstance", Private).Invoke(gather, new[] { arl, names });
            IValvariaUnitSet units = container.Resolve<IValvariaDocument>().GetCurrentCase().CurrentUnits;
            // Keyed by description as the command's columns are: one key each.
            Dictionary<string, double?> values = instances.ToDictionary(p => p.Description, p => VALVARIAUtility.GetValidateValue(arl.DetailBulkValue(p), p, units));

            Assert.Equal(16, values.Values.Count(v => v != null));
            Assert.Equal(1.836774, values["Sulfur by weight"]);
            Assert.Equal(new double?[] { 10.2, 5.1, 2.3 }, values.Where(v => v.Key.StartsWith("Kinematic")).Select(v => v.Value));
        }
    }
}
