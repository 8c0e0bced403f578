using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using PSCAssayContract;
using PSCCase;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>
    /// Job 19, the spot-crude evaluation. Its setup and results view models, and the evaluation view model they
    /// work under, hold WPF fields, so the test makes the calls their run and results steps make, in their order,
    /// on the sample model after a PIMS start: the contract data from PIMS; the spot crude, made of its assay (WTI
    /// from the sample library) as the run step makes it, each cut of the current branch (the model's, as the
    /// branch's recut lists them) with the assay's value of each mapped property checked for the cut, added to the
    /// branch and to its crude unit, the crude as the one supply, the reference case and the period sent back; the
    /// evaluation; then the result's economic summary, key constraints and crude activities.
    /// </summary>
    [Collection("PIMS proxy")]
    public class PimsEvaluationTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public PimsEvaluationTests()
        {
            PimsHost.ResetProxy();
            AFAMPIMSServiceProxy.InitializeResults();
        }

        public void Dispose()
        {
            PimsHost.ResetProxy();
            AFAMPIMSServiceProxy.InitializeResults();
            VALVARIALibraryConfiguration.Libraries = null;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheSpotCrudeIsEvaluatedWithTheBranchsCutsAgainstTheReferenceCaseAndItsResultsAreRead()
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "SampleData")))
            {
                root = Path.GetDirectoryName(root);
            }
            IUnityContainer container = HostStart.CreateContainer(_folder);
            PimsModule.Register(container);
            HostStart.Start(container, new Type[0], "net.pipe://localhost/" + Guid.NewGuid().ToString("N"), Path.Combine(root, "stubs", "SampleData"));
            var planning = container.Resolve<AssayManagerStandIn>();
            HostStart.StartPims(container);
            IValvariaDocument document = container.Resolve<IValvariaDocument>();
            IValvariaCase valvariaCase = document.GetCurrentCase();
            IValvariaCutCrudes branch = valvariaCase.PIMSTables.CreatePIMSTableAssay("BASE").CutCrudes;
            // The recut screen asks its cut information step whether the cuts it lists are valid.
            PimsModule.Recut(container, "BASE").GetChildByType("VALVARIAReCutCutInfoViewModel").RunCommand("GetIsValidHeartCut", new VALVARIACommandGeneralResult());
            // As the setup wizard's map properties step leaves it: the model's volume yield mapped, checked in every cut.
            IValvariaPropertyInstance yield = valvariaCase.CreatePropertyInstance("CutYieldByVol");
            yield.UnitValue = yield.UnitDimension.FindValue("fract.");
            valvariaCase.PIMSTables.CreatePropertyInfo("VBAL", valvariaCase).AssayManagerPropInstance = yield;
            var getter = new VALVARIAReCutPropertyValueGetter(container, valvariaCase, branch);
            foreach (string cut in getter.NormalCutTags)
            {
                branch.CreatePropertyCutTableInfo(cut, "VBAL").IsChecked = true;
            }
            document.SendLibraryAssaysToCase(new List<string> { "WTI" }, "SampleCrudes");
            IValvariaAssay spot = valvariaCase.FindAssay("WTI");
            Assays assays = null;
            DistillationUnits units = null;
            Supplies supplies = null;
            Cases cases = null;
            Periods periods = null;
            Units quantityUnits = null;

            AFAMPIMSServiceProxy.GetContractData(ref assays, ref units, ref supplies, ref cases, ref periods, ref quantityUnits);
            assays.Single(m => m.Name == "BASE").Crudes.Add(new Crude { Name = "SPT", Cuts = getter.NormalCutTags.Where(branch.PropertyCutTableInfoDic.ContainsKey)
                .Select(cut => Pims.Cut(cut, Pims.P("VBAL", getter.GetCutPropertyValue(spot, cut, "VBAL").Value))).ToList() });
            units.Single(u => u.Name == "CD1").Crudes.Add(new Crude { Name = "SPT", Properties = new List<Property> { Pims.P("EST", 1) } });
            supplies = new Supplies { new Supply { Crudes = new List<Crude> { new Crude { Name = "SPT", Description = "Spot crude", Cost = new PSCAssayContract.DataValue { Fix = 20, Value = 65 } } } } };
            cases = new Cases { cases.Single(c => c.Id == "1") };
            periods = new Periods { periods.Single(p => p.Name == "P1") };
            AFAMPIMSServiceProxy.SetContractData(assays, units, supplies, cases, periods);
            AFAMPIMSServiceProxy.Proxy.SetCurrentAssay("BASE");
            AFAMPIMSServiceProxy.Proxy.EvaluateCrude();

            Assert.True(AFAMPIMSServiceProxy.CallBack.isReadySpotCrude);
            Assert.False(AFAMPIMSServiceProxy.CallBack.isError || AFAMPIMSServiceProxy.CallBack.isErrorDB || AFAMPIMSServiceProxy.CallBack.isErrorSolve);
            // PIMS holds the spot crude's cuts with its assay's yields: WTI's TBP has 34 % at 356 °F and 67 % at 662 °F.
            Crude sent = planning.GetAssays().Single(m => m.Name == "BASE").Crudes.Single(c => c.Name == "SPT");
            Assert.Equal(new[] { "LN1", "DS1", "RS1" }, sent.Cuts.Select(c => c.Name));
            Assert.Equal(new[] { 0.34, 0.33, 0.33 }, sent.Cuts.Select(c => Math.Round(c.Properties.Single(p => p.Name == "VBAL").Value, 6)));
            Assert.Equal(("BBLS", "USD"), (quantityUnits.Quantity, quantityUnits.Currency));
            AFAMPIMSServiceProxy.InitializeResults();
            string caseNumber = null, refMargin = null, evaMargin = null, breakeven = null, tradePotential = null;
            Assert.False(AFAMPIMSServiceProxy.getEconomicSummaryData("1", "P2", ref caseNumber, ref refMargin, ref evaMargin, ref breakeven, ref tradePotential));
            Assert.True(AFAMPIMSServiceProxy.getEconomicSummaryData("1", "P1", ref caseNumber, ref refMargin, ref evaMargin, ref breakeven, ref tradePotential));
            EvaluationResult result = planning.GetEvaluationResult();
            Assert.Equal(result.CaseNumber, caseNumber);
            Assert.Equal(new[] { result.RefGrossMargin, result.EvaGrossMargin, result.BreakevenPrice, result.TradePotential },
                new[] { refMargin, evaMargin, breakeven, tradePotential }.Select(double.Parse));

            Dictionary<string, double> refBounds = null, refMarginals = null, evaBounds = null, evaMarginals = null, refActivity = null, evaActivity = null;
            Dictionary<string, string> descriptions = null;
            Assert.True(AFAMPIMSServiceProxy.getKPIData("1", "P1", caseNumber, ref refBounds, ref refMarginals, ref evaBounds, ref evaMarginals, ref descriptions));
            Assert.Equal(new[] { "ARL", "BRT", "MAY" }, refBounds.Keys.OrderBy(k => k));
            Assert.Equal(20, evaBounds["SPT"]);
            Assert.Equal("Spot crude", descriptions["SPT"]);
            Assert.True(AFAMPIMSServiceProxy.getPieChartDataSource("1", "P1", caseNumber, ref refActivity, ref evaActivity));
            Assert.Equal(new[] { "ARL", "BRT", "MAY" }, refActivity.Keys.OrderBy(k => k));
            Assert.Equal(result.EvaCaseCrudeActivity, evaActivity);
            Assert.Contains("SPT", evaActivity.Keys);
        }
    }
}
