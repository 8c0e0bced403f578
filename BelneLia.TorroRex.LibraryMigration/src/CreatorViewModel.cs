/*
 * Presents the creator entries of a library's privilege XML as a one-column, read-only grid and
 * lets the user remove them. SetDataObject stores the LibraryConfig, and BuildData then parses
 * Config.OtherPartPrivilege into records held in RawData and binds them to a fresh table. The
 * RemoveRow command deletes the selected records from RawData and strips their paths from the
 * privilege string. At least one creator must always remain.
 */
namespace BelneLia.TorroRex.LibraryMigration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Microsoft.Practices.Unity;
    using UI.Infrastructure;
    using Localization;
    using Microsoft.Practices.Composite.Events;
    using System.Collections;
    using GridControls.Bindings;
    using GridControls;
    using Utility;
    using System.Xml;
    using System.Windows;
    using System.Linq;

    public class CreatorViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the records shown in the grid; BuildBindingData empties and refills it and hands
        /// its DataRecords to the table as ItemsSource.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        private DataTable _table;

        private int _nameindex;

        public event PropertyChangedEventHandler PropertyChanged;

        // Methods
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        // Properties
        [Dependency]
        public virtual IEventAggregator EventAggregator { get; set; }

        public DataTable Table
        {
            get
            {
                return _table;
            }
            private set
            {
                // The old BindingDataTable is detached before being replaced: its source is
                // unhooked, cleared when it is a VALVARIADataCollection, and the table is reset.
                if (_table != value)
                {
                    BindingDataTable bindingDataTable = _table as BindingDataTable;
                    if (bindingDataTable != null)
                    {
                        VALVARIADataCollection db = bindingDataTable.ItemsSource as VALVARIADataCollection;
                        bindingDataTable.ItemsSource = null;
                        if (db != null)
                        {
                            db.Clear();
                        }
                        bindingDataTable.Reset();
                    }
                    _table = value;
                }
                // Raised even when the same instance is assigned again, so every BuildData call
                // notifies the view.
                OnPropertyChanged("Table");
            }
        }

        public VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            private set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        public override void BuildData()
        {
            // Assigning through the setter makes sure the previous table is detached first.
            Table = BuildBindingData();
        }

        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> list = new List<BindingDataColumn>();
            double width = 120;
            // The binding path is built from _nameindex, so 0 gives "[0]"; BuildBindingData puts
            // exactly one value, the display text, into each record's DataColumns.
            var nameColumn = new VALVARIADataColumnWithSetting("[" + _nameindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderCreator,
                DefaultDataType = DataRow.StringType,
                Width = width,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanChangeVisibility = false,
                IsReadOnly = true
            };
            list.Add(nameColumn);
            
            return list;
        }

        public override object GetDataObject()
        {
            return Config;
        }

        public LibraryConfig Config { get; set; }

        public override void SetDataObject(object data)
        {
            // Any other kind of object is ignored, leaving the earlier Config in place.
            if (data is LibraryConfig)
            {
                Config = data as LibraryConfig;
            }
        }

        public virtual DataTable BuildBindingData()
        {
            BindingDataTable tbl = new BindingDataTable(CreateBindingFields());

            // Without a config the table has its column but no ItemsSource, and RawData keeps
            // whatever it held before.
            if (Config == null)
            {
                return tbl;
            }
            // Cleared first so that rebuilding does not duplicate the rows.
            RawData.Clear();

            var libconfigs = VALVARIALibraryConfiguration.Libraries;

            // When the string is empty or the config is marked as failed, the table is still
            // bound, but to an empty record list.
            if (!string.IsNullOrEmpty(Config.OtherPartPrivilege) && !Config.IsFail)
            {
                var xmlHelper = new VALVARIAXmlDataHelper();

                var rootElement = xmlHelper.ParseElement(Config.OtherPartPrivilege);

                foreach (XmlNode currNode in rootElement.ChildNodes)
                {
                    // "User" children are skipped; every other child becomes one record.
                    if (string.Equals(currNode.Name, "User"))
                    {
                        continue;
                    }

                    var displayText = xmlHelper.GetAttributesValue(currNode, "DisplayText");
                    var fullPath = xmlHelper.GetAttributesValue(currNode, "Path");
                    
                    var data = new VALVARIADataRecord();
                    // The Path attribute is kept in Tag so RunCommand can later remove this entry
                    // from the privilege string.
                    data.Tag = fullPath;
                    data.DataColumns.Add(displayText);                    
                    RawData.DataRecords.Add(data);
                }
            }
            tbl.ItemsSource = RawData.DataRecords;
            return tbl;
        }


        public override bool CanRunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname))
            {
                return false;
            }

            // RemoveRow is refused when the selection is empty or covers every row. For example,
            // with 3 records, selecting 3 gives false and selecting 2 gives true. Arguments that
            // are not a List<object> and all other commands give true.
            if (commandname == "RemoveRow")
            {
                var argsList = args as List<object>;
                var orgConfig = Config.OtherPartPrivilege;

                if(argsList != null)
                {
                    if (argsList.Count >= RawData.DataRecords.Count)
                    {
                        return false;
                    }

                    if(!argsList.Any())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }

            if (commandname == "RemoveRow")
            {
                var argsList = args as List<object>;
                var orgConfig = Config.OtherPartPrivilege;

                if(argsList != null)
                {
                    // The same guard is repeated here because RunCommand can be reached without
                    // CanRunCommand; the user is told and nothing is removed.
                    if (argsList.Count >= RawData.DataRecords.Count)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.ErrorKeepOneCreator, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                        return;
                    }

                    // Each removal feeds the already shortened string into the next one, so every
                    // selected path is stripped. Items that are not VALVARIADataRecord are
                    // skipped.
                    foreach (var record in argsList)
                    {
                        var valvariaRecord = record as VALVARIADataRecord;
                        if (valvariaRecord != null)
                        {
                            RawData.DataRecords.Remove(valvariaRecord);

                            var tag = valvariaRecord.Tag.ToString();
                            orgConfig = PrivilegeStringHelper.RemoveCreatorInformation(orgConfig, tag);
                        }
                    }

                    // Written back once, after all selected entries have been removed.
                    Config.OtherPartPrivilege = orgConfig;
                }                               
            }
        }
    }
}
