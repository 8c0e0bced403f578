using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
using PSCAssayContract;
using PSCCase;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>
    /// The spot-crude evaluation's service steps, in the order the setup step runs them on its work
    /// thread (the thread itself, the progress window and the .xls export are WPF).
    /// </summary>
    [Collection("PIMS proxy")]
    public class Part003EvaluationTests : IDisposable
    {
        private readonly AssayManagerStandIn _planning = new AssayManagerStandIn();

        public Part003EvaluationTests()
        {
            PimsHost.ResetProxy();
            AFAMPIMSServiceProxy.InitializeResults();
            _planning.SetAssays(new Assays
            {
                Pims.Mode("BR1",
                    Pims.Crude("AAA", Pims.Cut("LN1", Pims.P("VBAL", 0.3)), Pims.Cut("RES", Pims.P("VBAL", 0.7))),
                    Pims.Crude("BBB", Pims.Cut("LN1", Pims.P("VBAL", 0.2)), Pims.Cut("RES", Pims.P("VBAL", 0.6))))
            });
            _planning.SetDistUnits(new DistillationUnits { Pims.Mode("CD1", Pims.Crude("AAA")), Pims.Mode("CD2", Pims.Crude("BBB")) });
            _planning.SetSupplies(new Supplies { new Supply { Crudes = new List<Crude> { Slate("AAA", 100, 70), Slate("BBB", 50, 60) } } });
            _planning.SetCases(new Cases { new Case { Id = "BASE", Name = "Base case" }, new Case { Id = "HIGH", Name = "High demand" } });
            _planning.SetPeriods(new Periods { new Period { Name = "P1" }, new Period { Name = "P2" } });
            _planning.SetUnits(new Units { Quantity = "kbbl/day", Currency = "$/bbl" });
            _planning.SetCurrentAssay("BR1");
            _planning.UpdateAssays();
            AssayManagerEndpoint.Open("evaluation-test", _planning);
            AFAMPIMSServiceProxy.InitializeServiceProxy("evaluation-test");
        }

        public void Dispose()
        {
            PimsHost.ResetProxy();
            AFAMPIMSServiceProxy.InitializeResults();
        }

        private static Crude Slate(string name, double quantity, double price, string description = null) =>
            new Crude { Name = name, Description = description, Cost = new PSCAssayContract.DataValue { Fix = quantity, Value = price } };

        /// <summary>The found assay as a crude of the branch (with its cut yields) and of each chosen crude unit (EST = 1).</summary>
        private static void AddFoundCrude(ref Assays assays, ref DistillationUnits units, string branch, string crudeUnits)
        {
            var crude = new VALVARIACrude { Name = "SPT", Description = "Spot crude", Cuts = new VALVARIACuts<VALVARIACut>() };
            foreach (var (cut, yield) in new[] { ("LN1", 0.35), ("RES", 0.65) })
            {
                crude.Cuts.Add(new VALVARIACut { Name = cut, Properties = new VALVARIAProperties<VALVARIAProperty> { new VALVARIAProperty { Name = "VBAL", Value = yield } } });
            }
            AFAMPIMSXmlStructure structure = VALVARIAPimsHostWrapperUtility.GetValvariaStructureFromPscAssays(assays);
            structure.Modes.RemoveAll(m => m.Name != branch);
            structure.Modes.Single().Crudes.Add(crude);
            assays = VALVARIAPimsHostWrapperUtility.GetPscAssaysFromValvariaStructure(structure);

            var estimated = new VALVARIACrude { Name = "SPT", Description = "Spot crude", Properties = new VALVARIAProperties<VALVARIAProperty> { new VALVARIAProperty { Name = "EST", Value = 1.0 } } };
            VALVARIACrdDistlXmlStructure distillation = VALVARIAPimsHostWrapperUtility.GetCrdDistlStructureFromPscDistillation(units);
            foreach (string unit in crudeUnits.Split(';'))
            {
                distillation.Modes.Single(m => m.Name == unit).Crudes.Add(estimated);
            }
            units = VALVARIAPimsHostWrapperUtility.GetPscDistillationsFromValvariaCrdDistlStructure(distillation);
        }

        [Fact]
        public void TheSpotCrudeIsEvaluatedAgainstTheReferenceCaseAndItsResultsAreRead()
        {
            Assays assays = null;
            DistillationUnits units = null;
            Supplies supplies = null;
            Cases cases = null;
            Periods periods = null;
            Units quantityUnits = null;
            string caseNumber = null, refMargin = null, evaMargin = null, breakeven = null, tradePotential = null;
            Assert.False(AFAMPIMSServiceProxy.getEconomicSummaryData("BASE", "P1", ref caseNumber, ref refMargin, ref evaMargin, ref breakeven, ref tradePotential));

            AFAMPIMSServiceProxy.GetContractData(ref assays, ref units, ref supplies, ref cases, ref periods, ref quantityUnits);
            AddFoundCrude(ref assays, ref units, "BR1", "CD1;CD2");
            supplies = new Supplies { new Supply { Crudes = new List<Crude> { Slate("SPT", 20, 65, "Spot crude") } } };
            cases = new Cases { cases.Single(c => c.Id + " - " + c.Name == "BASE - Base case") };
            periods = new Periods { periods.Single(p => p.Name == "P1") };
            AFAMPIMSServiceProxy.SetContractData(assays, units, supplies, cases, periods);
            AFAMPIMSServiceProxy.Proxy.SetCurrentAssay("BR1");
            AFAMPIMSServiceProxy.Proxy.EvaluateCrude();

            Assert.True(AFAMPIMSServiceProxy.CallBack.isReadySpotCrude);
            Assert.False(AFAMPIMSServiceProxy.CallBack.isError || AFAMPIMSServiceProxy.CallBack.isErrorDB || AFAMPIMSServiceProxy.CallBack.isErrorSolve);
            Assert.Equal("kbbl/day", quantityUnits.Quantity);
            Crude sent = _planning.GetAssays().Single().Crudes.Single(c => c.Name == "SPT");
            Assert.Equal(new[] { 0.35, 0.65 }, sent.Cuts.Select(c => c.Properties.Single(p => p.Name == "VBAL").Value));
            Assert.All(_planning.GetDistUnits(), unit => Assert.Equal(1.0, unit.Crudes.Single(c => c.Name == "SPT").Properties.Single(p => p.Name == "EST").Value));

            AFAMPIMSServiceProxy.InitializeResults();
            EvaluationResult result = _planning.GetEvaluationResult();
            Assert.True(AFAMPIMSServiceProxy.getEconomicSummaryData("BASE", "P1", ref caseNumber, ref refMargin, ref evaMargin, ref breakeven, ref tradePotential));
            Assert.Equal(result.CaseNumber, caseNumber);
            Assert.Equal(new[] { result.RefGrossMargin, result.EvaGrossMargin, result.BreakevenPrice, result.TradePotential },
                new[] { refMargin, evaMargin, breakeven, tradePotential }.Select(t => double.Parse(t, CultureInfo.CurrentCulture)));
            Assert.False(AFAMPIMSServiceProxy.getEconomicSummaryData("HIGH", "P1", ref caseNumber, ref refMargin, ref evaMargin, ref breakeven, ref tradePotential));
            Assert.False(AFAMPIMSServiceProxy.getEconomicSummaryData("BASE", "P2", ref caseNumber, ref refMargin, ref evaMargin, ref breakeven, ref tradePotential));

            Dictionary<string, double> refBounds = null, refMarginals = null, evaBounds = null, evaMarginals = null, refActivity = null, evaActivity = null;
            Dictionary<string, string> descriptions = null;
            Assert.False(AFAMPIMSServiceProxy.getKPIData("BASE", "P1", "another run", ref refBounds, ref refMarginals, ref evaBounds, ref evaMarginals, ref descriptions));
            Assert.True(AFAMPIMSServiceProxy.getKPIData("BASE", "P1", caseNumber, ref refBounds, ref refMarginals, ref evaBounds, ref evaMarginals, ref descriptions));
            Assert.Equal(new[] { "AAA", "BBB" }, refBounds.Keys.OrderBy(k => k));
            Assert.Equal(new[] { "AAA", "BBB", "SPT" }, evaBounds.Keys.OrderBy(k => k));
            Assert.Equal("Spot crude", descriptions["SPT"]);
            Assert.True(AFAMPIMSServiceProxy.getPieChartDataSource("BASE", "P1", caseNumber, ref refActivity, ref evaActivity));
            Assert.Equal(result.EvaCaseCrudeActivity, evaActivity);
        }

        [Fact]
        public void AnEvaluationWithoutSpotCrudeOrSlateEndsInAnError()
        {
            AFAMPIMSServiceProxy.Proxy.SetSupplies(new Supplies { new Supply { Crudes = new List<Crude>() } });
            AFAMPIMSServiceProxy.Proxy.EvaluateCrude();
            Assert.True(AFAMPIMSServiceProxy.CallBack.isReadySpotCrude && AFAMPIMSServiceProxy.CallBack.isError);
            AFAMPIMSServiceProxy.InitializeResults();
            string caseNumber = null, refMargin = null, evaMargin = null, breakeven = null, tradePotential = null;
            Assert.False(AFAMPIMSServiceProxy.getEconomicSummaryData("BASE", "P1", ref caseNumber, ref refMargin, ref evaMargin, ref breakeven, ref tradePotential));

            var empty = new AssayManagerStandIn();
            AssayManagerEndpoint.Open("evaluation-test-empty", empty);
            AFAMPIMSServiceProxy.InitializeServiceProxy("evaluation-test-empty");
            AFAMPIMSServiceProxy.Proxy.SetSupplies(new Supplies { new Supply { Crudes = new List<Crude> { Slate("SPT", 20, 65) } } });
            AFAMPIMSServiceProxy.Proxy.EvaluateCrude();
            Assert.True(AFAMPIMSServiceProxy.CallBack.isReadySpotCrude && AFAMPIMSServiceProxy.CallBack.isErrorSolve);
            Assert.False(AFAMPIMSServiceProxy.CallBack.isError);
        }

        [Fact]
        public void KeyConstraintArrowsFollowTheSignOfTheMarginalValue()
        {
            var item = new KeyActiveContraintsItem("CCAPVT2", "Vacuum tower capacity", 100, 2.5, 100, -0.5);
            Assert.Equal((true, false), (item.IsRefUpArrow, item.IsEvaUpArrow));

            var none = new KeyActiveContraintsItem("GUMCON", "Gum content", double.NaN, double.NaN, 3, 0);
            Assert.Null(none.IsRefUpArrow);
            Assert.Null(none.IsEvaUpArrow);
        }
    }
}
