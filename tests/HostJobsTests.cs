using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>Jobs that meet the host's part: its tree of case and library nodes, and its adding of library assays to the case.</summary>
    [Collection("Library configuration")]
    public class HostJobsTests : IDisposable
    {
        /// <summary>Keeps nothing: the product's configuration writer reports errors in a WPF box.</summary>
        private class UnwrittenConfiguration : IPredefineLibraryConfigService
        {
            /// <summary>
            /// Returns an empty set, so no library configuration from disk enters a fact.
            /// </summary>
            public LibraryConfigs<LibraryConfig> ReadLibraryConfigurationFile()
            {
                return new LibraryConfigs<LibraryConfig>();
            }

            /// <summary>
            /// Ignores both the path and the list, so adding or removing a library writes no file.
            /// </summary>
            public void GenerateLibraryConfigurationFile(string filePath, LibraryConfigs<LibraryConfig> libraries)
            {
            }
        }

        /// <summary>
        /// xUnit builds a new instance for each fact, so each fact gets its own uniquely named
        /// folder.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the service in place
        /// before the swap, for Dispose to restore.
        /// </summary>
        private readonly IPredefineLibraryConfigService _service = VALVARIALibraryConfiguration.LibraryConfigService;
        private readonly IUnityContainer _container = new UnityContainer();
        private readonly IEventAggregator _events = new EventAggregator();

        public HostJobsTests()
        {
            // Registers this one aggregator instance, so events published by resolved objects
            // reach the subscriptions made through _events.
            _container.RegisterInstance<IEventAggregator>(_events);
            HostStandIns.Register(_container, _folder);
            VALVARIALibraryConfiguration.SetLibraryConfigService(new UnwrittenConfiguration());
            // Each fact starts from an empty list rather than one another fact left behind.
            VALVARIALibraryConfiguration.Libraries = new LibraryConfigs<LibraryConfig>();
        }

        public void Dispose()
        {
            VALVARIALibraryConfiguration.SetLibraryConfigService(_service);
            VALVARIALibraryConfiguration.Libraries = null;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void RemovingACustomLibraryClosesTheScreensOfItsNode()
        {
            var document = _container.Resolve<IValvariaDocument>();
            // The library model must exist before the library summary view model is looked up
            // below.
            document.AddLibraryModel();
            var manager = _container.Resolve<IValvariaAssayLibraryManager>();
            // Creating and then removing the library through the manager leaves it unregistered,
            // so the later add command registers it afresh through the view model.
            manager.CreateUserLibrary(_folder, "Crudes");
            manager.RemoveUserLibrary(_folder, "Crudes");
            // BuildUp injects the container's dependencies into an instance built here, the
            // grid-free subclass.
            var vm = _container.BuildUp(new LibraryMigrationTests.ManageViewModelWithoutGrid());
            var config = new LibraryConfig { FilePath = _folder, FileName = "Crudes" };
            vm.RunCommand("add", config);
            IValvariaViewModel libraries = document.GetViewModelByType("VALVARIAAssayLibrarySummaryViewModel");
            // The node is matched by reference, so the add command must keep this same config
            // instance as the node's data object.
            IValvariaViewModel node = libraries.Children.Single(n => n.GetDataObject() == config);
            var closed = new List<string>();
            // The subscription comes after the add, so only panes closed by the remove are
            // collected.
            _events.GetEvent<VALVARIACloseScreensEvent>().Subscribe(e => closed.AddRange(e.PaneNames));

            vm.RunCommand("remove", new List<LibraryConfig> { config });

            // Exactly one pane is closed, named from the node's DataId through MakeLegalPaneName.
            Assert.Equal(new[] { VALVARIABasicViewModel.MakeLegalPaneName(node.DataId.ToString()) }, closed);
            Assert.Empty(libraries.Children);
        }

        /// <summary>The case with branches BR1 and BR2 (current), a buy row and an estimated-crude row from the model, and the sample library.</summary>
        private IValvariaPIMSTables PimsCase()
        {
            // The sample libraries supply the MAY assay of SampleCrudes used below.
            HostStart.LoadLibraries(_container, Path.Combine(PlotAndDataGatherTests.SampleFolder(), "Libraries"));
            IValvariaPIMSTables tables = _container.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            // Branch order fixes the indexes: BR1 is PIMSTableAssays[0], BR2 is [1].
            tables.CreatePIMSTableAssay("BR1");
            tables.CreatePIMSTableAssay("BR2");
            // Making BR2 current is what the facts check: only the current branch gets the new
            // setup row and the recut event.
            _container.Resolve<IValvariaOptions>().CurrentPimsBranch = "BR2";
            // The ARL row carries these five keys, each set to 1.0; a new assay's buy row is then
            // read through the same keys.
            tables.CreateBuyTable("ARL").BuySpecify = new[] { VALVARIABuyKeys.Min, VALVARIABuyKeys.Max, VALVARIABuyKeys.Cost, VALVARIABuyKeys.API, VALVARIABuyKeys.SPG }.ToDictionary(k => k, k => 1.0);
            // The ESTARL row names the crude units CD1 and CD2, which new EST rows are expected to
            // carry as keys in the same order.
            tables.CreateCrdDistTable("ESTARL", false).CrdDistConfig = new Dictionary<string, double> { { "CD1", 100 }, { "CD2", 50 } };
            // The handlers, as the PIMS tables node builds them up.
            _container.BuildUp(new VALVARIAAddAssaysHandler());
            return tables;
        }

        [Fact]
        public void LibraryAssaysAddedToTheCaseGetTheirRowsInTheBranchCrudeMapBuyAndCrudeDistillationTables()
        {
            IValvariaPIMSTables tables = PimsCase();
            var recutLists = new List<VALVARIAPimsHandleCurrentBranchRecutListEventArgs>();
            _events.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Subscribe(recutLists.Add);

            // As the find-crude step's Apply or the host's library screen sends a library assay.
            _container.Resolve<IValvariaDocument>().SendLibraryAssaysToCase(new List<string> { "MAY" }, "SampleCrudes");

            // Setup: the current branch only.
            Assert.Empty(tables.PIMSTableAssays[0].CutCrudes.SetupList);
            IValvariaCutCrudesSetUp setup = Assert.Single(tables.PIMSTableAssays[1].CutCrudes.SetupList);
            // The tuple compares code, name, use flag and action in one assertion.
            Assert.Equal(("MAY", "MAY", false, (int)ValvariaPimsIntegration_Action.Action_Add), (setup.PIMSCrudeCode, setup.PIMSCrudeName, setup.IsUsedInPIMSTable, setup.Action));
            Assert.Equal("MAY", Assert.Single(tables.SetupList).PIMSCrudeName);
            // The library assay is characterized, in the status values the servicer, the wizard and the recut mapping keep.
            Assert.All(new[] { setup, tables.SetupList[0] }, s => Assert.Equal(VALVARIAPimsRecutSetupSupport.AssayStatus.Characterized, VALVARIARecutUIEngineService.Setup.GetUIAssayStatusFromEngine(s.AssayStatus)));
            // Buy: the model's columns, the minimum 0, and the assay's density as API and specific gravity.
            IValvariaCutCrudesBuyTable buy = tables.BuyTable.Single(b => b.PIMSAssayCode == "MAY");
            // An added library assay is not from PIMS and is bought from a minimum of 0.
            Assert.Equal(("MAY", false, 0.0), (buy.BuyTableText, buy.IsFromPIMS, buy.BuySpecify[VALVARIABuyKeys.Min]));
            // NaN marks the maximum as left unset.
            Assert.True(double.IsNaN(buy.BuySpecify[VALVARIABuyKeys.Max]));
            double api = buy.BuySpecify[VALVARIABuyKeys.API], spg = buy.BuySpecify[VALVARIABuyKeys.SPG];
            Assert.InRange(spg, 0.8, 1.0);
            // API gravity is 141.5 / SG − 131.5, compared to 3 decimals; for example, SG 0.85
            // gives about 34.97.
            Assert.Equal(141.5 / spg - 131.5, api, 3);
            // Crude distillation: EST + code on the model's crude units, not charged.
            IValvariaCutCrudesCrdDistTable estimated = tables.CrdDistTable.Single(r => r.CrdDistName == "ESTMAY");
            Assert.Equal(new[] { "CD1", "CD2" }, estimated.CrdDistConfig.Keys);
            // NaN on every crude unit means the crude is not charged to any of them.
            Assert.All(estimated.CrdDistConfig.Values, v => Assert.True(double.IsNaN(v)));
            // The current branch's recut takes the crude into its list.
            Assert.Equal(("BR2", "MAY"), (recutLists.Single().CurrentBranchName, recutLists.Single().RecutAssayList.Single()));
        }

        /// <summary>As the recut sends a crude its evaluation found, or the setup adds one to every branch.</summary>
        [Fact]
        public void AnEvaluatedCrudeIsBoughtAndChargedAsEvaluatedAndACrudeForAllBranchesGoesIntoEach()
        {
            IValvariaPIMSTables tables = PimsCase();
            // The case must hold an assay named Spot for the event's item to find it.
            _container.Resolve<IValvariaDocument>().GetCurrentCase().CreateAssay("Spot");
            var rebuilt = new List<List<string>>();
            _events.GetEvent<VALVARIABuildSetupEvent>().Subscribe(e => rebuilt.Add(e.AssayBranchNames));

            var evaluated = new VALVARIAAddAssaysEventArgs();
            // Quality 20, price 70 and the single unit CD2 are the evaluation's figures.
            evaluated.Items.Add(new VALVARIAAddAssayItem { AssayCode = "spt", AssayName = "Spot", Sce = new VALVARIAAddAssayItemSce { Quality = 20, Price = 70, Cds = new[] { "CD2" } } });
            _events.GetEvent<VALVARIAAddAssaysEvent>().Publish(evaluated);

            IValvariaCutCrudesBuyTable buy = tables.BuyTable.Single(b => b.PIMSAssayCode == "spt");
            // Quality fills both Min and Max, so the crude is bought at exactly 20; Price becomes
            // the cost.
            Assert.Equal((20.0, 20.0, 70.0), (buy.BuySpecify[VALVARIABuyKeys.Min], buy.BuySpecify[VALVARIABuyKeys.Max], buy.BuySpecify[VALVARIABuyKeys.Cost]));
            IValvariaCutCrudesCrdDistTable estimated = tables.CrdDistTable.Single(r => r.CrdDistName == "ESTSPT");
            // Only the listed unit CD2 is charged, with 1.0; CD1 stays NaN.
            Assert.Equal((true, 1.0), (double.IsNaN(estimated.CrdDistConfig["CD1"]), estimated.CrdDistConfig["CD2"]));
            // Without IsAddedToAllBranches, only the current branch has its setup rebuilt.
            Assert.Equal(new[] { "BR2" }, rebuilt.Single());

            var toAll = new VALVARIAAddAssaysEventArgs();
            // No Sce here: this item only spreads the crude to every branch.
            toAll.Items.Add(new VALVARIAAddAssayItem { AssayCode = "spt", AssayName = "Spot", IsAddedToAllBranches = true });
            _events.GetEvent<VALVARIAAddAssaysEvent>().Publish(toAll);

            // Each branch ends with exactly one row, so BR2's existing row is not duplicated.
            Assert.All(tables.PIMSTableAssays, b => Assert.Equal("spt", Assert.Single(b.CutCrudes.SetupList).PIMSCrudeCode));
            Assert.Equal(new[] { "BR1", "BR2" }, rebuilt.Last());
            // The case-level setup row and the EST row are kept once, not added again.
            Assert.Single(tables.SetupList);
            Assert.Single(tables.CrdDistTable, r => r.CrdDistName == "ESTSPT");

            // A crude the case does not hold leaves the crudes after it in the batch bought.
            _container.Resolve<IValvariaDocument>().GetCurrentCase().CreateAssay("Spot2");
            var mixed = new VALVARIAAddAssaysEventArgs();
            // No Gone assay exists in the case, so this item cannot be bought.
            mixed.Items.Add(new VALVARIAAddAssayItem { AssayCode = "gone", AssayName = "Gone" });
            mixed.Items.Add(new VALVARIAAddAssayItem { AssayCode = "sp2", AssayName = "Spot2", Sce = new VALVARIAAddAssayItemSce { Quality = 30, Price = 60 } });
            _events.GetEvent<VALVARIAAddAssaysEvent>().Publish(mixed);

            IValvariaCutCrudesBuyTable second = tables.BuyTable.Single(b => b.PIMSAssayCode == "sp2");
            // The second item still gets its quality and price, although the item before it
            // failed.
            Assert.Equal((30.0, 30.0, 60.0), (second.BuySpecify[VALVARIABuyKeys.Min], second.BuySpecify[VALVARIABuyKeys.Max], second.BuySpecify[VALVARIABuyKeys.Cost]));
        }
    }
}
