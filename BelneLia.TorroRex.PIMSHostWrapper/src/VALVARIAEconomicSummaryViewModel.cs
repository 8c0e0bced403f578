/*
 * Presents an evaluation economic summary as a one-column grid of five rows. BuildData fills
 * EconomicSummary with fixed values. BuildBindingData then rebuilds RawData from that summary, one
 * record per field, and attaches the records to a new BindingDataTable whose column comes from
 * CreateBindingFields. Assigning that table to Table detaches the previous table and notifies the
 * view. GetRowHeader supplies the row labels separately, so its order must match the order in
 * which BuildBindingData adds records.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
     class VALVARIAEconomicSummaryViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
     {
          /// <summary>
          /// Shared store behind the grid; BuildBindingData clears and refills this same instance
          /// on every build instead of replacing it.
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
                    // Only a different instance triggers teardown of the old table. Its
                    // ItemsSource is unhooked, that source is cleared if it is a
                    // VALVARIADataCollection, and the table is reset, so it stops tracking any
                    // data.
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
                    // Raised on every assignment, including when the same instance is assigned
                    // again.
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
               // With no subscribers the notification is skipped.
               if (this.PropertyChanged != null)
               {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(property));
               }
          }

          public EvaluationEconomicSummary EconomicSummary { get; set; }
          
          public override void BuildData()
          {
               // A fresh summary replaces any earlier one before the grid is rebuilt from it.
               EconomicSummary = new EvaluationEconomicSummary();
               EconomicSummary.CaseNumber = "3";
               EconomicSummary.RefGrossMargin = "4368600$/Day";
               EconomicSummary.EvaGrossMargin = "4584600$/day";
               EconomicSummary.BreokevenPrice = "8940$/Bbl";
               EconomicSummary.TradePotential = "216000$/day";
               // Must come after EconomicSummary is filled, because BuildBindingData reads each
               // row's value from it.
               Table = BuildBindingData();
               // Freshly loaded data starts out as unedited.
               this.IsDirty = false;
          }

          public IEnumerable<BindingDataColumn> CreateBindingFields()
          {
               List<BindingDataColumn> columns = new List<BindingDataColumn>();
               double columnWidth = VALVARIAPreDefineValue.DataColumnWidth;
               // A saved width for column index 0 overrides the predefined default.
               if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(0))
               {
                    columnWidth = this.ColumnWidthSetting[0];
               }

               // Single read-only, one-way text column bound to index 0 of each record, drawn at
               // twice the base width, so a saved width of 80 gives 160. The user cannot hide it.
               BindingDataColumn column = new BindingDataColumn("[0]")
               {
                    Header = VALVARIABasicScreensResource.TextPropertyColumn,
                    DefaultDataType = DataRow.StringType,
                    Width = columnWidth * 2,
                    IsReadOnly = true,
                    IsColumnSelected = true,
                    BindingMode = System.Windows.Data.BindingMode.OneWay,
                    CanChangeVisibility = false
               };
               columns.Add(column);
               return columns;
          }

          public virtual DataTable BuildBindingData()
          {
               BindingDataTable table = new BindingDataTable(this.CreateBindingFields());
               // Clearing first keeps repeated builds from appending a second set of five rows.
               RawData.Clear();

               // With no summary each row is still added, holding null, so the grid always has
               // five rows.
               string value = EconomicSummary == null ? null : EconomicSummary.CaseNumber;
               VALVARIADataRecord row = new VALVARIADataRecord();
               row.DataColumns.Add(value);
               RawData.DataRecords.Add(row);

               value = EconomicSummary == null ? null : EconomicSummary.RefGrossMargin;
               row = new VALVARIADataRecord();
               row.DataColumns.Add(value);
               RawData.DataRecords.Add(row);

               value = EconomicSummary == null ? null : EconomicSummary.EvaGrossMargin;
               row = new VALVARIADataRecord();
               row.DataColumns.Add(value);
               RawData.DataRecords.Add(row);

               value = EconomicSummary == null ? null : EconomicSummary.BreokevenPrice;
               row = new VALVARIADataRecord();
               row.DataColumns.Add(value);
               RawData.DataRecords.Add(row);

               value = EconomicSummary == null ? null : EconomicSummary.TradePotential;
               row = new VALVARIADataRecord();
               row.DataColumns.Add(value);
               RawData.DataRecords.Add(row);

               // The table reads the records that RawData now holds.
               table.ItemsSource = this.RawData.DataRecords;
               return table;
          }

          public virtual List<string> GetRowHeader()
          {
               // Labels follow the record order in BuildBindingData: case number, reference and
               // evaluation gross margin, breakeven price, trade potential.
               return new List<string>
               {
                    "Evaluation Case Number",
                    "Reference Gross Margin",
                    "Evaluation Gross Margin",
                    "Break even Price",
                    "Trade Potential"
               };
          }
     }
}
