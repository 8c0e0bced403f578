using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using PSCAssayContract;
using PSCCase;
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
        public readonly IUnityContainer Container = new UnityContainer();
        public readonly InMemoryCase Case;
        public readonly HostOptions Options;
        public readonly HostDocument Document;
        public readonly IEventAggregator Events = new EventAggregator();

        public PimsHost(string folder)
        {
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
            // As the module registers them.
            Container.RegisterType<IValvariaServicer, VALVARIAServicer>("VALVARIAServicer", new ContainerControlledLifetimeManager());
            Container.RegisterType<IValvariaPimsServicer, VALVARIAPimsServicer>("VALVARIAPimsServicer", new ContainerControlledLifetimeManager());
            Container.RegisterType<IValvariaPlugIn, VALVARIAPimsIntegrator>("VALVARIAPimsIntegrator", new ContainerControlledLifetimeManager());
        }

        public static Property Prop(string name, double value, string text = null)
        {
            return new Property { Name = name, Value = value, StringValue = text, References = new List<string>() };
        }

        /// <summary>Branch BR1 with both towers and crude ABC (cut LN: IAPI, VBAL; cut RES: WBAL), and branch EMPTY without crudes.</summary>
        public static Assays Assays()
        {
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
            return new Assays
            {
                new Mode
                {
                    Name = "BR1", Description = "Branch 1", Source = "PIMS", Updated = new DateTime(2020, 1, 2), References = new List<string> { "r" },
                    Atmospheric = new Tower { Name = "ATMT", ModeValue = 1, Utilities = new List<Property> { Prop("STEAM", 5) } },
                    Vacuum = new Tower { Name = "VACT", ModeValue = 2 },
                    Crudes = new List<Crude> { crude }
                },
                new Mode { Name = "EMPTY", Updated = new DateTime(2020, 1, 2), Atmospheric = new Tower { Name = "ATMT" } }
            };
        }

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

    /// <summary>Issue 7: service proxy, callback, servicer, XML mirrors, PSC extensions and add-assays handlers.</summary>
    [Collection("PIMS proxy")]
    public class Part003CoreTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            PimsHost.ResetProxy();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CallbackSetsOnlyTheFlagsOfTheLastMessageAndEndsTheWait()
        {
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
            var flags = typeof(Callback).GetFields().Where(f => f.FieldType == typeof(bool)).ToList();

            foreach (var message in expected)
            {
                flags.ForEach(f => f.SetValue(callback, true));
                AFAMPIMSServiceProxy.IsWaitingForPIMSCallback = true;

                callback.Send(message.Key);

                Assert.Equal(message.Value.OrderBy(n => n), flags.Where(f => (bool)f.GetValue(callback)).Select(f => f.Name).OrderBy(n => n));
                Assert.False(AFAMPIMSServiceProxy.IsWaitingForPIMSCallback);
            }
        }

        [Fact]
        public void PlugInConnectsToPimsReadsItsDataSavesAsTheModelAndStopsTheService()
        {
            var host = new PimsHost(_folder);
            var service = new AssayManagerStandIn();
            service.SetAssays(PimsHost.Assays());
            service.SetSupplies(PimsHost.Supplies());
            service.SetDistUnits(new DistillationUnits { new Mode { Name = "M1", Updated = new DateTime(2020, 1, 2) } });
            service.SetAssayExcelFiles(new AssayExcelFiles { new AssayExcelFile { AssayName = "BR1", Workbook = "a.xlsx", Worksheet = "S1" } });
            service.SetAssayLibrary(new List<EntityBase> { new EntityBase { Name = "LIB" } });
            service.SetCases(new Cases { new Case { Id = "1", Name = "Base" } });
            service.SetPeriods(new Periods { new Period { Name = "P1" } });
            string address = Guid.NewGuid().ToString("N");
            AssayManagerEndpoint.Open(address, service);
            var plugIn = host.Container.Resolve<IValvariaPlugIn>("VALVARIAPimsIntegrator");

            Assert.False(plugIn.Initialize(null));
            Assert.False(plugIn.Initialize("no service open here"));
            Assert.True(plugIn.Initialize(address));
            Assert.Same(host.Document, AFAMPIMSServiceProxy.Doc);
            Assert.Equal(new[] { "ABC" }, host.Options.ExistingAssaysPIMSCrudeCodeLst);
            Assert.Equal(new[] { "XYZ", "OTHER" }, host.Options.ExistingOtherPIMSCrudeCodeLst);

            // Save As is the plug-in's: offered once the case has changes, written as <model path>/<model name>.valvaria.
            host.Options.PimsModelPath = _folder;
            host.Options.PimsModelName = "Base";
            Assert.False(host.Document.CanRunCommand("SaveAs", null));
            host.Case.IsDirty = true;
            host.Document.RunCommand("SaveAs", null);
            Assert.True(File.Exists(Path.Combine(_folder, "Base.valvaria")));

            Assert.False(AFAMPIMSServiceProxy.IsPIMSDataRetrieved());
            Assert.True(AFAMPIMSServiceProxy.RefreshData());
            IValvariaPIMSTables tables = host.Case.PIMSTables;
            foreach (string key in new[] { "PimsAssays", "Supplies", "DistillationUnits", "AssayExcelFiles", "AssayLibraryInfoList", "SCECases", "SCEPeriods" })
            {
                Assert.False(string.IsNullOrEmpty(tables.GetPIMSDataJson(key)), key);
            }
            Assert.Equal("ABC", VALVARIAUtility.DeserializeJsonStringToObject<Assays>(tables.GetPIMSDataJson("PimsAssays"))[0].Crudes[0].Name);
            Assert.True(AFAMPIMSServiceProxy.IsPIMSDataRetrieved());

            host.Events.GetEvent<VALVARIAMainWindowClosingEvent>().Publish(new VALVARIAMainWindowClosingEventArgs());
            Assert.Equal(false, service.ExitedByError);
            Assert.Null(AFAMPIMSServiceProxy.Proxy);
            Assert.True(plugIn.Initialize(address));
            plugIn.Error = true;
            plugIn.Exit();
            Assert.Equal(true, service.ExitedByError);
        }

        private static VALVARIAServicerCommand Command(string name, params object[] parameters)
        {
            var command = new VALVARIAServicerCommand { Name = name };
            foreach (object parameter in parameters)
            {
                command.Input.AddParameter(parameter);
            }
            return command;
        }

        [Fact]
        public void DataLoadingCommandKeepsThePscDataAndWritesItToTheCase()
        {
            var host = new PimsHost(_folder);
            AFAMPIMSServiceProxy.Doc = host.Document;
            var files = new AssayExcelFiles { new AssayExcelFile { AssayName = "BR1", Workbook = "a.xlsx", Worksheet = "S1", Enabled = true } };
            var library = new List<EntityBase> { new EntityBase { Name = "LIB" } };
            Assays assays = PimsHost.Assays();
            Supplies supplies = PimsHost.Supplies();
            var units = new DistillationUnits { new Mode { Name = "M1", Updated = new DateTime(2020, 1, 2) } };
            IValvariaServicer servicer = host.Container.Resolve<IValvariaServicer>("VALVARIAServicer");

            // Nine parameters are needed; with eight nothing is loaded.
            servicer.RunCommand(Command("IntializePimsData", host.Container, host.Document, host.Case, files, library, assays, supplies, units));
            Assert.Null(AFAMPIMSServiceProxy.GetPscAssays());

            servicer.RunCommand(Command("IntializePimsData", host.Container, host.Document, host.Case, files, library, assays, supplies, units, "0.5"));

            Assert.Same(assays, AFAMPIMSServiceProxy.GetPscAssays());
            Assert.Same(supplies, AFAMPIMSServiceProxy.GetSupplies());
            Assert.Same(units, AFAMPIMSServiceProxy.GetDistillationUnits());
            Assert.Same(files, AFAMPIMSServiceProxy.GetAssayExcelFiles());
            Assert.Same(library, AFAMPIMSServiceProxy.GetAssayLibraryInfoList());
            Assert.True(host.Container.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer").IsDataRetrieved);
            Assert.True(AFAMPIMSServiceProxy.IsPIMSDataRetrieved());
            IValvariaPIMSTables tables = host.Case.PIMSTables;
            Assert.Equal("XYZ", VALVARIAUtility.DeserializeJsonStringToObject<Supplies>(tables.GetPIMSDataJson("Supplies"))[0].Crudes[1].Name);
            Assert.Equal("M1", VALVARIAUtility.DeserializeJsonStringToObject<DistillationUnits>(tables.GetPIMSDataJson("DistillationUnits"))[0].Name);
            Assert.Equal("a.xlsx", VALVARIAUtility.DeserializeJsonStringToObject<AssayExcelFiles>(tables.GetPIMSDataJson("AssayExcelFiles"))[0].Workbook);
            Assert.Equal("LIB", VALVARIAUtility.DeserializeJsonStringToObject<IEnumerable<EntityBase>>(tables.GetPIMSDataJson("AssayLibraryInfoList")).Single().Name);
        }

        [Fact]
        public void ResetCommandClearsThePimsTablesAndPimsAssaysAndMakesTheModelBranches()
        {
            var host = new PimsHost(_folder);
            AFAMPIMSServiceProxy.Doc = host.Document;
            IValvariaPIMSTables tables = host.Case.PIMSTables;
            tables.CreatePIMSTableAssay("OLD");
            tables.CreateSetup("OLD1");
            tables.CreateBuyTable("OLD1");
            tables.CreateCrdDistTable("ESTOLD1", true);
            host.Case.CreateAssay("From PIMS").Description.FromSource = VALVARIABasicScreensResource.Text_AssaySource_PIMSTable;
            host.Case.CreateAssay("Own").Description.FromSource = "Library";
            var files = new AssayExcelFiles { new AssayExcelFile { AssayName = "BR2", Workbook = "b.xlsx", Worksheet = "S1" } };

            host.Container.Resolve<IValvariaServicer>("VALVARIAServicer").RunCommand(Command("ResetPimsData",
                host.Container, host.Document, host.Case, files, new List<EntityBase>(), PimsHost.Assays(), PimsHost.Supplies(), new DistillationUnits(), "1"));

            Assert.Equal(new[] { "BR1", "EMPTY", "BR2" }, tables.PIMSTableAssays.Select(a => a.PIMSTableAssayName));
            Assert.Empty(tables.SetupList);
            Assert.Empty(tables.BuyTable);
            Assert.Empty(tables.CrdDistTable);
            Assert.Equal(new[] { "Own" }, host.Case.Assays.Select(a => a.Name));
            Assert.True(host.Container.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer").IsDataRetrieved);
        }

        private static T DataContractCopy<T>(T value)
        {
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
            var units = new DistillationUnits();
            units.AddRange(assays);
            return units;
        }

        [Fact]
        public void XmlMirrorsCarryPscDataThereAndBack()
        {
            Assays assays = PimsHost.Assays();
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
            Assert.Equal((BasisType.Unknown, (PSCAssayContract.DataValue)null), (supplies[0].Crudes[1].Basis, supplies[0].Crudes[1].Cost));
            Assert.Equal(("NC1", BasisType.Volume), (supplies[0].NonCrudes.Single().Name, supplies[0].NonCrudes.Single().Basis));
            Assert.Equal("OTHER", supplies[1].Crudes.Single().Name);

            // The distillation mirror is not written as XML: its CollectionDataContract attribute sits on a non-collection.
            VALVARIACrdDistlXmlStructure distillation = VALVARIAPimsHostWrapperUtility.GetCrdDistlStructureFromPscDistillation(Distillation(assays));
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
            Assert.Null(ln.FindProp("IAPI"));
            Assert.Single(ln.FindProps("API"));
            Assert.Empty(ln.FindProps("SUL"));
            // *IFVT and IFVT tags are matched as given.
            Assert.Equal(new[] { "IAPI" }, ln.FindIFVTProps("IAPI", "").Select(p => p.Name));

            Assert.Equal(new[] { 60.0, 12.0 }, crude.GetProperties("API").Select(p => p.Value));
            Assert.Equal(new[] { 60.0, 12.0 }, assays[0].GetProperties("API").Select(p => p.Value));
            Assert.Equal(new[] { 60.0, 12.0 }, assays.GetProperties("API").Select(p => p.Value));
            Assert.Null(assays.GetProperties(""));
            Assert.Null(new Assays().GetProperties("API"));
            Assert.Null(assays[1].GetProperties("API"));

            // Excel formula hint: every value text, some text, no text.
            Assert.Equal(VALVARIAPimsPropertyMapSupport.TextExcelFormulaStar, assays.GetPropExcelFormulaString("API"));
            ln.Properties[0].StringValue = "x";
            Assert.Equal(VALVARIAPimsPropertyMapSupport.TextExcelFormula, assays.GetPropExcelFormulaString("API"));
            Assert.Equal(string.Empty, assays.GetPropExcelFormulaString("VBAL"));
        }

        [Fact]
        public void LossFractionIsTheVolumeBalanceElseTheWeightBalance()
        {
            Crude crude = PimsHost.Assays()[0].Crudes[0];

            Assert.Equal(10, crude.GetLossFraction("LN"));
            Assert.Equal(40, crude.GetLossFraction("RES"));
            crude.AddPscCut(new Cut { Name = "GAS", Properties = new List<Property> { PimsHost.Prop("IAPI", 1) } });
            Assert.True(double.IsNaN(crude.GetLossFraction("GAS")));
            Assert.True(double.IsNaN(crude.GetLossFraction("MISSING")));

            var mode = new Mode();
            mode.AddPscCrude(crude);
            mode.AddPscCrude(new Crude { Name = "NEW" });
            Assert.Equal(new[] { "ABC", "NEW" }, mode.Crudes.Select(c => c.Name));
            Assert.Equal(new[] { "LN", "RES", "GAS" }, crude.Cuts.Select(c => c.Name));
        }

        [Fact]
        public void AddedAssaysGetSetupCrudeMapAndEstimatedCrudeRows()
        {
            var host = new PimsHost(_folder);
            IValvariaPIMSTables tables = host.Case.PIMSTables;
            tables.CreatePIMSTableAssay("BR1");
            tables.CreatePIMSTableAssay("BR2");
            tables.CreateCrdDistTable("ESTOLD", true).CrdDistConfig = new Dictionary<string, double> { { "CD1", 1 }, { "CD2", 1 } };
            host.Case.CreateAssay("Crude A");
            host.Options.CurrentPimsBranch = "BR2";
            var handlers = new VALVARIAAddAssaysHandlerBase[] { new VALVARIAAddAssaysSetupHandler(), new VALVARIAAddAssaysCrudeMapHandler(), new VALVARIAAddAssayCrdDistlHandler() };
            foreach (VALVARIAAddAssaysHandlerBase handler in handlers)
            {
                host.Container.BuildUp(handler.GetType(), handler);
            }
            var rebuiltBranches = new List<List<string>>();
            host.Events.GetEvent<VALVARIABuildSetupEvent>().Subscribe(e => rebuiltBranches.Add(e.AssayBranchNames));
            int crdDistlRebuilt = 0;
            host.Events.GetEvent<VALVARIAPimsBuildCrdDistlTableEvent>().Subscribe(e => crdDistlRebuilt++);

            var added = new VALVARIAAddAssaysEventArgs();
            added.Items.Add(new VALVARIAAddAssayItem { AssayCode = "abc", AssayName = "Crude A", Sce = new VALVARIAAddAssayItemSce { Cds = new[] { "CD2" } } });
            added.Items.Add(new VALVARIAAddAssayItem { AssayCode = "zzz", AssayName = "Not in the case" });
            host.Events.GetEvent<VALVARIAAddAssaysEvent>().Publish(added);

            // Setup: the current branch only, for the assay the case holds.
            Assert.Empty(tables.PIMSTableAssays[0].CutCrudes.SetupList);
            IValvariaCutCrudesSetUp setup = Assert.Single(tables.PIMSTableAssays[1].CutCrudes.SetupList);
            Assert.Equal(("abc", "Crude A", false, (int)ValvariaPimsIntegration_Action.Action_Add, (int)ValvariaPimsIntegration_AssayStatus.AssayStatus_NotReady),
                (setup.PIMSCrudeCode, setup.PIMSCrudeName, setup.IsUsedInPIMSTable, setup.Action, setup.AssayStatus));
            Assert.Equal(new[] { "BR2" }, rebuiltBranches.Single());
            // Crude map: a row per code; only the found assay names it.
            Assert.Equal(new[] { "abc", "zzz" }, tables.SetupList.Select(s => s.PIMSCrudeCode));
            Assert.Equal(new[] { "Crude A", null }, tables.SetupList.Select(s => s.PIMSCrudeName));
            // Crude distillation: EST + code, the crude units of the estimated rows, charged on the evaluated ones.
            IValvariaCutCrudesCrdDistTable estimated = tables.CrdDistTable.Single(r => r.CrdDistName == "ESTABC");
            Assert.Equal("Crude A", estimated.CrdDistText);
            Assert.True(double.IsNaN(estimated.CrdDistConfig["CD1"]));
            Assert.Equal(1.0, estimated.CrdDistConfig["CD2"]);
            Assert.Contains(tables.CrdDistTable, r => r.CrdDistName == "ESTZZZ");
            Assert.Equal(1, crdDistlRebuilt);

            // For all branches: every branch gets the code once and every branch is rebuilt.
            var toAll = new VALVARIAAddAssaysEventArgs();
            toAll.Items.Add(new VALVARIAAddAssayItem { AssayCode = "abc", AssayName = "Crude A", IsAddedToAllBranches = true });
            host.Events.GetEvent<VALVARIAAddAssaysEvent>().Publish(toAll);

            Assert.All(tables.PIMSTableAssays, b => Assert.Equal("abc", Assert.Single(b.CutCrudes.SetupList).PIMSCrudeCode));
            Assert.Equal(new[] { "BR1", "BR2" }, rebuiltBranches.Last());
            Assert.Equal(2, tables.SetupList.Count);
            Assert.Single(tables.CrdDistTable, r => r.CrdDistName == "ESTABC");
        }
    }
}
