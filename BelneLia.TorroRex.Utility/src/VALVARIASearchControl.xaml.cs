/*
 * Hosts a WPF assay search panel made of a library combo box, region and country combo boxes, an
 * assay-name text box, a condition grid bound to FilterViewModel and an assay grid bound to
 * ViewModel. Each filter input edits the Conditions list of the assay view model when it is a
 * VALVARIAAssayLibraryBasicViewModel, and ApplyFilterOnAssayGrid then asks that view model to
 * apply them. ViewModel and FilterViewModel must be set before the first Loaded event, for example
 * by InitializeLibrary with Container already injected, because the Loaded handler calls both on
 * first load. Grid selection changes are read back into SelectedAssays, SelectedLibrarys,
 * ImportAssay and SelectLibrary and then re-raised to the host as AssaySelectionChangedChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;
using System.ComponentModel;
 
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for VALVARIASearchControl.xaml
    /// </summary>
    public partial class VALVARIASearchControl : UserControl
    {
        #region Properties

        /// <summary>
        /// Backing dependency property for ViewModel, the assay-list view model that the assay
        /// grid, the region and country lists and every filter handler read.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
          "ViewModel",
          typeof(IValvariaViewModel),
          typeof(VALVARIASearchControl),
          new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// Backing dependency property for FilterViewModel, the view model bound to the condition
        /// grid; ConditionGrid_ConditionChanged reads property filters and units from it.
        /// </summary>
        public static readonly DependencyProperty FilterViewModelProperty = DependencyProperty.Register(
          "FilterViewModel", typeof(IValvariaViewModel), typeof(VALVARIASearchControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Backing dependency property for ImportAssay; GetAssay sets it to the assay name of each
        /// processed row, and SelectExactMapAssay sets it to the single matched record's first
        /// field.
        /// </summary>
        public static readonly DependencyProperty ImportAssayProperty = DependencyProperty.Register(
          "ImportAssay", typeof(string), typeof(VALVARIASearchControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Filled by Unity property injection; InitializeLibrary, Library_SelectionChanged and
        /// GetAssay resolve services from it, so it must be set before any of them run.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public static void OnViewModelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {

        }

        public IValvariaViewModel FilterViewModel
        {
            get { return (IValvariaViewModel)GetValue(FilterViewModelProperty); }
            set { SetValue(FilterViewModelProperty, value); }
        }

        public string ImportAssay
        {
            get { return (string)GetValue(ImportAssayProperty); }
            set { SetValue(ImportAssayProperty, value); }
        }

        /// <summary>
        /// Library of the most recently processed selected row, or of the single exact-map record;
        /// plain property, so no binding sees its changes.
        /// </summary>
        public string SelectLibrary { get; set; }
        #endregion Properties

        /// <summary>
        /// Assay names gathered by GetSelectedItem, in the same order as the entries of
        /// SelectedLibrarys.
        /// </summary>
        private List<string> _selectedAssays = new List<string>();
        public List<string> SelectedAssays
        {
            get { return _selectedAssays; }
            set { _selectedAssays = value; }
        }


        /// <summary>
        /// Library names matching SelectedAssays entry by entry; an entry is an empty string when
        /// GetLibraryFromTag finds no library.
        /// </summary>
        private List<string> _selectedLibrarys = new List<string>();
        public List<string> SelectedLibrarys
        {
            get { return _selectedLibrarys; }
            set { _selectedLibrarys = value; }
        }

        #region Constructors

        /// <summary>
        /// Fills the library list, wires bindings and handlers, and marks the control as not yet
        /// loaded.
        /// </summary>
        public VALVARIASearchControl()
        {
            InitializeComponent();
            Library.SelectionChanged += Library_SelectionChanged;

            // The "all libraries" entry is appended after the configured libraries and must stay
            // last, because ButtonObtainLibrary_Click inserts new libraries just before the final
            // item.
            foreach (var libName in VALVARIALibraryConfiguration.GetAllLibraryNames())
            {
                var uiText = VALVARIALibraryConfiguration.GetUITextByLibraryName(libName);
                Library.Items.Add(uiText);
            }

            Library.Items.Add(Localization.VALVARIABasicScreensResource.TextAllLibrarySource);

            // One-way bindings through this control, so replacing ViewModel later also refreshes
            // the region and country item lists.
            BindingOperations.SetBinding(Region, ItemsControl.ItemsSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.RegionList"), Mode = BindingMode.OneWay });
            BindingOperations.SetBinding(Country, ItemsControl.ItemsSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.CountryList"), Mode = BindingMode.OneWay });
            BindingOperations.SetBinding(ConditionGrid, VALVARIACompositeEditorControl.ViewModelProperty, new Binding { Source = this, Path = new PropertyPath("FilterViewModel") });
            BindingOperations.SetBinding(AssayGrid, VALVARIACompositeEditorControl.ViewModelProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel") });

            // The path is resolved against each grid's own ViewModel, which the two bindings above
            // supply from ViewModel and FilterViewModel respectively.
            AssayGrid.SetGridBinding("ViewModel.Table");
            AssayGrid.MainGrid.AlternatingRowBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            ConditionGrid.MainGrid.AlternatingRowBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            ConditionGrid.SetGridBinding("ViewModel.Table");

            ConditionGrid.ConditionChanged += ConditionGrid_ConditionChanged;
            this.Loaded += ManuallyMapAssayWindow_Loaded;
            AssayGrid.MainGrid.SelectionChanged += MainGrid_SelectionChanged;
            AssayGrid.UnitChanged += AssayGrid_UnitChanged;
            AssayGrid.PropertyAdded += AssayGrid_PropertyAdded;
            AssayGrid.PropertyRemoved += AssayGrid_PropertyRemoved;
            // Stays true until the first Loaded pass finishes; while true, RemovePIMSCodeFilter
            // does nothing.
            IsFirstLoad = true;
            this.Unloaded += VALVARIASearchControl_Unloaded;
        }


        #endregion Constructors

        /// <summary>
        /// Closes the assay grid while keeping the current selection lists.
        /// </summary>
        public void Clear()
        {
            // ToList takes copies because GetSelectedItem empties these same list instances in
            // place; the copies are put back after Closing so the lists keep their contents
            // whatever Closing sets off.
            var selectedAssays = SelectedAssays.ToList();
            var selectedLibraryS = SelectedLibrarys.ToList();
            if (AssayGrid != null)
            {
                AssayGrid.Closing();
            }
            SelectedAssays = selectedAssays;
            SelectedLibrarys = selectedLibraryS;
        }

        /// <summary>
        /// Removes the property the assay grid reports from the condition grid, then empties
        /// FilteredPropertyInfo so it is not reused on a later add.
        /// </summary>
        private void AssayGrid_PropertyRemoved(object sender, EventArgs e)
        {
            ConditionGrid.RemoveProperty(AssayGrid.FilteredPropertyInfo);
            AssayGrid.FilteredPropertyInfo.Clear();
        }

        /// <summary>
        /// Adds the reported property to the condition grid and scrolls the condition grid to show
        /// it.
        /// </summary>
        private void AssayGrid_PropertyAdded(object sender, EventArgs e)
        {
            ConditionGrid.AddProperty(AssayGrid.FilteredPropertyInfo);
            // A fourth entry in FilteredPropertyInfo is read as the target row index; with entries
            // ending in "2", the view scrolls to the third bound row. Int32.TryParse writes 0 when
            // the text is not a number, which scrolls to the first row; with any other entry count
            // the view scrolls to the last row.
            var id = -1;
            if (AssayGrid.FilteredPropertyInfo.Count==4)
            {
                Int32.TryParse(AssayGrid.FilteredPropertyInfo[3], out id);
            }
        
            if (id != -1)
            {
                ConditionGrid.MainGrid.ScrollIntoView(ConditionGrid.MainGrid.BoundRows.ToList()[id]);
            }
            else
            {
                ConditionGrid.MainGrid.ScrollIntoView(ConditionGrid.MainGrid.BoundRows.Last());
            }
        }

        /// <summary>
        /// Passes the grid's changed property name and unit on to the condition grid so both grids
        /// show the same unit.
        /// </summary>
        private void AssayGrid_UnitChanged(object sender, EventArgs e)
        {
            ConditionGrid.SetUnit(AssayGrid.ChangedPropertyName, AssayGrid.ChangedUnit);
        }

        /// <summary>
        /// On unload, copies the assay grid's column widths into the view model, or clears the
        /// stored widths when the grid has none, and then runs SaveCutPropertyOptions on the grid's
        /// view model.
        /// </summary>
        void VALVARIASearchControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (AssayGrid.ViewModel != null)
            {
                if (AssayGrid.ColumnWidthSetting != null)
                {
                    (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = AssayGrid.ColumnWidthSetting;

                }
                else
                {
                    (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting.Clear();
                }


                AssayGrid.ViewModel.RunCommand("SaveCutPropertyOptions", null);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is first load. When this search control first opens, we will first check the ebd object type and 
        /// do exact map if needed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is first load; otherwise, <c>false</c>.
        /// </value>
        public bool IsFirstLoad { get; set; }

        /// <summary>
        /// Initializes the filters on first load and syncs the column filter visibility.
        /// </summary>
        private void ManuallyMapAssayWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The filter items and exact-map check run only once; later Loaded events, for example
            // after the control is re-shown, only resync column filter visibility.
            if (IsFirstLoad)
            {
                var conditionList = new VALVARIACommandGeneralResult();               
                // GetFilterItemsInfo writes its output into conditionList.Result, which is then
                // handed to the filter view model to build the condition grid rows.
                ViewModel.RunCommand("GetFilterItemsInfo", conditionList);
                FilterViewModel.RunCommand("SetFilterItemsInfo", conditionList.Result);
                ResetFilter(ViewModel);
                // IsFirstLoad is cleared only after ResetFilter, so selection changes raised while
                // resetting cannot remove the PIMSCodeFilterItem before SelectExactMapAssay reads
                // it.
                IsFirstLoad = false;
                SelectExactMapAssay();
            }

            AssayGrid.MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// Exact map event with PIMS code
        /// </summary>
        public event EventHandler<EventArgs> ExactMapWithPIMSCodeEvent;

        /// <summary>
        /// If this search all window was opened by clicking ebd object, we will check the ebd properties, select specified assay or show warning message.
        /// </summary>
        private void SelectExactMapAssay()
        {
            // Runs only for the library manager view model, and only when a PIMSCodeFilterItem is
            // set and the filtered data holds exactly one record; zero or several matches leave
            // ImportAssay and SelectLibrary unchanged and raise nothing.
            var library = ViewModel as VALVARIAAssayLibraryManagerViewModel;
            if (library != null)
            {
                if (string.IsNullOrEmpty(library.PIMSCodeFilterItem))
                {
                    return;
                }

                if (library.RawData == null || library.RawData.DataRecords == null || library.RawData.DataRecords.Count != 1)
                {
                    return;
                }

                // Field 0 of the single record is taken as the assay name and field 1 as the
                // library; a value that is not a string becomes null.
                this.ImportAssay = library.RawData.DataRecords.First()[0] as string;
                this.SelectLibrary = library.RawData.DataRecords.First()[1] as string;
                if(ExactMapWithPIMSCodeEvent != null)
                {
                    ExactMapWithPIMSCodeEvent(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Keeps a single "AssayName" Contains condition in step with the text box: an empty box
        /// removes it, otherwise its operand is updated or a new one is added, and the filter is
        /// reapplied at once.
        /// </summary>
        private void AssayNameFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tabViewModel = ViewModel as VALVARIAAssayLibraryBasicViewModel;
            if (tabViewModel == null)
            {
                return;
            }

            var assayNameCondition =
                tabViewModel.Conditions.FirstOrDefault(c => c.FieldName.Equals("AssayName"));
            if (string.IsNullOrEmpty(AssayNameFilter.Text))
            {
                if (assayNameCondition != null)
                {
                    tabViewModel.Conditions.Remove(assayNameCondition);
                }
            }
            else
            {
                if (assayNameCondition != null)
                {
                    assayNameCondition.Operand = AssayNameFilter.Text;
                }
                else
                {
                    tabViewModel.Conditions.Add(new VALVARIAItemFilterCondition
                    {
                        FieldName = "AssayName",
                        Operator = BelneLia.TorroRex.GridControls.Filter.DataColumnFilterOperator.Contains,
                        Operand = AssayNameFilter.Text
                    });
                }
            }

            ApplyFilterOnAssayGrid();
        }

        /// <summary>
        /// Filters the possible test list by the filter condition.
        /// </summary>
        private void ConditionGrid_ConditionChanged(object sender, EventArgs e)
        {
            // Rebuilds the whole condition list from scratch: region and country unless their
            // "all" entry is chosen, the assay-name text if any, then every property filter from
            // the condition grid.
            var tabViewModel = ViewModel as VALVARIAAssayLibraryBasicViewModel;
            if (tabViewModel == null)
            {
                return;
            }

            if (this.FilterViewModel != null)
            {
                var propFilter = this.FilterViewModel as VALVARIAPropertyFilterViewModel;
                if (propFilter != null)
                {
                    tabViewModel.Conditions.Clear();
                    var conditionItemFilter = propFilter.GetPropertyFilter();

                    if (Region.SelectedValue != null && !Region.SelectedValue.ToString().Equals(Localization.VALVARIAShellResource.TextAllRegions))
                    {
                        VALVARIAItemFilterCondition regionFilter = new VALVARIAItemFilterCondition
                        {
                            FieldName = "Region",
                            Operator = BelneLia.TorroRex.GridControls.Filter.DataColumnFilterOperator.Equal,
                            Operand = Region.SelectedValue.ToString()
                        };
                        tabViewModel.Conditions.Add(regionFilter);
                    }

                    if (Country.SelectedValue != null && !Country.SelectedValue.ToString().Equals(Localization.VALVARIAShellResource.TextAllCountries))
                    {
                        VALVARIAItemFilterCondition countryFilter = new VALVARIAItemFilterCondition
                        {
                            FieldName = "Country",
                            Operator = BelneLia.TorroRex.GridControls.Filter.DataColumnFilterOperator.Equal,
                            Operand = Country.SelectedValue.ToString()
                        };
                        tabViewModel.Conditions.Add(countryFilter);
                    }

                    if (!string.IsNullOrEmpty(AssayNameFilter.Text))
                    {
                        VALVARIAItemFilterCondition assayNameFilter = new VALVARIAItemFilterCondition
                        {
                            FieldName = "AssayName",
                            Operator = BelneLia.TorroRex.GridControls.Filter.DataColumnFilterOperator.Contains,
                            Operand = AssayNameFilter.Text
                        };

                        tabViewModel.Conditions.Add(assayNameFilter);
                    }

                    foreach (var cif in conditionItemFilter)
                    {
                        tabViewModel.Conditions.Add(cif);
                    }

                    // DisplayUnits is set only for the duration of ApplyFilterOnAssayGrid and
                    // reset to null afterwards, so the units from this filter pass are not kept
                    // for later filter runs.
                    tabViewModel.DisplayUnits = propFilter.GetFilterUnits();

                    ApplyFilterOnAssayGrid();
                    tabViewModel.DisplayUnits = null;
                }
            }
        }

        /// <summary>
        /// Resets the filter.
        /// </summary>
        public void ResetFilter(IValvariaViewModel vm)
        {
            // Puts all three combo boxes back on their "all" entries before the view model check,
            // so the boxes are reset even when vm is not a VALVARIAAssayLibraryBasicViewModel.
            Region.SelectedValue = Localization.VALVARIAShellResource.TextAllRegions;
            Country.SelectedValue = Localization.VALVARIAShellResource.TextAllCountries;
            Library.SelectedValue = Localization.VALVARIABasicScreensResource.TextAllLibrarySource;
            var tabViewModel = vm as VALVARIAAssayLibraryBasicViewModel;
            if (tabViewModel == null)
            {
                return;
            }

            // Clears the view model conditions, the condition grid and the name box, then reloads
            // filter items from ViewModel into FilterViewModel just as the first load does.
            tabViewModel.Conditions.Clear();
            ConditionGrid.ClearConditions();
            AssayNameFilter.Clear();
            var conditionList = new VALVARIACommandGeneralResult(); 
            ViewModel.RunCommand("GetFilterItemsInfo", conditionList);
            FilterViewModel.RunCommand("SetFilterItemsInfo", conditionList.Result);
        }

        /// <summary>
        /// Ignored unless ViewModel is the library manager view model and a non-null item was
        /// added; the chosen UI text is stored as SelectedLibrary and the filter is reapplied.
        /// </summary>
        private void Library_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabViewModel = ViewModel as VALVARIAAssayLibraryManagerViewModel;
            if (tabViewModel != null)
            {
                if (e.AddedItems.Count < 1 || e.AddedItems[0] == null)
                {
                    return;
                }

                tabViewModel.SelectedLibrary = e.AddedItems[0].ToString();
                ApplyFilterOnAssayGrid();
                AssayGrid.MainGrid.SyncColumnsFilterVisibility();
                // The UI text is mapped back to its configured library name; when it is one
                // particular named library and the library manager returns no object for it, the
                // library utility window is opened.
                var engine = Container.Resolve<Infrastructure.IValvariaAssayLibraryManager>();
                if (engine == null)
                {
                    return;
                }
                string engineLibName = VALVARIALibraryConfiguration.GetLibraryNameByUIText(tabViewModel.SelectedLibrary);
                if (string.Equals(engineLibName, "Chevron Assay Library") && VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(engine, engineLibName) == null)
                {
                    VALVARIAUtility.PopupChevronLibraryUtility();
                }
            }
        }

        /// <summary>
        /// Resolves the named view model registrations only when each property is still null, so
        /// values already set by a binding or by the host are kept.
        /// </summary>
        public void InitializeLibrary(string pimsCode = null)
        {
            if (ViewModel == null)
            {
                ViewModel = Container.Resolve<IValvariaViewModel>("VALVARIAAssayLibraryManagerViewModel");
                // pimsCode is applied only when ViewModel is newly resolved here; an existing
                // ViewModel keeps its own PIMSCodeFilterItem.
                if (!string.IsNullOrEmpty(pimsCode))
                {
                    (ViewModel as VALVARIAAssayLibraryManagerViewModel).PIMSCodeFilterItem = pimsCode;
                }
            }

            if (FilterViewModel == null)
            {
                FilterViewModel = Container.Resolve<IValvariaViewModel>("VALVARIAPropertyFilterViewModel");
            }
        }

        /// <summary>
        /// Any region change after first load first drops the PIMSCodeFilterItem and rebuilds data,
        /// then updates the "Region" condition.
        /// </summary>
        private void Region_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabViewModel = ViewModel as VALVARIAAssayLibraryBasicViewModel;
            if (tabViewModel == null)
            {
                return;
            }

            RemovePIMSCodeFilter(tabViewModel);

            var regionCondition = tabViewModel.Conditions.FirstOrDefault(c => c.FieldName.Equals("Region"));
            if (e.AddedItems.Count < 1 || e.AddedItems[0] == null)
            {
                return;
            }

            // The "all regions" entry or an empty item removes the Region condition; any other
            // value updates an existing condition or adds an Equal one. The filter is not
            // reapplied here.
            if (e.AddedItems[0].ToString().Equals(Localization.VALVARIAShellResource.TextAllRegions) || string.IsNullOrEmpty(e.AddedItems[0].ToString()))
            {
                if (regionCondition != null)
                {
                    tabViewModel.Conditions.Remove(regionCondition);
                }
            }
            else
            {
                if (regionCondition != null)
                {
                    regionCondition.Operand = e.AddedItems[0].ToString();
                }
                else
                {
                    tabViewModel.Conditions.Add(new VALVARIAItemFilterCondition
                    {
                        FieldName = "Region",
                        Operator = BelneLia.TorroRex.GridControls.Filter.DataColumnFilterOperator.Equal,
                        Operand = e.AddedItems[0].ToString()
                    });
                }
            }

            // RegionFilterItem records the raw selection, including the "all regions" text, even
            // when the condition was removed.
            tabViewModel.RegionFilterItem = e.AddedItems[0].ToString();
            AssayGrid.MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// Mirrors Region_SelectionChanged for the "Country" condition and CountryFilterItem, using
        /// the "all countries" entry as the clear value.
        /// </summary>
        private void Country_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabViewModel = ViewModel as VALVARIAAssayLibraryBasicViewModel;
            if (tabViewModel == null)
            {
                return;
            }

            RemovePIMSCodeFilter(tabViewModel);
            var countryCondition = tabViewModel.Conditions.FirstOrDefault(c => c.FieldName.Equals("Country"));
            if (e.AddedItems.Count < 1 || e.AddedItems[0] == null)
            {
                return;
            }

            if (e.AddedItems[0].ToString().Equals(Localization.VALVARIAShellResource.TextAllCountries) || string.IsNullOrEmpty(e.AddedItems[0].ToString()))
            {
                if (countryCondition != null)
                {
                    tabViewModel.Conditions.Remove(countryCondition);
                }
            }
            else
            {
                if (countryCondition != null)
                {
                    countryCondition.Operand = e.AddedItems[0].ToString();
                }
                else
                {
                    tabViewModel.Conditions.Add(new VALVARIAItemFilterCondition
                    {
                        FieldName = "Country",
                        Operator = BelneLia.TorroRex.GridControls.Filter.DataColumnFilterOperator.Equal,
                        Operand = e.AddedItems[0].ToString()
                    });
                }
            }

            tabViewModel.CountryFilterItem = e.AddedItems[0].ToString();
            AssayGrid.MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// Resets every filter input and condition, then reapplies the now empty filter and resyncs
        /// column filter visibility.
        /// </summary>
        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            ResetFilter(ViewModel);
            ApplyFilterOnAssayGrid();
            AssayGrid.MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// Rebuilds SelectedAssays and SelectedLibrarys from scratch, first from whole selected
        /// rows and then from rows of selected cells.
        /// </summary>
        public void GetSelectedItem()
        {
            SelectedLibrarys.Clear();
            SelectedAssays.Clear();
            this.ImportAssay = null;
            // matchedRow keeps a row that is both selected and has selected cells from being added
            // twice. For row A selected plus cells in A and B, A is processed and then B, so
            // ImportAssay ends up as B's assay name.
            var matchedRow = new List<BelneLia.TorroRex.GridControls.Bindings.BindingDataRow>();
            //the data element that selected by checkbox
            foreach (var row in AssayGrid.MainGrid.SelectedRows)
            {
                var bindingRow = row as BelneLia.TorroRex.GridControls.Bindings.BindingDataRow;
                matchedRow.Add(bindingRow);
                GetAssay(bindingRow);
            }

            //the data element that selected by left mouse button
            foreach (var cell in AssayGrid.MainGrid.SelectedCells)
            {
                var bindingRow = cell.Row as BelneLia.TorroRex.GridControls.Bindings.BindingDataRow;
                if (!matchedRow.Contains(bindingRow))
                {
                    matchedRow.Add(bindingRow);
                    GetAssay(bindingRow);
                }
            }
        }

        /// <summary>
        /// process data row
        /// </summary>
        private void GetAssay(BelneLia.TorroRex.GridControls.Bindings.BindingDataRow dr)
        {
            // Rows whose item is not a VALVARIADataRecord are skipped. A row is also dropped
            // without being recorded if the library manager resolves to null.
            var dataRecord = dr.DataItem as VALVARIADataRecord;
            if (dataRecord != null)
            {
                // engine is resolved from the current document but not used further; a null
                // library manager returns before anything is recorded.
                var engine = Container.Resolve<IValvariaDocument>().GetCurrentCase();
                var assayName = dataRecord[0].ToString();
                var engineManager = Container.Resolve<Infrastructure.IValvariaAssayLibraryManager>();
                if (engineManager == null)
                {
                    return;
                }

                // ImportAssay and SelectLibrary are overwritten for each row, so after several
                // rows they hold the last one processed.
                this.ImportAssay = assayName;
                this.SelectLibrary = GetLibraryFromTag(dataRecord.Tag);
                SelectedAssays.Add(assayName);
                SelectedLibrarys.Add(GetLibraryFromTag(dataRecord.Tag));
            }
        }

        /// <summary>
        /// Get library name from VALVARIADataTag.
        /// </summary>
        /// <returns>library name</returns>
        public string GetLibraryFromTag(object tag)
        {
            // Returns an empty string when the tag is not a VALVARIADataTag, has no library assay,
            // or the assay has no description.
            var dataTag = tag as VALVARIADataTag;
            if (dataTag == null)
            {
                return string.Empty;
            }

            // The check is on AssayDescription, but the returned value is the Library property of
            // the assay.
            var customizedItem = dataTag.CustomizedObject as VALVARIALibraryAssay;
            if (customizedItem != null && customizedItem.AssayDescription != null)
            {
                return customizedItem.Library;
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the assay grid's selection mode; Extended uses the plural "select assays" header
        /// and any other mode uses the singular one.
        /// </summary>
        public void SetSelectionMode(DataGridSelectionMode mode)
        {
            AssayGrid.MainGrid.SelectionMode = mode;
            if (mode == System.Windows.Controls.DataGridSelectionMode.Extended)
            {
                AssaysLabel.Header = Localization.VALVARIABasicScreensResource.LableSelectAssay;
            }
            else
            {
                AssaysLabel.Header = Localization.VALVARIABasicScreensResource.LableSelectAnAssay;
            }
        }

        /// <summary>
        /// Raised after each assay grid selection change once the selection lists are rebuilt; its
        /// added and removed item lists are always empty, so handlers read SelectedAssays and
        /// SelectedLibrarys instead.
        /// </summary>
        public event SelectionChangedEventHandler AssaySelectionChangedChanged;

        /// <summary>
        /// Handles when selected the library rows.
        /// </summary>
        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            this.GetSelectedItem();
            if (AssaySelectionChangedChanged != null)
            {
                AssaySelectionChangedChanged(sender, new SelectionChangedEventArgs(e.RoutedEvent, new List<string>(), new List<string>()));
            }
        }

        /// <summary>
        /// Returns the condition grid's table; the cast assumes FilterViewModel is a
        /// VALVARIAPropertyFilterViewModel.
        /// </summary>
        public BelneLia.TorroRex.GridControls.Bindings.BindingDataTable GetFilterTable()
        {
            return (this.FilterViewModel as VALVARIAPropertyFilterViewModel).Table as BelneLia.TorroRex.GridControls.Bindings.BindingDataTable;
        }

        /// <summary>
        /// Does nothing unless ViewModel is a VALVARIAAssayLibraryBasicViewModel; after first load
        /// it drops any PIMSCodeFilterItem first, so the filter then runs over the full data set.
        /// </summary>
        public void ApplyFilterOnAssayGrid()
        {
            var tabViewModel = ViewModel as VALVARIAAssayLibraryBasicViewModel;
            if (tabViewModel == null)
            {
                return;
            }

            RemovePIMSCodeFilter(tabViewModel);
            tabViewModel.ApplyFilter();
        }

        /// <summary>
        /// Passes the names to the assay grid, which selects the matching assays.
        /// </summary>
        public void SelectAssays(List<string> assaynames)
        {
            AssayGrid.SelectAssays(assaynames);
        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Input.ApplicationCommands.Help.Execute(null, this);
        }

        public VALVARIAAssayLibraryManagerGridControl MapGridControl
        {
            get { return AssayGrid; }
        }

        /// <summary>
        /// No-op during first load so the exact-map filter survives setup; later, a non-empty
        /// PIMSCodeFilterItem is cleared and BuildData rebuilds the data without it.
        /// </summary>
        private void RemovePIMSCodeFilter(VALVARIAAssayLibraryBasicViewModel library)
        {
            if (IsFirstLoad)
            {
                return;
            }

            if (!string.IsNullOrEmpty(library.PIMSCodeFilterItem))
            {
                library.PIMSCodeFilterItem = null;
                library.BuildData();
            }
        }

        /// <summary>
        /// Replaces the library list with the given names shown as UI text, with the "all
        /// libraries" entry again added last.
        /// </summary>
        public void SetHysysLibrary(List<string> libnames)
        {
            Library.Items.Clear();
            foreach (var libname in libnames)
            {
                var uiText = VALVARIALibraryConfiguration.GetUITextByLibraryName(libname);
                Library.Items.Add(uiText);
            }

            Library.Items.Add(Localization.VALVARIABasicScreensResource.TextAllLibrarySource);
        }

        /// <summary>
        /// After the utility window closes, adds only libraries not already listed, keeping the
        /// "all libraries" entry last, then rebuilds the view model data.
        /// </summary>
        private void ButtonObtainLibrary_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            VALVARIAUtility.PopupChevronLibraryUtility();
            foreach (var libname in VALVARIALibraryConfiguration.GetAllLibraryNames())
            {
                var uiText = VALVARIALibraryConfiguration.GetUITextByLibraryName(libname);
                if (!Library.Items.Contains(uiText))
                {
                    // Inserts at Count-1. With items [A, B, All], a new entry C ends up as [A, B,
                    // C, All].
                    Library.Items.Insert(Library.Items.Count-1, uiText);
                }
            }
            ViewModel.BuildData();
        }
    }
}
