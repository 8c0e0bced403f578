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
using PSCAssayContract;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>
    /// Issue 8: the rules under the PIMS table screens. The screens' view models (crude map lookups,
    /// buy validation) hold WPF-typed members and are not reached here.
    /// </summary>
    [Collection("PIMS proxy")]
    public class Part003TablesTests : IDisposable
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

        [Fact]
        public void BuyTableTakesTheCrudesOfTheFirstSupplyIntoAnEmptyTable()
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

            // A table that has rows is the case's own and stays as it is.
            var own = new InMemoryPIMSTables();
            own.CreateBuyTable("MINE");
            VALVARIAPimsHostWrapperUtility.SaveBuyTable(own);
            Assert.Equal("MINE", Assert.Single(own.BuyTable).PIMSAssayCode);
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
        public void ExcelFormulaUseTypeMapsBetweenEngineAndScreen()
        {
            Assert.Equal(new[] { "Yes", "Yes*", "No", "" }, new[]
            {
                VALVARIACutCrudesPropertyExcelFormulaUseType.Yes, VALVARIACutCrudesPropertyExcelFormulaUseType.StarredYes,
                VALVARIACutCrudesPropertyExcelFormulaUseType.No, VALVARIACutCrudesPropertyExcelFormulaUseType.Update
            }.Select(VALVARIAPimsPropertyMapSupport.GetUIExcelFormulaUsedInPimsFromEngine));
            Assert.Equal(new[]
            {
                VALVARIACutCrudesPropertyExcelFormulaUseType.Yes, VALVARIACutCrudesPropertyExcelFormulaUseType.StarredYes, VALVARIACutCrudesPropertyExcelFormulaUseType.No,
                VALVARIACutCrudesPropertyExcelFormulaUseType.No, VALVARIACutCrudesPropertyExcelFormulaUseType.No
            }, new[] { "Yes", "Yes*", "No", "yes", null }.Select(VALVARIAPimsPropertyMapSupport.GetEngineExcelFormulaUsedInPimsFromUI));
            Assert.Equal(new[] { "VBAL", "WBAL", "DBAL" }, VALVARIAPimsPropertyMapSupport.BalPropCodes);
        }

        [Fact]
        public void ModelBranchesListTheirWorkbooksWithFolderAndName()
        {
            AFAMPIMSServiceProxy.SetPimsAssays(PimsHost.Assays());
            AFAMPIMSServiceProxy.SetAssayExcelFiles(new AssayExcelFiles
            {
                new AssayExcelFile { AssayName = "BR1", Workbook = "a.xlsx", Worksheet = "S1", Enabled = true },
                new AssayExcelFile { AssayName = "BR2", Workbook = @"\\srv\share\b.xlsx", Worksheet = "S2" },
                new AssayExcelFile { AssayName = "BR2", Workbook = @"C:\x\c.xlsx", Worksheet = "S3" }
            });
            const string model = @"C:\m";

            List<PIMSModelAssayBranchData> branches = AFAMPIMSServiceProxy.GetModelBranchs(model);

            Assert.Equal(new[] { "BR1", "EMPTY", "BR2" }, branches.Select(b => b.BranchName));
            Assert.Empty(branches[1].ExcelFileList);
            PIMSAssayExcelFileData inModel = branches[0].ExcelFileList.Single();
            Assert.Equal((true, "a.xlsx", "S1", true), (inModel.IsExcelFileInModelFolder, inModel.WorkbookName, inModel.WorksheetName, inModel.IsEnabled));
            Assert.Equal(@"D:\moved\a.xlsx", inModel.GerExcelFilePath(@"D:\moved"));
            Assert.Equal(new[] { (false, @"\\srv\share", "b.xlsx"), (false, @"C:\x", "c.xlsx") },
                branches[2].ExcelFileList.Select(f => (f.IsExcelFileInModelFolder, f.FilePath, f.WorkbookName)));
            Assert.Equal(@"\\srv\share\b.xlsx", branches[2].ExcelFileList[0].GerExcelFilePath(model));
        }

        [Fact]
        public void BranchKeepsEachWorkbookSheetWithItsEnabledFlagAndWriteTime()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var branch = new InMemoryPIMSTableAssays();
                // The write time is read from <model path>\<workbook>, as the code names it.
                string workbook = string.Format(@"{0}\{1}", folder, "a.xlsx");
                File.WriteAllText(workbook, "");
                DateTime written = File.GetLastWriteTime(workbook);

                branch.CreateExcelFileInfo(new AssayExcelFile { Workbook = "a.xlsx", Worksheet = "S1", Enabled = true }, folder);
                branch.CreateExcelFileInfo(new AssayExcelFile { Workbook = "a.xlsx", Worksheet = "S2", Enabled = false }, folder);
                branch.CreateExcelFileInfo(new AssayExcelFile { Workbook = "missing.xlsx", Worksheet = "S1", Enabled = true }, folder);
                branch.CreateExcelFileInfo(new AssayExcelFile { Workbook = "b.xlsx", Worksheet = "S1" }, "");

                string key = folder + Path.DirectorySeparatorChar;
                Assert.Equal(new Dictionary<string, int> { { key + "a.xlsx[S1]", 0 }, { key + "a.xlsx[S2]", 1 }, { key + "missing.xlsx[S1]", 0 } }, branch.PIMSTableExcelSheets);
                Assert.Equal(new[] { written, written, DateTime.MinValue }, branch.PIMSTableExcelTime.Values);

                branch.CreateExcelFileInfo(new AssayExcelFile { Workbook = "a.xlsx", Worksheet = "S1", Enabled = false }, folder);
                Assert.Equal(1, branch.PIMSTableExcelSheets[key + "a.xlsx[S1]"]);
            }
            finally
            {
                Directory.Delete(folder, true);
                File.Delete(string.Format(@"{0}\{1}", folder, "a.xlsx"));
            }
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
}
