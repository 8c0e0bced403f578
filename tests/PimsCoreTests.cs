/*
 * Sets up the host that the PIMS plug-in resolves its services from, builds PSC contract data, and
 * tests the rules underneath the PIMS jobs. PimsHost registers an in-memory case, options,
 * document, case manager and event aggregator in its own container, then hands that container to
 * PimsModule.Register. The servicer and the fixture data run against that host.
 * AFAMPIMSServiceProxy keeps its state in static members, so every test class that touches it
 * belongs to the "PIMS proxy" xUnit collection, which keeps those classes from running in
 * parallel. Each of them clears the proxy with ResetProxy when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using PSCAssayContract;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>
    /// The host parts the PIMS plug-in resolves (document, options, case manager, event aggregator),
    /// registered the way the host shell does, without the shell's global container; PSC data built
    /// like the PIMS service sends it; and the reset of the static service proxy.
    /// </summary>
    internal sealed class PimsHost
    {
        /// <summary>
        /// Each host has its own container. The container registers itself a few lines below, so
        /// any resolved service that asks for an IUnityContainer gets this one.
        /// </summary>
        public readonly IUnityContainer Container = new UnityContainer();
        public readonly InMemoryCase Case;
        public readonly HostOptions Options;
        public readonly HostDocument Document;
        /// <summary>
        /// A real aggregator, registered as the single IEventAggregator, so a test can subscribe to
        /// the same events that the resolved services publish.
        /// </summary>
        public readonly IEventAggregator Events = new EventAggregator();

        /// <summary>
        /// Order matters: the unit table feeds the property catalogue, and the catalogue feeds both
        /// the case manager and the case. The document needs the container, the case and the
        /// manager. The host instances are registered before PimsModule.Register runs, so the
        /// plug-in types resolve against them.
        /// </summary>
        public PimsHost(string folder)
        {
            // An SI unit table built from an empty dictionary. The case takes its first unit set.
            InMemoryUnitTable units = InMemoryUnitTable.CreateSI(new Dictionary<string, string>());
            var catalogue = new InMemoryPropertyList(units);
            var caseManager = new InMemoryCaseManager(catalogue);
            Case = new InMemoryCase(catalogue, units.UnitSets.First());
            Options = new HostOptions(folder);
            Document = new HostDocument(Container, Case, caseManager);
            Container.RegisterInstance<IUnityContainer>(Container);
            Container.RegisterInstance<IEventAggregator>(Events);
            Container.RegisterInstance<IValvariaOptions>(Options);
            Container.RegisterInstance<IValvariaCaseManager>(caseManager);
            Container.RegisterInstance<IValvariaDocument>(Document);
            PimsModule.Register(Container);
        }

        /// <summary>
        /// References is always an empty list, not null. The optional text goes into StringValue,
        /// as with RES's "n/a", which the round-trip test reads back.
        /// </summary>
        public static Property Prop(string name, double value, string text = null)
        {
            return new Property { Name = name, Value = value, StringValue = text, References = new List<string>() };
        }

        /// <summary>Branch BR1 with both towers and crude ABC (cut LN: IAPI, VBAL; cut RES: WBAL), and branch EMPTY without crudes.</summary>
        public static Assays Assays()
        {
            // Every Cost field has a different number, so a round trip that mixed them up would
            // show: the test expects Min back as 4. LN's IAPI 60 and VBAL 10 and RES's WBAL 40 are
            // the values that the lookup and loss-fraction tests expect.
            var crude = new Crude
            {
                Name = "ABC", Description = "Crude ABC", Basis = BasisType.Volume, Group = 1, Liquid = true,
                Cost = new PSCAssayContract.DataValue { Fix = 1, IPrice = 2, Max = 3, Min = 4, Value = 5 },
                Properties = new List<Property> { Prop("IAPI", 31) },
                Cuts = new List<Cut>
                {
                    new Cut { Name = "LN", Properties = new List<Property> { Prop("IAPI", 60), Prop("VBAL", 10) },
                        Composition = new List<Component> { new Component { Name = "C5", Properties = new List<Property> { Prop("IWT", 2) } } } },
                    new Cut { Name = "RES", Properties = new List<Property> { Prop("WBAL", 40), Prop("IAPI", 12, "n/a") } }
                }
            };
            // EMPTY has no crudes. It is dropped by the XML round trip and gives null from
            // GetProperties.
            return new Assays
            {
                new Mode
                {
                    // The tower mode values 1 and 2 and the STEAM utility of 5 are the fields the
                    // round trip checks on the way back.
                    Name = "BR1", Description = "Branch 1", Source = "PIMS", Updated = new DateTime(2020, 1, 2), References = new List<string> { "r" },
                    Atmospheric = new Tower { Name = "ATMT", ModeValue = 1, Utilities = new List<Property> { Prop("STEAM", 5) } },
                    Vacuum = new Tower { Name = "VACT", ModeValue = 2 },
                    Crudes = new List<Crude> { crude }
                },
                new Mode { Name = "EMPTY", Updated = new DateTime(2020, 1, 2), Atmospheric = new Tower { Name = "ATMT" } }
            };
        }

        /// <summary>
        /// ABC has mass basis, group -1 and two buy properties named by the resource column
        /// headers. XYZ sets no basis and no cost, so it comes back with BasisType.Unknown and a
        /// null Cost. The second supply holds only OTHER.
        /// </summary>
        public static Supplies Supplies()
        {
            return new Supplies
            {
                new Supply
                {
                    Crudes = new List<Crude>
                    {
                        new Crude { Name = "ABC", Description = "Crude ABC", Basis = BasisType.Mass, Group = -1, Liquid = true,
                            Cost = new PSCAssayContract.DataValue { Min = 1, Max = 2, Fix = 3, Value = 4, IPrice = 5 },
                            Properties = new List<Property> { Prop(VALVARIABasicScreensResource.ColumnHeaderBuyWGT, 0.5), Prop(VALVARIABasicScreensResource.ColumnHeaderBuyAPI, 30) } },
                        new Crude { Name = "XYZ", Description = "Crude XYZ", Group = 2 }
                    },
                    NonCrudes = new List<NonCrude> { new NonCrude { Name = "NC1", Basis = BasisType.Volume, Properties = new List<Property> { Prop("P", 1) } } }
                },
                new Supply { Crudes = new List<Crude> { new Crude { Name = "OTHER" } } }
            };
        }

        /// <summary>
        /// Clears every static member of the proxy that these tests set: document, proxy, callback,
        /// wait flag, and the stored assays, supplies, distillation units, Excel files and library
        /// list. Without this, a later test would see an earlier test's data.
        /// </summary>
        public static void ResetProxy()
        {
            AFAMPIMSServiceProxy.Doc = null;
            AFAMPIMSServiceProxy.Proxy = null;
            AFAMPIMSServiceProxy.CallBack = null;
            AFAMPIMSServiceProxy.IsWaitingForPIMSCallback = false;
            AFAMPIMSServiceProxy.SetPimsAssays(null);
            AFAMPIMSServiceProxy.SetSuppies(null);
            AFAMPIMSServiceProxy.SetDistillationUnits(null);
            AFAMPIMSServiceProxy.SetAssayExcelFiles(null);
            AFAMPIMSServiceProxy.SetAssayLibraryInfoList(null);
        }
    }

    /// <summary>
    /// The PIMS wrapper's services as its Module.Initialize registers them. Initialize cannot run here: it names the
    /// navigator view and the screens, WPF types. Left out are the view models whose types name WPF (the
    /// PIMS tables node and its table screens, the recut and its preview).
    /// </summary>
    internal static class PimsModule
    {
        /// <summary>A servicer command with its input parameters, in order.</summary>
        public static VALVARIAServicerCommand Command(string name, params object[] parameters)
        {
            // Parameters are added in the order they are passed, so a caller must list them in the
            // order the command reads them.
            var command = new VALVARIAServicerCommand { Name = name };
            foreach (object parameter in parameters)
            {
                command.Input.AddParameter(parameter);
            }
            return command;
        }

        /// <summary>
        /// Registers under the names the plug-in resolves by. Unnamed registrations cover the
        /// entrance and the template.
        /// </summary>
        public static void Register(IUnityContainer container)
        {
            container.RegisterType<IValvariaPimsEntrance, VALVARIAPimsEntrance>("VALVARIAPimsEntrance");
            container.RegisterType<IValvariaCutCrudesEntrance, VALVARIAPimsCutCrudesEntrance>("VALVARIAPimsCutCrudesEntrance");
            container.RegisterType<IValvariaEvaluationEntrance, VALVARIAEvaluationEntrance>();
            container.RegisterType<IValvariaTemplate, VALVARIATemplate>();
            container.RegisterType<IValvariaViewModel, VALVARIAPimsAssayBranchesViewModel>("VALVARIAPimsAssayBranchesViewModel");
            container.RegisterType<IValvariaViewModel, VALVARIAPimsAssayBranchViewModel>("VALVARIAPimsAssayBranchViewModel");
            container.RegisterType<IValvariaViewModel, VALVARIAPimsAssayBranchExcelViewModel>("VALVARIAPimsAssayBranchExcelViewModel");
            // The plug-in, the servicer and the PIMS servicer use
            // ContainerControlledLifetimeManager, so each name resolves to one instance per
            // container. The reset test relies on this when it resolves the PIMS servicer again to
            // read IsDataRetrieved.
            container.RegisterType<IValvariaPlugIn, VALVARIAPimsIntegrator>("VALVARIAPimsIntegrator", new ContainerControlledLifetimeManager());
            container.RegisterType<IValvariaServicer, VALVARIAServicer>("VALVARIAServicer", new ContainerControlledLifetimeManager());
            container.RegisterType<IValvariaPimsServicer, VALVARIAPimsServicer>("VALVARIAPimsServicer", new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// A branch's recut view model, as the PIMS tables node makes it under the branch's node. Its steps but the cut
        /// information stand in as plain view models (the preview's has a WPF field). The reader of the mapping file beside
        /// the model names a WPF message box, so the recut starts with an empty mapping, as when there is no file.
        /// </summary>
        public static VALVARIAReCutViewModel Recut(IUnityContainer container, string branchName)
        {
            // The cut information step is registered as its own type, because the evaluation test
            // runs GetIsValidHeartCut on it through GetChildByType.
            container.RegisterType<IValvariaViewModel, VALVARIAReCutCutInfoViewModel>("VALVARIAReCutCutInfoViewModel");
            foreach (string step in new[] { "VALVARIAReCutSetupViewModel", "VALVARIAReCutFractionationViewModel", "VALVARIATowerLossCutViewModel", "VALVARIARecutPropertyCutMapViewModel", "VALVARIAReCutPreviewViewModel" })
            {
                // Each remaining step name maps to a plain VALVARIABasicViewModel, so that
                // resolving the recut's children by name still succeeds.
                container.RegisterType<IValvariaViewModel, VALVARIABasicViewModel>(step);
            }
            // The branch reaches the recut only through the Name of its parent.
            var recut = new VALVARIAReCutViewModel(container, container.Resolve<IEventAggregator>()) { Parent = new VALVARIABasicViewModel { Name = branchName } };
            // An empty mapping is assigned directly, so no mapping file is read.
            recut.RecutService.RecutMapping = new VALVARIARecutMapping();
            return recut;
        }
    }

    /// <summary>The rules under the PIMS jobs: the service callback, the servicer's reset, the XML mirrors and PSC extensions.</summary>
    [Collection("PIMS proxy")]
    public class PimsCoreTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own temporary
        /// folder. Dispose deletes it recursively.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // The static proxy is reset before the folder is deleted, so no later test sees this
            // test's document or callback.
            PimsHost.ResetProxy();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CallbackSetsOnlyTheFlagsOfTheLastMessageAndEndsTheWait()
        {
            // Maps each message to the exact set of bool fields that must be true after Send. The
            // lower-case key expects none, so matching is case-sensitive, yet it still ends the
            // wait.
            var expected = new Dictionary<string, string[]>
            {
                ["UpdateAssaysComplete"] = new[] { "isReadyAssayManager" },
                ["UpdateAssaysError"] = new[] { "isReadyAssayManager", "isError" },
                ["CrudeEvaluationComplete"] = new[] { "isReadySpotCrude" },
                ["CrudeEvaluationError"] = new[] { "isReadySpotCrude", "isError" },
                ["CrudeEvaluationErrorDB"] = new[] { "isReadySpotCrude", "isErrorDB" },
                ["CrudeEvaluationErrorSolve"] = new[] { "isReadySpotCrude", "isErrorSolve" },
                ["UpdateAssayExcelFilesComplete"] = new[] { "isReadySetAssayExcelFiles", "isUpdateAssayExcelFilesComplete" },
                ["UpdateAssayExcelFilesError"] = new[] { "isReadySetAssayExcelFiles", "isUpdateAssayExcelFilesError" },
                ["RefreshDataComplete"] = new[] { "isReadyRefreshData", "isRefreshDataComplete" },
                ["RefreshDataError"] = new[] { "isReadyRefreshData", "isRefreshDataError" },
                ["refreshdatacomplete"] = new string[0],
            };
            var callback = new Callback();
            // Reflection collects every public bool field of Callback, so a flag added later is
            // checked without changing the test.
            var flags = typeof(Callback).GetFields().Where(f => f.FieldType == typeof(bool)).ToList();

            foreach (var message in expected)
            {
                // All flags start as true, so the assertion proves that Send cleared the flags it
                // should not set, not just that it set the listed ones.
                flags.ForEach(f => f.SetValue(callback, true));
                // Set to true before each Send, so the false check proves that this particular
                // message ended the wait.
                AFAMPIMSServiceProxy.IsWaitingForPIMSCallback = true;

                callback.Send(message.Key);

                // Both sides are sorted by name, because GetFields does not promise any order.
                Assert.Equal(message.Value.OrderBy(n => n), flags.Where(f => (bool)f.GetValue(callback)).Select(f => f.Name).OrderBy(n => n));
                Assert.False(AFAMPIMSServiceProxy.IsWaitingForPIMSCallback);
            }
        }

        [Fact]
        public void ResetCommandClearsThePimsTablesAndPimsAssaysAndMakesTheModelBranches()
        {
            // Seeds stale data: an old branch, setup, buy and distillation rows, one assay marked
            // as coming from the PIMS tables, and one library assay.
            var host = new PimsHost(_folder);
            AFAMPIMSServiceProxy.Doc = host.Document;
            IValvariaPIMSTables tables = host.Case.PIMSTables;
            tables.CreatePIMSTableAssay("OLD");
            tables.CreateSetup("OLD1");
            tables.CreateBuyTable("OLD1");
            tables.CreateCrdDistTable("ESTOLD1", true);
            IValvariaAssay pims = host.Case.CreateAssay("From PIMS");
            // Only an assay whose FromSource equals this resource text is removed by the reset.
            // "Own", with source "Library", stays.
            pims.Description.FromSource = VALVARIABasicScreensResource.Text_AssaySource_PIMSTable;
            host.Case.CreateAssay("Own").Description.FromSource = "Library";
            // The Excel entry names BR2, which the reset adds as a branch after the PSC branches
            // BR1 and EMPTY.
            var files = new AssayExcelFiles { new AssayExcelFile { AssayName = "BR2", Workbook = "b.xlsx", Worksheet = "S1" } };
            var told = new List<VALVARIAAssayChangeEventArgs>();
            host.Events.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(told.Add);

            // The servicer is resolved by name and run with the container, document, case, Excel
            // files, an empty entity list, assays, supplies, empty distillation units and "1", in
            // that order.
            host.Container.Resolve<IValvariaServicer>("VALVARIAServicer").RunCommand(PimsModule.Command("ResetPimsData",
                host.Container, host.Document, host.Case, files, new List<EntityBase>(), PimsHost.Assays(), PimsHost.Supplies(), new DistillationUnits(), "1"));

            // OLD is gone. The branches are exactly the PSC modes, followed by the Excel branch.
            Assert.Equal(new[] { "BR1", "EMPTY", "BR2" }, tables.PIMSTableAssays.Select(a => a.PIMSTableAssayName));
            Assert.Empty(tables.SetupList);
            Assert.Empty(tables.BuyTable);
            Assert.Empty(tables.CrdDistTable);
            Assert.Equal(new[] { "Own" }, host.Case.Assays.Select(a => a.Name));
            // Exactly one event is published: a Delete carrying the removed assay's uuid and name.
            VALVARIAAssayChangeEventArgs deleted = Assert.Single(told);
            Assert.Equal((VALVARIAAssayChangedType.Delete, pims.uuid, "From PIMS"), (deleted.ChangedType, Assert.Single(deleted.AssaysID), Assert.Single(deleted.NameItemList.Items).AssayName));
            Assert.True(host.Container.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer").IsDataRetrieved);
        }

        private static T DataContractCopy<T>(T value)
        {
            // Copies a value by writing it with DataContractSerializer and reading it back, so
            // only data the contract carries survives. Position is rewound to zero because the
            // write leaves the stream at its end.
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        private static DistillationUnits Distillation(Assays assays)
        {
            // Fills a DistillationUnits collection with the same mode objects the assays hold.
            var units = new DistillationUnits();
            units.AddRange(assays);
            return units;
        }

        [Fact]
        public void XmlMirrorsCarryPscDataThereAndBack()
        {
            Assays assays = PimsHost.Assays();
            // Goes from PSC to the mirror structure, through serialization, and back to PSC.
            AFAMPIMSXmlStructure structure = DataContractCopy(VALVARIAPimsHostWrapperUtility.GetValvariaStructureFromPscAssays(assays));
            Assays back = VALVARIAPimsHostWrapperUtility.GetPscAssaysFromValvariaStructure(structure);

            // A branch without crudes does not go back to PIMS (here and for distillation units).
            Mode mode = Assert.Single(back);
            Assert.Equal(("BR1", "Branch 1", "PIMS", new DateTime(2020, 1, 2), 1.0, "STEAM", 5.0, 2.0),
                (mode.Name, mode.Description, mode.Source, mode.Updated, mode.Atmospheric.ModeValue, mode.Atmospheric.Utilities[0].Name, mode.Atmospheric.Utilities[0].Value, mode.Vacuum.ModeValue));
            Crude crude = mode.Crudes.Single();
            Assert.Equal((BasisType.Volume, 1, true, 31.0, 4.0), (crude.Basis, crude.Group, crude.Liquid, crude.Properties[0].Value, crude.Cost.Min));
            Assert.Equal(new[] { "LN", "RES" }, crude.Cuts.Select(c => c.Name));
            Assert.Equal("n/a", crude.Cuts[1].Properties[1].StringValue);
            Assert.Equal(2.0, crude.Cuts[0].Composition.Single().Properties.Single().Value);

            VALVARIABuyXmlStructure<VALVARIABuySupply> buy = DataContractCopy(VALVARIAPimsHostWrapperUtility.GetBuyStructureByPscSupplies(PimsHost.Supplies()));
            Supplies supplies = VALVARIAPimsHostWrapperUtility.GetPscSuppliesFromValvariaBuyStructure(buy);
            Assert.Equal(new[] { "ABC", "XYZ" }, supplies[0].Crudes.Select(c => c.Name));
            Assert.Equal((BasisType.Mass, -1, 3.0, 0.5), (supplies[0].Crudes[0].Basis, supplies[0].Crudes[0].Group, supplies[0].Crudes[0].Cost.Fix, supplies[0].Crudes[0].Properties[0].Value));
            // XYZ had no basis set and no cost, so it returns as Unknown with a null Cost.
            Assert.Equal((BasisType.Unknown, (PSCAssayContract.DataValue)null), (supplies[0].Crudes[1].Basis, supplies[0].Crudes[1].Cost));
            Assert.Equal(("NC1", BasisType.Volume), (supplies[0].NonCrudes.Single().Name, supplies[0].NonCrudes.Single().Basis));
            Assert.Equal("OTHER", supplies[1].Crudes.Single().Name);

            // The same branches again. EMPTY drops out here too, leaving only BR1.
            VALVARIACrdDistlXmlStructure distillation = DataContractCopy(VALVARIAPimsHostWrapperUtility.GetCrdDistlStructureFromPscDistillation(Distillation(assays)));
            DistillationUnits units = VALVARIAPimsHostWrapperUtility.GetPscDistillationsFromValvariaCrdDistlStructure(distillation);
            Assert.Equal("BR1", Assert.Single(units).Name);
            Assert.Equal(("ATMT", "STEAM", 5.0, 2.0), (units[0].Atmospheric.Name, units[0].Atmospheric.Utilities[0].Name, units[0].Atmospheric.Utilities[0].Value, units[0].Vacuum.ModeValue));
            Assert.Equal("LN", units[0].Crudes.Single().Cuts.First().Name);
        }

        [Fact]
        public void PscLookupsFindPropertiesByPimsTag()
        {
            Assays assays = PimsHost.Assays();
            Crude crude = assays[0].Crudes[0];
            Cut ln = crude.Cuts[0];

            // Tags get the PIMS "I" prefix, the balance tags stay as they are.
            Assert.Equal(60, ln.FindProp("API").Value);
            Assert.Equal(10, ln.FindProp("VBAL").Value);
            // A tag that already carries the prefix is not found.
            Assert.Null(ln.FindProp("IAPI"));
            // *IFVT and IFVT tags are matched as given.
            Assert.Equal(new[] { "IAPI" }, ln.FindIFVTProps("IAPI", "").Select(p => p.Name));

            // Only cut properties count: the crude-level IAPI of 31 is absent. The values come in
            // cut order, LN 60 then RES 12, and are the same at crude, mode and collection level.
            Assert.Equal(new[] { 60.0, 12.0 }, crude.GetProperties("API").Select(p => p.Value));
            Assert.Equal(new[] { 60.0, 12.0 }, assays[0].GetProperties("API").Select(p => p.Value));
            Assert.Equal(new[] { 60.0, 12.0 }, assays.GetProperties("API").Select(p => p.Value));
            // An empty tag, an empty collection, and a mode without crudes all give null, not an
            // empty sequence.
            Assert.Null(assays.GetProperties(""));
            Assert.Null(new Assays().GetProperties("API"));
            Assert.Null(assays[1].GetProperties("API"));
        }

        [Fact]
        public void LossFractionIsTheVolumeBalanceElseTheWeightBalance()
        {
            Crude crude = PimsHost.Assays()[0].Crudes[0];

            // LN has VBAL 10, so that value wins. RES has only WBAL 40, so the weight balance is
            // used.
            Assert.Equal(10, crude.GetLossFraction("LN"));
            Assert.Equal(40, crude.GetLossFraction("RES"));
            // GAS has neither balance tag and gives NaN, as does a cut that does not exist.
            crude.AddPscCut(new Cut { Name = "GAS", Properties = new List<Property> { PimsHost.Prop("IAPI", 1) } });
            Assert.True(double.IsNaN(crude.GetLossFraction("GAS")));
            Assert.True(double.IsNaN(crude.GetLossFraction("MISSING")));

            var mode = new Mode();
            // AddPscCrude and AddPscCut append at the end, as the final name orders show.
            mode.AddPscCrude(crude);
            mode.AddPscCrude(new Crude { Name = "NEW" });
            Assert.Equal(new[] { "ABC", "NEW" }, mode.Crudes.Select(c => c.Name));
            Assert.Equal(new[] { "LN", "RES", "GAS" }, crude.Cuts.Select(c => c.Name));
        }
    }
}
