using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using PSCAssayContract;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>PSC data as PIMS sends it.</summary>
    internal static class Pims
    {
        public static Property P(string name, double value) => new Property { Name = name, Value = value };

        public static Cut Cut(string name, params Property[] properties) => new Cut { Name = name, Properties = properties.ToList() };

        public static Crude Crude(string name, params Cut[] cuts) => new Crude { Name = name, Cuts = cuts.ToList() };

        public static Mode Mode(string name, params Crude[] crudes) => new Mode { Name = name, Crudes = crudes.ToList() };
    }

    [Collection("PIMS proxy")]
    public class PimsRecutTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public PimsRecutTests()
        {
            PimsHost.ResetProxy();
        }

        public void Dispose()
        {
            PimsHost.ResetProxy();
            Directory.Delete(_folder, true);
        }

        private static string Bp(double value) => value.ToString("#0.0000");

        /// <summary>
        /// The host's container with the sample library loaded, crudes ARL and BRT copied into the case, and branch
        /// BR1 cutting them by sharp separation as the sample model does: LN1 (to 356 °F, 180 °C), DS1 (356-662 °F,
        /// 180-350 °C) and RS1 (above 662 °F), with VBAL, WBAL and SUL mapped and checked for every cut except SUL of LN1.
        /// </summary>
        private (IUnityContainer, IValvariaCase) SampleBranch()
        {
            IUnityContainer container = HostStart.CreateContainer(_folder);
            // As the module registers it.
            container.RegisterType<IValvariaServicer, VALVARIAServicer>("VALVARIAServicer", new ContainerControlledLifetimeManager());
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "SampleData")))
            {
                root = Path.GetDirectoryName(root);
            }
            var libraries = (InMemoryAssayLibraryManager)container.Resolve<IValvariaAssayLibraryManager>();
            libraries.LoadBuiltInLibrary(Path.Combine(root, "stubs", "SampleData", "Libraries", "SampleCrudes.xml"));
            IValvariaCase valvariaCase = container.Resolve<IValvariaDocument>().GetCurrentCase();
            IValvariaCutCrudes branch = valvariaCase.PIMSTables.CreatePIMSTableAssay("BR1").CutCrudes;
            branch.IsSharpSep = true;
            foreach (string crude in new[] { "ARL", "BRT" })
            {
                libraries.GetBuiltInLibraryByName("SampleCrudes").CopyAssayToCase(crude, valvariaCase, crude);
                IValvariaCutCrudesSetUp setup = branch.CreateSetup(crude);
                setup.PIMSCrudeName = crude;
                setup.Action = (int)BelneLia.TorroRex.Infrastructure.Interopt.AFAMPIMSHostWrapper.PimsAssayAction.Update;
            }
            // In the units the PIMS property map gives them: the balances as fractions.
            foreach (var (code, property, unit) in new[] { ("VBAL", "CutYieldByVol", "fract."), ("WBAL", "CutYieldByWt", "fract."), ("SUL", "SulfurByWt", "%") })
            {
                IValvariaPropertyInstance instance = valvariaCase.CreatePropertyInstance(property);
                instance.UnitValue = instance.UnitDimension.FindValue(unit);
                valvariaCase.PIMSTables.CreatePropertyInfo(code, valvariaCase).AssayManagerPropInstance = instance;
            }
            foreach (var (cut, ivt, fvt) in new[] { ("LN1", VALVARIAPreDefineValue.IBP, 356.0), ("DS1", 356.0, 662.0), ("RS1", 662.0, VALVARIAPreDefineValue.FBP) })
            {
                IValvariaCutCrudesCutInfo info = branch.CreateCutInfo(cut);
                (info.NewIBP, info.NewFBP, info.TemperatureUnit) = (ivt, fvt, "F");
                foreach (string code in new[] { "VBAL", "WBAL", "SUL" })
                {
                    branch.CreatePropertyCutTableInfo(cut, code).IsChecked = cut != "LN1" || code != "SUL";
                }
            }
            return (container, valvariaCase);
        }

        /// <summary>
        /// Job 14, recut a branch: the recut screen's preview view model has a WPF field, and its update service
        /// reads that view model, so the test recuts the branch as the host does, through the servicer's Recut,
        /// and reads the branch's result list (what the preview shows) through GetRecutResult.
        /// </summary>
        [Fact]
        public void ABranchIsRecutFromTheTbpAndCutDataOfItsCrudes()
        {
            var (container, valvariaCase) = SampleBranch();
            IValvariaServicer servicer = container.Resolve<IValvariaServicer>("VALVARIAServicer");

            servicer.RunCommand(PimsModule.Command("Recut", valvariaCase, "BR1"));
            VALVARIAServicerCommand command = PimsModule.Command("GetRecutResult", valvariaCase, "BR1");
            servicer.RunCommand(command);

            var results = (VALVARIARecuttingResultList)command.Output.Parameters.Single();
            double? Value(string property, string cut, string crude) =>
                results.Results.Single(r => r.PropertyCode == property && r.CutCode == cut).CrudeValues.Single(v => v.CrudeCode == crude).Value;
            // Volume fractions are the TBP's cumulative volume at the cut points (ARL: 24 % at 180 °C, 55 % at 350 °C).
            Assert.Equal(new[] { 0.24, 0.31, 0.45 }, new[] { "LN1", "DS1", "RS1" }.Select(cut => Math.Round(Value("VBAL", cut, "ARL").Value, 6)));
            Assert.Equal(new[] { 0.29, 0.33, 0.38 }, new[] { "LN1", "DS1", "RS1" }.Select(cut => Math.Round(Value("VBAL", cut, "BRT").Value, 6)));
            foreach (string crude in new[] { "ARL", "BRT" })
            {
                // The mass fractions share out the whole crude too, the light cut less by mass than by volume.
                Assert.Equal(1, new[] { "LN1", "DS1", "RS1" }.Sum(cut => Value("WBAL", cut, crude).Value), 6);
                Assert.True(Value("WBAL", "LN1", crude) < Value("VBAL", "LN1", crude));
                Assert.True(Value("SUL", "DS1", crude) < Value("SUL", "RS1", crude));
            }
            // Sulfur of each cut comes from the crude's own cut data; the unchecked cell has no result.
            Assert.True(Value("SUL", "DS1", "ARL") > 0.25 && Value("SUL", "DS1", "ARL") < 1.3);
            Assert.True(Value("SUL", "RS1", "ARL") > 4 * Value("SUL", "RS1", "BRT"));
            Assert.DoesNotContain(results.Results, r => r.PropertyCode == "SUL" && r.CutCode == "LN1");
        }

        /// <summary>
        /// Job 15, update assays to PIMS: the update service's work-thread step waits in a WinForms message loop and
        /// the new cut values come from the preview view model (WPF), so the test runs the steps the update service
        /// runs for the assays: the recut view model's SaveAssayX, then the service's UpdateAssays.
        /// </summary>
        [Fact]
        public void TheUpdateWritesEachCrudesGravitiesAndTheBranchsCutPointsBackToPims()
        {
            var (container, valvariaCase) = SampleBranch();
            // The recut view model makes its steps; the preview's has a WPF field, so they stand in as plain view models.
            foreach (string step in new[] { "VALVARIAReCutSetupViewModel", "VALVARIAReCutCutInfoViewModel", "VALVARIAReCutFractionationViewModel", "VALVARIATowerLossCutViewModel", "VALVARIARecutPropertyCutMapViewModel", "VALVARIAReCutPreviewViewModel" })
            {
                container.RegisterType<IValvariaViewModel, VALVARIABasicViewModel>(step);
            }
            // PIMS holds branch BR1 with the crudes' old gravities, the sample model's cuts and a cut the branch no longer has.
            Mode sample = AssayManagerStandIn.Load(Path.Combine(PlotAndDataGatherTests.SampleFolder(), "Pims")).GetAssays().Single();
            Crude Old(string name) => new Crude { Name = name, Properties = new List<Property> { Pims.P("*APICRD", 30), Pims.P("*SPGCRD", 0.9) },
                Cuts = sample.Crudes.Single(c => c.Name == name).Cuts.Append(Pims.Cut("HN1", Pims.P("*IFVT", 300), Pims.P("VBAL", 0.25))).ToList() };
            var planning = new AssayManagerStandIn();
            planning.SetAssays(new Assays { new Mode { Name = "BR1", Crudes = new List<Crude> { Old("ARL"), Old("BRT") } } });
            planning.SetCurrentAssay("BR1");
            planning.UpdateAssays();
            AssayManagerEndpoint.Open("update-test", planning);
            Assert.True(AFAMPIMSServiceProxy.InitializeServiceProxy("update-test"));
            var recut = new VALVARIAReCutViewModel(container, container.Resolve<IEventAggregator>()) { Parent = new VALVARIABasicViewModel { Name = "BR1" } };
            // The branch moves the light naphtha's end from 356 to 400 °F.
            valvariaCase.PIMSTables.GetCutCrudes("BR1").CutInfoList.Single(c => c.PIMSCutCode == "LN1").NewFBP = 400;

            recut.SaveAssayX();
            AFAMPIMSServiceProxy.Proxy.UpdateAssays();

            Assert.False(AFAMPIMSServiceProxy.CallBack.isError);
            Assert.True(AFAMPIMSServiceProxy.RefreshData());
            Crude arl = AFAMPIMSServiceProxy.GetModeByBranchName("BR1").Crudes.Single(c => c.Name == "ARL");
            // ARL's 860.93 kg/m3 is a specific gravity of 0.8618 (water 999.016 kg/m3 at 60 °F) and 32.70 °API.
            Assert.Equal(0.8618, arl.Properties.Single(p => p.Name == "*SPGCRD").Value, 4);
            Assert.Equal(32.70, arl.Properties.Single(p => p.Name == "*APICRD").Value, 2);
            // The cuts are the branch's; the next recut reads LN1's new final cut point, and the model's cut properties
            // as the setup wizard's map-properties step lists them.
            Assert.Equal(new[] { "LN1", "DS1" }, arl.Cuts.Take(2).Select(c => c.Name));
            Assert.DoesNotContain(arl.Cuts, c => c.Name == "HN1");
            var next = new RecutService(container, container.Resolve<IEventAggregator>()) { BindBranchName = "BR1" };
            Assert.Equal(new[] { Bp(400), Bp(662) }, next.GetUICutFromPIMSFile("F").Take(2).Select(c => c.NewFBP));
            Assert.Superset(new HashSet<string> { "VBAL", "SPG", "SUL" }, next.GetUIPropertiesFromPIMS().Select(p => p.Tag).ToHashSet());
        }

        [Fact]
        public void CutsFromPimsAreSortedIntoJoinedRangesWithTheirBalanceCuts()
        {
            var host = new PimsHost(_folder);
            host.Container.RegisterInstance<IValvariaComponentList>(new InMemoryComponentList());
            AFAMPIMSServiceProxy.SetPimsAssays(new Assays
            {
                Pims.Mode("BR1",
                    Pims.Crude("AAA",
                        Pims.Cut("NC4", Pims.P("VBAL", 0.01), Pims.P("IVT", -0.5)),
                        Pims.Cut("HN1", Pims.P("VBAL", 0.2), Pims.P("IVT", 80), Pims.P("FVT", 150)),
                        Pims.Cut("LN1", Pims.P("VBAL", 0.1), Pims.P("*IVT", 30), Pims.P("*FVT", 80)),
                        Pims.Cut("RES", Pims.P("WBAL", 0.5), Pims.P("IVT", 150), Pims.P("FVT", 600)),
                        Pims.Cut("D1", Pims.P("DBAL", 0.05), Pims.P("IVT", 80), Pims.P("FVT", 110)),
                        Pims.Cut("D2", Pims.P("DBAL", 0.15), Pims.P("IVT", 110), Pims.P("FVT", 150)),
                        Pims.Cut("GAS", Pims.P("VBAL", 0.01)),
                        Pims.Cut("XX", Pims.P("ISPG", 0.9), Pims.P("IVT", 10))),
                    Pims.Crude("BBB", Pims.Cut("LN1", Pims.P("VBAL", 0.1), Pims.P("IVT", 35), Pims.P("FVT", 85)))),
                Pims.Mode("BR2", Pims.Crude("CCC", Pims.Cut("X1", Pims.P("VBAL", 1), Pims.P("IVT", 20), Pims.P("FVT", 40))))
            });
            var service = new RecutService(host.Container, host.Events) { BindBranchName = "BR1" };

            List<AFAMUICut> cuts = service.GetUICutFromPIMSFile("C");

            // PIMS order is kept; balance cuts go under the wide cut that holds them, and a cut
            // without cut points comes last, left out.
            Assert.Equal(new[] { "HN1", "LN1", "RES", "GAS" }, cuts.Select(c => c.Tag));
            AFAMUICut hn1 = cuts[0], ln1 = cuts[1], res = cuts[2], gas = cuts[3];
            Assert.Equal((Bp(-0.5), Bp(80)), (ln1.NewIBP, ln1.NewFBP));
            Assert.Equal((Bp(80), Bp(150)), (hn1.NewIBP, hn1.NewFBP));
            Assert.Equal((Bp(150), "FBP"), (res.NewIBP, res.NewFBP));
            Assert.True(res.IsLastCut);
            Assert.False(gas.IsInculded);
            Assert.True(new[] { hn1, ln1, res }.All(c => c.IsInculded && c.IsFromPIMS));
            Assert.Equal(new[] { "D1", "D2" }, hn1.DBALCuts.Select(c => c.Tag));
            Assert.Equal(new[] { (Bp(80), Bp(110)), (Bp(110), Bp(150)) }, hn1.DBALCuts.Select(c => (c.NewIBP, c.NewFBP)));
            Assert.All(hn1.DBALCuts, c => Assert.Same(hn1, c.DeferredCut));
            // The gravity of XX has no description, so it is listed as SPG, not SPGA.
            host.Container.RegisterInstance<IValvariaPropertyList>(new InMemoryPropertyList(InMemoryUnitTable.CreateSI(new Dictionary<string, string>())));
            Assert.Contains(service.GetUIPropertiesFromPIMS(), p => p.Tag == "SPG");
        }

        [Fact]
        public void MappedCutsTakeTheBalanceCutsInsideTheirRangeAndLeaveTheLossCutOut()
        {
            AFAMUICut Cut(string tag, string ibp, string fbp, bool dbal = false) =>
                new AFAMUICut { Tag = tag, OldIBP = ibp, NewIBP = ibp, OldFBP = fbp, NewFBP = fbp, IsDBALCut = dbal };
            var wide = Cut("HN1", "80", "150");
            var cuts = new List<AFAMUICut>
            {
                Cut("RES", "150", "600"), wide, Cut("LN1", "30", "80"),
                Cut("D2", "110", "150", true), Cut("D1", "80", "110", true), Cut("D9", "140", "200", true), Cut("LOSS", "30", "600")
            };

            List<AFAMUICut> sorted = ReCutUtilities.SortedCutsWithCutMappingInput(cuts, string.Empty, new MappingCut { Tag = "LOSS" });

            Assert.Equal(new[] { "LN1", "HN1", "RES", "D9" }, sorted.Select(c => c.Tag));
            Assert.Equal(new[] { "D1", "D2" }, wide.DBALCuts.Select(c => c.Tag));
            Assert.Null(ReCutUtilities.SortedCutsWithCutMappingInput(new List<AFAMUICut> { Cut("LOSS", "30", "600") }, string.Empty, new MappingCut { Tag = "LOSS" }));
        }

        [Fact]
        public void PimsAndEngineTagsConvertBothWays()
        {
            Assert.Equal("API", ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag("IAPI"));
            Assert.Equal("IBP", ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag("IBP"));
            Assert.Equal("VBAL", ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag("VBAL"));
            Assert.Equal("IAPI", ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag("API"));
            Assert.Equal(new[] { "WBAL", "VBAL", "DBAL" }, new[] { "WBAL", "VBAL", "DBAL" }.Select(ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag));
            Assert.Null(ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(null));
            Assert.Equal("SPG", ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag("SPG")));
        }

        [Fact]
        public void PimsNumbersAndBoilingPointsAreRead()
        {
            Assert.Equal(12.5, ReCutUtilities.ParseDoubleFromString(12.5.ToString()));
            Assert.True(double.IsNaN(ReCutUtilities.ParseDoubleFromString("FBP")));
            Assert.True(double.IsNaN(ReCutUtilities.ParseDoubleFromString(null)));
            Assert.Equal(1e30, ReCutUtilities.BlockMinus32766(-32766));
            Assert.Equal(-32765, ReCutUtilities.BlockMinus32766(-32765));
            Assert.Equal(VALVARIAPreDefineValue.PC, PimsRecutHelper.ParseBoilingPoint("PC"));
            Assert.Equal(350.0, PimsRecutHelper.ParseBoilingPoint(350.0));
            Assert.True(double.IsNaN(PimsRecutHelper.ParseBoilingPoint(350)));
        }

        [Fact]
        public void LossCutsAreFoundByCodeAndTheirFractionsChecked()
        {
            var cutCrudes = new InMemoryCutCrudes();
            cutCrudes.CreateCutInfo("LN1");
            cutCrudes.CreateCutInfo("LOSS").IsLossStream = true;
            Assert.True(PimsRecutHelper.IsLossCut("LOSS", cutCrudes));
            Assert.False(PimsRecutHelper.IsLossCut("LN1", cutCrudes));
            Assert.False(PimsRecutHelper.IsLossCut("NONE", cutCrudes));

            Assert.True(new VALVARIALossFractionValidation(0.01.ToString()).Validate().IsValid);
            Assert.True(new VALVARIALossFractionValidation(0.0).Validate().IsValid);
            Assert.True(new VALVARIALossFractionValidation(0.02 + VALVARIAPreDefineValue.TOL / 2).Validate().IsValid);
            var tooLarge = new VALVARIALossFractionValidation(0.03).Validate();
            Assert.False(tooLarge.IsValid);
            Assert.Contains("less than 0.02", tooLarge.InvalidMessage);
            Assert.Contains("positive", new VALVARIALossFractionValidation(-0.01).Validate().InvalidMessage);
            Assert.Contains("(abc)", new VALVARIALossFractionValidation("abc").Validate().InvalidMessage);
            Assert.False(new VALVARIALossFractionValidation(1).Validate().IsValid);
            Assert.False(new VALVARIALossFractionValidation(null).Validate().IsValid);
        }

        private static List<IValvariaCutCrudesCutInfo> CutInfos(params (string code, double ivt, double fvt)[] cuts)
        {
            var cutCrudes = new InMemoryCutCrudes();
            foreach (var (code, ivt, fvt) in cuts)
            {
                IValvariaCutCrudesCutInfo info = cutCrudes.CreateCutInfo(code);
                info.NewIBP = ivt;
                info.NewFBP = fvt;
            }
            return cutCrudes.CutInfoList;
        }

        private static IValvariaCutCrudesTower Tower(IValvariaCutCrudesTowerList towers, string name, params (string cut, VALVARIACutCrudesTowerCutType type)[] cuts)
        {
            IValvariaCutCrudesTower tower = towers.Create(name);
            foreach (var (cut, type) in cuts)
            {
                tower.CutList.Create(cut).Type = type;
            }
            return tower;
        }

        [Fact]
        public void TowerFeedsAndProductsMustJoinAndSpanTheFeeds()
        {
            const VALVARIACutCrudesTowerCutType Feed = VALVARIACutCrudesTowerCutType.Feed, Product = VALVARIACutCrudesTowerCutType.Product, Swing = VALVARIACutCrudesTowerCutType.Swing;
            var infos = CutInfos(("LN", VALVARIAPreDefineValue.IBP, 80), ("HN", 80, 150), ("KE", 150, 250), ("RES", 250, VALVARIAPreDefineValue.FBP),
                ("F1", 80, 150), ("F2", 150, 250), ("GAP", 260, 300), ("SW", 140, 160), ("C4", VALVARIAPreDefineValue.PC, 0));
            infos.Single(i => i.PIMSCutCode == "C4").IsPureComponent = true;
            var towers = new InMemoryCutCrudesTowerList();

            var whole = Tower(towers, "T1", ("F1", Feed), ("F2", Feed), ("LN", Product), ("HN", Product), ("KE", Product), ("RES", Product));
            Assert.True(whole.IsFeeOrProductTempContiguous(Feed, infos));
            Assert.True(whole.IsProductAndSwingTempContiguous(Product, infos));
            Assert.True(whole.ProductTempsSpanIvt2Fvt(infos));

            var holed = Tower(towers, "T2", ("F1", Feed), ("GAP", Feed), ("HN", Product), ("KE", Product));
            Assert.False(holed.IsFeeOrProductTempContiguous(Feed, infos));
            Assert.True(holed.IsProductAndSwingTempContiguous(Product, infos));
            Assert.False(holed.ProductTempsSpanIvt2Fvt(infos));
            Assert.False(holed.ProductTempSpanFeedTemp(infos));

            Assert.True(Tower(towers, "T3", ("F1", Feed), ("F2", Feed), ("HN", Product), ("KE", Product)).ProductTempSpanFeedTemp(infos));
            Assert.False(Tower(towers, "T4", ("F1", Feed)).ProductTempSpanFeedTemp(infos));
            // A pure component product stands for the start of the range.
            Assert.True(Tower(towers, "T5", ("C4", Product), ("HN", Product), ("KE", Product), ("RES", Product)).ProductTempsSpanIvt2Fvt(infos));
            // Products with a hole, and a swing cut overlapping the products.
            Assert.False(Tower(towers, "T6", ("LN", Product), ("KE", Product), ("RES", Product)).IsProductAndSwingTempContiguous(Product, infos));
            Assert.False(Tower(towers, "T7", ("LN", Product), ("HN", Product), ("SW", Swing), ("KE", Product)).IsProductAndSwingTempContiguous(Product, infos));
        }

        [Fact]
        public void CutsAreCheckedAcrossTheTowers()
        {
            const VALVARIACutCrudesTowerCutType Feed = VALVARIACutCrudesTowerCutType.Feed, Product = VALVARIACutCrudesTowerCutType.Product,
                Ignored = VALVARIACutCrudesTowerCutType.Ignored, Empty = VALVARIACutCrudesTowerCutType.Empty;
            var infos = CutInfos(("LN", 30, 80), ("HN", 80, 150), ("KE", 150, 250), ("OFF", 0, 30));
            IValvariaCutCrudesCutInfo ln = infos[0], hn = infos[1], ke = infos[2], off = infos[3];
            var towers = new InMemoryCutCrudesTowerList();
            var t1 = Tower(towers, "T1", ("LN", Product), ("HN", Product), ("KE", Ignored), ("OFF", Empty));
            var t2 = Tower(towers, "T2", ("LN", Empty), ("HN", Product), ("KE", Feed), ("OFF", Empty));

            Assert.True(ln.ProductNotBelongToMultiTowers(towers));
            Assert.False(hn.ProductNotBelongToMultiTowers(towers));
            Assert.True(off.IsCutEmptyInTowers(towers));
            Assert.False(ln.IsCutEmptyInTowers(towers));
            Assert.False(ke.IgnoredCutNotBelongToFeedOfOtherTowers(towers));
            Assert.True(ke.IgnoredCutNotBelongToProductOfOtherTowers(towers));
            Assert.True(ke.IgnoredCutNotBelongToMultiTowers(towers));
            t2.CutList.Find("KE").Type = Ignored;
            Assert.False(ke.IgnoredCutNotBelongToMultiTowers(towers));

            // IsTowerEmpty is true when the tower holds a cut that is not empty.
            Assert.True(t1.IsTowerEmpty());
            Assert.False(Tower(towers, "T3", ("LN", Empty)).IsTowerEmpty());
            Assert.True(Tower(towers, "T4", ("LN", Ignored), ("HN", Empty)).IsOnlyIngoredCutInTower());
            Assert.False(t1.IsOnlyIngoredCutInTower());
            Assert.True(t1.CutExists("KE"));
            Assert.False(t1.CutExists("XX"));
            Assert.False(t1.CutExists(null));
        }

        [Fact]
        public void OldValuesComeFromPimsAndALossCutGivesItsLossFractionForTheBalances()
        {
            var units = InMemoryUnitTable.CreateSI(new Dictionary<string, string> { { "Temperature", "K" } });
            var catalogue = new InMemoryPropertyList(units);
            catalogue.Add(new InMemoryProperty("Volume yield"));
            var valvariaCase = new InMemoryCase(catalogue, units.UnitSets.First());
            IValvariaAssay assay = valvariaCase.CreateAssay("Crude A");
            valvariaCase.PIMSTables.CreatePropertyInfo("VBAL", valvariaCase).AssayManagerPropInstance = valvariaCase.CreatePropertyInstance("Volume yield");
            var cutCrudes = new InMemoryCutCrudes();
            IValvariaCutCrudesCutInfo loss = cutCrudes.CreateCutInfo("LOSS");
            loss.IsLossStream = true;
            loss.LossFraction = 0.004;
            cutCrudes.CreatePropertyCutTableInfo("LN1", "SPG").IsChecked = true;
            var mode = Pims.Mode("BR1", Pims.Crude("AAA", Pims.Cut("LN1", Pims.P("ISPG", 0.72), Pims.P("VBAL", 0.1)), new Cut { Name = "HN1" }));
            var getter = new VALVARIAReCutPropertyValueGetter(new UnityContainer(), valvariaCase, cutCrudes);

            Assert.Equal(0.72, getter.GetCutPropertyValue(mode, "AAA", "LN1", "SPG"));
            Assert.Equal(0.1, getter.GetCutPropertyValue(mode, "AAA", "LN1", "VBAL"));
            Assert.Null(getter.GetCutPropertyValue(mode, "AAA", "LN1", "SUL"));
            Assert.Null(getter.GetCutPropertyValue(mode, "BBB", "LN1", "SPG"));
            // A cut that PIMS sends with no property list has no values either.
            Assert.Null(getter.GetCutPropertyValue(mode, "AAA", "HN1", "SPG"));
            Assert.Equal(0.004, getter.GetCutPropertyValue(assay, "LOSS", "VBAL"));
            Assert.Null(getter.GetCutPropertyValue(assay, "LOSS", "SPG"));
            Assert.True(getter.IsCutPropertyChecked("LN1", "SPG"));
            Assert.False(getter.IsCutPropertyChecked("LN1", "VBAL"));
            Assert.Equal(new[] { "VBAL" }, getter.MappedPropertyTags);
            Assert.Equal(0.1, getter.GetDiff(10, 11).Value, 12);
            Assert.Null(getter.GetDiff(0, 1));
            Assert.Equal(0, getter.GetDiff(0, 0));
            Assert.Null(getter.GetDiff(null, 1));
        }
    }

    /// <summary>The fractionation step of a branch's recut screen, under the branch's recut view model.</summary>
    [Collection("PIMS proxy")]
    public class PimsFractionationTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Job 16, fractionation editing: the step's grid (its columns) and the loss-cut step's grid name WPF, so
        /// their cell edits can't be made here; the test sets the towers as those edits do and runs the step's check
        /// of the model through the recut view model. Its records are filled as BuildData fills them (not the table),
        /// and a cut's new IVT is edited in its record as the grid writes it; the edit's news to the recut view model
        /// names WPF.
        /// </summary>
        [Fact]
        public void AOneTowerModelIsAcceptedAndItsCutTypesReachTheCalculationButAnIgnoredProductIsRefused()
        {
            const VALVARIACutCrudesTowerCutType Feed = VALVARIACutCrudesTowerCutType.Feed, Product = VALVARIACutCrudesTowerCutType.Product;
            IUnityContainer container = HostStart.CreateContainer(_folder);
            foreach (string step in new[] { "VALVARIAReCutSetupViewModel", "VALVARIAReCutCutInfoViewModel", "VALVARIATowerLossCutViewModel", "VALVARIARecutPropertyCutMapViewModel", "VALVARIAReCutPreviewViewModel" })
            {
                container.RegisterType<IValvariaViewModel, VALVARIABasicViewModel>(step);
            }
            // As the module registers it.
            container.RegisterType<IValvariaViewModel, VALVARIAReCutFractionationViewModel>("VALVARIAReCutFractionationViewModel");
            IValvariaCutCrudes cutCrudes = container.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables.CreatePIMSTableAssay("BR1").CutCrudes;
            foreach (var (code, ivt, fvt) in new[] { ("CRD", VALVARIAPreDefineValue.IBP, VALVARIAPreDefineValue.FBP), ("LN", VALVARIAPreDefineValue.IBP, 80.0), ("HN", 80.0, 180.0), ("RES", 180.0, VALVARIAPreDefineValue.FBP) })
            {
                IValvariaCutCrudesCutInfo info = cutCrudes.CreateCutInfo(code);
                info.NewIBP = ivt;
                info.NewFBP = fvt;
            }
            cutCrudes.CreateCutInfo("LOSS").IsLossStream = true;
            IValvariaCutCrudesTower tower1 = cutCrudes.TowerList.Create("Tower 1");
            foreach (var (code, type) in new[] { ("CRD", Feed), ("LN", Product), ("HN", Product), ("RES", Product) })
            {
                tower1.CutList.Create(code).Type = type;
            }
            // The tower loss-cut step assigns the loss cut to the tower by putting it in its cut list.
            tower1.CutList.Create("LOSS").Type = VALVARIACutCrudesTowerCutType.Empty;
            var recut = new VALVARIAReCutViewModel(container, container.Resolve<IEventAggregator>()) { Parent = new VALVARIABasicViewModel { Name = "BR1" } };
            var fractionation = (VALVARIAReCutFractionationViewModel)recut.GetChildByType("VALVARIAReCutFractionationViewModel");
            bool IsValid()
            {
                var result = new VALVARIACommandGeneralResult();
                fractionation.RunCommand("GetvalidateFractionationModel", result);
                return (bool)result.Result;
            }

            Assert.True(IsValid(), fractionation.ValidationMessage);
            Assert.Equal(new[] { VALVARIACutCrudesTowerCutType.LightInitialPoint, VALVARIACutCrudesTowerCutType.SingularCut, VALVARIACutCrudesTowerCutType.SingularCut, VALVARIACutCrudesTowerCutType.SingularCut },
                new[] { "CRD", "LN", "HN", "RES" }.Select(code => VALVARIAReCutFractionationViewModel.GetCalculationCutType(tower1.CutList.Find(code).Type)));

            cutCrudes.TowerList.Create("Tower 2").CutList.Create("HN").Type = VALVARIACutCrudesTowerCutType.Ignored;
            Assert.False(IsValid());
            Assert.Contains("HN: " + BelneLia.TorroRex.Localization.VALVARIAPimsWrapperResource.TextIgnoredCutIsProductOfOtherTower, fractionation.ValidationMessage);
            Assert.DoesNotContain("LN: ", fractionation.ValidationMessage);

            tower1.CutList.Remove(tower1.CutList.Find("LOSS"));
            Assert.False(IsValid());
            Assert.Contains("LOSS: " + BelneLia.TorroRex.Localization.VALVARIAPimsWrapperResource.TextLossCutNotAssignToTower, fractionation.ValidationMessage);

            // A cut's fractionation entry takes its new IVT as effective cut point, and an edit of the new IVT moves it.
            const System.Reflection.BindingFlags NonPublic = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(VALVARIAReCutFractionationViewModel).GetMethod("BuildRecords", NonPublic).Invoke(fractionation, null);
            Assert.Equal(80.0, cutCrudes.CrdFractionationList.Single(f => f.PIMSCutCode == "HN").EffectiveCutPoint);
            var records = (VALVARIADataCollection)typeof(VALVARIAReCutStepViewModel).GetProperty("RawData", NonPublic).GetValue(fractionation);
            // The edit is written, then told to the recut view model, whose handlers name WPF (they fail to load here).
            Assert.Throws<FileNotFoundException>(() => records.DataRecords.Single(r => (string)r[VALVARIAPimsRecutFracModelColIndexes.PimsCutCode] == "HN")[VALVARIAPimsRecutFracModelColIndexes.NewIBP] = "90");
            Assert.Equal(90.0, cutCrudes.CrdFractionationList.Single(f => f.PIMSCutCode == "HN").EffectiveCutPoint);
        }
    }
}
