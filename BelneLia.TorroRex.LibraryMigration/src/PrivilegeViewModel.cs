/*
 * Holds one LibraryConfig and edits its OtherPartPrivilege string through PrivilegeStringHelper.
 * RunCommand dispatches on the command name, rewrites the privilege string and refreshes the first
 * child view model where needed. BuildBindingData parses that string as XML and turns every
 * non-Creator child element into a one-column row, its display text shown and its path kept in
 * Tag. RemoveRow reverses this by taking the rows out of RawData and their paths out of the
 * privilege string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Xml;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Presentation.Commands;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;

namespace BelneLia.TorroRex.LibraryMigration
{
    public class PrivilegeViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handler for the PropertyChanged event. Raises the event and passes along "property"
        /// </summary>
        /// <param name="property">The property name.</param>
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #region Properties
        /// <summary>
        /// Gets or sets the 
        /// </summary>
        [Dependency]
        public virtual IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Gets or sets the _table (a dataTable)
        /// When you set the value
        /// The PropertyChanged event will be raised
        /// </summary>
        public DataTable Table
        {
            get
            {
                return this._table;
            }

            private set
            {
                // The outgoing table is detached and its data collection cleared before
                // replacement; PropertyChanged fires even when the same table is assigned.
                if (this._table != value)
                {
                    // Dispose Existing Table
                    BindingDataTable existingTable = this._table as BindingDataTable;
                    if (existingTable != null)
                    {
                        VALVARIADataCollection dataProvider = existingTable.ItemsSource as VALVARIADataCollection;
                        existingTable.ItemsSource = null;
                        if (dataProvider != null)
                        {
                            dataProvider.Clear();
                        }
                        existingTable.Reset();
                    }

                    this._table = value;
                }
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Gets or sets the _data (a ObservableCollection)
        /// When you set the value
        /// The PropertyChanged event will be raised
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get
            {
                return this._rawData;
            }

            private set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                this._rawData = value;
                this.OnPropertyChanged("RawData");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 
        /// </summary>
        public override void BuildData()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> resultColumns = new List<BindingDataColumn>();
            // A fixed width applied to the single column.
            double width = 120;

            // The binding path is "[0]", the index where BuildBindingData stores each record's
            // display name in DataColumns.
            VALVARIADataColumnWithSetting column =
                    new VALVARIADataColumnWithSetting("[" + _nameindex.ToString() + "]")
                    {
                        Header = "User",
                        DefaultDataType = DataRow.StringType,
                        Width = width,
                        IsColumnSelected = true,
                        BindingMode = BindingMode.TwoWay,
                        CanChangeVisibility = false,
                        IsReadOnly = true
                    };
            resultColumns.Add(column);

            return resultColumns;
        }

        /// <summary>
        /// Gets the data object.
        /// </summary>
        /// <returns></returns>
        public override object GetDataObject()
        {
            // ModifyCustomLibrary casts this result back to LibraryConfig.
            return this.Config;
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public LibraryConfig Config { get; set; }

        /// <summary>
        /// Sets the data object.
        /// </summary>
        public override void SetDataObject(object data)
        {
           // Other types are ignored and Config keeps its previous value.
           if(data is LibraryConfig)
            {
                this.Config = data as LibraryConfig;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public virtual DataTable BuildBindingData()
        {
            // Create a DataTable
            BindingDataTable viewModelTable = new BindingDataTable(this.CreateBindingFields());
            // Without a Config, the table has its column but no ItemsSource, and RawData is left
            // as it was.
            if (this.Config == null)
            {
                return viewModelTable;
            }

            //Regenerate all records
            this.RawData.Clear();
            var libs = VALVARIALibraryConfiguration.Libraries;

            // An empty privilege string or a config marked IsFail yields an empty list.
            if(!string.IsNullOrEmpty(this.Config.OtherPartPrivilege) && !this.Config.IsFail)
            {
                VALVARIAXmlDataHelper xmlHelper = new VALVARIAXmlDataHelper();
                XmlElement rootElement = xmlHelper.ParseElement(this.Config.OtherPartPrivilege);
                XmlNodeList privilegeNodeList = rootElement.ChildNodes;

                foreach(XmlNode node in privilegeNodeList)
                {
                    // Creator elements are skipped: a root holding one Creator and two other
                    // children gives two rows.
                    if (!string.Equals(node.Name, "Creator"))
                    {
                        string name = xmlHelper.GetAttributesValue(node, "DisplayText");
                        string path = xmlHelper.GetAttributesValue(node, "Path");

                        VALVARIADataRecord record = new VALVARIADataRecord();
                        // Tag keeps the path so RemoveRow can strip that entry from the privilege
                        // string.
                        record.Tag = path;
                        record.DataColumns.Add(name);

                        this.RawData.DataRecords.Add(record);
                    }
                }
            }

            // The table reads RawData's own record list, so removals made in RemoveRow show
            // without a rebuild.
            viewModelTable.ItemsSource = this.RawData.DataRecords;
            return viewModelTable;
        }

        /// <summary>
        /// Runs the command.
        /// </summary>
        /// <param name="commandname">The commandname.</param>
        /// <param name="args">The args.</param>
        public override void RunCommand(string commandname, object args)
        {
            // Command names are matched ordinally and case-sensitively; a null, empty or unknown
            // name changes nothing.
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }

            if (string.Equals(commandname, "AddPrivilege"))
            {
                ActiveDirectoryObject[] objects = args as ActiveDirectoryObject[];
                if (objects != null && objects.Count() > 0)
                {
                    foreach (ActiveDirectoryObject adObject in objects)
                    {
                        string privilege = string.Empty;

                        // The Everyone group, which has no path, goes through AddEveryOne; every
                        // other object is added by its path.
                        if (string.Equals(adObject.SchemaClassName, "Group", StringComparison.OrdinalIgnoreCase) &&
                            string.IsNullOrEmpty(adObject.Path) &&
                            string.Equals(adObject.Name, "Everyone", StringComparison.OrdinalIgnoreCase))
                        {
                            privilege = PrivilegeStringHelper.AddEveryOne(this.Config.OtherPartPrivilege);
                        }
                        else
                        {
                            privilege = PrivilegeStringHelper.AddPrivilegeInformation(this.Config.OtherPartPrivilege,adObject.Path);
                        }

                        // Each result feeds the next call, so all selected objects accumulate in
                        // one string.
                        this.Config.OtherPartPrivilege = privilege;
                    }

                    this.BuildData();
                }
            }

            if (string.Equals(commandname, "RemoveRow"))
            {
                List<object> list = args as List<object>;
                string privilege = this.Config.OtherPartPrivilege;
                if (list != null)
                {
                    foreach(object obj in list)
                    {
                        VALVARIADataRecord record = obj as VALVARIADataRecord;
                        if (record != null)
                        {
                            // Each removed record leaves both the displayed list and the privilege
                            // string, matched by its Tag path.
                            this.RawData.DataRecords.Remove(record);
                            string path = record.Tag.ToString();
                            privilege = PrivilegeStringHelper.RemovePrivilegeInformation(privilege, path);
                        }
                    }
                    // Written once after the loop; a non-list argument leaves the string
                    // untouched.
                    this.Config.OtherPartPrivilege = privilege;
                }
            }

            if (string.Equals(commandname, "AddDomainUser"))
            {
                ActiveDirectoryObject[] objects = args as ActiveDirectoryObject[];
                if (objects != null && objects.Count() > 0)
                {

                    foreach (ActiveDirectoryObject adObject in objects)
                    {
                        // The creator entry is built from the directory object's path and its
                        // name.
                        string privilege =
            PrivilegeStringHelper.AddCreator(this.Config.OtherPartPrivilege, adObject.Path,
                adObject.Name);

                        this.Config.OtherPartPrivilege = privilege;

                        //更新视图
                        IValvariaViewModel model = Children.FirstOrDefault();
                        // Rebuilds the child view model, which backs the creators grid, after the
                        // privilege string changes.
                        if (model != null)
                        {
                            model.BuildData();
                        }

                        this.BuildData();
                        return;
                    }
                    
                }
            }

            if (string.Equals(commandname, "AddLocalUser"))
            {
                // The argument's text is taken as the local account name.
                string creator = args.ToString();
                string privilege =
                                PrivilegeStringHelper.AddLocalCreator(this.Config.OtherPartPrivilege, creator);

                this.Config.OtherPartPrivilege = privilege;

                //更新视图
                IValvariaViewModel model = Children.FirstOrDefault();
                if (model != null)
                {
                    // Refreshes the creators child so the new local creator appears.
                    model.BuildData();
                }

                this.BuildData();
            }          
        }
        #endregion

        /// <summary>
        /// Created once and never replaced here; BuildBindingData clears and refills it in place.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table;

        /// <summary>
        /// Index into each record's DataColumns that the single column binds to.
        /// </summary>
        private int _nameindex = 0;
    }
}
