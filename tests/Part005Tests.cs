using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BelneLia.TorroRex.GridControls.Filter;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using FlexCel.XlsAdapter;
using NPOI.XSSF.UserModel;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>The library configuration and the global container are static: classes using them share one collection.</summary>
    [Collection("Library configuration")]
    public class Part005Tests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ValueStringsGiveRelationAndNumber()
        {
            ValvariaValueType type;
            ValvariaRelative relative;
            double value;

            Assert.True(VALVARIAGetValueUtility.GetPropertyValueFromsValue("<=5", out type, out relative, out value));
            Assert.Equal((ValvariaValueType.RelativeVector, ValvariaRelative.CloseOpen, 5.0), (type, relative, value));
            Assert.True(VALVARIAGetValueUtility.GetPropertyValueFromsValue(">3", out type, out relative, out value));
            Assert.Equal((ValvariaValueType.RelativeVector, ValvariaRelative.Open, 3.0), (type, relative, value));
            Assert.True(VALVARIAGetValueUtility.GetPropertyValueFromsValue(">=FBP", out type, out relative, out value));
            Assert.Equal((ValvariaValueType.RelativeVector, ValvariaRelative.OpenClose, VALVARIAPreDefineValue.FBP), (type, relative, value));
            Assert.True(VALVARIAGetValueUtility.GetPropertyValueFromsValue("-5", out type, out relative, out value));
            Assert.Equal((ValvariaValueType.Double, ValvariaRelative.None, -5.0), (type, relative, value));
            Assert.False(VALVARIAGetValueUtility.GetPropertyValueFromsValue("abc", out type, out relative, out value));
            Assert.False(VALVARIAGetValueUtility.GetPropertyValueFromsValue("<x", out type, out relative, out value));
        }

        [Fact]
        public void PropertyDetailSplitsIntoTrimmedFields()
        {
            string name, unit, parameter, parameterUnit, method, ibp, fbp, cutUnit;

            VALVARIAUtility.GetIndependentPropertyDetailInfo(" Density : kg/m3 : 15 : C : Method1", out name, out unit, out parameter, out parameterUnit, out method);
            Assert.Equal(new[] { "Density", "kg/m3", "15", "C", "Method1" }, new[] { name, unit, parameter, parameterUnit, method });

            VALVARIAUtility.GetIndependentPropertyDetailInfo("Sulfur:wt%:::M2:IBP:350:C", out name, out unit, out parameter, out parameterUnit, out method, out ibp, out fbp, out cutUnit);
            Assert.Equal(new[] { "Sulfur", "wt%", "", "", "M2", "IBP", "350", "C" }, new[] { name, unit, parameter, parameterUnit, method, ibp, fbp, cutUnit });

            // Six fields: the cut fields need eight.
            VALVARIAUtility.GetIndependentPropertyDetailInfo("Sulfur:wt%:::M2:IBP", out name, out unit, out parameter, out parameterUnit, out method, out ibp, out fbp, out cutUnit);
            Assert.Equal(new[] { "M2", "", "", "" }, new[] { method, ibp, fbp, cutUnit });

            VALVARIAUtility.GetIndependentPropertyDetailInfo("Density:kg/m3:15:C", out name, out unit, out parameter, out parameterUnit, out method);
            Assert.All(new[] { name, unit, parameter, parameterUnit, method }, Assert.Empty);
        }

        [Fact]
        public void ViscosityIndexRoundTrips()
        {
            double index = VALVARIAUtility.GetVisIndexFromVis(10);

            Assert.Equal(Math.Log(Math.Log(10.8)), index, 12);
            Assert.Equal(10, VALVARIAUtility.GetVisFromVisIndex(index), 9);
            Assert.True(double.IsNaN(VALVARIAUtility.GetVisFromVisIndex(double.NaN)));
        }

        [Fact]
        public void CutTemperatureMatchesNumberWithinToleranceOrLabelExactly()
        {
            Assert.True(VALVARIAUtility.EqualsCutTemp("350", 350 + VALVARIAPreDefineValue.TOL / 2, "FBP"));
            Assert.False(VALVARIAUtility.EqualsCutTemp("350", 350 + VALVARIAPreDefineValue.TOL * 2, "FBP"));
            Assert.True(VALVARIAUtility.EqualsCutTemp("IBP", VALVARIAPreDefineValue.IBP, "IBP"));
            Assert.False(VALVARIAUtility.EqualsCutTemp("IBP", VALVARIAPreDefineValue.IBP, "FBP"));
        }

        [Fact]
        public void JsonKeepsDataMembersAndObjectsGiveNumbersOrText()
        {
            var config = new LibraryConfig { ID = Guid.NewGuid(), Name = "Crudes", IsBuildIn = true, SourceID = 4, IsLoaded = true };

            var read = VALVARIAUtility.DeserializeJsonStringToObject<LibraryConfig>(VALVARIAUtility.GetJsonByObject(config, typeof(LibraryConfig)));

            Assert.Equal((config.ID, "Crudes", true, 4), (read.ID, read.Name, read.IsBuildIn, read.SourceID));
            Assert.False(read.IsLoaded);
            Assert.Equal(42.5, VALVARIAUtility.GetDoubleFromObject(42.5.ToString()));
            Assert.Equal(3.0, VALVARIAUtility.GetDoubleFromObject(3));
            Assert.Null(VALVARIAUtility.GetDoubleFromObject("abc"));
            Assert.Equal(42.5.ToString(), VALVARIAUtility.GetStringFromObject(42.5));
            Assert.Equal("abc", VALVARIAUtility.GetStringFromObject("abc"));
            Assert.Null(VALVARIAUtility.GetStringFromObject(DateTime.Now));
        }

        [Fact]
        public void LibraryConfigurationIsReadFromTheCustomerFolder()
        {
            HostStandIns.Register(new UnityContainer(), _folder);
            string file = Path.Combine(_folder, "V12", "libraryconfiguration.xml");

            // No file here nor in the install folder: an empty list, and the folder is made.
            VALVARIALibraryConfiguration.Libraries = null;
            Assert.Empty(VALVARIALibraryConfiguration.Libraries);
            Assert.True(Directory.Exists(Path.GetDirectoryName(file)));

            var configs = new LibraryConfigs<LibraryConfig>
            {
                new LibraryConfig { Name = "Crudes 2020", FileName = "Crudes", IsBuildIn = true },
                new LibraryConfig { Name = "Mine", FileName = "Mine", FilePath = _folder }
            };
            using (var stream = File.Create(file))
                new XmlSerializer(typeof(LibraryConfigs<LibraryConfig>)).Serialize(stream, configs);
            File.SetAttributes(file, FileAttributes.ReadOnly);
            VALVARIALibraryConfiguration.Libraries = null;
            Assert.Equal(new[] { "Crudes 2020", "Mine" }, VALVARIALibraryConfiguration.Libraries.Select(c => c.Name));
            Assert.Equal(new[] { true, false }, VALVARIALibraryConfiguration.Libraries.Select(c => c.IsBuildIn));
            Assert.False(new FileInfo(file).IsReadOnly);

            // A broken file is deleted and read as an empty list.
            File.WriteAllText(file, "<LibraryConfigs");
            VALVARIALibraryConfiguration.Libraries = null;
            Assert.Empty(VALVARIALibraryConfiguration.Libraries);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void BelneLiaFormatTableIsFoundAndCopied()
        {
            string file = Path.Combine(_folder, "assay.xlsx");
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Assay");
            object[][] rows =
            {
                new object[] { "Crude assay" },
                new object[] { "Property Names" },
                new object[] { "Cut Name", null, null, null, "Whole Crude", "Naphtha" },
                new object[] { "IBP", null, null, null, VALVARIAPreDefineValue.IBP, 30.0 },
                new object[] { "FBP", null, null, null, VALVARIAPreDefineValue.FBP, 180.0 },
                new object[] { "Density", "kg/m3", null, null, 850.0, 720.0 },
                new object[] { "Sulfur", "wt%", null, null, 1.8, 0.05 }
            };
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    if (rows[r][c] is string text) row.CreateCell(c + 1).SetCellValue(text);
                    else if (rows[r][c] is double number) row.CreateCell(c + 1).SetCellValue(number);
                }
            }
            workbook.CreateSheet("Notes").CreateRow(0).CreateCell(1).SetCellValue("No table here");
            using (var stream = File.Create(file))
                workbook.Write(stream);
            var xls = new XlsFile(file);

            var summary = new ValvariaBelneLiaFormat.InputSummary(xls, 1);
            summary.CalculateIndexes();
            DataTable table = summary.GetDataTable();

            Assert.True(summary.IsBelneLiaFormat);
            Assert.Equal((2, 7, 7), (summary.RowStartIndex, summary.RowEndIndex, summary.ColEndIndex));
            Assert.Equal((6, 6), (table.Rows.Count, table.Columns.Count));
            Assert.Equal("Naphtha", table.Rows[ValvariaBelneLiaFormat.InputSummary.CutNameRowIndex][ValvariaBelneLiaFormat.InputSummary.CutStartColIndex + 1]);
            Assert.Equal("Density", table.Rows[ValvariaBelneLiaFormat.InputSummary.PropertyStartRowIndex][ValvariaBelneLiaFormat.InputSummary.PropertyNameColIndex]);
            Assert.Equal(850.0.ToString(), table.Rows[ValvariaBelneLiaFormat.InputSummary.PropertyStartRowIndex][ValvariaBelneLiaFormat.InputSummary.CutStartColIndex]);

            var notes = new ValvariaBelneLiaFormat.InputSummary(xls, 2);
            notes.CalculateIndexes();
            Assert.False(notes.IsBelneLiaFormat);
            Assert.Single(notes.ErrorMessages);
        }

        [Fact]
        public void AssaySearchListsBuiltInAndUserLibrariesByNameAndFiltersOnPropertyValues()
        {
            var container = new UnityContainer();
            HostStandIns.Register(container, _folder);
            var catalogue = (InMemoryPropertyList)container.Resolve<IValvariaPropertyList>();
            catalogue.Add(new InMemoryProperty("SulfurByWt") { UnitDimensionName = "Fraction" });
            var manager = (InMemoryAssayLibraryManager)container.Resolve<IValvariaAssayLibraryManager>();
            var builtIn = new InMemoryAssayLibrary("Crudes");
            manager.AddBuiltInLibrary("CrudesFile", builtIn);
            manager.CreateUserLibrary(_folder, "Mine");
            var user = (InMemoryAssayLibrary)manager.UserLibraries.Values.Single();
            foreach (var (library, assay, sulfur) in new[] { (builtIn, "Arab Light", 1.8), (builtIn, "Maya", 3.4), (user, "Basrah", 2.9), (user, "Brent", 0.4) })
            {
                var description = new InMemoryAssayDescription(assay, catalogue);
                description.SetBulkValue("SulfurByWt", sulfur);
                library.AddAssay(description);
            }
            VALVARIALibraryConfiguration.Libraries = new LibraryConfigs<LibraryConfig>
            {
                new LibraryConfig { Name = "Crudes 2020", LibraryText = "Crudes library", FileName = "CrudesFile", IsBuildIn = true, IsLoaded = true },
                new LibraryConfig { Name = "Mine", LibraryText = "My library", FileName = "Mine", FilePath = _folder, IsLoaded = true }
            };
            // As the search control gets it; a property column is added through the grid's commands.
            var search = (VALVARIAAssayLibraryManagerViewModel)container.Resolve<IValvariaViewModel>("VALVARIAAssayLibraryManagerViewModel");
            var created = new VALVARIACommandGeneralResult();
            search.RunCommand("CreateNewCutPropertyVM", created);
            var column = (VALVARIALimitedCutPropertyVM)created.Result;
            column.PropSelectItem = "Sulfur";
            column.PropRealName = "SulfurByWt";
            search.RunCommand("AddNewCutProperty", new VALVARIACommandGeneralResult { Parameter = column });

            Assert.Equal(new[] { "Arab Light|Crudes library|1.8", "Maya|Crudes library|3.4", "Basrah|My library|2.9", "Brent|My library|0.4" },
                search.RawData.DataRecords.Select(r => r[0] + "|" + r[1] + "|" + r[4]));
            // The find-crude screen gets the library by the UI text in the Library column.
            Assert.Same(user, VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager,
                VALVARIALibraryConfiguration.GetLibraryNameByUIText((string)search.RawData.DataRecords[2][1])));

            search.Conditions.Add(new VALVARIAItemFilterCondition { FieldName = "SulfurByWt", DataType = typeof(double), Operator = DataColumnFilterOperator.GreaterThan, Operand = 2.0 });
            search.ApplyFilter();
            Assert.Equal(new[] { "Maya", "Basrah" }, ((BelneLia.TorroRex.GridControls.Bindings.BindingDataTable)search.Table).ItemsSource.Cast<VALVARIADataRecord>().Select(r => r[0]));

            search.SelectedLibrary = "My library";
            search.BuildData();
            Assert.Equal(new[] { "Basrah" }, ((BelneLia.TorroRex.GridControls.Bindings.BindingDataTable)search.Table).ItemsSource.Cast<VALVARIADataRecord>().Select(r => r[0]));

            // The grid saves its columns on closing; the next search starts with them.
            search.RunCommand("SaveCutPropertyOptions", null);
            var columns = new VALVARIACommandGeneralResult();
            container.Resolve<IValvariaViewModel>("VALVARIAAssayLibraryManagerViewModel").RunCommand("GetCutPropertys", columns);
            Assert.Contains(column, (System.Collections.Generic.List<VALVARIALimitedCutPropertyVM>)columns.Result);
        }
    }
}
