/*
 * Tests the library configuration, the privilege strings of assay libraries and one step of the
 * spiral import, each against a container built over its own temporary folder. The library tests
 * replace the static configuration service and library list. The fixture therefore keeps the
 * service it found at construction, and Dispose restores that service, clears the list and deletes
 * the folder. The privilege tests build strings with PrivilegeStringHelper and read what access
 * the current local user gets from them.
 */
using System;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, so these don't run alongside others in
    /// this collection while the static configuration is swapped.
    /// </summary>
    [Collection("Library configuration")]
    public class UIInfrastructureTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Read when the instance is constructed, before any test replaces it, so Dispose can
        /// restore it.
        /// </summary>
        private readonly IPredefineLibraryConfigService _service = VALVARIALibraryConfiguration.LibraryConfigService;

        public void Dispose()
        {
            VALVARIALibraryConfiguration.SetLibraryConfigService(_service);
            VALVARIALibraryConfiguration.Libraries = null;
            Directory.Delete(_folder, true);
        }

        /// <summary>The library configuration and privileges, as the library manager's add uses them.</summary>
        [Fact]
        public void ALibraryOfASellerIsAddedReadOnly()
        {
            IUnityContainer container = HostStart.CreateContainer(_folder);
            // The list starts empty, so the entry that the add creates is the only one and can be
            // checked with Single.
            VALVARIALibraryConfiguration.SetLibraryConfigService(new LibraryMigrationTests.WrittenConfiguration());
            VALVARIALibraryConfiguration.Libraries = new LibraryConfigs<LibraryConfig>();
            var manager = container.Resolve<IValvariaAssayLibraryManager>();
            manager.CreateUserLibrary(_folder, "Bought");
            // The library is given a seller's commercial privilege and then removed from the
            // manager. The add below finds it only through its file, and the manager then holds
            // exactly one library.
            manager.SetUserLibraryPrivilege(VALVARIAUtility.GetCustomAssayLibraryKeyByFilePath(manager, _folder, "Bought"),
                PrivilegeStringHelper.CreateCommoncialLibraryPrivilegeInformation("source", "seller"));
            manager.RemoveUserLibrary(_folder, "Bought");
            var config = new LibraryConfig { FilePath = _folder, FileName = "Bought" };

            // BuildUp fills the grid-less view model's dependencies from the container before its
            // "add" command runs with the config.
            container.BuildUp(new LibraryMigrationTests.ManageViewModelWithoutGrid()).RunCommand("add", config);

            // The add keeps the caller's instance rather than a copy. It sets the seller source ID
            // and leaves the config unchangeable, and the loaded library is read-only.
            Assert.Same(config, VALVARIALibraryConfiguration.Libraries.Single());
            Assert.Equal((int)BelneLia.TorroRex.LibraryMigration.LibrarySourceType.AFAMLDirectory, config.SourceID);
            Assert.False(config.CanChange());
            Assert.True(((InMemoryAssayLibrary)manager.UserLibraries.Values.Single()).IsReadOnly);
        }

        [Fact]
        public void OnlyTheCreatorGetsWriteAccess()
        {
            // Starting from null gives a privilege string that names only its creator.
            string mine = PrivilegeStringHelper.AddLocalCreator(null, ActiveDirectoryUtility.GetLocalUserString());
            string theirs = PrivilegeStringHelper.AddLocalCreator(null, "OTHERHOST\\someone");

            Assert.Equal(UserAccessType.ReadWrite, PrivilegeStringHelper.GetAccessType(mine));
            Assert.Equal(UserAccessType.ReadOnly, PrivilegeStringHelper.GetAccessType(theirs));
        }

        [Fact]
        public void EveryoneMakesAUserAndRemovingUsersKeepsCreators()
        {
            string creator = ActiveDirectoryUtility.GetLocalUserString();
            string privilege = PrivilegeStringHelper.AddLocalCreator(null, creator);
            // A creator alone does not count as privilege information, nor does it make the
            // current user a user.
            Assert.False(PrivilegeStringHelper.HasPrivilegeInformation(privilege));
            Assert.False(PrivilegeStringHelper.CurrentUserIsUser(privilege));

            privilege = PrivilegeStringHelper.AddEveryOne(privilege);
            Assert.True(PrivilegeStringHelper.HasPrivilegeInformation(privilege));
            Assert.True(PrivilegeStringHelper.CurrentUserIsUser(privilege));

            // After both removals the current user is no longer listed as a user, yet access stays
            // read-write.
            privilege = PrivilegeStringHelper.RemovePrivilegeInformation(privilege, creator);
            privilege = PrivilegeStringHelper.RemovePrivilegeInformation(privilege, string.Empty);
            Assert.False(PrivilegeStringHelper.CurrentUserIsUser(privilege));
            Assert.Equal(UserAccessType.ReadWrite, PrivilegeStringHelper.GetAccessType(privilege));
        }

        /// <summary>The spiral import's pure-component group, then its bulk water, into a table with no cuts.</summary>
        [Fact]
        public void PureComponentsAndBulkWaterShareOneWholeCrudeCutInCelsius()
        {
            IUnityContainer container = HostStart.CreateContainer(_folder);
            var catalogue = (InMemoryPropertyList)container.Resolve<IValvariaPropertyList>();
            foreach (string name in new[] { "MassComposition", "MoleComposition", "VolumeComposition" })
            {
                catalogue.Add(new InMemoryProperty(name) { UnitDimensionName = "Fraction", ParameterName = "Component" });
            }
            var import = new HysysRefSpiralXml(container, container.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>());
            var table = container.Resolve<IValvariaDocument>().GetCurrentCase().CreateAssay("Spiral").CreateRawDataTable("Components");
            var xml = new System.Xml.XmlDocument();
            // The group has no properties and one empty cut; the bulk property carries a single
            // weight-percent value.
            xml.LoadXml("<A><PlantDataGroup><Properties/><Cuts><Cut/></Cuts></PlantDataGroup><BulkProp><Name><Value>Water</Value></Name><Value><Value>0.5</Value><Unit>wt%</Unit></Value></BulkProp></A>");

            import.CreatePureComponentTable(table, xml.SelectSingleNode("A/PlantDataGroup"), "Pure components");
            import.CreateBulkExceptionProperties(new System.Collections.Generic.List<System.Xml.XmlNode> { xml.SelectSingleNode("A/BulkProp") }, table);

            var cut = table.Cuts.Cuts.Single();
            var celsius = container.Resolve<IValvariaUnitTable>().FindDimension("Temperature").FindValue("C");
            // The one cut spans IBP to FBP in Celsius to six places and holds one value, so both
            // import steps share it.
            Assert.Equal(VALVARIAPreDefineValue.IBP, cut.LowerTemperature.GetValueInUnits(celsius), 6);
            Assert.Equal(VALVARIAPreDefineValue.FBP, cut.UpperTemperature.GetValueInUnits(celsius), 6);
            Assert.Single(table.ValuesForCut(cut));
        }
    }
}
