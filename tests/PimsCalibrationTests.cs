using System;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>Job 17: the SCD calibration wizard's steps, without their window and grids.</summary>
    public class PimsCalibrationTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheCalibrationGuessesAndTunesTheCutPointBetweenTheMeasuredProductsOfATower()
        {
            IUnityContainer container = HostStart.CreateContainer(_folder);
            // The sample library brings the properties the steps measure products in.
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "SampleData")))
            {
                root = Path.GetDirectoryName(root);
            }
            ((InMemoryAssayLibraryManager)container.Resolve<IValvariaAssayLibraryManager>()).LoadBuiltInLibrary(Path.Combine(root, "stubs", "SampleData", "Libraries", "SampleCrudes.xml"));

            // Branch BR1 makes naphtha, residue and a loss; the PIMS tables give it the default tower CDU.
            IValvariaCase valvariaCase = container.Resolve<IValvariaDocument>().GetCurrentCase();
            IValvariaCutCrudes branch = valvariaCase.PIMSTables.CreatePIMSTableAssay("BR1").CutCrudes;
            foreach (string code in new[] { "NAP", "RES", "LOSS" })
            {
                IValvariaCutCrudesCutInfo info = branch.CreateCutInfo(code);
                (info.TemperatureUnit, info.IsLossStream) = ("C", code == "LOSS");
                branch.CreateFracModel(code).EffectiveCutPoint = 150;
            }
            valvariaCase.CreateDefaultTower();

            // The calibration screen picks the branch; its wizard's steps share the settings.
            var screen = container.Resolve<AFAMSCDcalibViewModel>();
            screen.BuildData();
            var wizard = (VALVARIAWizardViewModel)container.Resolve<IValvariaViewModel>("VALVARIAWizardViewModel");
            var settings = new VALVARIACalibrationSettingViewModel();
            container.BuildUp(settings);
            settings.RunCommand("SetBranchName", screen.SelectedBranch);
            wizard.SetDataObject(settings);
            var heavy = Step(container, wizard, new VALVARIAHeavyProductStepViewModel());
            var calibrate = Step(container, wizard, new VALVARIACalibrationViewModel());
            calibrate.RunCommand("Initialize", null);
            // Its Initialize makes the plot's view model, which holds WPF points.
            var review = Step(container, wizard, new VALVARIAResultStepViewModel());
            var towers = new VALVARIACommandGeneralResult();
            heavy.RunCommand("GetTowers", towers);
            Assert.Equal(new[] { "CDU" }, towers.Result);
            settings.RunCommand("InitializeSettings", "BR1");
            // The loss cut is in the tower, but as no product.
            Assert.Equal(new[] { ("NAP", VALVARIACutCrudesTowerCutType.SideReboiled), ("RES", VALVARIACutCrudesTowerCutType.SideReboiled), ("LOSS", VALVARIACutCrudesTowerCutType.Empty) },
                settings.ColumnSettings["CDU"].Select(c => (c.PIMSCode, c.CutType)));

            // Naphtha (40 t/h) boils from 100 to 260 degC, residue (60 t/h) from 200 to 300 degC.
            heavy.RunCommand("SetCurrentTower", "CDU");
            heavy.RunCommand("InitializeCurveTypeAndBasis", null);
            IValvariaPropertiesForCutsTable products = heavy.ProductTable;
            Assert.Equal(new[] { "NAP", "RES" }, products.Cuts.Cuts.Select(c => c.Name));
            Measure(products, "NAP", 40, 100, 260);
            Measure(products, "RES", 60, 200, 300);

            // The initial guess: residue's (lower) cut point halfway between naphtha's end and residue's start, their overlap as spread.
            calibrate.RunCommand("SetCurrentTower", "CDU");
            calibrate.RunCommand("GenerateInitialValues", null);
            IValvariaCutCrudesFracModelInfo nap = branch.FindFracModelInfo("NAP");
            IValvariaCutCrudesFracModelInfo res = branch.FindFracModelInfo("RES");
            Assert.Equal(230, res.EffectiveCutPoint, 6);
            Assert.Equal(60, nap.SIBottom, 6);
            Assert.Equal(60, res.SITop, 6);

            // The run tunes the cut point towards the one that splits the blend 40:60 (217.6 degC).
            calibrate.RunCommand("RunSCDCalibration", null);
            var all = new VALVARIACommandGeneralResult { Parameter = "CDU" };
            settings.RunCommand("GetAllCuts", all);
            Assert.Equal(new[] { "NAP", "RES" }, all.Result);
            var results = new VALVARIACommandGeneralResult { Parameter = "CDU" };
            settings.RunCommand("GetSCDCalibResult", results);
            IValvariaCutCrudesFracModelInfo tuned = ((IValvariaCutCrudesSCDCalibResults)results.Result).TuningParameters["RES"];
            Assert.InRange(tuned.EffectiveCutPoint, 212, 224);
            Assert.Equal(230, res.EffectiveCutPoint, 6);

            // The transfer writes the tuned parameters into the branch's fractionation model.
            review.RunCommand("SetCurrentTower", "CDU");
            review.TransferParameterCommand.Execute(null);
            Assert.Equal(tuned.EffectiveCutPoint, res.EffectiveCutPoint);
            Assert.Equal(tuned.SITop, nap.SIBottom);
            Assert.Equal(tuned.SITop, res.SITop);
        }

        private static T Step<T>(IUnityContainer container, IValvariaViewModel wizard, T step) where T : IValvariaViewModel
        {
            container.BuildUp(step);
            step.Parent = wizard;
            return step;
        }

        /// <summary>A product's mass flow and its curve, straight from its first to its last point.</summary>
        private static void Measure(IValvariaPropertiesForCutsTable table, string product, double flow, double first, double last)
        {
            IValvariaCutDescription cut = table.Cuts.Cuts.Single(c => c.Name == product);
            foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
            {
                table.CreateAt(cut, instance).ValueSI = instance.Parameter == null
                    ? flow
                    : first + (last - first) * instance.Parameter.ValueSI / 100 + 273.15;
            }
        }
    }
}
