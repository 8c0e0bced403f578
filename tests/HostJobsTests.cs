using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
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
            public LibraryConfigs<LibraryConfig> ReadLibraryConfigurationFile()
            {
                return new LibraryConfigs<LibraryConfig>();
            }

            public void GenerateLibraryConfigurationFile(string filePath, LibraryConfigs<LibraryConfig> libraries)
            {
            }
        }

        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly IPredefineLibraryConfigService _service = VALVARIALibraryConfiguration.LibraryConfigService;
        private readonly IUnityContainer _container = new UnityContainer();
        private readonly IEventAggregator _events = new EventAggregator();

        public HostJobsTests()
        {
            _container.RegisterInstance<IEventAggregator>(_events);
            HostStandIns.Register(_container, _folder);
            VALVARIALibraryConfiguration.SetLibraryConfigService(new UnwrittenConfiguration());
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
            document.AddLibraryModel();
            var manager = _container.Resolve<IValvariaAssayLibraryManager>();
            manager.CreateUserLibrary(_folder, "Crudes");
            manager.RemoveUserLibrary(_folder, "Crudes");
            var vm = _container.BuildUp(new Part001Tests.ManageViewModelWithoutGrid());
            var config = new LibraryConfig { FilePath = _folder, FileName = "Crudes" };
            vm.RunCommand("add", config);
            IValvariaViewModel libraries = document.GetViewModelByType("VALVARIAAssayLibrarySummaryViewModel");
            IValvariaViewModel node = libraries.Children.Single(n => n.GetDataObject() == config);
            var closed = new List<string>();
            _events.GetEvent<VALVARIACloseScreensEvent>().Subscribe(e => closed.AddRange(e.PaneNames));

            vm.RunCommand("remove", new List<LibraryConfig> { config });

            Assert.Equal(new[] { VALVARIABasicViewModel.MakeLegalPaneName(node.DataId.ToString()) }, closed);
            Assert.Empty(libraries.Children);
        }

        [Fact]
        public void LibraryAssaysSentToTheCaseGetASetupRowInTheCurrentBranch()
        {
            var document = _container.Resolve<IValvariaDocument>();
            IValvariaCase valvariaCase = document.GetCurrentCase();
            valvariaCase.PIMSTables.CreatePIMSTableAssay("BR1");
            valvariaCase.PIMSTables.CreatePIMSTableAssay("BR2");
            _container.Resolve<IValvariaOptions>().CurrentPimsBranch = "BR2";
            var library = new InMemoryAssayLibrary("Crudes2020");
            library.AddAssay(new InMemoryAssayDescription("Arab Light", (InMemoryPropertyList)_container.Resolve<IValvariaPropertyList>()) { PIMSTag = "ARL" });
            ((InMemoryAssayLibraryManager)_container.Resolve<IValvariaAssayLibraryManager>()).AddBuiltInLibrary("Crudes2020", library);
            VALVARIALibraryConfiguration.Libraries.Add(new LibraryConfig { Name = "Crudes2020", LibraryText = "Crudes 2020", FileName = "Crudes2020", IsBuildIn = true });
            // The setup handler, as the PIMS tables node builds it up.
            _container.BuildUp(new VALVARIAAddAssaysHandler().SetupHandler);

            // As the find-crude step's Apply sends its library assay.
            document.SendLibraryAssaysToCase(new List<string> { "Arab Light" }, "Crudes2020");

            IValvariaAssay copy = valvariaCase.FindAssay("Arab Light");
            Assert.NotSame(library.AssayDescription("Arab Light"), copy.Description);
            Assert.Empty(valvariaCase.PIMSTables.PIMSTableAssays[0].CutCrudes.SetupList);
            IValvariaCutCrudesSetUp setup = Assert.Single(valvariaCase.PIMSTables.PIMSTableAssays[1].CutCrudes.SetupList);
            Assert.Equal(("ARL", "Arab Light"), (setup.PIMSCrudeCode, setup.PIMSCrudeName));
        }
    }
}
