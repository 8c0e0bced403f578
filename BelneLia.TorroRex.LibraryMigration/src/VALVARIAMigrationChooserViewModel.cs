/*
 * Lists custom library files from LibraryDic in a three-column grid: file name, a migrate checkbox
 * and a version chosen from a combo. Set LibraryDic before BuildData, because BuildBindingData
 * reads it to fill RawData, and the new table replaces and tears down the old one. RunCommand's
 * "Migration" copies each checked file from the folder of its chosen version into the V12 folder
 * under the customer path, asking before it overwrites. It then reloads the user assay library and
 * publishes a reload event. Change notifications from RawData for the migrate column are passed on
 * as HasSelectedItem, so bound controls can enable or disable themselves.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace BelneLia.TorroRex.LibraryMigration
{
    public class VALVARIAMigrationChooserViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Grid currently shown; BuildData replaces it and the Table setter tears down the previous
        /// one.
        /// </summary>
        private DataTable _table;
        /// <summary>
        /// Records behind the grid. BuildBindingData clears and refills this same instance, so the
        /// handler attached in the constructor stays attached.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        /// <summary>
        /// Positions inside each record's DataColumns. The grid binding paths "[0]", "[1]" and
        /// "[2]" are built from these, and BuildBindingData adds values in this same order.
        /// </summary>
        private int _filenameindex = 0;
        private int _migrationindex = 1;
        private int _versionindex = 2;

        /// <summary>
        /// Maps a library key such as "UserAssayLibrary" to its available LibraryInfo entries, one
        /// for each version the user can pick.
        /// </summary>
        private Dictionary<string, List<LibraryInfo>> _librarydic = new Dictionary<string, List<LibraryInfo>>();

        public VALVARIAMigrationChooserViewModel() {
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        [Dependency]
        public virtual IEventAggregator EventAggregator { get; set; }

        public DataTable Table
        {
            get { return _table; }
            // When a different table arrives, the old one is unbound first, its item collection is
            // cleared if it is a VALVARIADataCollection, and the table is reset. The notification
            // is raised even when the same reference is assigned again.
            private set
            {
                if (!ReferenceEquals(_table, value))
                {
                    var oldtable = _table as BindingDataTable;
                    if (oldtable != null)
                    {
                        var collection = oldtable.ItemsSource as VALVARIADataCollection;
                        oldtable.ItemsSource = null;
                        if (collection != null) collection.Clear();

                        oldtable.Reset();
                    }

                    _table = value;
                }
                OnPropertyChanged("Table");
            }
        }

        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            private set { _rawData = value; OnPropertyChanged("RawData"); }
        }
        public Dictionary<string, List<LibraryInfo>> LibraryDic
        {
            get { return _librarydic; }
            set { _librarydic = value; OnPropertyChanged("LibraryDic"); }
        }
        /// <summary>
        /// Resolved from the container on every read, so a changed CustomerPath takes effect at
        /// once.
        /// </summary>
        private string CurrentLibraryPath
        {
            get { return Path.Combine(UnityContainer.Resolve<IValvariaOptions>().CustomerPath, "V12"); }
        }

        public bool HasSelectedItem
        {
            // True as soon as any record's migrate column holds true; a null or non-bool value
            // counts as unchecked.
            get
            {
                foreach (VALVARIADataRecord item in RawData.DataRecords)
                {
                    var isselected = item.DataColumns[_migrationindex] as bool?;
                    if (isselected.HasValue && isselected.Value)
                        return true;
                }

                return false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        public override void BuildData()
        {
            Table = BuildBindingData();
        }
        
        /// <summary>
        /// The file name column is frozen and read-only, while the migrate and version columns can
        /// be edited. Only the version column carries the "Version" tag, which FormatTable and
        /// DoPreview use to find it.
        /// </summary>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> list = new List<BindingDataColumn>();

            var width = 150d;

            var asaymanagername = new VALVARIADataColumnWithSetting("[" + _filenameindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.TextLibraryName,
                DefaultDataType = DataRow.StringType,
                Width = width,
                IsColumnSelected = true,
                BindingMode = BindingMode.TwoWay,
                IsFrozen = true,
                CanChangeVisibility = false,
                IsReadOnly = true
            };
            list.Add(asaymanagername);

            var migrate = new VALVARIADataColumnWithSetting("[" + _migrationindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderMigrate,
                DefaultDataType = DataRow.BooleanType,
                Width = width,
                IsColumnSelected = true,
                BindingMode = BindingMode.TwoWay,
                CanChangeVisibility = false,
                IsReadOnly = false
            };
            list.Add(migrate);

            var version = new VALVARIADataColumnWithSetting("[" + _versionindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderVersion,
                DefaultDataType = DataRow.StringType,
                Width = width,
                Tag = "Version",
                IsColumnSelected = true,
                BindingMode = BindingMode.TwoWay,
                CanChangeVisibility = false,
                IsReadOnly = false
            };
            list.Add(version);

            return list;
        }
        /// <summary>
        /// Only three fixed keys are checked, each mapped to a fixed file name. For example, a
        /// "UserComponentLibrary" entry holding versions X and Y gives the row ["components.dat",
        /// false, X], and its combo offers X and Y. Keys that are missing produce no row.
        /// </summary>
        public virtual DataTable BuildBindingData()
        {
            BindingDataTable newtable = new BindingDataTable(CreateBindingFields());

            RawData.Clear();
            // This first record is used only for the assay key; each later key creates its own
            // record.
            VALVARIADataRecord dr = new VALVARIADataRecord();

            if (LibraryDic.ContainsKey("UserAssayLibrary"))
            {
                dr.Tag = LibraryDic["UserAssayLibrary"];
                dr.DataColumns.Add("UserAssayLibrary.aal");
                dr.DataColumns.Add(false);

                // The loop stops after its first item, so the first listed version becomes the
                // default. A null or empty list adds no version value.
                if (dr.Tag != null)
                {
                    foreach (var item in LibraryDic["UserAssayLibrary"])
                    {
                        dr.DataColumns.Add(item.Version);
                        break;
                    }
                }

                RawData.DataRecords.Add(dr);
            }

            if (LibraryDic.ContainsKey("UserComponentLibrary"))
            {
                dr = new VALVARIADataRecord();
                dr.Tag = LibraryDic["UserComponentLibrary"];
                dr.DataColumns.Add("components.dat");
                dr.DataColumns.Add(false);

                if (dr.Tag != null)
                {
                    foreach (var item in LibraryDic["UserComponentLibrary"])
                    {
                        dr.DataColumns.Add(item.Version);
                        break;
                    }
                }

                RawData.DataRecords.Add(dr);
            }

            if (LibraryDic.ContainsKey("UserPropertyLibrary"))
            {
                dr = new VALVARIADataRecord();
                dr.Tag = LibraryDic["UserPropertyLibrary"];
                dr.DataColumns.Add("propertyTable.dat");
                dr.DataColumns.Add(false);

                if (dr.Tag != null)
                {
                    foreach (var item in LibraryDic["UserPropertyLibrary"])
                    {
                        dr.DataColumns.Add(item.Version);
                        break;
                    }
                }

                RawData.DataRecords.Add(dr);
            }

            // Items are bound before FormatTable runs, because FormatTable walks the rows built
            // from these records.
            newtable.ItemsSource = RawData.DataRecords;

            FormatTable(newtable);

            return newtable;
        }
        /// <summary>
        /// Turns each version cell into a combo that lists every version in the record's Tag list.
        /// Rows whose Tag is not a LibraryInfo list keep the default cell, and an empty table is
        /// left unchanged.
        /// </summary>
        private void FormatTable(BindingDataTable table)
        {
            if (table.Rows.Count > 0 && table.Columns.Count > 0)
            {
                foreach (var col in table.Columns)
                {
                    if (col.Tag != null && string.Equals(col.Tag.ToString(), "Version"))
                    {
                        foreach (var row in table.Rows)
                        {
                            var baserow = row as BindingDataRow;
                            if (baserow != null)
                            {
                                var dr = baserow.DataItem as VALVARIADataRecord;
                                if (dr != null && dr.Tag != null)
                                {
                                    var collection = dr.Tag as List<LibraryInfo>;
                                    if (collection != null)
                                    {
                                        row[col].UIType = CellUIType.Combo;
                                        row[col].ItemsSource = GetLibraryVersions(collection);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The property name is mapped to a column index. Only a change to the migrate column
        /// (index 1) raises HasSelectedItem; edits to the version column do not.
        /// </summary>
        public void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var record = sender as VALVARIADataRecord;
            var currentobj = record.Tag;

            if (VALVARIAUtility.GetDataIndexFromString(e.PropertyName) == _migrationindex )
            {
                OnPropertyChanged("HasSelectedItem");
            }
        }
        /// <summary>
        /// Keeps the list's order and any duplicate versions, so the combo mirrors LibraryDic
        /// exactly.
        /// </summary>
        public List<string> GetLibraryVersions(List<LibraryInfo> assaylibs)
        {
            List<string> versions = new List<string>();
            foreach (var item in assaylibs)
            {
                versions.Add(item.Version);
            }

            return versions;
        }
        /// <summary>
        /// Command names are matched case-sensitively, and unknown or empty names are ignored.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname)) return;

            if (commandname.Equals("Migration"))
            {
                DoMigration(args);
            }
            else if (commandname.Equals("Preview"))
            {
                DoPreview(args);
            }
            else if (commandname.Equals("CreateCustomizeDirectory"))
            {
                // Creates the V12 folder only if it does not exist yet; nothing is copied here.
                if (!Directory.Exists(CurrentLibraryPath))
                {
                    Directory.CreateDirectory(CurrentLibraryPath);
                }
            }
        }
        private void DoMigration(object args)
        {
            // Set just before each copy is tried, so the reload step below also runs when
            // File.Copy itself throws.
            bool isneedloadlib = false;
            foreach (VALVARIADataRecord item in RawData.DataRecords)
            {
                var isselected = item.DataColumns[_migrationindex] as bool?;
                if (isselected.HasValue && isselected.Value)
                {
                    string filename = item.DataColumns[_filenameindex].ToString();
                    string version = item.DataColumns[_versionindex].ToString();

                    if (item.Tag != null)
                    {
                        var collection = item.Tag as List<LibraryInfo>;
                        if (collection != null)
                        {
                            // Picks the entry whose Version equals the version cell's text; that
                            // entry's Path is the source folder.
                            var assaylib = collection.FirstOrDefault(i => string.Equals(i.Version, version));

                            // If creating the folder fails, the error is shown and only this
                            // record is skipped; later records are still tried.
                            if (!Directory.Exists(CurrentLibraryPath))
                            {
                                try
                                {
                                    Directory.CreateDirectory(CurrentLibraryPath);
                                }
                                catch (Exception exp)
                                {
                                    System.Windows.MessageBox.Show(exp.Message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                                    continue;
                                }
                            }
                            
                            try
                            {
                                bool overwrite = false;
                                // The target keeps the source file name. Answering No to the
                                // overwrite prompt skips this record without setting
                                // isneedloadlib.
                                var newFilenamePath = CurrentLibraryPath + "\\" + filename;

                                if (File.Exists(newFilenamePath))
                                {
                                    if (System.Windows.MessageBox.Show(newFilenamePath + VALVARIABasicScreensResource.MessageOverwrite, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                    {
                                        overwrite = true;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                isneedloadlib = true;

                                // Source is the chosen version's folder joined with the same file
                                // name. overwrite is true only after the user said Yes, so a file
                                // that appears between the check and the copy is not replaced.
                                File.Copy(assaylib.Path + "\\" + filename, CurrentLibraryPath + "\\" + filename, overwrite);
                            }
                            catch (Exception exp)
                            {
                                // Errors are shown one record at a time, and the loop goes on with
                                // the next record.
                                System.Windows.MessageBox.Show(exp.Message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                            }
                        }
                    }
                }
            }

            // Runs once after all records, not once per file. The assay library is reloaded only
            // when its file exists in V12 and RemoveUserLibrary reports success. The reload event
            // and the finished message follow whichever files were copied.
            if (isneedloadlib)
            {
                var manager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
                var f = new FileInfo(Path.Combine(CurrentLibraryPath, "UserAssayLibrary.aal"));
                if (f.Exists)
                {
                    if(manager.RemoveUserLibrary(CurrentLibraryPath + "\\", "UserAssayLibrary"))
                    {
                        manager.LoadUserLibrary(CurrentLibraryPath + "\\", "UserAssayLibrary");
                    }                   
                }
                EventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Publish(new VALVARIACustomLibraryReloadEventArgs());

                System.Windows.MessageBox.Show(VALVARIABasicScreensResource.MessageCopyFinished, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Reads only the first column tagged "Version", because of the break. For each row it
        /// looks up the LibraryInfo matching the displayed version and hands it to GetPreviewInfo.
        /// </summary>
        private void DoPreview(object args)
        {
            foreach (var col in Table.Columns)
            {
                if (col.Tag != null && string.Equals(col.Tag.ToString(), "Version"))
                {
                    foreach (var row in Table.Rows)
                    {
                        var baserow = row as BindingDataRow;
                        if (baserow != null)
                        {
                            var dr = baserow.DataItem as VALVARIADataRecord;
                            if (dr != null && dr.Tag != null)
                            {
                                var collection = dr.Tag as List<LibraryInfo>;
                                if (collection != null)
                                {
                                    var info = collection.FirstOrDefault(i => string.Equals(i.Version, row[col].ValueAsString));

                                    GetPreviewInfo(info);
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }
        private void GetPreviewInfo(LibraryInfo info)
        {
            if (string.Equals(info.LibraryType,""))
            {
                var manager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            }
        }
    }
}
