/*
 * Builds the property map grid from the current case's PIMS property list and writes grid edits
 * back to the engine objects. BuildData resolves the current case's PIMS tables through the
 * container and fills one shared record collection with a five-value record per property info. It
 * then hands that collection to a new binding table as its items source and raises the status
 * change. Edits come back through the collection's PropertyChanged: the handler finds the property
 * info by the row's code, updates the formula use type or the preserve flag, and asks for a
 * rebuild of the recut results. Validity is a non-empty property list; it drives both the tree
 * node's status image and the answer to the validity event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using DataTable = BelneLia.TorroRex.GridControls.DataTable;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The property map of the case: one row per PIMS property with the property it is mapped to
    /// and how its Excel formula is used. The formula columns are edited here; a change asks the
    /// recut screens to rebuild their results without a new calculation.
    /// </summary>
    public class VALVARIAPimsPropertyMapViewModel : VALVARIAPimsBaseViewModel
    {
        /// <summary>
        /// The table the control's grid is bound to through Table; it is null whenever
        /// BuildBindingData finds no property list.
        /// </summary>
        private DataTable _table;
        /// <summary>
        /// The same collection is used by every build: BuildBindingData clears and refills it
        /// rather than replacing it, so the handler attached in the constructor keeps covering the
        /// current records.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        public VALVARIAPimsPropertyMapViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "VALVARIAPimsPropertyMapViewModel";
            Name = VALVARIAPimsWrapperResource.TextPIMSPropertyMapName;
            // Subscribed once for the view model's lifetime, which works only because the
            // collection instance is never replaced.
            _rawData.PropertyChanged += RawData_PropertyChanged;
        }

        protected override void RegisterEvents(IEventAggregator aggregator)
        {
            // The handler answers a validity query by setting IsValid on the event args it is
            // given.
            aggregator.GetEvent<VALVARIAPimsGetPropertyMapIsValidEvent>().Subscribe(GetPropertyMapIsValidEventHandler);
        }

        protected override void UnregisterEvents(IEventAggregator aggregator)
        {
            // Must remove the same handler reference that RegisterEvents subscribed.
            aggregator.GetEvent<VALVARIAPimsGetPropertyMapIsValidEvent>().Unsubscribe(GetPropertyMapIsValidEventHandler);
        }

        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                // A new config is built on every read, so the status image always reflects
                // GetIsValid at the moment the tree asks; the setter ignores any assigned value.
                return new VALVARIANodeConfig
                {
                    MainFactoryKey = VALVARIAPimsPropertyMapScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject { ViewModel = this },
                    NodeDisplayText = VALVARIABasicScreensResource.TextPimsPropertyMapNode,
                    Image = GetIsValid() ? ImageResources.StatusComplete16 : ImageResources.StatusInComplete16
                };
            }
            set
            {
            }
        }

        public DataTable Table
        {
            get
            {
                return _table;
            }
            set
            {
                _table.ClearByGalvara();
                _table = value;
                // The control binds its grid to the path 'ViewModel.Table', so this notification
                // is what swaps the displayed table.
                RaisePropertyChanged("Table");
            }
        }

        private IValvariaPIMSTables PimsTable
        {
            get
            {
                // Resolved on every access, so it always follows the document's current case;
                // callers below still check it for null.
                return UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            }
        }

        public override void BuildData()
        {
            // BuildBindingData returns null when there are no properties, so the readonly
            // background is applied only to a real table.
            Table = BuildBindingData();
            if (Table != null)
            {
                Table.SetReadonlyBackground();
            }
            RaiseStatusChanged();
        }

        private BindingDataTable BuildBindingData()
        {
            // Cleared before the empty check, so a case without properties leaves no rows from the
            // previous build in the collection.
            _rawData.Clear();
            if (PimsTable == null || PimsTable.PropInfoList == null || PimsTable.PropInfoList.Count == 0)
            {
                return null;
            }

            // Column order must match the order values are added to each record below, because
            // each column binds by its position; only the formula-use and preserve columns are
            // editable.
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>
            {
                CreateColumn(VALVARIAPimsPropertyMapColIndexes.PimsPropertyCode, VALVARIABasicScreensResource.TextPimsPropertyCodeColumn, 100, true),
                CreateColumn(VALVARIAPimsPropertyMapColIndexes.PimsPropertyDescription, VALVARIABasicScreensResource.TextPimsPropertyDescriptionColumn, 200, true),
                CreateColumn(VALVARIAPimsPropertyMapColIndexes.AamPropertyName, VALVARIABasicScreensResource.TextAamPropertyNameColumn, 200, true),
                CreateColumn(VALVARIAPimsPropertyMapColIndexes.ExcelFormulaUsedInPims, VALVARIABasicScreensResource.TextExcelFormulaUsedInPimsColumn, 150, false),
                CreateColumn(VALVARIAPimsPropertyMapColIndexes.PreserveFormula, VALVARIABasicScreensResource.TextPreserveFormulaColumn, 120, false)
            });
            // Iterates a copy of the engine list taken by ToList.
            foreach (IValvariaCutCrudesPropertyInfo propInfo in PimsTable.PropInfoList.ToList())
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(propInfo.PIMSPropertyCode);
                record.DataColumns.Add(propInfo.PIMSPropertyDesc);
                record.DataColumns.Add(propInfo.AssayManagerPropName);
                // The engine's formula use type is shown as UI text; the edit handler converts it
                // back with the inverse support call.
                record.DataColumns.Add(VALVARIAPimsPropertyMapSupport.GetUIExcelFormulaUsedInPimsFromEngine(propInfo.ExcelFormulaUseType));
                // On edit, only text equal to Yes sets the flag again; any other text clears it.
                record.DataColumns.Add(propInfo.IsFormulaPreserved ? VALVARIAPimsPropertyMapSupport.Yes : VALVARIAPimsPropertyMapSupport.No);
                record.Tag = new VALVARIADataTag { CustomizedObject = propInfo.PIMSPropertyCode };
                _rawData.DataRecords.Add(record);
            }
            table.ItemsSource = _rawData.DataRecords;
            return table;
        }

        private static BindingDataColumn CreateColumn(int index, string header, double width, bool isReadOnly)
        {
            // The binding path is the bracketed index into the record, e.g. index 3 gives '[3]',
            // the fourth value added to a record.
            return new BindingDataColumn(string.Format("[{0}]", index))
            {
                Header = header,
                DefaultDataType = DataRow.StringType,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                Width = width,
                IsReadOnly = isReadOnly
            };
        }

        /// <summary>
        /// Writes an edited formula cell to the property info of its row.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 'Item[]' is the general indexer notification and names no single cell, so there is
            // nothing to map.
            if (e.PropertyName == "Item[]")
            {
                return;
            }
            // The property name identifies the edited cell; the utility turns it into the column
            // index compared below.
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            if (record == null || PimsTable == null || PimsTable.PropInfoList == null)
            {
                return;
            }
            string code = record[VALVARIAPimsPropertyMapColIndexes.PimsPropertyCode] as string;
            // The property is found by the row's code column, not by row position; a code no
            // longer in the list ignores the edit.
            IValvariaCutCrudesPropertyInfo propInfo = PimsTable.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == code);
            if (propInfo == null)
            {
                return;
            }
            string value = record[index] as string;
            if (index == VALVARIAPimsPropertyMapColIndexes.ExcelFormulaUsedInPims)
            {
                propInfo.ExcelFormulaUseType = VALVARIAPimsPropertyMapSupport.GetEngineExcelFormulaUsedInPimsFromUI(value);
            }
            else if (index == VALVARIAPimsPropertyMapColIndexes.PreserveFormula)
            {
                propInfo.IsFormulaPreserved = value == VALVARIAPimsPropertyMapSupport.Yes;
            }
            else
            {
                // Edits to any other column change no engine value and publish nothing.
                return;
            }
            // Reached only after one of the two engine values was set.
            this.PublishRebuildResultsWithoutCalcEvent();
        }

        /// <summary>
        /// An empty or missing property map counts as invalid.
        /// </summary>
        private bool GetIsValid()
        {
            // The same test BuildBindingData uses before returning null, so the grid is empty
            // exactly when this is false.
            return PimsTable != null && PimsTable.PropInfoList != null && PimsTable.PropInfoList.Count > 0;
        }

        private void GetPropertyMapIsValidEventHandler(VALVARIAPimsGetPropertyMapIsValidEventArgs e)
        {
            e.IsValid = GetIsValid();
        }
    }
}
