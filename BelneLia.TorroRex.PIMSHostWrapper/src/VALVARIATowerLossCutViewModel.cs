/*
 * Turns the loss-stream cuts of the current branch's assay into a grid with one row per loss cut
 * and one selection cell per crude tower, and writes grid edits back into that assay data. A
 * VALVARIABuildTowerLossCutEvent from the event aggregator, or any change on a tower selection,
 * runs BuildData. BuildData saves the current column widths, rebuilds TowerLossCuts from
 * CutCrudes, wraps that list in a new BindingDataTable and styles it. Edits to NewFraction, and
 * tower selections, are written to the cut data and then announced through recut-list and
 * validation events. Row handlers are detached before the list is rebuilt and attached again after
 * it is filled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIATowerLossCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Members

        #region Services
        /// <summary>
        /// Resolved by Unity; CutCrudes uses it to reach the current document, separately from the
        /// base UnityContainer that ValvariaOptions uses.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        IEventAggregator _eventAggregator;
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            // The handler is removed from the previous aggregator before the new one is stored, so
            // swapping aggregators does not leave the old one still triggering BuildData.
            set
            {
                // Unsubscribe
                if (_eventAggregator != null)
                {
                    _eventAggregator.GetEvent<VALVARIABuildTowerLossCutEvent>().Unsubscribe(BuildTowerLossCutEventHandler);
                }

                _eventAggregator = value;

                // Subscribe
                EventAggregator.GetEvent<VALVARIABuildTowerLossCutEvent>().Subscribe(BuildTowerLossCutEventHandler);
            }
        }

        IValvariaOptions _valvariaOptions;
        /// <summary>
        /// Resolved lazily from UnityContainer and cached on the first successful read; while
        /// UnityContainer is null it stays null and the lookup is retried on every read.
        /// </summary>
        private IValvariaOptions ValvariaOptions
        {
            get
            {
                if (_valvariaOptions == null && UnityContainer != null)
                {
                    _valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                }

                return _valvariaOptions;
            }
        }
        #endregion

        #region Current case variables
        List<VALVARIATowerLossCut> _towerLossCuts = new List<VALVARIATowerLossCut>();
        #endregion

        #endregion

        public VALVARIATowerLossCutViewModel() 
        {
            Type = "VALVARIATowerLossCutViewModel";
        }

        /// <summary>
        /// The aggregator is assigned through the property, so the build event is subscribed as
        /// part of construction.
        /// </summary>
        public VALVARIATowerLossCutViewModel(IUnityContainer container, IEventAggregator eventAggregator) 
        {
            EventAggregator = eventAggregator;
            UnityContainer = container;
            Type = "VALVARIATowerLossCutViewModel";
        }

        /// <summary>
        /// Computed on every read by having the parent run the "GetBranchName" command into a
        /// result object; a null or non-string result gives an empty string.
        /// </summary>
        string BranchName
        {
            get
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                this.Parent.RunCommand("GetBranchName", result);
                if (result.Result != null && result.Result is String)
                {
                    return result.Result as String;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Walks document, current case, PIMSTables and PIMSTableAssays to find the assay named
        /// after the branch, returning null at the first missing link. Nothing is cached, so every
        /// read resolves the document and reruns the branch command, and a branch switch is picked
        /// up on the next read.
        /// </summary>
        private IValvariaCutCrudes CutCrudes
        {
            get
            {
                if (String.IsNullOrEmpty(BranchName))
                {
                    return null;
                }

                if (Container == null)
                {
                    return null;
                }

                var document = Container.Resolve<IValvariaDocument>();
                var valvariaCase = document.GetCurrentCase();
                if (valvariaCase.PIMSTables == null)
                {
                    return null;
                }

                if (valvariaCase.PIMSTables.PIMSTableAssays == null)
                {
                    return null;
                }
                
                // If several assays share the branch name, the first one wins.
                var pimsTableAssay = valvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == BranchName);
                
                if (pimsTableAssay == null)
                {
                    return null;
                }

                return pimsTableAssay.CutCrudes;
            }
        }

        /// <summary>
        /// This same list instance becomes the table's ItemsSource, and BuildTowerLossCuts clears
        /// and refills it in place.
        /// </summary>
        public List<VALVARIATowerLossCut> TowerLossCuts
        {
            get { return _towerLossCuts; }
            set { _towerLossCuts = value; }
        }

        private DataTable _table;
        public DataTable Table
        {
            get { return _table; }
            // Raised so views bound to Table pick up the newly built grid.
            set { _table = value; NotifyPropertyChanged("Table"); }
        }

        void BuildTowerLossCutEventHandler(VALVARIABuildTowerLossCutEventArgs e)
        {
            BuildData();
        }

        public override void BuildData()
        {
            // Copies each existing column's width before the table is replaced, so CreateColumns
            // can keep sizes the user changed; on the first build ColWidths stays null and default
            // widths apply.
            if (Table != null && Table.Columns != null)
            {
                if (ColWidths == null)
                {
                    ColWidths = new List<double?>();
                }
                else
                {
                    ColWidths.Clear();
                }
                foreach (DataColumn col in Table.Columns)
                {
                    this.ColWidths.Add(col.Width);
                }
            }

            //Update the TowerLossCuts list by collecting PIMS assay info
            BuildTowerLossCuts();

            //Update the Table by TowerLossCuts
            BindingDataTable table = new BindingDataTable(CreateColumns());
            table.ItemsSource = this.TowerLossCuts;

            this.Table = table;

            // Must run after Table is assigned, because SetTableCellsReadonly walks the Table
            // property rather than the argument.
            SetTableStyle(table);
        }

        void BuildTowerLossCuts()
        {
            //Remember to unsubscribe the event before update the TowerLossCuts whose elements are into the changed event handler.
            UnubscribePropertyChangedEvent();

            // Cleared only after the handlers are detached; once cleared, the old rows are no
            // longer reachable and could not be detached.
            this.TowerLossCuts.Clear();

            // With no branch or matching assay the list stays empty and no handlers are attached.
            if (CutCrudes == null)
            {
                return;
            }

            // Only cuts flagged as loss streams get a row.
            var lossCutInfos = CutCrudes.CutInfoList.Where(x => x.IsLossStream).ToList();
            if (lossCutInfos.Count == 0)
            {
                return;
            }

            foreach (var lossCutInfo in lossCutInfos)
            {
                var towerLossCut = new VALVARIATowerLossCut();
                towerLossCut.LossCode = lossCutInfo.PIMSCutCode;
                towerLossCut.LossDescription = lossCutInfo.PIMSCutDescription;
                // A NaN LossFraction leaves OldFraction and NewFraction at whatever the new row
                // starts with.
                if (!double.IsNaN(lossCutInfo.LossFraction))
                {
                    towerLossCut.OldFraction = lossCutInfo.OldLossFraction;
                    towerLossCut.NewFraction = lossCutInfo.LossFraction;
                }

                if (CutCrudes.TowerList != null)
                {
                    // Adds one selection per tower in tower order, so Selections[i] lines up with
                    // the i-th tower column built in CreateColumns; a tower is marked selected
                    // when its cut list already holds this cut code.
                    foreach (var crudeTower in CutCrudes.TowerList.Towers)
                    {
                        var crudeTowerCut = crudeTower.CutList.Find(lossCutInfo.PIMSCutCode);

                        // IsSelected is set here before any handler is attached, so building rows
                        // does not write back to the tower cut lists.
                        var towerLossCutSelection = new VALVARIATowerLossCutSelection(lossCutInfo.PIMSCutCode)
                        {
                            TowerName = crudeTower.Name,
                            IsSelected = (crudeTowerCut != null)
                        };

                        towerLossCut.Selections.Add(towerLossCutSelection);
                    }
                }

                this.TowerLossCuts.Add(towerLossCut);
            }
            
            //Subscribe the event after all indices are ready.
            SubscribePropertyChangedEvent();
        }

        /// <summary>
        /// Detaches from every row and selection currently in the list.
        /// </summary>
        private void UnubscribePropertyChangedEvent()
        {
            foreach (var item in this.TowerLossCuts)
            {
                item.PropertyChanged -= towerLossCut_PropertyChanged;
                foreach (var selection in item.Selections)
                {
                    selection.PropertyChanged -= towerLossCutSelection_PropertyChanged;
                }
            }
        }

        private void SubscribePropertyChangedEvent()
        {
            // Removing before adding keeps a handler from being attached twice if one is already
            // present.
            foreach (var item in this.TowerLossCuts)
            {
                item.PropertyChanged -= towerLossCut_PropertyChanged;
                item.PropertyChanged += towerLossCut_PropertyChanged;

                foreach (var selection in item.Selections)
                {
                    selection.PropertyChanged -= towerLossCutSelection_PropertyChanged;
                    selection.PropertyChanged += towerLossCutSelection_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only NewFraction is handled. The edited value is copied into the LossFraction of the cut
        /// with the same code, provided that cut is still a loss stream and the new value is not
        /// null. The table is not rebuilt here.
        /// </summary>
        private void towerLossCut_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            #region NewFraction
            if (e.PropertyName == "NewFraction")
            {
                var sourceCut = sender as VALVARIATowerLossCut;
                if (sourceCut == null)
                {
                    return;
                }

                var assayCutInfo = CutCrudes.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == sourceCut.LossCode);
                if (assayCutInfo == null)
                {
                    return;
                }

                if (!assayCutInfo.IsLossStream)
                {
                    return;
                }

                if (!sourceCut.NewFraction.HasValue)
                {
                    return;
                }

                assayCutInfo.LossFraction = sourceCut.NewFraction.Value;

                //Event
                PublishCurrentBranchRecutListActivateEvent();
                PublishValidateFractionationModelEvent();
            }
            #endregion
        }

        /// <summary>
        /// Handles clicks in tower cells. Whatever property changed, the grid is rebuilt and both
        /// events are published.
        /// </summary>
        private void towerLossCutSelection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var source = sender as VALVARIATowerLossCutSelection;
            if (source == null)
            {
                return;
            }

            #region IsSelected
            // Only a change to true edits the tower cut lists.
            if (e.PropertyName == "IsSelected")
            {
                if (source.IsSelected)
                {
                    // Example: towers A, B and C, with cut L1 checked under B. L1 is created in
                    // B's cut list and removed from the lists of A and C wherever it is found.
                    // After this, the code sits in at most that one tower.
                    foreach (var crudeTower in CutCrudes.TowerList.Towers)
                    {
                        //Select current loss cut, which means to allow recuts from this tower into current loss.
                        if (crudeTower.Name == source.TowerName)
                        {
                            crudeTower.CutList.Create(source.CutName);
                            continue;
                        }

                        //Unselect other loss cuts in this tower, which means only one loss cut can be selected in each tower.
                        var crudeTowerCut = crudeTower.CutList.Find(source.CutName);
                        if (crudeTowerCut != null)
                        {
                            crudeTower.CutList.Remove(crudeTowerCut);
                        }
                    }
                }
            }
            #endregion
            
            //Rebuild to enable/disable the cell for selecting cut to a specific tower.
            BuildData();
            // Published after the rebuild, so listeners see the updated tower cut lists.
            PublishCurrentBranchRecutListActivateEvent();
            PublishValidateFractionationModelEvent();
        }

        /// <summary>
        /// Widths captured by BuildData, indexed by column position in the previous table.
        /// </summary>
        List<double?> ColWidths { get; set; }
        /// <summary>
        /// Builds six fixed columns, one column per tower and a trailing blank column. A saved
        /// width at position i is reused only for the six fixed columns, and only when enough
        /// widths were saved. Example: if the old table had three columns, Loss Code, Loss
        /// Description and Old Fraction keep their widths, while New Fraction falls back to 200.
        /// Tower columns are always 80 wide and the blank column 130.
        /// </summary>
        List<BindingDataColumn> CreateColumns()
        {
            List<BindingDataColumn> bdCols = new List<BindingDataColumn>();
            #region Define columns

            BindingDataColumn col = new BindingDataColumn("LossCode")
            {
                Header = "Loss Code",
                Width = (ColWidths != null && ColWidths.Count > 0) ? ColWidths.ElementAt<double?>(0) : 80,
                BindingMode = System.Windows.Data.BindingMode.OneWay,
                Tag = new VALVARIATowerLossCutColTag(VALVARIATowerLossCutColType.LossCode),          
            };
            bdCols.Add(col);

            col = new BindingDataColumn("LossDescription")
            {
                Header = "Loss Description",
                Width = (ColWidths != null && ColWidths.Count > 1) ? ColWidths.ElementAt<double?>(1) : 150,
                BindingMode = System.Windows.Data.BindingMode.OneWay,
                Tag = new VALVARIATowerLossCutColTag(VALVARIATowerLossCutColType.LossDescription),
            };
            bdCols.Add(col);

            // Old Fraction is shown through a converter and only read; the other columns bind
            // their paths directly.
            col = new BindingDataColumn(new Binding("OldFraction") 
            {
                Converter = new VALVARIATowerLossFractionToRealValueConterter()
            })
            {
                Header = "Old Fraction",
                Width = (ColWidths != null && ColWidths.Count > 2) ? ColWidths.ElementAt<double?>(2) : 200,
                BindingMode = System.Windows.Data.BindingMode.OneWay,
                Tag = new VALVARIATowerLossCutColTag(VALVARIATowerLossCutColType.OldFraction),
            };
            bdCols.Add(col);

            // New Fraction and the tower columns are the only TwoWay bindings; edits here reach
            // towerLossCut_PropertyChanged through the row.
            col = new BindingDataColumn("NewFraction")
            {
                Header = "New Fraction",
                Width = (ColWidths != null && ColWidths.Count > 3) ? ColWidths.ElementAt<double?>(3) : 200,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                Tag = new VALVARIATowerLossCutColTag(VALVARIATowerLossCutColType.NewFraction),
            };
            bdCols.Add(col);

            // These two columns and the trailing one bind to EmptyString and are told apart only
            // by their tag type.
            col = new BindingDataColumn("EmptyString")
            {
                Header = "",
                Width = (ColWidths != null && ColWidths.Count > 4) ? ColWidths.ElementAt<double?>(4) : 100,
                Tag = new VALVARIATowerLossCutColTag(VALVARIATowerLossCutColType.EmptyForSiTop),
            };
            bdCols.Add(col);

            col = new BindingDataColumn("EmptyString")
            {
                Header = "",
                Width = (ColWidths != null && ColWidths.Count > 5) ? ColWidths.ElementAt<double?>(5) : 100,
                Tag = new VALVARIATowerLossCutColTag(VALVARIATowerLossCutColType.EmptyForSiBottom),
            };
            bdCols.Add(col);

            if(CutCrudes != null && CutCrudes.TowerList != null)
            {
                //Towers should be in the same order with PIMS in order to updating loss fractions correctly
                foreach (var tower in CutCrudes.TowerList.Towers)
                {
                    VALVARIATowerLossCutColTag tag = new VALVARIATowerLossCutColTag(VALVARIATowerLossCutColType.Tower);

                    // The index comes from the tower's position in the list. For the third tower
                    // it gives the path "Selections[2]", which binds to the third selection in
                    // each row.
                    int idx = CutCrudes.TowerList.Towers.ToList().IndexOf(tower);

                    col = new BindingDataColumn(string.Format("Selections[{0}]", idx))
                    {
                        Header = tower.Name,
                        Width = 80,
                        BindingMode = System.Windows.Data.BindingMode.TwoWay,
                        Tag = tag,
                    };

                    bdCols.Add(col);
                }
            }
            
            col = new BindingDataColumn("EmptyString") 
              {
                  Header = "",
                  Width = 130,
                  Tag = new VALVARIATowerLossCutColTag(VALVARIATowerLossCutColType.Blank),
              };
            bdCols.Add(col);

            return bdCols;
            #endregion
        }

        /// <summary>
        /// Every cell in a tagged column becomes read-only except those under NewFraction; because
        /// all columns built here carry a tag, tower cells are marked read-only as well.
        /// </summary>
        void SetTableCellsReadonly()
        {
            foreach (var col in Table.Columns)
            {
                VALVARIATowerLossCutColTag tag = col.Tag as VALVARIATowerLossCutColTag;
                if (tag == null)
                {
                    continue;
                }

                foreach (var row in Table.Rows)
                {
                    row[col].IsReadOnly = (tag.Type != VALVARIATowerLossCutColType.NewFraction);
                }
            }
        }

        void SetTableStyle(BindingDataTable table)
        {
            SetTableCellsReadonly();
            VALVARIADataTableExtensions.SetReadonlyBackground(table);
            // Runs after SetReadonlyBackground, so any background it gave to tower cells is reset
            // to null.
            EmptyTowerCellsBackgound(table);
        }

        /// <summary>
        /// Clears the background of every cell in columns tagged as Tower, leaving other columns as
        /// styled.
        /// </summary>
        void EmptyTowerCellsBackgound(BindingDataTable table)
        {
            foreach (var row in table.Rows)
            {
                foreach (var col in table.Columns)
                {
                    if (col.Tag == null)
                    {
                        continue;
                    }

                    var tag = col.Tag as VALVARIATowerLossCutColTag;
                    if (tag != null)
                    {
                        if (tag.Type == VALVARIATowerLossCutColType.Tower)
                        {
                            row[col].Background = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the branch name from ValvariaOptions.CurrentPimsBranch rather than from
        /// BranchName, and sends it with an Update request.
        /// </summary>
        void PublishCurrentBranchRecutListActivateEvent()
        {
            var args = new VALVARIAPimsHandleCurrentBranchRecutListEventArgs();
            args.HandleType = VALVARIAPimsRecutListEditType.Update;
            args.CurrentBranchName = ValvariaOptions.CurrentPimsBranch;
            EventAggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Publish(args);
        }

        /// <summary>
        /// Publishes nothing when no aggregator has been set.
        /// </summary>
        private void PublishValidateFractionationModelEvent()
        {
            if (EventAggregator == null)
            {
                return;
            }

            EventAggregator.GetEvent<VALVARIAValidateFractionationModelEvent>().Publish(new VALVARIAValidateFractionationModelEventArgs());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies listeners with the given property name, for example "Table" when a new grid is
        /// assigned.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Clears this view model's own data before handing off to the base class.
        /// </summary>
        public override void Clear()
        {
            ClearData();
            base.Clear();
        }

        /// <summary>
        /// Detaches the grid from the row list before emptying it, then drops the table so bound
        /// views see a null Table.
        /// </summary>
        public override void ClearData()
        {
            var bindingDataTable = Table as BindingDataTable;
            if (bindingDataTable != null)
            {
                // ClearByGalvara clears the displayed binding table, and the ItemsSource is
                // detached right after.
                bindingDataTable.ClearByGalvara(); //Also clear the displaying binding data table
                bindingDataTable.ItemsSource = null;
            }

            Table = null;

            // Empties the rows in place, the same way BuildTowerLossCuts does.
            if (TowerLossCuts != null)
            {
                TowerLossCuts.Clear();
            }
            base.ClearData();
        }
    }

    /// <summary>
    /// Base type that raises PropertyChanged for a given property name; nothing in this file
    /// derives from it.
    /// </summary>
    public class NotifiableObject : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String pPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(pPropertyName));
            }
        }
        #endregion
    }
}
