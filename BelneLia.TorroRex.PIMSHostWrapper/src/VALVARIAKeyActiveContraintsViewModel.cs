/*
 * Shows an assay description as a one-column, editable grid of four rows. BuildData only rebuilds
 * from whatever AssayDescription currently holds, so the caller must assign it beforehand.
 * BuildBindingData clears the shared RawData, adds one single-value record for each of sample id,
 * name, region and country, and binds a new BindingDataTable to those records. Assigning that
 * table to Table tears down the previous one. GetRowHeader returns the matching row labels in the
 * same order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
     class VALVARIAKeyActiveContraintsViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
     {
          #region Member Data
          /// <summary>
          /// Reused across builds: BuildBindingData clears and refills this instance rather than
          /// creating a new one.
          /// </summary>
          private VALVARIADataCollection _rawData = new VALVARIADataCollection();
          private DataTable _table;

          public DataTable Table
          {
               get
               {
                    return _table;
               }
               private set
               {
                    // Teardown runs only for a different instance. The old table's ItemsSource is
                    // detached, that source is cleared if it is a VALVARIADataCollection, and the
                    // table is reset.
                    if (this._table != value)
                    {
                         BindingDataTable oldTable = this._table as BindingDataTable;
                         if (oldTable != null)
                         {
                              VALVARIADataCollection oldData = oldTable.ItemsSource as VALVARIADataCollection;
                              oldTable.ItemsSource = null;
                              if (oldData != null)
                              {
                                   oldData.Clear();
                              }
                              oldTable.Reset();
                         }

                         this._table = value;
                    }
                    // Fires on every assignment, even when the same table is set again.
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
                    this.OnPropertyChanged("RawData");
               }
          }
          public event PropertyChangedEventHandler PropertyChanged;

          protected void OnPropertyChanged(string property)
          {
               // Nothing is raised when no handler is attached.
               if (this.PropertyChanged != null)
               {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(property));
               }
          }

          #endregion

          #region Properties

          public IValvariaAssayDescription AssayDescription { get; set; }

          #endregion

          #region Override Methods

          public override void BuildData()
          {
               // Reads the current AssayDescription; if none was assigned, every row is built with
               // a null value. IsDirty is then reset because the grid shows freshly loaded data.
               Table = BuildBindingData();
               this.IsDirty = false;
          }

          public IEnumerable<BindingDataColumn> CreateBindingFields()
          {
               List<BindingDataColumn> columns = new List<BindingDataColumn>();
               double columnWidth = VALVARIAPreDefineValue.DataColumnWidth;
               // A stored width for column index 0 takes precedence over the predefined default.
               if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(0))
               {
                    columnWidth = this.ColumnWidthSetting[0];
               }
               // Unlike the economic summary column, this one keeps the base width, is not
               // read-only and binds two-way. As a result, edits in the grid are written back to
               // index 0 of the row's record.
               BindingDataColumn column = new BindingDataColumn("[0]")
               {
                    Header = VALVARIABasicScreensResource.TextPropertyColumn,
                    DefaultDataType = DataRow.StringType,
                    Width = columnWidth,
                    IsColumnSelected = true,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    CanChangeVisibility = false
               };
               columns.Add(column);
               return columns;
          }

          #endregion

          #region Virtual Methods

          public virtual DataTable BuildBindingData()
          {
               BindingDataTable table = new BindingDataTable(this.CreateBindingFields());
               // Prevents a rebuild from appending a second set of four records.
               RawData.Clear();

               // A null description still yields four rows, each holding null.
               string value = AssayDescription == null ? null : AssayDescription.SampleId;
               VALVARIADataRecord row = new VALVARIADataRecord();
               row.DataColumns.Add(value);
               RawData.DataRecords.Add(row);

               value = AssayDescription == null ? null : AssayDescription.Name;
               row = new VALVARIADataRecord();
               row.DataColumns.Add(value);
               RawData.DataRecords.Add(row);

               value = AssayDescription == null ? null : AssayDescription.Region;
               row = new VALVARIADataRecord();
               row.DataColumns.Add(value);
               RawData.DataRecords.Add(row);

               value = AssayDescription == null ? null : AssayDescription.Country;
               row = new VALVARIADataRecord();
               row.DataColumns.Add(value);
               RawData.DataRecords.Add(row);

               // The new table reads the records just added to RawData.
               table.ItemsSource = this.RawData.DataRecords;
               return table;
          }

          public virtual List<string> GetRowHeader()
          {
               // Must stay in the same order as the records added in BuildBindingData.
               return new List<string>
               {
                    "Sample Id",
                    "Name",
                    "Region",
                    "Country",
               };
          }

          #endregion
     }
}
