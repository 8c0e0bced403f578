/*
 * Checks the rules of the library manage view model (adding, modifying and removing a custom
 * library, and guarding its creators) and the migration add-in's search of older version folders.
 * Each fact builds its container with HostStart.CreateContainer over its own temporary folder. It
 * shares the static VALVARIALibraryConfiguration with HostJobsTests through the xUnit collection,
 * and Dispose restores the captured service and clears the library list. Its grid-free view model
 * and its recording configuration writer are also used from outside this class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.LibraryMigration;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    [Collection("Library configuration")]
    public class LibraryMigrationTests : IDisposable
    {
        /// <summary>The grid table names WPF types, so the table is not built here; the rules are.</summary>
        internal class ManageViewModelWithoutGrid : LibraryManageViewModel
        {
            /// <summary>
            /// Building no data lets the view model's commands run without the grid table.
            /// </summary>
            public override void BuildData()
            {
            }
        }

        /// <summary>Keeps what the view model asks to write; the product's writer reports errors in a WPF box.</summary>
        internal class WrittenConfiguration : IPredefineLibraryConfigService
        {
            public string Path;
            public List<LibraryConfig> Libraries;

            public LibraryConfigs<LibraryConfig> ReadLibraryConfigurationFile()
            {
                return new LibraryConfigs<LibraryConfig>();
            }

            /// <summary>
            /// Records the last call only: each write replaces the path and the list.
            /// </summary>
            public void GenerateLibraryConfigurationFile(string filePath, LibraryConfigs<LibraryConfig> libraries)
            {
                Path = filePath;
                // ToList copies the collection into a new list, so later changes to the stored
                // collection do not alter what was recorded; the entries themselves are the same
                // objects.
                Libraries = libraries.ToList();
            }
        }

        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Captured before any fact swaps the service; there is no constructor, so each fact
        /// installs its own service when it needs one.
        /// </summary>
        private readonly IPredefineLibraryConfigService _service = VALVARIALibraryConfiguration.LibraryConfigService;

        public void Dispose()
        {
            VALVARIALibraryConfiguration.SetLibraryConfigService(_service);
            VALVARIALibraryConfiguration.Libraries = null;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CustomLibraryIsAddedGuardedByItsCreatorAndRemoved()
        {
            IUnityContainer container = HostStart.CreateContainer(_folder);
            var written = new WrittenConfiguration();
            VALVARIALibraryConfiguration.SetLibraryConfigService(written);
            VALVARIALibraryConfiguration.Libraries = new LibraryConfigs<LibraryConfig>();
            var manager = container.Resolve<IValvariaAssayLibraryManager>();
            // Creating and then removing the library through the manager leaves it unregistered,
            // so the add command below registers it afresh.
            manager.CreateUserLibrary(_folder, "Crudes");
            manager.RemoveUserLibrary(_folder, "Crudes");
            var changes = new List<VALVARIAAssayChangedType>();
            container.Resolve<IEventAggregator>().GetEvent<VALVARIACustomLibraryChangedEvent>().Subscribe(e => changes.Add(e.ChangedType));
            // As the ribbon command's window builds its view model.
            var vm = container.BuildUp(new ManageViewModelWithoutGrid());

            var config = new LibraryConfig { FilePath = _folder, FileName = "Crudes" };
            vm.RunCommand("add", config);
            // A second config with the same path and name is not added again: Single below finds
            // only the first instance.
            vm.RunCommand("add", new LibraryConfig { FilePath = _folder, FileName = "Crudes" });

            Assert.Same(config, VALVARIALibraryConfiguration.Libraries.Single());
            Assert.True(config.CanChange());
            Assert.Equal(4, config.SourceID);
            // The configuration is written under the V12 subfolder of the library folder.
            Assert.Equal(Path.Combine(_folder, "V12", "libraryconfiguration.xml"), written.Path);
            string key = VALVARIAUtility.GetCustomAssayLibraryKeyByFilePath(manager, _folder, "Crudes");

            // The modify dialog edits a copy; the stored entry is found again by its library key.
            string someoneElse = PrivilegeStringHelper.AddLocalCreator(null, "OTHERHOST\\someone");
            var edited = new LibraryConfig();
            edited.Clone(config);
            // With a new ID, the copy does not share the stored entry's ID.
            edited.ID = Guid.NewGuid();
            edited.OtherPartPrivilege = someoneElse;
            vm.RunCommand("modify", new List<LibraryConfig> { edited });
            Assert.Equal(someoneElse, manager.GetUserLibraryPrivilege(key));
            Assert.Equal(someoneElse, config.OtherPartPrivilege);
            // Once another host's user is the only creator, the stored entry becomes read-only.
            Assert.Equal((int)UserAccessType.ReadOnly, config.Access);
            edited.OtherPartPrivilege = PrivilegeStringHelper.AddEveryOne(someoneElse);
            vm.RunCommand("modify", new List<LibraryConfig> { edited });
            // The second modify, which adds everyone, leaves the stored privilege unchanged.
            Assert.Equal(someoneElse, manager.GetUserLibraryPrivilege(key));

            vm.RunCommand("remove", new List<LibraryConfig> { config });
            Assert.Empty(VALVARIALibraryConfiguration.Libraries);
            Assert.Empty(written.Libraries);
            Assert.Empty(manager.UserLibraries);
            // Removing the library drops it from the static list, the written list and the
            // manager, but its .aal file stays in the folder.
            Assert.True(File.Exists(Path.Combine(_folder, "Crudes.aal")));
            // Across two adds, two modifies and a remove, only three changes are raised: two
            // Replace and one Delete.
            Assert.Equal(new[] { VALVARIAAssayChangedType.Replace, VALVARIAAssayChangedType.Replace, VALVARIAAssayChangedType.Delete }, changes);
        }

        [Fact]
        public void TheLastCreatorCannotBeRemoved()
        {
            var creators = new CreatorViewModel();
            // The privilege string names one creator, and the grid holds two rows.
            creators.Config = new LibraryConfig { OtherPartPrivilege = PrivilegeStringHelper.AddLocalCreator(null, "HOST\\a") };
            creators.RawData.DataRecords.Add(new VALVARIADataRecord());
            creators.RawData.DataRecords.Add(new VALVARIADataRecord());

            Assert.True(creators.CanRunCommand("RemoveRow", new List<object> { 0 }));
            // Removing every row, which would leave no creator, is refused; so is an empty
            // selection.
            Assert.False(creators.CanRunCommand("RemoveRow", new List<object> { 0, 1 }));
            Assert.False(creators.CanRunCommand("RemoveRow", new List<object>()));
        }

        [Fact]
        public void MigrationOffersTheUserLibrariesOfOlderVersionsNewestFirst()
        {
            // Every folder gets an .aal file whose text is its own name; V12 and Backup are
            // included to check that they are left out.
            foreach (string version in new[] { "V9.5", "V11.1", "V10", "V12", "Backup" })
            {
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(_folder, version)).FullName, "UserAssayLibrary.aal"), version);
            }
            IUnityContainer container = HostStart.CreateContainer(_folder);
            // The module is initialized before the named migration add-in is resolved.
            container.Resolve<Module>().Initialize();
            IValvariaPlugIn addIn = container.Resolve<IValvariaPlugIn>("VALVARIALibraryMigrationAddIn");

            // Initialize names its chooser window: the test runs its search as it does.
            var found = new Dictionary<string, List<LibraryInfo>>();
            object folders = Invoke(addIn, "GetSubFolder", _folder);
            Invoke(addIn, "SearchAllLibrary", found, folders, "UserAssayLibrary.aal", "UserAssayLibrary");
            var chooser = new VALVARIAMigrationChooserViewModel { LibraryDic = found };

            // The order is by version number, newest first: a descending string sort would put
            // V9.5 before V11.1. V12 and Backup are not offered.
            Assert.Equal(new[] { "V11.1", "V10", "V9.5" }, chooser.GetLibraryVersions(chooser.LibraryDic["UserAssayLibrary"]));
            Assert.Equal(Path.Combine(_folder, "V11.1"), found["UserAssayLibrary"][0].Path);
        }

        private static object Invoke(object target, string method, params object[] args)
        {
            // Looks up a non-public instance method by name only, so a missing name makes
            // GetMethod return null and Invoke then throws.
            return target.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(target, args);
        }

        [Fact]
        public void MigrationWithoutOlderLibrariesCreatesTheCurrentFolder()
        {
            IUnityContainer container = HostStart.CreateContainer(_folder);
            var chooser = container.BuildUp(new VALVARIAMigrationChooserViewModel());

            // With no older libraries, the command takes a null parameter and creates the V12
            // folder.
            chooser.RunCommand("CreateCustomizeDirectory", null);

            Assert.True(Directory.Exists(Path.Combine(_folder, "V12")));
        }
    }
}
