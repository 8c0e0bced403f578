/*
 * Shows the user-defined (non-built-in) assay libraries listed in
 * VALVARIALibraryConfiguration.Libraries as a read-only grid, and carries out the create, add,
 * modify, delete, remove, update and view commands on them. BuildBindingData turns each
 * configuration entry into an eight-cell VALVARIADataRecord in RawData. The cell positions match
 * the "[n]" binding paths made by CreateBindingFields, and the Table setter wraps the records in a
 * BindingDataTable. RunCommand is the single entry point. Most commands change the assay library
 * manager resolved from UnityContainer and the shared Libraries list, rewrite
 * libraryconfiguration.xml under the customer path's V12 folder, and then rebuild the grid through
 * BuildData; create instead appends one row with AddRow. The view and close steps find the
 * matching child view models of the assay library summary view model by library name and publish
 * screen events for them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;

using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
    /// Overrides BuildData and RunCommand from VALVARIABasicViewModel and raises its own
    /// PropertyChanged for Table and RawData. UnityContainer and Type are not declared in this
    /// class, so they come from the base class.
    /// </summary>
    public class LibraryManageViewModel : VALVARIABasicViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Grid currently bound to the view; it is replaced only through the Table setter, which
        /// releases the previous grid first.
        /// </summary>
        private DataTable _table;

        public LibraryManageViewModel()
        {

        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Raises PropertyChanged with the given property name and does nothing while no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            // we have a listener registered with this event
            if (PropertyChanged != null)

            {
                PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }

        }

        [Unity.Dependency]
        public virtual IEventAggregator EventAggregator { get; set; }

        public DataTable Table
        {
            get
            {
                return _table;
            }

            // Before switching to a new table, the old BindingDataTable is detached from its items
            // source, and that source is emptied when it is a VALVARIADataCollection. The old
            // table is then reset, so it no longer holds the previous records. Assigning the same
            // table again skips this release but still raises the notification.
            private set
            {
                if (_table != value)
                {
                    BindingDataTable table = _table as BindingDataTable;
                    if (table != null)
                    {
                        VALVARIADataCollection source = table.ItemsSource as VALVARIADataCollection;
                        table.ItemsSource = null;
                        if (source != null)
                        {
                            source.Clear();
                        }

                        table.Reset();
                    }
                    _table = value;
                }

                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Records behind the grid, one per non-built-in library; BuildBindingData clears and
        /// refills its DataRecords, and AddRow appends to it.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            private set { _rawData = value; OnPropertyChanged("RawData"); }
        }
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        /// <summary>
        /// Cell positions inside each record's DataColumns. CreateBindingFields binds column n to
        /// the path "[n]", so every row builder must add its cells in exactly this order, 0 through
        /// 7, or values appear under the wrong headers. The library name index keeps its default of
        /// 0.
        /// </summary>
        private int _librarynameindex;
        private int _creatorindex = 1;
        private int _accessindex = 2;
        private int _fileattributeindex = 3;
        private int _createdateindex = 4;
        private int _modifieddateindex = 5;
        private int _assaynumberindex = 6;
        private int _filepathindex = 7;
        /// <summary>
        /// Rebuilds the grid from the current configuration and swaps it in through the Table
        /// setter, which releases the previous grid and raises the change notification.
        /// </summary>
        public override void BuildData()
        {
            Table = BuildBindingData();
        }

        /// <summary>
        /// Builds the eight grid columns, one per record cell. Each column binds by indexer path,
        /// so with _creatorindex set to 1 the path is "[1]" and the column shows DataColumns[1].
        /// All columns are read-only, 120 wide, selected, and have CanChangeVisibility off. Only
        /// the assay count column is typed Int32; the rest are strings.
        /// </summary>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> dataFields = new List<BindingDataColumn>();

            double colwidth=120;
            VALVARIADataColumnWithSetting cName = new VALVARIADataColumnWithSetting("[" + _librarynameindex.ToString() + "]")
               {
                   Header = VALVARIABasicScreensResource.TextLibraryName


                   ,
                   DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType
                   ,
                   Width = colwidth
                   ,
                   IsColumnSelected = true
                   ,
                   BindingMode = BindingMode.TwoWay
                   ,
                   CanChangeVisibility = false
                   ,
                   IsReadOnly = true
                   
               };

            dataFields.Add(cName);

            VALVARIADataColumnWithSetting cCreator = new VALVARIADataColumnWithSetting("[" + _creatorindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderCreator
                ,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType
                ,
                Width = colwidth
                ,
                IsColumnSelected = true
                ,
                BindingMode = BindingMode.TwoWay
                ,
                CanChangeVisibility = false
                   ,
                IsReadOnly = true
            };

            dataFields.Add(cCreator);

            VALVARIADataColumnWithSetting cAccessibility = new VALVARIADataColumnWithSetting("[" + _accessindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderAccess
                ,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType
                ,
                Width = colwidth
                ,
                IsColumnSelected = true
                ,
                BindingMode = BindingMode.TwoWay
                ,
                CanChangeVisibility = false
                   ,
                IsReadOnly = true
            };

            dataFields.Add(cAccessibility);

            VALVARIADataColumnWithSetting cfileabttribute = new VALVARIADataColumnWithSetting("[" + _fileattributeindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderFileAttribute
                ,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType
                ,
                Width = colwidth
                ,
                IsColumnSelected = true
                ,
                BindingMode = BindingMode.TwoWay
                ,
                CanChangeVisibility = false
                ,
                IsReadOnly = true
            };

            dataFields.Add(cfileabttribute);

            VALVARIADataColumnWithSetting cDateCreated = new VALVARIADataColumnWithSetting("[" + _createdateindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderDateCreated
                ,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType
                ,
                Width = colwidth
                ,
                IsColumnSelected = true
                ,
                BindingMode = BindingMode.TwoWay
                ,
                CanChangeVisibility = false
                ,
                IsReadOnly = true
            };

            dataFields.Add(cDateCreated);

            VALVARIADataColumnWithSetting cDateModified = new VALVARIADataColumnWithSetting("[" + _modifieddateindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderDateModified
                ,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType
                ,
                Width = colwidth
                ,
                IsColumnSelected = true
                ,
                BindingMode = BindingMode.TwoWay
                ,
                CanChangeVisibility = false
                ,
                IsReadOnly = true
            };

            dataFields.Add(cDateModified);

            // Assay count is the only numeric column; its cell holds library.AssayCount, or 0 when
            // no library was found.
            VALVARIADataColumnWithSetting cAssayNumber = new VALVARIADataColumnWithSetting("[" + _assaynumberindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderAssayNumber
                ,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.Int32Type
                ,
                Width = colwidth
                ,
                IsColumnSelected = true
                ,
                BindingMode = BindingMode.TwoWay
                ,
                CanChangeVisibility = false
                ,
                IsReadOnly = true
            };

            dataFields.Add(cAssayNumber);

            // The last cell holds the path the row was checked against. BuildBindingData puts a
            // folder path here when the configuration has no FilePath.
            VALVARIADataColumnWithSetting cPath = new VALVARIADataColumnWithSetting("[" + _filepathindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderPath
                ,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType
                ,
                Width = colwidth
                ,
                IsColumnSelected = true
                ,
                BindingMode = BindingMode.TwoWay
                ,
                CanChangeVisibility = false
                ,
                IsReadOnly = true
            };

            dataFields.Add(cPath);

            return dataFields;
        }

        /// <summary>
        /// Asks the assay library summary view model to run its CheckLibrary command.
        /// BuildBindingData calls this before it reads the configuration list.
        /// </summary>
        private void CheckLibrary()
        {
                // Nothing runs when there is no library view model or it has no summary child. The
                // summary child is looked up by its type name.
                var model = (from vm in UnityContainer.Resolve<IValvariaDocument>().Models where String.Equals(vm.Type, "VALVARIALibraryViewModel") select vm).FirstOrDefault();
                if (model != null)
                {
                    var assaylibrarysummaryvm = (from vm in model.Children where String.Equals(vm.Type, "VALVARIAAssayLibrarySummaryViewModel") select vm).FirstOrDefault();
                    if (assaylibrarysummaryvm != null)
                    {
                        assaylibrarysummaryvm.RunCommand("CheckLibrary", null);
                    }
                }
        }


        /// <summary>
        /// Builds a fresh grid from VALVARIALibraryConfiguration.Libraries. Built-in entries are
        /// skipped, and each remaining entry yields one record whose eight cells follow the index
        /// fields: library text, names from the privilege string, access text, file attribute text,
        /// created date, modified date, assay count and path. Missing values are stored as null.
        /// The record's Tag keeps the LibraryConfig so that FormatTable and ExportTableModel can
        /// reach it.
        /// </summary>
        public virtual DataTable BuildBindingData()
        {
            BindingDataTable table = new BindingDataTable(CreateBindingFields());
            var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            CheckLibrary();

            // RawData is emptied first so that a rebuild never duplicates rows; its DataRecords
            // become the new table's items source further down.
            this.RawData.Clear();
            foreach (LibraryConfig config in VALVARIALibraryConfiguration.Libraries)
            {
                if (!config.IsBuildIn)
                {
                    IValvariaAssayLibrary library = null;
                    // The library is null when the manager has no library for this path and name.
                    // The creator cell then falls back to null and the assay count to 0.
                    library = VALVARIAUtility.GetCustomAssayLibraryByFilePath(assaylibrarymanager, config.FilePath, config.FileName);

                    string filepath = config.FilePath;
                    VALVARIADataRecord row = new VALVARIADataRecord();
                    filepath = config.GetFullPath();
                    var fileinfo = new FileInfo(filepath);
                    // IsFail is only set here while it is still false. A missing file marks the
                    // entry failed, but an entry that has already failed stays failed even if its
                    // file is back. Within this class, only UpdateCustomLibrary clears the flag.
                    if(!config.IsFail)
                    {
                        if(!fileinfo.Exists)
                        {
                            config.IsFail = true;
                        }
                        else
                        {
                            config.IsFail = false;
                        }
                    }
                    row.Tag = config;
                    row.DataColumns.Add(config.LibraryText);
                    int filecnt = 0;
                    if (library != null)
                    {
                        List<string> otherpart; List<string> self;
                        // Directory sources split the privilege string with GetSeller and all
                        // other sources with GetCreator; only the first list that comes back is
                        // shown in the grid.
                        if (config.SourceID == (int)LibrarySourceType.AFAMLDirectory)
                        {
                            PrivilegeStringHelper.GetSeller(config.OtherPartPrivilege, out otherpart, out self);
                        }
                        else
                        {
                            PrivilegeStringHelper.GetCreator(config.OtherPartPrivilege, out otherpart, out self);
                        }

                        // Each name is followed by a semicolon, so the names "a" and "b" become
                        // "a;b;", and an empty list gives an empty string.
                        StringBuilder sb = new StringBuilder();
                        foreach (string cr in otherpart)
                        {
                            sb.Append(cr);
                            sb.Append(";");
                        }
                        row.DataColumns.Add(sb.ToString());
                        row.DataColumns.Add(PrivilegeStringHelper.GetStringByAccessType(config.Access));
                    }
                    else
                    {
                        row.DataColumns.Add(null);
                        row.DataColumns.Add(PrivilegeStringHelper.GetStringByAccessType(config.Access));
                    }

                    // When FilePath is empty, the path that is shown and checked becomes the
                    // customer path's V12 folder instead of the full file path taken above.
                    if (string.IsNullOrEmpty(config.FilePath))
                    {
                        if (config.IsBuildIn)
                        {
                            filepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        }
                        else
                        {
                            filepath = Path.Combine(UnityContainer.Resolve<IValvariaOptions>().CustomerPath, "V12");
                        }
                    }

                    var dinfo = new FileInfo(filepath);
                    // Failed entries get three null cells. Otherwise, the attribute and date cells
                    // come from the file when FileInfo reports that it exists, and are null when
                    // it does not.
                    if (config.IsFail)
                    {
                        row.DataColumns.Add(null);
                        row.DataColumns.Add(null);
                        row.DataColumns.Add(null);
                    }
                    else
                    if (dinfo.Exists)
                    {
                        // The attributes are kept on the config because ModifyCustomLibrary and
                        // UpdateCustomLibrary test its ReadOnly bit. For example, ReadOnly plus
                        // Archive is 1 | 32 = 33, and 33 & 1 equals 1, so the row shows the
                        // read-only text.
                        config.FileAttribute = (int)dinfo.Attributes;
                        if ((config.FileAttribute & (int)FileAttributes.ReadOnly) == (int)FileAttributes.ReadOnly)
                            row.DataColumns.Add(VALVARIABasicScreensResource.FileAttributeReadOnly);
                        else
                            row.DataColumns.Add(VALVARIABasicScreensResource.FileAttributeWritable);
                        row.DataColumns.Add(dinfo.CreationTime.ToShortDateString());
                        row.DataColumns.Add(dinfo.LastWriteTime.ToShortDateString());
                    }
                    else
                    {
                        row.DataColumns.Add(null);
                        row.DataColumns.Add(null);
                        row.DataColumns.Add(null);
                    }

                    if (library != null)
                    {
                        row.DataColumns.Add(library.AssayCount);
                    }
                    else
                    {
                        row.DataColumns.Add(0);
                    }

                    row.DataColumns.Add(filepath);

                    RawData.DataRecords.Add(row);
                }
            }


            // The table is bound only after every record is in place. FormatTable then walks the
            // rows that this items source produces.
            table.ItemsSource = RawData.DataRecords;
            FormatTable(table);
            return table;
        }

        /// <summary>
        /// Paints every cell light grey in each row whose record Tag is a LibraryConfig with IsFail
        /// set. Rows that are not BindingDataRow, or that have no such Tag, are left unchanged.
        /// IsFail is read at this point, so an entry marked failed during the same BuildBindingData
        /// call is already shaded.
        /// </summary>
        private void FormatTable(BindingDataTable table)
        {
            foreach (DataRow thisrow in table.Rows)
            {
                var bdr = thisrow as BindingDataRow;
                if (bdr != null)
                {
                    VALVARIADataRecord thisRecord = bdr.DataItem as VALVARIADataRecord;
                    if (thisRecord != null)
                    {
                        var config = thisRecord.Tag as LibraryConfig;
                        if (config != null && config.IsFail)
                        {
                            foreach (DataColumn col in table.Columns)
                            {
                                thisrow[col].Background =new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Dispatches the screen's commands by name; an empty or unknown name does nothing.
        /// "create" and "add" expect a single LibraryConfig. The list commands expect a
        /// List&lt;LibraryConfig&gt; and are skipped when args is anything else.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if(string.IsNullOrEmpty(commandname))
            {
                return;
            }

            switch (commandname)
            {
                case "create":
                    {
                        LibraryConfig config = args as LibraryConfig;
                        CreateCustomLibrary(config);
                    }
                    break;
                case "add":
                    {
                        LibraryConfig config = args as LibraryConfig;
                        AddCustomLibrary(config);
                    }
                    break;
                case "modify":
                    {
                        List<LibraryConfig> configs = args as List<LibraryConfig>;
                        if (configs != null)
                            ModifyCustomLibrary(configs);
                    }
                    break;
                case "delete":
                    {
                        List<LibraryConfig> configs = args as List<LibraryConfig>;
                        if (configs != null)
                            DeleteCustomLibrary(configs);
                    }
                    break;
                case "remove":
                    {
                        List<LibraryConfig> configs = args as List<LibraryConfig>;
                        if (configs != null)
                            RemoveCustomLibrary(configs);
                    }
                    break;
                case "update":
                    {
                        List<LibraryConfig> configs = args as List<LibraryConfig>;
                        if (configs != null)
                            UpdateCustomLibrary(configs);
                    }
                    break;

                case "view":
                    {
                        List<LibraryConfig> configs = args as List<LibraryConfig>;
                        if (configs != null)
                            ViewCustomLibrary(configs);
                    }
                    break;
                // Exports the current grid into a new TableModel and hands it back through the
                // caller's VALVARIACommandGeneralResult; any other argument type is ignored.
                case "ExportTableModel":
                    {
                        var result = args as VALVARIACommandGeneralResult;
                        if (result != null)
                        {
                            var model = new TableModel();
                            ExportTableModel(Table as BindingDataTable, model);
                            result.Result = model;
                        }
                    }
                    break;
                // Tells each child of the summary view model to refresh its name and then
                // publishes the reload event. Both steps are skipped when the document has no view
                // model of that type.
                case "UpdateLibraryViewModel":
                    {
                        var res = UnityContainer.Resolve<IValvariaDocument>().GetViewModelByType("VALVARIAAssayLibrarySummaryViewModel");
                        if (res != null)
                        {
                            foreach (var each in res.Children)
                            {
                                each.RunCommand("UpdateViewModelName", null);
                            }
                            EventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Publish(new VALVARIACustomLibraryReloadEventArgs());
                        }
                    }
                    break;

                default:
                                        
                    break;

            }

        }

       
        /// <summary>
        /// Opens a new tab for each summary child whose LibraryConfig Name equals one of the given
        /// names. Each tab uses the child's main factory key and subject, and a pane name made from
        /// its DataId. Matching is exact and case-sensitive, and nothing opens when the library
        /// view model or its summary child is absent.
        /// </summary>
        private void ViewCustomLibrary(List<LibraryConfig> configs)
        {
            var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();

            {
                var model = (from vm in UnityContainer.Resolve<IValvariaDocument>().Models where String.Equals(vm.Type, "VALVARIALibraryViewModel") select vm).FirstOrDefault();
                if (model != null)
                {
                    var assaylibrarysummaryvm = (from vm in model.Children where String.Equals(vm.Type, "VALVARIAAssayLibrarySummaryViewModel") select vm).FirstOrDefault();
                    if (assaylibrarysummaryvm != null)
                    {

                        List<IValvariaViewModel> children = new List<IValvariaViewModel>();
                        // A child whose name matches two entries in configs is collected, and
                        // later opened, once for each match.
                        foreach (LibraryConfig config in configs)
                        {
                            foreach (var child in assaylibrarysummaryvm.Children)
                            {
                                var res = child.GetDataObject() as LibraryConfig;
                                if(res != null)
                                {
                                    if (String.Equals(res.Name, config.Name))
                                    {
                                        children.Add(child);
                                    }
                                }
                            }
                        }

                        foreach (IValvariaViewModel child in children)
                        {
                            var key = child.DataId.ToString();
                            var factorykey = child.NodeConfig.MainFactoryKey;
                            ScreenSubject subject = child.NodeConfig.MainSubject as ScreenSubject;
                            ShowScreenEventArgs eventargs = new ShowScreenEventArgs
                            {
                                ScreenFactoryKey = factorykey,
                                ScreenSubject = subject,
                                PaneName = VALVARIANavigatorTreeNode.MakeLegalPaneName(key),
                                CreateNewTab = true,
                                InitialLocation = ScreenLocation.Default
                            };

                            EventAggregator.GetEvent<ShowScreenEvent>().Publish(eventargs);

                        }

                    }
                }
            }

        }

        /// <summary>
        /// Creates a new library file for config and registers it; a null config does nothing. The
        /// folder is created if it is missing, and res becomes true only when CreateUserLibrary
        /// returns true. Exceptions are caught without a message. A throw before that call
        /// therefore ends in the failure message, while a throw from the key lookup or the
        /// privilege step leaves res as CreateUserLibrary set it.
        /// </summary>
        public void CreateCustomLibrary(LibraryConfig config)
        {
            if (config != null)
            {
                var configs = VALVARIALibraryConfiguration.Libraries;
                var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
                bool res=false;
                {
                    try
                    {
                        if (!Directory.Exists(config.FilePath))
                        {
                            Directory.CreateDirectory(config.FilePath);
                        }

                        res = assaylibrarymanager.CreateUserLibrary(config.FilePath, config.FileName);
                        var akey=VALVARIAUtility.GetCustomAssayLibraryKeyByFilePath(assaylibrarymanager, config.FilePath ,config.FileName );
                        assaylibrarymanager.SetUserLibraryPrivilege(akey, config.OtherPartPrivilege);
                    }
                    catch (Exception )
                    {
                    }
                }


                // On success, the config joins the shared list with read-write access, and a
                // single row is appended through AddRow instead of a full rebuild. The
                // configuration file is rewritten before the success message is shown and the
                // Replace event is published.
                if (res)
                {
                    configs.Add(config);
                    config.IsLoaded = true;
                    config.Access = (int)VALVARIABasicConfigurationCommons.AccessType.ReadWrite;
                    this.AddRow(config);
                    // Every command here writes the configuration to the same place: the
                    // V12\libraryconfiguration.xml file under the customer path.
                    VALVARIALibraryConfiguration.GenerateLibraryConfigurationFile(Path.Combine(UnityContainer.Resolve<IValvariaOptions>().CustomerPath , "V12", "libraryconfiguration.xml"));

                    VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIABasicScreensResource.MessageCreateLibrarySucess
    , VALVARIAMessageBoxWindowButton.OK
    , VALVARIAMessageBoxWindowImage.Information
    );
                    EventAggregator.GetEvent<VALVARIACustomLibraryChangedEvent>().Publish(new VALVARIACustomLibraryChangedEventArgs { Configs = new List<LibraryConfig> { config }, ChangedType = VALVARIAAssayChangedType.Replace });
                }
                else
                {
                    VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIABasicScreensResource.MessageCreateLibraryFail
    , VALVARIAMessageBoxWindowButton.OK
    , VALVARIAMessageBoxWindowImage.Information
    );
                }
            }
        }

        /// <summary>
        /// Appends one record for config to RawData, in the same eight-cell order that
        /// BuildBindingData uses. Built-in configs, and configs whose library the manager cannot
        /// find, add nothing. Unlike BuildBindingData, it always splits the privilege with
        /// GetCreator and does not look at IsFail.
        /// </summary>
        public void AddRow(LibraryConfig config)
        {
            if (config.IsBuildIn)
            {
                return;
            }

            var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            IValvariaAssayLibrary library = null;
            library = VALVARIAUtility.GetCustomAssayLibraryByFilePath(assaylibrarymanager, config.FilePath, config.FileName);
            if(library == null)
            {
                return;
            }
            VALVARIADataRecord row = new VALVARIADataRecord();
            row.Tag = config;
            row.DataColumns.Add(config.LibraryText);
            List<string> otherpart; List<string> self;
            PrivilegeStringHelper.GetCreator(config.OtherPartPrivilege, out otherpart, out self);
            var sb = new StringBuilder();
            foreach (string cr in otherpart)
            {
                sb.Append(cr);
                sb.Append(";");
            }
            row.DataColumns.Add(sb.ToString());
            row.DataColumns.Add(PrivilegeStringHelper.GetStringByAccessType(config.Access));

            string filepath = config.FilePath;
            if (string.IsNullOrEmpty(config.FilePath))
            {
                if (config.IsBuildIn)
                {
                    filepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                else
                {
                    filepath = Path.Combine(UnityContainer.Resolve<IValvariaOptions>().CustomerPath , "V12");
                }
            }
            // The path that is shown and checked here is always config.GetFullPath().
            filepath = config.GetFullPath();
            var dinfo = new FileInfo(filepath);
            if (dinfo.Exists)
            {
                config.FileAttribute = (int)dinfo.Attributes;
                if ((config.FileAttribute & (int)FileAttributes.ReadOnly) == (int)FileAttributes.ReadOnly)
                    row.DataColumns.Add(VALVARIABasicScreensResource.FileAttributeReadOnly);
                else
                    row.DataColumns.Add(VALVARIABasicScreensResource.FileAttributeWritable);
                row.DataColumns.Add(dinfo.CreationTime.ToShortDateString());
                row.DataColumns.Add(dinfo.LastWriteTime.ToShortDateString());
            }
            else
            {
                row.DataColumns.Add(null);
                row.DataColumns.Add(null);
                row.DataColumns.Add(null);
            }

            row.DataColumns.Add(library.AssayCount);
            row.DataColumns.Add(filepath);

            RawData.DataRecords.Add(row);
        }

        /// <summary>
        /// Loads an existing library file and records it in the configuration. A load exception
        /// shows its message and stops. A false load result, or a key missing from UserLibraries,
        /// stops silently and leaves both config and the list unchanged.
        /// </summary>
        public void AddCustomLibrary(LibraryConfig config)
        {
            var configs = VALVARIALibraryConfiguration.Libraries;
            bool loadsuccess = false;
            var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            {
                try
                {
                    loadsuccess = assaylibrarymanager.LoadUserLibrary(config.FilePath, config.FileName);
                }
                catch (Exception ex)
                {
                    VALVARIAMessageService.HandleMessage(ex.Message);
                    return;
                }
            }

            

            if (loadsuccess)
            {
                var key = VALVARIAUtility.GetCustomAssayLibraryKeyByFilePath(assaylibrarymanager, config.FilePath, config.FileName);

                if (assaylibrarymanager.UserLibraries.ContainsKey(key))
                {
                    // Each successful add gets a new ID, which ExportTableModel later writes into
                    // the row's LibraryId tag.
                    config.ID = Guid.NewGuid();

                    var otherpart = assaylibrarymanager.GetUserLibraryPrivilege(key);

                    
                    config.SourceID = (int)LibrarySourceType.AFAML;
                    config.OtherPartPrivilege = assaylibrarymanager.GetUserLibraryPrivilege(key);
                    List<string> otherpartlist; List<string> selflist;
                    // When GetSeller finds any names in the first list, the library is treated as
                    // a directory source: it is made read-only in the manager and its access is
                    // forced to ReadOnly. Otherwise, access is derived from the privilege string.
                    PrivilegeStringHelper.GetSeller(otherpart, out otherpartlist, out selflist);
                    if (otherpartlist.Count > 0)
                    {
                        assaylibrarymanager.UserLibraries[key].MakeReadOnly();
                        config.SourceID = (int)LibrarySourceType.AFAMLDirectory;
                        config.Access = (int)VALVARIABasicConfigurationCommons.AccessType.ReadOnly;
                    }
                    else
                    {
                        config.Access = (int)PrivilegeStringHelper.GetAccessType(config.OtherPartPrivilege);
                    }
                }
                else
                {
                    return;
                }

                // Missing display names fall back to the file name, so a file "Assay" with no
                // Name, NodeText or LibraryText shows "Assay" in all three.
                if (string.IsNullOrEmpty(config.Name))
                {
                    config.Name = config.FileName;
                }
                if (string.IsNullOrEmpty(config.NodeText))
                {
                    config.NodeText = config.FileName;
                }
                if (string.IsNullOrEmpty(config.LibraryText))
                {
                    config.LibraryText = config.FileName;
                }

                config.IsLoaded = true;
                // Duplicate check: an existing entry matches when both full paths with ".aal"
                // agree ignoring case. For example, "C:\Lib" + "Assay" matches "c:\LIB" + "assay".
                // An entry also matches when FilePath and FileName are exactly equal, which covers
                // entries with empty parts.
                var fullpath = Path.Combine(config.FilePath, config.FileName + ".aal");
                
                var cfg = (from l in configs
                           where
                            (!string.IsNullOrEmpty(l.FilePath) && !string.IsNullOrEmpty(l.FileName) && String.Equals(fullpath.ToLowerInvariant(), Path.Combine(l.FilePath, l.FileName + ".aal").ToLowerInvariant()))
                            || (string.Equals(l.FilePath, config.FilePath) && string.Equals(l.FileName, config.FileName))
                           select l).FirstOrDefault();
                // A duplicate is not added a second time, but the file is still rewritten, the
                // grid rebuilt and the Replace event published for this config.
                if (cfg == null)
                {
                    configs.Add(config);
                }            
                
                VALVARIALibraryConfiguration.GenerateLibraryConfigurationFile(Path.Combine(UnityContainer.Resolve<IValvariaOptions>().CustomerPath , "V12", "libraryconfiguration.xml"));

                BuildData();
                EventAggregator.GetEvent<VALVARIACustomLibraryChangedEvent>().Publish(new VALVARIACustomLibraryChangedEventArgs { Configs = new List<LibraryConfig> { config }, ChangedType = VALVARIAAssayChangedType.Replace });
            }
        }

        /// <summary>
        /// Applies the privilege of the first config only. The privilege is written to the library
        /// only when the file attribute recorded at the last table build has no ReadOnly bit and
        /// the current access is not ReadOnly. Access is then recomputed from the privilege in
        /// either case, and both values are copied to every configuration entry with the same key.
        /// The file is then saved and the grid rebuilt, and no change event is published.
        /// </summary>
        public void ModifyCustomLibrary(List<LibraryConfig> configs)
        {
            var config = configs.FirstOrDefault();
            var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            var key = VALVARIAUtility.GetCustomAssayLibraryKeyByFilePath(assaylibrarymanager, config.FilePath, config.FileName);

            if (((config.FileAttribute & (int)FileAttributes.ReadOnly) != (int)FileAttributes.ReadOnly) && (config.Access != (int)VALVARIABasicConfigurationCommons.AccessType.ReadOnly))
            {
                assaylibrarymanager.SetUserLibraryPrivilege(key, config.OtherPartPrivilege);
            }

            config.Access = (int)PrivilegeStringHelper.GetAccessType(config.OtherPartPrivilege);
            var configpath = Path.Combine( UnityContainer.Resolve<IValvariaOptions>().CustomerPath , "V12", "libraryconfiguration.xml");
            foreach (LibraryConfig cfg in VALVARIALibraryConfiguration.Libraries)
            {
                // Configuration entries whose library key equals this config's key receive the new
                // privilege and access before the file is saved.
                if (object.Equals((VALVARIAUtility.GetCustomAssayLibraryKeyByFilePath(assaylibrarymanager, cfg.FilePath, cfg.FileName)), key))
                {
                    cfg.OtherPartPrivilege = config.OtherPartPrivilege;
                    cfg.Access = config.Access;
                }
            }
            VALVARIALibraryConfiguration.GenerateLibraryConfigurationFile(configpath);


            BuildData();
        }

        /// <summary>
        /// Deletes each library from the manager and from disk, closing its screens first. A config
        /// is skipped, and keeps its configuration entry, when RemoveUserLibrary throws or when its
        /// path or name is empty. It is also skipped when deleting the file throws, which shows a
        /// message box with the exception text.
        /// </summary>
        public void DeleteCustomLibrary(List<LibraryConfig> configs)
        {
            CloseLibraryScreen(configs);
            var cfgs = VALVARIALibraryConfiguration.Libraries;
            foreach (var config in configs)
            {
                try
                {
                    var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();

                    try
                    {
                        assaylibrarymanager.RemoveUserLibrary(config.FilePath, config.FileName);
                    }
                    catch (Exception )
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(config.FilePath) || string.IsNullOrEmpty(config.FileName))
                    {
                        continue;
                    }
                    // File.Delete does not throw for a file that is already gone, so a missing
                    // file still leads to its configuration entry being removed.
                    File.Delete(Path.Combine(config.FilePath, config.FileName + ".aal"));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName);
                    continue;
                }

                // Uses the same path matching as AddCustomLibrary, except that config's own path
                // and name must also be non-empty for the case-insensitive comparison.
                var cfg = (from l in cfgs
                           where
                            (!string.IsNullOrEmpty(l.FilePath) && !string.IsNullOrEmpty(l.FileName)
                            && !string.IsNullOrEmpty(config.FilePath) && !string.IsNullOrEmpty(config.FileName) && String.Equals(Path.Combine(config.FilePath, config.FileName + ".aal").ToLowerInvariant(), Path.Combine(l.FilePath, l.FileName + ".aal").ToLowerInvariant()))
                            || (string.Equals(l.FilePath, config.FilePath) && string.Equals(l.FileName, config.FileName))
                           select l).FirstOrDefault();
                if (cfg != null)
                {
                    VALVARIALibraryConfiguration.RemoveLibraryConfig(cfg);
                }
            }
            // Saving, rebuilding and publishing the Delete event happen once after the loop, and
            // the event carries every config passed in, including skipped ones.
            VALVARIALibraryConfiguration.GenerateLibraryConfigurationFile(Path.Combine(UnityContainer.Resolve<IValvariaOptions>().CustomerPath, "V12", "libraryconfiguration.xml"));
            BuildData();
            EventAggregator.GetEvent<VALVARIACustomLibraryChangedEvent>().Publish(new VALVARIACustomLibraryChangedEventArgs { Configs = configs, ChangedType = VALVARIAAssayChangedType.Delete });
        }

        /// <summary>
        /// Closes the open screens of the named libraries, then tells each matching summary child
        /// to delete its view model. Children are matched by exact Name, as in ViewCustomLibrary.
        /// When the summary child is found, the close event is published even if no child matches,
        /// with an empty pane list.
        /// </summary>
        public void CloseLibraryScreen(List<LibraryConfig> configs)
        {

            var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();

            var model = (from vm in UnityContainer.Resolve<IValvariaDocument>().Models where String.Equals(vm.Type, "VALVARIALibraryViewModel") select vm).FirstOrDefault();
            if (model != null)
            {
                var assaylibrarysummaryvm = (from vm in model.Children where String.Equals(vm.Type, "VALVARIAAssayLibrarySummaryViewModel") select vm).FirstOrDefault();
                if (assaylibrarysummaryvm != null)
                {

                    List<IValvariaViewModel> children = new List<IValvariaViewModel>();
                    foreach (LibraryConfig config in configs)
                    {

                        foreach (var child in assaylibrarysummaryvm.Children)
                        {
                            var res = child.GetDataObject() as LibraryConfig;
                            if(res != null)
                            {
                                if (String.Equals(res.Name, config.Name))
                                {
                                    children.Add(child);
                                }
                            }
                        }
                    }
                    var paneNames = new List<string>();
                    foreach (IValvariaViewModel child in children)
                    {
                        paneNames.Add(VALVARIABasicViewModel.MakeLegalPaneName(child.DataId.ToString()));
                    }

                    // The panes are closed while their view models still exist; the delete
                    // commands follow afterwards.
                    EventAggregator.GetEvent<VALVARIACloseScreensEvent>().Publish(new VALVARIACloseScreensEventArgs
                    {
                        PaneNames = paneNames
                    });
                    foreach (IValvariaViewModel child in children)
                    {
                        child.RunCommand("DeleteLibraryViewModel", null);

                    }

                }
            }



        }

        /// <summary>
        /// Works like DeleteCustomLibrary but leaves the library file on disk. Each config is
        /// removed from the configuration and its library is unregistered from the manager, with
        /// unregistration errors ignored. The grid is then rebuilt and the Delete event published.
        /// </summary>
        public void RemoveCustomLibrary(List<LibraryConfig> configs)
        {
            CloseLibraryScreen(configs);

            var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();

            foreach (var config in configs)
            {
                // The passed object is handed to RemoveLibraryConfig directly, without the path
                // lookup that DeleteCustomLibrary performs.
                VALVARIALibraryConfiguration.RemoveLibraryConfig(config);
                try
                {
                    assaylibrarymanager.RemoveUserLibrary(config.FilePath, config.FileName);
                }
                catch (Exception )
                {
                }
            }
            VALVARIALibraryConfiguration.GenerateLibraryConfigurationFile(Path.Combine(UnityContainer.Resolve<IValvariaOptions>().CustomerPath , "V12", "libraryconfiguration.xml"));
            BuildData();
            EventAggregator.GetEvent<VALVARIACustomLibraryChangedEvent>().Publish(new VALVARIACustomLibraryChangedEventArgs { Configs = configs, ChangedType = VALVARIAAssayChangedType.Delete });
        }

        /// <summary>
        /// Re-reads each library from disk and refreshes its state. A missing file marks the config
        /// failed with Invalid access. An existing file is unloaded and loaded again, and a failed
        /// reload also marks the config failed. This is the only method here that sets IsFail back
        /// to false. Exceptions from the manager are not caught. The file is saved and the grid
        /// rebuilt, but no change event is published.
        /// </summary>
        public void UpdateCustomLibrary(List<LibraryConfig> configs)
        {
            
            var assaylibrarymanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();

            foreach (var config in configs)
            {

               
                    // The path joins folder and name with a backslash and adds ".aal", so "C:\Lib"
                    // and "Assay" give "C:\Lib\Assay.aal".
                    var fi = new FileInfo(config.FilePath + "\\" + config.FileName + ".aal");
                    if (!fi.Exists)
                    {
                        config.IsFail = true;
                    config.Access = (int)VALVARIABasicConfigurationCommons.AccessType.Invalid;
                    }
                    else
                    {
                        config.IsFail = false;
                    assaylibrarymanager.RemoveUserLibrary(config.FilePath, config.FileName);
                    if (!assaylibrarymanager.LoadUserLibrary(config.FilePath, config.FileName))
                    {
                        config.IsFail = true;
                        config.Access = (int)VALVARIABasicConfigurationCommons.AccessType.Invalid;
                    }
                    else
                    {
                        var key = VALVARIAUtility.GetCustomAssayLibraryKeyByFilePath(assaylibrarymanager, config.FilePath, config.FileName);
                        var priv = assaylibrarymanager.GetUserLibraryPrivilege(key);
                        // An empty privilege read from the file keeps the config's current
                        // privilege.
                        if (!string.IsNullOrEmpty(priv))
                        {
                            config.OtherPartPrivilege = priv;
                        }
                        // Access always follows the privilege. The privilege is written back to
                        // the library only when the attribute recorded at the last table build has
                        // no ReadOnly bit.
                        if ((config.FileAttribute & (int)FileAttributes.ReadOnly) != (int)FileAttributes.ReadOnly)
                        {
                            config.Access = (int)PrivilegeStringHelper.GetAccessType(config.OtherPartPrivilege);
                            assaylibrarymanager.SetUserLibraryPrivilege(key, config.OtherPartPrivilege);
                        }
                        else
                        {
                            config.Access = (int)PrivilegeStringHelper.GetAccessType(config.OtherPartPrivilege);
                        }

                    }
                    }
                
            }
            VALVARIALibraryConfiguration.GenerateLibraryConfigurationFile(Path.Combine(UnityContainer.Resolve<IValvariaOptions>().CustomerPath , "V12", "libraryconfiguration.xml"));
            BuildData();
        }

        /// <summary>
        /// Copies the grid into model: one column per grid column, then a hidden key column "ID",
        /// and one row per RawData record in order. A grid column whose Tag is non-null but
        /// converts to an empty string is left out.
        /// </summary>
        private void ExportTableModel(BindingDataTable table, TableModel model)
        {
            model.Type = this.Type;
            foreach (DataColumn thiscol in table.Columns)
            {
                var column = new Column();
                column.Header = thiscol.Header;
                column.Type = thiscol.DefaultDataType.ToString();
                column.IsKey = false;
                column.IsVisible = true;

                column.Format = thiscol.ValueDisplayFormat;
                if (thiscol.Tag != null)
                {
                    
                    var fs = thiscol.Tag.ToString();
                    if (string.IsNullOrEmpty(fs))
                        continue;
                    column.Field = fs;
                }
                model.Columns.Add(column);
            }

            var keycol = new Column();
            keycol.Header = "ID";
            keycol.Type = typeof(String).ToString();
            keycol.IsKey = true;
            keycol.IsVisible = false;
            keycol.Field = "ID";
            model.Columns.Add(keycol);

            int rowcount = 0;
            foreach (VALVARIADataRecord thisrow in RawData.DataRecords)
            {
                var row = new Row();
                foreach (var cell in thisrow.DataColumns)
                {
                    // Null cells become empty strings and every other cell becomes its ToString
                    // text, so an assay count of 5 is exported as "5".
                    if (cell != null)
                    {
                        row.RowData.Add(cell.ToString());
                    }
                    else
                    {
                        row.RowData.Add(String.Empty);
                    }
                }
                // The row index is appended as the last cell, lining up with the ID column added
                // last: the first record gets "0" and the third gets "2".
                row.RowData.Add(rowcount.ToString());
                rowcount++;

                // The RowTag carries the library's ID as LibraryId when the record's Tag is a
                // LibraryConfig; otherwise the tag holds no data.
                var t = new Tag();
                t.Name = "RowTag";
                var tdnodeconfig = thisrow.Tag as LibraryConfig;
                if (tdnodeconfig != null)
                {
                    t.TagDatas.Add(new TagData() { Name = "LibraryId", DataName = "LibraryId", DataValue = tdnodeconfig.ID.ToString() });
                }
                row.RowTag = t;

                model.Rows.Add(row);
            }

        }
    }
}
