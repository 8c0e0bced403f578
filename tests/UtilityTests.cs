/*
 * Exercises the VALVARIA utility layer with xUnit facts: splitting colon-separated property detail
 * strings, matching cut temperatures, naming engine cuts and describing fixed-parameter
 * properties, building the XML yield element through a private method reached by reflection,
 * reading the library configuration file, and running the assay search view model end to end. Each
 * test builds either its own in-memory units, catalogue and assays, or a full container started
 * against a temporary folder. The configuration tests set the static Libraries property to null
 * before each read so it is loaded again rather than served from what an earlier step left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using BelneLia.TorroRex.GridControls.Filter;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>The library configuration and the global container are static: classes using them share one collection.</summary>
    [Collection("Library configuration")]
    public class UtilityTests : IDisposable
    {
        /// <summary>
        /// xUnit constructs a new instance for each fact, so every test gets its own GUID-named
        /// folder under the temp path to use as customer folder and library location.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // Recursive, so the V12 subfolder and any saved library file are removed with it.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PropertyDetailSplitsIntoTrimmedFields()
        {
            // The variables are shared across calls, but C# requires every out to be assigned, so
            // each assertion sees only the values of the call just before it.
            string name, unit, parameter, parameterUnit, method, ibp, fbp, cutUnit;

            // Fields are split on colons and trimmed: " Density : kg/m3 : 15 : C : Method1" gives
            // "Density", "kg/m3", "15", "C" and "Method1".
            VALVARIAUtility.GetIndependentPropertyDetailInfo(" Density : kg/m3 : 15 : C : Method1", out name, out unit, out parameter, out parameterUnit, out method);
            Assert.Equal(new[] { "Density", "kg/m3", "15", "C", "Method1" }, new[] { name, unit, parameter, parameterUnit, method });

            // The two empty fields between "wt%" and "M2" come back as empty strings, and the last
            // three fill ibp, fbp and cutUnit with "IBP", "350" and "C".
            VALVARIAUtility.GetIndependentPropertyDetailInfo("Sulfur:wt%:::M2:IBP:350:C", out name, out unit, out parameter, out parameterUnit, out method, out ibp, out fbp, out cutUnit);
            Assert.Equal(new[] { "Sulfur", "wt%", "", "", "M2", "IBP", "350", "C" }, new[] { name, unit, parameter, parameterUnit, method, ibp, fbp, cutUnit });

            // Six fields: the cut fields need eight.
            VALVARIAUtility.GetIndependentPropertyDetailInfo("Sulfur:wt%:::M2:IBP", out name, out unit, out parameter, out parameterUnit, out method, out ibp, out fbp, out cutUnit);
            // The fifth field still fills method, yet the sixth, "IBP", is not put into ibp.
            Assert.Equal(new[] { "M2", "", "", "" }, new[] { method, ibp, fbp, cutUnit });

            // Four fields are fewer than the short overload needs, so every out, the name
            // included, comes back empty rather than partly filled.
            VALVARIAUtility.GetIndependentPropertyDetailInfo("Density:kg/m3:15:C", out name, out unit, out parameter, out parameterUnit, out method);
            Assert.All(new[] { name, unit, parameter, parameterUnit, method }, Assert.Empty);

            // A user method's property element is read the same way: a short one gives empty fields.
            var userMethod = VALVARIAUtility.GetUserMethodInformation("M@[a]@[a]@Density:kg/m3");
            // The last @-separated part gives the only independent property; with two colon fields
            // its name is empty, as with the four-field string above.
            Assert.Empty(userMethod.IndependentProperties.Single().PropertyName);
        }

        [Fact]
        public void CutTemperatureMatchesNumberWithinToleranceOrLabelExactly()
        {
            // Numeric text is compared with a tolerance: 350 + TOL/2 is within it and matches,
            // while 350 + 2·TOL on the next line does not.
            Assert.True(VALVARIAUtility.EqualsCutTemp("350", 350 + VALVARIAPreDefineValue.TOL / 2, "FBP"));
            Assert.False(VALVARIAUtility.EqualsCutTemp("350", 350 + VALVARIAPreDefineValue.TOL * 2, "FBP"));
            // A label matches only when the third argument is the same label; the same temperature
            // passed with "FBP" fails.
            Assert.True(VALVARIAUtility.EqualsCutTemp("IBP", VALVARIAPreDefineValue.IBP, "IBP"));
            Assert.False(VALVARIAUtility.EqualsCutTemp("IBP", VALVARIAPreDefineValue.IBP, "FBP"));
        }

        [Fact]
        public void ImportedCutKeepsItsNameAndAFixedParameterIsShownFromItsOwnUnit()
        {
            // Temperature is given in K, so a ValueSI of 323.15 is what the description below
            // reports.
            var units = InMemoryUnitTable.CreateSI(new Dictionary<string, string> { { "Temperature", "K" } });
            var catalogue = new InMemoryPropertyList(units);
            var table = new InMemoryPropertiesForCutsTable(catalogue);
            // The cut runs from 80 to 180 in C; the check is that the table's single cut keeps the
            // name "Naphtha".
            new VALVARIACutDescriptionInformation("Naphtha", "C", "80", "180").CreatEngineCut(table, units);
            Assert.Equal("Naphtha", table.Cuts.Cuts.Single().Name);

            catalogue.Add(new InMemoryProperty("Viscosity") { ParameterName = "T", ParameterUnitDimensionName = "Temperature", ParameterUnits = units.FindDimension("Temperature") });
            IValvariaPropertyInstance viscosity = table.Properties.CreatePropertyInstance("Viscosity");
            // Though the instance's parameter unit is C, the expected text shows the SI value
            // 323.15 in K.
            viscosity.ParameterUnitValue = units.FindDimension("Temperature").FindValue("C");
            viscosity.Parameter.ValueSI = 323.15;
            Assert.Equal(new[] { "Viscosity @ 323.15 K" }, VALVARIAUtility.GetPropertyDescriptionForFixedPropertyInstanceInLibrary(viscosity, null, units));
        }

        [Fact]
        public void HysysExportYieldsAreCumulativeWithoutTheWholeCrudeCut()
        {
            var catalogue = new InMemoryPropertyList(InMemoryUnitTable.CreateSI(new Dictionary<string, string> { { "Temperature", "K" } }));
            catalogue.Add(new InMemoryProperty("CutYieldByVol"));
            var assay = new InMemoryAssay(new InMemoryAssayDescription("Crude A", catalogue) { Description = "A", Country = "", Region = "" });
            IValvariaPropertyInstance yield = assay.Characterization.Properties.CreatePropertyInstance("CutYieldByVol");
            // The first tuple is the whole crude, IBP to FBP at 100; the others are 300–400 at 10
            // and 400–500 at 20.
            foreach (var (lower, upper, value) in new[] { (VALVARIAPreDefineValue.IBP, VALVARIAPreDefineValue.FBP, 100.0), (300.0, 400.0, 10.0), (400.0, 500.0, 20.0) })
            {
                IValvariaCutDescription cut = assay.Characterization.Cuts.CreateCut();
                (cut.Name, cut.LowerTemperature.ValueSI, cut.UpperTemperature.ValueSI) = ("Cut" + upper, lower, upper);
                assay.Characterization.CreateAt(cut, yield).ValueSI = value;
            }
            var root = new XElement("Crudes");
            // The method is private and static, so it is found with NonPublic | Static and invoked
            // with a null target.
            typeof(VALVARIAUtility).GetMethod("AddAssayToRoot", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { assay, "Crude A", root });
            // The whole-crude cut is left out and yields add up in order: P1 is 10 and P2 is 10 +
            // 20 = 30.
            Assert.Equal(new[] { "P1:10", "P2:30" }, root.Descendants("Yield").Single().Elements().Select(e => e.Name + ":" + e.Value));
        }

        [Fact]
        public void LibraryConfigurationIsReadFromTheCustomerFolder()
        {
            // The temp folder is registered as the customer folder; the configuration file is
            // expected in its V12 subfolder.
            HostStandIns.Register(new UnityContainer(), _folder);
            string file = Path.Combine(_folder, "V12", "libraryconfiguration.xml");

            // No file here nor in the install folder: an empty list, and the folder is made.
            VALVARIALibraryConfiguration.Libraries = null;
            // With no file anywhere the getter gives an empty list, not null, and creates the V12
            // folder on the way.
            Assert.Empty(VALVARIALibraryConfiguration.Libraries);
            Assert.True(Directory.Exists(Path.GetDirectoryName(file)));

            var configs = new LibraryConfigs<LibraryConfig>
            {
                new LibraryConfig { Name = "Crudes 2020", FileName = "Crudes", IsBuildIn = true },
                new LibraryConfig { Name = "Mine", FileName = "Mine", FilePath = _folder }
            };
            // Serialized with the same generic type the configuration is read as, so the round
            // trip checks names and flags.
            using (var stream = File.Create(file))
                new XmlSerializer(typeof(LibraryConfigs<LibraryConfig>)).Serialize(stream, configs);
            // Made read-only so the read can be checked for clearing the attribute.
            File.SetAttributes(file, FileAttributes.ReadOnly);
            VALVARIALibraryConfiguration.Libraries = null;
            Assert.Equal(new[] { "Crudes 2020", "Mine" }, VALVARIALibraryConfiguration.Libraries.Select(c => c.Name));
            // IsBuildIn survives the round trip: true only for the first entry.
            Assert.Equal(new[] { true, false }, VALVARIALibraryConfiguration.Libraries.Select(c => c.IsBuildIn));
            Assert.False(new FileInfo(file).IsReadOnly);

            // A broken file is deleted and read as an empty list.
            File.WriteAllText(file, "<LibraryConfigs");
            VALVARIALibraryConfiguration.Libraries = null;
            Assert.Empty(VALVARIALibraryConfiguration.Libraries);
            // With the file gone, the next read takes the no-file path again.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void AssaySearchListsBuiltInAndUserLibrariesByNameAndFiltersOnPropertyValues()
        {
            // The container is built over the temp folder first, so the user library can use its
            // property list before Start runs.
            IUnityContainer container = HostStart.CreateContainer(_folder);
            // A custom library the configuration lists, beside the sample's built-in one.
            var user = new InMemoryAssayLibrary("Mine", Path.Combine(_folder, "Mine.aal"));
            // Two user assays whose only bulk value is SulfurByWt, 2.9 and 0.4.
            foreach (var (assay, sulfur) in new[] { ("Basrah", 2.9), ("Brent", 0.4) })
            {
                var description = new InMemoryAssayDescription(assay, (InMemoryPropertyList)container.Resolve<IValvariaPropertyList>());
                description.SetBulkValue("SulfurByWt", sulfur);
                user.AddAssay(description);
            }
            // Saved as Mine.aal in the temp folder, the FileName and FilePath the configuration
            // entry below points to.
            user.Save();
            // Set in memory rather than read from a file; LibraryText "My library" is the text the
            // grid shows in its library column.
            VALVARIALibraryConfiguration.Libraries = new LibraryConfigs<LibraryConfig>
            {
                new LibraryConfig { Name = "Mine", LibraryText = "My library", FileName = "Mine", FilePath = _folder }
            };
            // Starting with the sample folder adds the built-in SampleCrudes library beside the
            // user one.
            HostStart.Start(container, new Type[0], null, PlotAndDataGatherTests.SampleFolder());
            var manager = container.Resolve<IValvariaAssayLibraryManager>();
            // As the search control gets it; a property column is added through the grid's commands.
            var search = (VALVARIAAssayLibraryManagerViewModel)container.Resolve<IValvariaViewModel>("VALVARIAAssayLibraryManagerViewModel");
            var created = new VALVARIACommandGeneralResult();
            // The command puts a new column view model in created.Result; it is filled in and
            // passed back as the Parameter of AddNewCutProperty.
            search.RunCommand("CreateNewCutPropertyVM", created);
            var column = (VALVARIALimitedCutPropertyVM)created.Result;
            column.PropSelectItem = "Sulfur";
            column.PropRealName = "SulfurByWt";
            search.RunCommand("AddNewCutProperty", new VALVARIACommandGeneralResult { Parameter = column });

            // Column 0 is the assay name, 1 the library text and 4 the added Sulfur column; the
            // user assays are listed before the sample's.
            Assert.Equal(new[] { "Basrah|My library|2.9", "Brent|My library|0.4", "ARL|SampleCrudes|1.836774", "BRT|SampleCrudes|0.368327", "MAY|SampleCrudes|3.222426", "WTI|SampleCrudes|0.259471" },
                search.RawData.DataRecords.Select(r => r[0] + "|" + r[1] + "|" + r[4]));
            // The find-crude screen gets the library by the UI text in the Library column.
            Assert.Same(manager.UserLibraries.Values.Single(), VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager,
                VALVARIALibraryConfiguration.GetLibraryNameByUIText((string)search.RawData.DataRecords[0][1])));

            // A condition in another unit than its column's: density shown in API, asked in kg/m3.
            search.RunCommand("CreateNewCutPropertyVM", created);
            var density = (VALVARIALimitedCutPropertyVM)created.Result;
            (density.PropSelectItem, density.PropRealName, density.PropUnitSelectItem) = ("Density", "StdLiquidDensity", "API");
            search.RunCommand("AddNewCutProperty", new VALVARIACommandGeneralResult { Parameter = density });
            // The operand is in kg/m3 while the column shows API, so the condition carries its own
            // unit; only ARL and BRT lie between 830 and 900.
            search.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "StdLiquidDensity", DataType = typeof(double), Operator = DataColumnFilterOperator.GreaterThan, Operand = 830.0, Unit = "kg/m3" });
            search.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "StdLiquidDensity", DataType = typeof(double), Operator = DataColumnFilterOperator.LessThan, Operand = 900.0, Unit = "kg/m3" });
            // Filtering narrows the items of Table, while RawData keeps every record.
            search.ApplyFilter();
            Assert.Equal(new[] { "ARL", "BRT" }, ((BelneLia.TorroRex.GridControls.Bindings.BindingDataTable)search.Table).ItemsSource.Cast<VALVARIADataRecord>().Select(r => r[0]));
            // Cleared so the sulfur condition below is applied alone.
            search.Conditions.Clear();

            // With no Unit, 2.0 is compared as given: Basrah at 2.9 and MAY at 3.22 pass.
            search.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "SulfurByWt", DataType = typeof(double), Operator = DataColumnFilterOperator.GreaterThan, Operand = 2.0 });
            search.ApplyFilter();
            Assert.Equal(new[] { "Basrah", "MAY" }, ((BelneLia.TorroRex.GridControls.Bindings.BindingDataTable)search.Table).ItemsSource.Cast<VALVARIADataRecord>().Select(r => r[0]));

            search.SelectedLibrary = "My library";
            // Rebuilding for the selected library keeps the sulfur condition, so of the user
            // assays only Basrah is left.
            search.BuildData();
            Assert.Equal(new[] { "Basrah" }, ((BelneLia.TorroRex.GridControls.Bindings.BindingDataTable)search.Table).ItemsSource.Cast<VALVARIADataRecord>().Select(r => r[0]));

            // The grid saves its columns on closing; the next search starts with them.
            search.RunCommand("SaveCutPropertyOptions", null);
            var columns = new VALVARIACommandGeneralResult();
            // A fresh resolve of the same named view model returns the saved columns, and the
            // Sulfur column added above is among them.
            container.Resolve<IValvariaViewModel>("VALVARIAAssayLibraryManagerViewModel").RunCommand("GetCutPropertys", columns);
            Assert.Contains(column, (System.Collections.Generic.List<VALVARIALimitedCutPropertyVM>)columns.Result);
        }
    }
}
