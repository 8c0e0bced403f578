using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using PSCAssayContract;
using BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>
    /// The rules under the PIMS table screens. The screens' view models (crude map lookups,
    /// buy validation) hold WPF-typed members and are not reached here.
    /// </summary>
    [Collection("PIMS proxy")]
    public class PimsTablesTests : IDisposable
    {
        public void Dispose()
        {
            PimsHost.ResetProxy();
        }

        private static void ConnectTo(AssayManagerStandIn service)
        {
            string address = Guid.NewGuid().ToString("N");
            AssayManagerEndpoint.Open(address, service);
            Assert.True(AFAMPIMSServiceProxy.InitializeServiceProxy(address));
        }

        /// <summary>Every buy column from the first supply's crude, empty where PIMS gives no value.</summary>
        [Fact]
        public void EveryBuyColumnComesFromTheFirstSupplysCrudeOrStaysEmpty()
        {
            var service = new AssayManagerStandIn();
            service.SetSupplies(PimsHost.Supplies());
            ConnectTo(service);
            var tables = new InMemoryPIMSTables();

            VALVARIAPimsHostWrapperUtility.SaveBuyTable(tables);

            Assert.Equal(new[] { "ABC", "XYZ" }, tables.BuyTable.Select(b => b.PIMSAssayCode));
            IValvariaCutCrudesBuyTable abc = tables.BuyTable[0];
            Assert.Equal("Crude ABC", abc.BuyTableText);
            Func<string, double> value = key => abc.BuySpecify[key];
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 0.5, VALVARIAPreDefineValue.PimsEmptyValue, 1, 30 },
                new[] { VALVARIABasicScreensResource.ColumnHeaderBuyMin, VALVARIABasicScreensResource.ColumnHeaderBuyMax, VALVARIABasicScreensResource.ColumnHeaderBuyFix,
                    VALVARIABasicScreensResource.ColumnHeaderBuyCost, VALVARIABasicScreensResource.ColumnHeaderBuyIPrice, VALVARIABasicScreensResource.ColumnHeaderBuyWGT,
                    VALVARIABasicScreensResource.ColumnHeaderBuyGroup, VALVARIABasicScreensResource.ColumnHeaderBuyLIQ, VALVARIABasicScreensResource.ColumnHeaderBuyAPI }.Select(value));
            Assert.True(double.IsNaN(value(VALVARIABasicScreensResource.ColumnHeaderBuySPG)));
            IValvariaCutCrudesBuyTable xyz = tables.BuyTable[1];
            Assert.Equal(10, xyz.BuySpecify.Count);
            Assert.True(double.IsNaN(xyz.BuySpecify[VALVARIABasicScreensResource.ColumnHeaderBuyMin]));
            Assert.Equal((2.0, 0.0), (xyz.BuySpecify[VALVARIABasicScreensResource.ColumnHeaderBuyGroup], xyz.BuySpecify[VALVARIABasicScreensResource.ColumnHeaderBuyLIQ]));
        }

        [Fact]
        public void CrudeDistillationTableHasTowersEstimatedCrudesThenUtilitiesByMode()
        {
            var service = new AssayManagerStandIn();
            service.SetDistUnits(new DistillationUnits
            {
                new Mode
                {
                    Name = "M1", Updated = new DateTime(2020, 1, 2),
                    Atmospheric = new Tower { Name = "ATMT", ModeValue = 1, Utilities = new List<Property> { PimsHost.Prop("STEAM", 5) } },
                    Vacuum = new Tower { Name = "VACT", ModeValue = 2, Utilities = new List<Property> { PimsHost.Prop("STEAM", 6) } },
                    Crudes = new List<Crude> { new Crude { Name = "ABC", Description = "Crude ABC", Properties = new List<Property> { PimsHost.Prop("EST", 0.3) } }, new Crude { Name = "NOPROP" } }
                },
                new Mode { Name = "M2", Updated = new DateTime(2020, 1, 2), Atmospheric = new Tower { Name = "ATMT", ModeValue = 3 } }
            });
            ConnectTo(service);
            var tables = new InMemoryPIMSTables();

            VALVARIAPimsHostWrapperUtility.SaveCrdDistTable(tables);

            Assert.Equal(new[] { "ATMT", "VACT", "ESTABC", "ATMSTEAM", "VACSTEAM" }, tables.CrdDistTable.Select(r => r.CrdDistName));
            Func<string, double[]> values = name => tables.CrdDistTable.Single(r => r.CrdDistName == name).CrdDistConfig.OrderBy(c => c.Key).Select(c => c.Value).ToArray();
            Assert.Equal(new[] { 1.0, 3.0 }, values("ATMT"));
            Assert.Equal(new[] { 2.0, double.NaN }, values("VACT"));
            Assert.Equal(new[] { 0.3, double.NaN }, values("ESTABC"));
            Assert.Equal(new[] { 6.0, double.NaN }, values("VACSTEAM"));
            Assert.Equal("Crude ABC", tables.CrdDistTable[2].CrdDistText);

            var own = new InMemoryPIMSTables();
            own.CreateCrdDistTable("ESTMINE", false);
            VALVARIAPimsHostWrapperUtility.SaveCrdDistTable(own);
            Assert.Equal("ESTMINE", Assert.Single(own.CrdDistTable).CrdDistName);
        }

        [Fact]
        public void CrudeDistillationRowFindsItsCrudeAndItsUseInTheBranch()
        {
            var tables = new InMemoryPIMSTables();
            IValvariaCutCrudes cutCrudes = tables.CreatePIMSTableAssay("BR1").CutCrudes;
            IValvariaCutCrudesCrdDistTable row = tables.CreateCrdDistTable("ESTABC", false);

            Assert.Equal("ABC", row.GetCrudeTag());
            Assert.Equal(string.Empty, tables.CreateCrdDistTable(null, false).GetCrudeTag());
            Assert.Equal(string.Empty, ((IValvariaCutCrudesCrdDistTable)null).GetCrudeTag());

            // Without a setup entry: from PIMS when PIMS names the row.
            Assert.Equal(VALVARIAPimsCrdDistlBranchUseType.FromPims, row.GetBranchUseType("BR1", tables, new List<string> { "ESTABC" }));
            Assert.Equal(VALVARIAPimsCrdDistlBranchUseType.NotInUse, row.GetBranchUseType("BR1", tables, new List<string>()));
            Assert.Equal(VALVARIAPimsCrdDistlBranchUseType.NotInUse, row.GetBranchUseType("NOBRANCH", tables, new List<string> { "ESTABC" }));
            // A setup entry decides: used in the PIMS table, "Do not use", or added by the case.
            IValvariaCutCrudesSetUp setup = cutCrudes.CreateSetup("ABC");
            setup.Action = (int)ValvariaPimsIntegration_Action.Action_Add;
            Assert.Equal(VALVARIAPimsCrdDistlBranchUseType.NotFromPims, row.GetBranchUseType("BR1", tables, new List<string> { "ESTABC" }));
            setup.Action = (int)ValvariaPimsIntegration_Action.Action_DonotUse;
            Assert.Equal(VALVARIAPimsCrdDistlBranchUseType.NotInUse, row.GetBranchUseType("BR1", tables, null));
            setup.IsUsedInPIMSTable = true;
            Assert.Equal(VALVARIAPimsCrdDistlBranchUseType.FromPims, row.GetBranchUseType("BR1", tables, null));
        }
    }

    /// <summary>
    /// The PIMS tables node's tables and branch nodes over the sample model, after the example's PIMS start.
    /// The node itself (VALVARIAPimsTableViewModel), its table screens' view models and its navigator view
    /// name WPF types; the WPF-free steps of the node are run as it runs them.
    /// </summary>
    [Collection("Start")]
    public class PimsTablesFromTheStartTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly IUnityContainer _container;
        private readonly IValvariaPIMSTables _tables;

        public PimsTablesFromTheStartTests()
        {
            VALVARIALibraryConfiguration.Libraries = null;
            _container = HostStart.CreateContainer(_folder);
            PimsModule.Register(_container);
            HostStart.Start(_container, new Type[0], "net.pipe://localhost/" + Guid.NewGuid().ToString("N"), PlotAndDataGatherTests.SampleFolder());
            HostStart.StartPims(_container);
            _tables = _container.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
        }

        public void Dispose()
        {
            VALVARIALibraryConfiguration.Libraries = null;
            PimsHost.ResetProxy();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheBuyTableTakesTheModelsCrudePurchases()
        {
            // As the PIMS tables node fills its buy table.
            VALVARIAPimsHostWrapperUtility.SaveBuyTable(_tables);

            Assert.Equal(new[] { "ARL", "BRT", "MAY" }, _tables.BuyTable.Select(b => b.PIMSAssayCode));
            IValvariaCutCrudesBuyTable maya = _tables.BuyTable[2];
            Assert.Equal(("Maya", 0.0, 80.0, 40.0, 71.5, 1.0), (maya.BuyTableText, maya.BuySpecify[VALVARIABuyKeys.Min], maya.BuySpecify[VALVARIABuyKeys.Max],
                maya.BuySpecify[VALVARIABuyKeys.Fix], maya.BuySpecify[VALVARIABuyKeys.Cost], maya.BuySpecify[VALVARIABuyKeys.Liq]));
            // The case's own table, once filled, is not taken again.
            maya.BuySpecify[VALVARIABuyKeys.Max] = 90;
            VALVARIAPimsHostWrapperUtility.SaveBuyTable(_tables);
            Assert.Equal(90, _tables.BuyTable.Single(b => b.PIMSAssayCode == "MAY").BuySpecify[VALVARIABuyKeys.Max]);
        }

        [Fact]
        public void TheCrudeDistillationTableTakesTheModelsTowerAndEstimatedCrudeCharges()
        {
            // As the PIMS tables node fills its crude distillation table.
            VALVARIAPimsHostWrapperUtility.SaveCrdDistTable(_tables);

            Assert.Equal(new[] { "ATM", "ESTARL", "ESTBRT", "ESTMAY" }, _tables.CrdDistTable.Select(r => r.CrdDistName));
            Assert.Equal(new[] { 1.0, 100, 60, 40 }, _tables.CrdDistTable.Select(r => r.CrdDistConfig["CD1"]));
        }

        /// <summary>
        /// A branch node, as the crude map and the recut refresh it once PIMS wrote the branch's workbooks: a node per
        /// sheet, and the workbooks' state kept in the case: only the sheets and workbooks it holds now, so the next
        /// load finds the branch consistent. (The branches node's AddAssayBranch names the node as its parent and makes
        /// each branch's recut view model, which names WPF types.)
        /// </summary>
        [Fact]
        public void ABranchNodeShowsItsWorkbookSheetsAndKeepsTheirStateInTheCase()
        {
            // The model's folder holds the workbook in the code's (Windows) path form (a file name of its own here).
            IValvariaOptions options = _container.Resolve<IValvariaOptions>();
            options.PimsModelPath = Directory.CreateDirectory(Path.Combine(_folder, "Pims")).FullName;
            string workbook = options.PimsModelPath + "\\Assays.xlsx";
            File.Copy(Path.Combine(PlotAndDataGatherTests.SampleFolder(), "Pims", "Assays.xlsx"), workbook);
            IValvariaPIMSTableAssays branch = _tables.CreatePIMSTableAssay("BASE");
            // Saved before PIMS dropped the workbook's sheet OLD and the workbook Gone.xlsx.
            branch.PIMSTableExcelSheets[workbook + "[OLD]"] = 0;
            branch.PIMSTableExcelSheets[options.PimsModelPath + "\\Gone.xlsx[S1]"] = 0;
            branch.PIMSTableExcelTime[options.PimsModelPath + "\\Gone.xlsx"] = DateTime.Now;
            var node = (VALVARIAPimsAssayBranchViewModel)_container.Resolve<IValvariaViewModel>("VALVARIAPimsAssayBranchViewModel");
            node.Name = "BASE";
            node.IsDataConsistent = false;
            int refreshed = 0;
            node.StatusChanged += (s, e) => refreshed++;

            node.RunCommand("UpdateExcelUI", null);

            var sheet = (VALVARIAPimsAssayBranchExcelViewModel)Assert.Single(node.Children);
            Assert.Equal(("Assays.xlsx[ASSAYS]", false), (sheet.Name, sheet.IsSuppressed));
            Assert.Equal(workbook + "[ASSAYS]", Assert.Single(branch.PIMSTableExcelSheets.Keys));
            Assert.Equal(0, branch.PIMSTableExcelSheets[workbook + "[ASSAYS]"]);
            // The next load marks the branch "Inconsistency" unless each saved workbook is there with its saved time
            // (GetBranchLstNeedToBeRefreshed, whose message box names WPF types).
            Assert.Equal((workbook, File.GetLastWriteTime(workbook)), Assert.Single(branch.PIMSTableExcelTime.Select(t => (t.Key, t.Value))));
            Assert.True(node.IsDataConsistent);
            // The navigator node refreshes its sheets on this event only.
            Assert.Equal(1, refreshed);
        }
    }
}
