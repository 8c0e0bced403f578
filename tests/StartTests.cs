using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using PSCAssayContract;
using VALVARIA.Host;
using Xunit;

// The parts keep the global container, the library configuration and the PIMS service proxy in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALVARIA.Tests
{
    /// <summary>The start sets the library configuration, the PIMS service proxy and the global container: it runs alone.</summary>
    [CollectionDefinition("Start", DisableParallelization = true)]
    public class StartCollection
    {
    }

    /// <summary>
    /// The host's start and close (HostStart) as the example runs them. The PIMS wrapper's Module.Initialize names its WPF
    /// screens and the library migration's Initialize its chooser window, so the tests register the PIMS wrapper's services
    /// as its module does (PimsModule) and hand the start the modules of the plotter and the data gather.
    /// </summary>
    [Collection("Start")]
    public class StartTests : IDisposable
    {
        private static readonly Type[] Modules = { typeof(VALVARIA.McPlotAutoGenerator.Module), typeof(VALVARIA.DataGather.Module) };

        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly string _customer;
        private readonly string _sample;
        private readonly string _stubs;

        /// <summary>A sample folder as the example's: the PIMS model of stubs/SampleData and a Libraries folder.</summary>
        public StartTests()
        {
            VALVARIALibraryConfiguration.Libraries = null;
            PimsHost.ResetProxy();
            _customer = Path.Combine(_folder, "Customer");
            _sample = Path.Combine(_folder, "SampleData");
            string source = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(source, "stubs", "SampleData", "Pims")))
            {
                source = Path.GetDirectoryName(source);
            }
            Directory.CreateDirectory(Path.Combine(_sample, "Libraries"));
            Directory.CreateDirectory(Path.Combine(_sample, "Pims"));
            _stubs = Path.Combine(source, "stubs");
            foreach (string file in Directory.GetFiles(Path.Combine(source, "stubs", "SampleData", "Pims")))
            {
                File.Copy(file, Path.Combine(_sample, "Pims", Path.GetFileName(file)));
            }
        }

        public void Dispose()
        {
            VALVARIALibraryConfiguration.Libraries = null;
            PimsHost.ResetProxy();
            Directory.Delete(_folder, true);
        }

        /// <summary>A plug-in the host loads beside the parts' (the start takes every registered one); it counts its exits.</summary>
        private class ExitCounter : VALVARIABasicPlugIn
        {
            public int Exits;

            public override void Exit()
            {
                Exits++;
            }
        }

        private IUnityContainer CreateContainer()
        {
            IUnityContainer container = HostStart.CreateContainer(_customer);
            PimsModule.Register(container);
            return container;
        }

        [Fact]
        public void TheStartLoadsTheConfiguredCustomLibrariesAndTheBuiltInLibraryFiles()
        {
            IUnityContainer container = CreateContainer();
            // A later run: the configuration lists a custom library, a bought one (a seller's) and one whose file is gone.
            string v12 = Directory.CreateDirectory(Path.Combine(_customer, "V12")).FullName;
            new InMemoryAssayLibrary("Mine", Path.Combine(v12, "Mine.aal")).Save();
            new InMemoryAssayLibrary("Bought", Path.Combine(v12, "Bought.aal")).Save();
            using (FileStream file = File.Create(Path.Combine(v12, "libraryconfiguration.xml")))
            {
                new XmlSerializer(typeof(LibraryConfigs<LibraryConfig>)).Serialize(file, new LibraryConfigs<LibraryConfig>
                {
                    new LibraryConfig { Name = "Mine", FileName = "Mine", FilePath = v12, Access = 1 },
                    new LibraryConfig { Name = "Bought", FileName = "Bought", FilePath = v12, Access = 2, SourceID = 8 },
                    new LibraryConfig { Name = "Gone", FileName = "Gone", FilePath = v12, Access = 1 }
                });
            }
            var builtIn = new InMemoryAssayLibrary("Test Crudes", Path.Combine(_sample, "Libraries", "TestCrudes.xml"));
            builtIn.AddAssay(new InMemoryAssayDescription("ARL", (InMemoryPropertyList)container.Resolve<IValvariaPropertyList>()));
            builtIn.Save();
            int reloads = 0;
            container.Resolve<IEventAggregator>().GetEvent<VALVARIACustomLibraryReloadEvent>().Subscribe(e => reloads++);

            List<IValvariaPlugIn> plugIns = HostStart.Start(container, Modules, null, _sample);

            Assert.Equal(new[] { "DataGatherIntegrator", "VALVARIAMcPlotAutoGeneratorPlugin", "VALVARIAPimsIntegrator" }, plugIns.Select(p => p.GetType().Name).OrderBy(n => n));
            LibraryConfig mine = VALVARIALibraryConfiguration.Libraries.Single(c => c.Name == "Mine");
            LibraryConfig gone = VALVARIALibraryConfiguration.Libraries.Single(c => c.Name == "Gone");
            Assert.True(mine.CanChange());
            Assert.Equal((false, true), (gone.IsLoaded, gone.IsFail));
            var manager = container.Resolve<IValvariaAssayLibraryManager>();
            // The bought library is read-only again, as the manage screen loaded it.
            Assert.Equal((false, true), (((InMemoryAssayLibrary)manager.UserLibraries[InMemoryAssayLibraryManager.KeyOf(v12, "Mine")]).IsReadOnly,
                ((InMemoryAssayLibrary)manager.UserLibraries[InMemoryAssayLibraryManager.KeyOf(v12, "Bought")]).IsReadOnly));
            // The lookup the data gather goes through: built-in libraries by their configured names.
            Assert.Equal(new[] { "ARL" }, VALVARIALibraryConfiguration.GetBuildInLibraryNames()
                .SelectMany(name => VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, name).AssayNames));
            Assert.Equal(1, reloads);
        }

        /// <summary>
        /// Job 2, migration: the add-in copies an older version's UserAssayLibrary.aal into the current library
        /// folder before the libraries load (its chooser is a window). The host holds it as its user library.
        /// </summary>
        [Fact]
        public void AUserLibraryInTheCurrentFolderIsLoadedAsTheHostsUserLibrary()
        {
            IUnityContainer container = CreateContainer();
            string v12 = Directory.CreateDirectory(Path.Combine(_customer, "V12")).FullName;
            var migrated = new InMemoryAssayLibrary("UserAssayLibrary", Path.Combine(v12, "UserAssayLibrary.aal"));
            migrated.AddAssay(new InMemoryAssayDescription("Mine", (InMemoryPropertyList)container.Resolve<IValvariaPropertyList>()));
            migrated.Save();

            HostStart.Start(container, Modules, null, _sample);

            string name = VALVARIALibraryConfiguration.GetUserLibraryName();
            Assert.Equal(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.TextUserAssayLibrary, name);
            Assert.True(VALVARIALibraryConfiguration.Libraries.Single(c => c.Name == name).CanChange());
            Assert.Equal(new[] { "Mine" }, VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(container.Resolve<IValvariaAssayLibraryManager>(), name).AssayNames);
        }

        [Fact]
        public void APimsStartConnectsThePlugInToTheSampleModelLoadsItsDataSavesTheCaseBesideItAndClosingEndsTheService()
        {
            IUnityContainer container = CreateContainer();
            // The address a PIMS host hands the program; the stand-in service is opened under it on this machine.
            string address = "net.pipe://localhost/" + Guid.NewGuid().ToString("N");
            var other = new ExitCounter();
            container.RegisterInstance<IValvariaPlugIn>("Other", other);

            List<IValvariaPlugIn> plugIns = HostStart.Start(container, Modules, address, _sample);

            IValvariaOptions options = container.Resolve<IValvariaOptions>();
            Assert.True(options.IsAutoMation);
            Assert.Equal((Path.Combine(_sample, "Pims"), "SampleModel"), (options.PimsModelPath, options.PimsModelName));
            // The PIMS plug-in's Initialize connected and read the model's crudes and branches.
            Assert.Equal(new[] { "ARL", "BRT", "MAY" }, options.ExistingAssaysPIMSCrudeCodeLst);
            Assert.Equal(new[] { "CD1" }, AFAMPIMSServiceProxy.GetAssayLibraryInfoList().GetCdNames("BASE"));
            var pims = (AssayManagerStandIn)AFAMPIMSServiceProxy.Proxy;

            // Once the plug-ins are up, the model's data goes into the case, where the wizards and the evaluation read it,
            // and its current branch is the current one: the tables node reads it, and the recut preview hands it to the worker.
            HostStart.StartPims(container);
            Assert.Equal("BASE", options.CurrentPimsBranch);
            IValvariaDocument document = container.Resolve<IValvariaDocument>();
            IValvariaCase valvariaCase = document.GetCurrentCase();
            Assays assays = VALVARIAUtility.DeserializeJsonStringToObject<Assays>(valvariaCase.PIMSTables.GetPIMSDataJson("PimsAssays"));
            Assert.Equal(new[] { "ARL", "BRT", "MAY" }, assays.Single(m => m.Name == "BASE").Crudes.Select(c => c.Name));
            // The host's Save As, once the case has changed, writes it beside the model under the model's name.
            valvariaCase.CreateAssay("Spot");
            document.RunCommand("SaveAs", null);
            Assert.Equal(new[] { "Spot" }, XDocument.Load(Path.Combine(_sample, "Pims", "SampleModel.valvaria")).Root.Elements("Assay").Select(a => (string)a.Attribute("Name")));

            HostStart.Close(container, plugIns);

            Assert.False(pims.ExitedByError);
            Assert.False(AFAMPIMSServiceProxy.canExecutePIMSCommunication());
            Assert.Equal(1, other.Exits);
        }

        /// <summary>
        /// The setup wizard over the sample branch. Its define cut points step lists (WPF grid) the branch's cut infos, which
        /// a new branch takes from the model's cuts, and writes its rows back when it is left; a unit change there converts
        /// the cut points, old and new (F to C and back). The map crudes and properties
        /// steps name WPF types (the map crudes step also writes the mapping file); the mapping they leave is the one a PIMS
        /// host in automation sends, which the servicer sets up: ARL and BRT from the sample library, MAY from PIMS, and a
        /// property map of which the model has sulfur and gravity in every cut but no nitrogen. Then the wizard's transfer
        /// step brings the crudes into the case.
        /// </summary>
        [Fact]
        public void TheSetupWizardTakesTheModelsCutsMapsTheSampleBranchAndTransfersItsCrudesIntoTheCase()
        {
            File.Copy(Path.Combine(_stubs, "SampleData", "Libraries", "SampleCrudes.xml"), Path.Combine(_sample, "Libraries", "SampleCrudes.xml"));
            IUnityContainer container = CreateContainer();
            HostStart.Start(container, Modules, "net.pipe://localhost/" + Guid.NewGuid().ToString("N"), _sample);
            HostStart.StartPims(container);
            IValvariaCase valvariaCase = container.Resolve<IValvariaDocument>().GetCurrentCase();
            // The PIMS tables node (WPF) makes a branch of each model branch, with its recut view model.
            IValvariaCutCrudes branch = valvariaCase.PIMSTables.CreatePIMSTableAssay("BASE").CutCrudes;
            var events = container.Resolve<IEventAggregator>();
            var cutPoints = new VALVARIACutCrudesWizardDefineCutPointsViewModel(container, events);
            var cutMap = new VALVARIACutCrudesCutMapViewModel(container, events) { RecutViewModel = PimsModule.Recut(container, "BASE"), Parent = cutPoints };
            cutPoints.Children.Add(cutMap);
            // Old and new cut points alike, in the unit: LN1 up to the first end, DS1 to the second, RS1 to the crude's end
            // (the model's; the new one reads FVT).
            void AssertCutPoints(string unit, double ln1End, double ds1End, double crudeEnd)
            {
                double[] Points(Func<IValvariaCutCrudesCutInfo, double> point) => branch.CutInfoList.Select(c => Math.Round(point(c), 9)).ToArray();
                Assert.All(branch.CutInfoList, c => Assert.Equal(unit, c.TemperatureUnit));
                Assert.Equal(new[] { VALVARIAPreDefineValue.IBP, ln1End, ds1End }, Points(c => c.OldIBP));
                Assert.Equal(Points(c => c.OldIBP), Points(c => c.NewIBP));
                Assert.Equal(new[] { ln1End, ds1End, crudeEnd }, Points(c => c.OldFBP));
                Assert.Equal(new[] { ln1End, ds1End, VALVARIAPreDefineValue.FBP }, Points(c => c.NewFBP));
            }

            // A unit set's change converts the cut points (its rows not built yet) and builds the rows; the grid's unit
            // change, back, converts the rows. Building ends in the grid's columns, which name WPF (not here:
            // PresentationFramework is not found); the rows are built, converted, by then.
            Assert.Throws<FileNotFoundException>(() => cutMap.UpdateCutUnit("C"));
            cutPoints.SaveChange();
            AssertCutPoints("C", 180, 350, 800);
            cutMap.RecutViewModel.CutUnit.Unit = "F";
            Assert.Throws<FileNotFoundException>(() => cutMap.SynchronizeCutTemperatureUnit("F"));
            cutPoints.SaveChange();

            // LN1 up to 356 F, DS1 from 356 to 662, RS1 from 662 to the crude's end, in the model's unit.
            Assert.Equal(new[] { "LN1", "DS1", "RS1" }, branch.CutInfoList.Select(c => c.PIMSCutCode));
            AssertCutPoints("F", 356, 662, 1472);
            Assert.Equal("Light naphtha", branch.CutInfoList[0].PIMSCutDescription);

            MappingProperty Property(string tag, string name, string unit) =>
                new MappingProperty { Tag = tag, PropertyInformation = new PropertyInfo { PropertyName = name, PropertyUnit = unit } };
            MappingAssay Assay(string tag, string source, string branchOrLibrary) =>
                new MappingAssay { Tag = tag, AssayName = tag, AssaySource = source, BranchOrLibName = branchOrLibrary };
            var mapping = new VALVARIAPimsDataMapping
            {
                BranchName = "BASE",
                Assays = new List<MappingAssay> { Assay("ARL", VALVARIAPimsAssayFinder.FromLibrarySource, "SampleCrudes"), Assay("BRT", VALVARIAPimsAssayFinder.FromLibrarySource, "SampleCrudes"), Assay("MAY", VALVARIAPimsAssayFinder.FromPIMSSource, "BASE") },
                Cuts = new List<MappingCut>(),
                Properties = new List<MappingProperty> { Property("SUL", "SulfurByWt", "%"), Property("SPG", "StdLiquidDensity", "kg/m3"), Property("NIT", "NitrogenByWt", "%") }
            };
            container.Resolve<IValvariaServicer>("VALVARIAServicer").RunCommand(PimsModule.Command("SetupPimsDataMapping", valvariaCase, mapping));

            Assert.Equal(new[] { "ARL", "BRT", "MAY" }, branch.SetupList.Select(s => s.PIMSCrudeCode));
            Assert.Equal(mapping.Assays.Select(a => a.AssaySource), branch.SetupList.Select(s => VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(s.Source)));
            Assert.Equal("SulfurByWt", valvariaCase.PIMSTables.PropInfoList.Single(p => p.PIMSPropertyCode == "SUL").AssayManagerPropInstance.Property.Name);
            Assert.Equal(new[] { true, true, false }, new[] { "SUL", "SPG", "NIT" }.Select(tag => valvariaCase.PIMSTables.PropInfoList.Single(p => p.PIMSPropertyCode == tag).IsFromPIMS));
            foreach (string cut in new[] { "LN1", "DS1", "RS1" })
            {
                Assert.Equal(new[] { true, true, false }, new[] { "SUL", "SPG", "NIT" }.Select(tag => branch.PropertyCutTableInfoDic[cut][tag].IsChecked));
            }

            // The transfer step, as the cut-crudes entrance makes it.
            var transfer = new VALVARIACutCrudesWizardTransferDataViewModel(container, events);
            transfer.InitializeProperties(valvariaCase);
            transfer.TransferData();

            Assert.All(transfer.TransferItems, item => Assert.True(item.Status));
            Assert.Equal(new[] { "ARL", "BRT", "MAY" }, valvariaCase.Assays.Select(a => a.Name));
            Assert.Equal(new[] { "SampleCrudes", "SampleCrudes", BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_AssaySource_PIMSTable }, valvariaCase.Assays.Select(a => a.Description.FromSource));
            // MAY from PIMS: its cuts at the model's cut points, with the model's sulfur.
            IValvariaPropertiesForCutsTable may = valvariaCase.FindAssay("MAY").namedRawDataCuts["BASE"];
            Assert.Equal(new[] { "LN1", "DS1", "RS1" }, may.Cuts.Cuts.Select(c => c.Name));
            IValvariaPropertyInstance sulfur = may.Properties.PropertyInstancesForProperty("SulfurByWt").Single();
            double Sulfur(string cut) => may[may.Cuts.Cuts.Single(c => c.Name == cut), sulfur].GetValueInUnits(sulfur.UnitValue);
            Assert.Equal((0.09, 1.95, 4.75), (Sulfur("LN1"), Sulfur("DS1"), Sulfur("RS1")));
        }

        /// <summary>
        /// A PIMS host in automation sends its mapping of the sample branch (sharp separation: the crudes of the
        /// case, the model's cuts in F, sulfur), has the branch recut and reads the recut's results.
        /// </summary>
        [Fact]
        public void TheAutomationHostRecutsTheSampleBranchAndReadsItsResults()
        {
            File.Copy(Path.Combine(_stubs, "SampleData", "Libraries", "SampleCrudes.xml"), Path.Combine(_sample, "Libraries", "SampleCrudes.xml"));
            IUnityContainer container = CreateContainer();
            HostStart.Start(container, Modules, "net.pipe://localhost/" + Guid.NewGuid().ToString("N"), _sample);
            HostStart.StartPims(container);
            IValvariaDocument document = container.Resolve<IValvariaDocument>();
            IValvariaCase valvariaCase = document.GetCurrentCase();
            string[] crudes = { "ARL", "BRT", "MAY" };
            document.SendLibraryAssaysToCase(crudes.ToList(), "SampleCrudes");
            valvariaCase.PIMSTables.CreatePIMSTableAssay("BASE");
            var mapping = new VALVARIAServiceMapping
            {
                BranchName = "BASE",
                IsSharpSeparation = true,
                CrudeMap = new VALVARIAServiceMap<VALVARIAServiceCrudeMapItem>(),
                CutMap = new VALVARIAServiceMap<VALVARIAServiceCutMapItem>(),
                PropertyMap = new VALVARIAServiceMap<VALVARIAServicePropertyMapItem>(),
                PropCutMap = new VALVARIAServicePropCutMap { Type = VALVARIAServicePropCutMapType.Normal }
            };
            mapping.CrudeMap.Items.AddRange(crudes.Select(tag => new VALVARIAServiceCrudeMapItem { Tag = tag, Name = tag }));
            mapping.CutMap.Items.Add(new VALVARIAServiceCutMapItem { Tag = "LN1", Unit = "F", IBP = "IBP", FBP = "356" });
            mapping.CutMap.Items.Add(new VALVARIAServiceCutMapItem { Tag = "DS1", Unit = "F", IBP = "356", FBP = "662" });
            mapping.CutMap.Items.Add(new VALVARIAServiceCutMapItem { Tag = "RS1", Unit = "F", IBP = "662", FBP = "FBP" });
            mapping.PropertyMap.Items.Add(new VALVARIAServicePropertyMapItem { Tag = "SUL", Name = "SulfurByWt", Unit = "%" });
            mapping.PropCutMap.Items.AddRange(new[] { "LN1", "DS1", "RS1" }.Select(cut => new VALVARIAServicePropCutMapItem { CutTag = cut, PropTag = "SUL", IsChecked = true }));
            IValvariaServicer servicer = container.Resolve<IValvariaServicer>("VALVARIAServicer");

            servicer.RunCommand(PimsModule.Command("UpdateMappingData", valvariaCase, mapping));
            servicer.RunCommand(PimsModule.Command("Recut", valvariaCase, "BASE"));
            VALVARIAServicerCommand read = PimsModule.Command("GetRecutResult", valvariaCase, "BASE");
            servicer.RunCommand(read);

            var results = (VALVARIARecuttingResultList)read.Output.Parameters.Single();
            Assert.Equal(new[] { "LN1", "DS1", "RS1" }, results.Results.Select(r => r.CutCode));
            Assert.All(results.Results, r => Assert.Equal("SUL: ARL BRT MAY", r.PropertyCode + ": " + string.Join(" ", r.CrudeValues.Select(v => v.CrudeCode))));
            // The crudes' sulfur from the library's assays: it rises from cut to cut, and the sour Maya holds the most.
            double Sulfur(string cut, string crude) => results.Results.Single(r => r.CutCode == cut).CrudeValues.Single(v => v.CrudeCode == crude).Value.Value;
            Assert.All(crudes, crude => Assert.True(0 < Sulfur("LN1", crude) && Sulfur("LN1", crude) < Sulfur("DS1", crude) && Sulfur("DS1", crude) < Sulfur("RS1", crude), crude));
            Assert.All(new[] { "LN1", "DS1", "RS1" }, cut => Assert.True(Sulfur(cut, "MAY") > Sulfur(cut, "ARL") && Sulfur(cut, "ARL") > Sulfur(cut, "BRT"), cut));

            // The recut preview's distillation on the mapping's fractionation model: each cut from its effective cut point
            // (F to degC), the SI as reciprocal spread (10 degC); each cut's sulfur comes near the sharp cut's.
            IValvariaCutCrudes branch = valvariaCase.PIMSTables.PIMSTableAssays.Single(b => b.PIMSTableAssayName == "BASE").CutCrudes;
            List<IValvariaCutCrudesFracModelInfo> model = branch.CrdFractionationList;
            string[] cuts = model.Select(f => f.PIMSCutCode).ToArray();
            double[] si = model.Select(f => 1 / f.SITop).ToArray();
            IValvariaPropertyInstance sulfur = valvariaCase.PIMSTables.PropInfoList.Single(p => p.PIMSPropertyCode == "SUL").AssayManagerPropInstance;
            var engine = container.Resolve<IValvariaCalculateAssay>();
            foreach (string crude in crudes)
            {
                IValvariaAssay assay = valvariaCase.FindAssay(crude);
                double[][] compositions = cuts.Select(c => new double[assay.MicroCuts.Cuts.Cuts.Count()]).ToArray();
                var (temperatures, yields, points) = (new Dictionary<string, double[]>(), new Dictionary<string, double[]>(), new Dictionary<string, int>());
                engine.RunOOMFWithSCD_Wrapper(assay, string.Empty, null, null, null, branch, 0, 3, new string[0], new string[0], cuts, cuts, model.Select(f => (f.EffectiveCutPoint - 32) * 5 / 9).ToArray(),
                    new double[3], si, si, new double[0], new double[3], new double[3], new double[3], compositions, 1, false, new bool[3], ref temperatures, ref yields, ref points);
                double[] distilled = new double[3];
                engine.SCDCalculateProperty(assay, new System.Collections.ArrayList(compositions), sulfur, "SulfurByWt", distilled);
                Assert.All(Enumerable.Range(0, 3), i => Assert.InRange(distilled[i], 0.9 * Sulfur(cuts[i], crude), 1.1 * Sulfur(cuts[i], crude)));
            }
        }

        /// <summary>A mapping that is not a sharp separation brings its towers: each cut takes the role the map gives it.</summary>
        [Fact]
        public void AnAutomationTowerMapGivesEachCutItsRoleInTheTower()
        {
            IUnityContainer container = CreateContainer();
            IValvariaCase valvariaCase = container.Resolve<IValvariaDocument>().GetCurrentCase();
            IValvariaCutCrudes branch = valvariaCase.PIMSTables.CreatePIMSTableAssay("BASE").CutCrudes;
            var tower = new VALVARIAServiceTowerMapItem
            {
                TowerName = "ATM",
                Cuts = new Dictionary<string, VALVARIAServiceTowerCutType>
                {
                    { "CRD", VALVARIAServiceTowerCutType.Feed }, { "LN1", VALVARIAServiceTowerCutType.Product },
                    { "DS1", VALVARIAServiceTowerCutType.Ignore }, { "LOSS", VALVARIAServiceTowerCutType.Loss }
                }
            };
            var mapping = new VALVARIAServiceMapping { BranchName = "BASE", TowerMap = new VALVARIAServiceMap<VALVARIAServiceTowerMapItem>() };
            mapping.TowerMap.Items.Add(tower);

            container.Resolve<IValvariaServicer>("VALVARIAServicer").RunCommand(PimsModule.Command("UpdateMappingData", valvariaCase, mapping));

            Assert.False(branch.IsSharpSep);
            Assert.Equal(new[] { "CRD Feed", "LN1 Product", "DS1 Ignored", "LOSS Empty" },
                branch.TowerList.Find("ATM").CutList.Cuts.Select(c => c.Name + " " + c.Type));
        }

        /// <summary>A host's new sharp-separation mapping makes its branch, a sharp-separation one.</summary>
        [Fact]
        public void AnAutomationHostsNewSharpSeparationMappingMakesASharpSeparationBranch()
        {
            IUnityContainer container = CreateContainer();
            IValvariaCase valvariaCase = container.Resolve<IValvariaDocument>().GetCurrentCase();
            var mapping = new VALVARIAServiceMapping { BranchName = "BASE", IsSharpSeparation = true };

            container.Resolve<IValvariaServicer>("VALVARIAServicer").RunCommand(PimsModule.Command("CreatePimsDataMapping", valvariaCase, mapping));

            Assert.True(valvariaCase.PIMSTables.GetCutCrudes("BASE").IsSharpSep);
        }
    }
}
