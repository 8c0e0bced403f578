// Stand-in for the host shell's start and close, the part that needs no window: the container, the
// parts' modules and plug-ins, the libraries, the PIMS stand-in under the start argument and the
// commands the host sends at a PIMS start; on closing, the plug-ins are told. The example calls it
// around its main window; the tests call it as it is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Modularity;

namespace VALVARIA.Host
{
    public static class HostStart
    {
        /// <summary>The container with the event aggregator and the host stand-ins registered.</summary>
        public static IUnityContainer CreateContainer(string customerPath)
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<IUnityContainer>(container);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            HostStandIns.Register(container, customerPath);
            // The document offers the engine's unit sets (the PIMS setup wizard asks for one first).
            ((HostDocument)container.Resolve<IValvariaDocument>()).UnitSets.AddRange(container.Resolve<IValvariaUnitTable>().UnitSets.Select(u => u.Name));
            return container;
        }

        /// <summary>
        /// Initializes each module, then every plug-in with the start argument, then loads the libraries
        /// (after the plug-ins, so the library migration runs first). A PIMS host starts the program with
        /// its service address as the start argument: the PIMS stand-in is opened under it first, with the
        /// model in the sample's Pims folder. The sample's Libraries folder holds the built-in libraries.
        /// </summary>
        public static List<IValvariaPlugIn> Start(IUnityContainer container, IEnumerable<Type> moduleTypes, string startArgument, string sampleFolder)
        {
            if (!string.IsNullOrEmpty(startArgument))
            {
                OpenPims(container, startArgument, Path.Combine(sampleFolder, "Pims"));
            }
            foreach (Type moduleType in moduleTypes)
            {
                ((IModule)container.Resolve(moduleType)).Initialize();
            }
            var plugIns = new List<IValvariaPlugIn>(container.ResolveAll<IValvariaPlugIn>());
            foreach (IValvariaPlugIn plugIn in plugIns)
            {
                plugIn.Initialize(startArgument);
            }
            ((HostDocument)container.Resolve<IValvariaDocument>()).AddLibraryModel();
            LoadLibraries(container, Path.Combine(sampleFolder, "Libraries"));
            return plugIns;
        }

        /// <summary>
        /// Opens the PIMS stand-in with the model under the address and sets the options of a PIMS start:
        /// automation, and the mapping file's path beside the model, named after it (its path gives the model's path and name).
        /// </summary>
        private static void OpenPims(IUnityContainer container, string address, string modelFolder)
        {
            AssayManagerStandIn pims = AssayManagerStandIn.Load(modelFolder);
            AssayManagerEndpoint.Open(address, pims);
            container.RegisterInstance(pims);
            IValvariaOptions options = container.Resolve<IValvariaOptions>();
            options.AppStartArg = address;
            options.IsAutoMation = true;
            options.PimsValvariaMappingDataXml = Path.Combine(modelFolder, pims.ModelName + ".xml");
            options.SetPimsModelPathAndName();
        }

        /// <summary>
        /// Loads the custom libraries the library configuration lists (IsLoaded, or IsFail when the file
        /// cannot be loaded) and each built-in library file of the folder, which the configuration lists by
        /// its file name, the engine's key; then has the library nodes rebuilt. The host's own user library,
        /// UserAssayLibrary in the current library folder (where the library migration copies an older
        /// version's), is listed first of the custom libraries (GetUserLibraryName), read-write, when its file is there.
        /// </summary>
        public static void LoadLibraries(IUnityContainer container, string folder)
        {
            var manager = (InMemoryAssayLibraryManager)container.Resolve<IValvariaAssayLibraryManager>();
            LibraryConfigs<LibraryConfig> configs = VALVARIALibraryConfiguration.Libraries;
            string userName = VALVARIABasicScreensResource.TextUserAssayLibrary;
            var user = new LibraryConfig { ID = Guid.NewGuid(), Name = userName, NodeText = userName, LibraryText = userName,
                FilePath = Path.Combine(container.Resolve<IValvariaOptions>().CustomerPath, "V12"), FileName = "UserAssayLibrary", Access = 1 };
            if (File.Exists(user.GetFullPath()) && !configs.Any(c => !c.IsBuildIn && c.GetFullPath() == user.GetFullPath()))
            {
                configs.Insert(0, user);
            }
            foreach (LibraryConfig config in configs.Where(c => !c.IsBuildIn))
            {
                // A seller's library (SourceID 8) loads read-only, as the manage screen loads it.
                config.IsLoaded = config.SourceID == 8 ? manager.LoadUserLibraryReadOnly(config.FilePath, config.FileName) : manager.LoadUserLibrary(config.FilePath, config.FileName);
                config.IsFail = !config.IsLoaded;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                manager.LoadBuiltInLibrary(file);
                string fileName = Path.GetFileNameWithoutExtension(file);
                LibraryConfig config = configs.FirstOrDefault(c => c.IsBuildIn && c.FileName == fileName);
                if (config == null)
                {
                    string name = ((InMemoryAssayLibrary)manager.GetBuiltInLibraryByName(fileName)).Name;
                    config = new LibraryConfig { ID = Guid.NewGuid(), Name = name, NodeText = name, LibraryText = name, FileName = fileName, IsBuildIn = true };
                    configs.Add(config);
                }
                config.IsLoaded = true;
            }
            container.Resolve<IEventAggregator>().GetEvent<VALVARIACustomLibraryReloadEvent>().Publish(new VALVARIACustomLibraryReloadEventArgs());
        }

        /// <summary>
        /// What the host does at a PIMS start once the plug-ins are up: the PIMS entrance checks the case's
        /// setups, the model's current branch (the stand-in's first) becomes the current PIMS branch, and the
        /// servicer takes the model's data from the PIMS service and adds the PIMS tables node, which reads
        /// that branch (its view models name WPF types, so that node is added only where WPF runs). The host sends
        /// BuildPimsTablesNode only on opening a case saved with PIMS setups; this host starts a new case
        /// and opens none, so it does not send it.
        /// </summary>
        public static void StartPims(IUnityContainer container)
        {
            container.Resolve<IValvariaPimsEntrance>("VALVARIAPimsEntrance").Intialize();
            AssayManagerStandIn pims = container.Resolve<AssayManagerStandIn>();
            IValvariaDocument document = container.Resolve<IValvariaDocument>();
            container.Resolve<IValvariaOptions>().CurrentPimsBranch = pims.GetAssays().First().Name;
            var command = new VALVARIAServicerCommand { Name = "IntializePimsData" };
            foreach (object parameter in new object[] { container, document, document.GetCurrentCase(), pims.GetAssayExcelFiles(),
                pims.GetAssayLibrary(), pims.GetAssays(), pims.GetSupplies(), pims.GetDistUnits(), string.Empty })
            {
                command.Input.AddParameter(parameter);
            }
            container.Resolve<IValvariaServicer>("VALVARIAServicer").RunCommand(command);
        }

        /// <summary>On closing the main window: the closing event, then each plug-in's Exit.</summary>
        public static void Close(IUnityContainer container, IEnumerable<IValvariaPlugIn> plugIns)
        {
            container.Resolve<IEventAggregator>().GetEvent<VALVARIAMainWindowClosingEvent>().Publish(new VALVARIAMainWindowClosingEventArgs());
            foreach (IValvariaPlugIn plugIn in plugIns)
            {
                plugIn.Exit();
            }
        }
    }
}
