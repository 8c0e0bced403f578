/*
 * Shows one tab per cut-map child view model, each holding a cut-map grid, and moves the selected
 * cut rows up or down. Setting ViewModel also sets the DataContext, and ChildViewModels is bound
 * to that DataContext's "ChildViewModels" path. A new, non-empty child list makes BuildUi rebuild
 * the tabs by name. BuildUi also binds the grid and the notice text block to every tab's cut
 * table, so their visibility follows the total row count. Tab selection and the move buttons all
 * work through the cut-map control found inside the selected tab's content, and report to the view
 * model by named commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Infragistics.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIACutCrudesWizardDefineCutPointsControl.xaml
    /// </summary>
    public partial class VALVARIACutCrudesWizardDefineCutPointsControl : System.Windows.Controls.UserControl
    {
        #region Construction

        public VALVARIACutCrudesWizardDefineCutPointsControl()
        {
            InitializeComponent();
        
            // The binding has no Source, so it resolves against this control's DataContext and
            // only yields a list once a DataContext exposing ChildViewModels is present, for
            // example after ViewModel is set.
            BindingOperations.SetBinding(this, VALVARIACutCrudesWizardDefineCutPointsControl.ChildViewModelsProperty, new Binding { Path = new PropertyPath("ChildViewModels") });
            tcDefineCutPoints.MouseDoubleClick += new MouseButtonEventHandler(tcDefineCutPoints_MouseDoubleClick);
            tcDefineCutPoints.SelectionChanged += new SelectionChangedEventHandler(tcDefineCutPoints_SelectionChanged);
        }

        #endregion

        private void tcDefineCutPoints_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// SelectionChanged is a routed event that can bubble up from selectors inside the tabs, so
        /// added items that are not TabItemEx are ignored by the null check below.
        /// </summary>
        private void tcDefineCutPoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;
            TabItemEx item = e.AddedItems[0] as TabItemEx;

            if (item == null)
                return;
            // The cut-map control sits inside the Grid that BuildUi puts in each tab, so it is
            // found by searching the tab content for that type rather than by casting it.
            VALVARIACutCrudesWizardCutMapControl uc = VALVARIAUtility.GetChildByType(item.Content as DependencyObject, typeof(VALVARIACutCrudesWizardCutMapControl)) as VALVARIACutCrudesWizardCutMapControl;

            if (uc != null)
                ViewModel.RunCommand("SetCurrentTabName", uc.ViewModel.Name);
        }

        #region Public Properties
        /// <summary>
        /// Main view model for the page; the change callback makes it the DataContext, which in
        /// turn feeds the ChildViewModels binding.
        /// </summary>
        public VALVARIACutCrudesWizardDefineCutPointsViewModel ViewModel
        {
            get { return (VALVARIACutCrudesWizardDefineCutPointsViewModel)GetValue(VALVARIACutCrudesWizardDefineCutPointsControl.ViewModelProperty); }
            set { SetValue(VALVARIACutCrudesWizardDefineCutPointsControl.ViewModelProperty, value); }
        }

        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
              "ViewModel",
              typeof(VALVARIACutCrudesWizardDefineCutPointsViewModel),
              typeof(VALVARIACutCrudesWizardDefineCutPointsControl),
              new UIPropertyMetadata(null, OnViewModelPropertyChanged)
        );

        public static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIACutCrudesWizardDefineCutPointsControl control = d as VALVARIACutCrudesWizardDefineCutPointsControl;
            // A null new value leaves the previous DataContext in place, so the old tabs and
            // bindings stay as they are.
            if (args.NewValue != null)
                control.DataContext = args.NewValue;

            control.OnViewModelChanged(args.OldValue as VALVARIACutCrudesWizardDefineCutPointsViewModel, args.NewValue as VALVARIACutCrudesWizardDefineCutPointsViewModel);
        }

        private void OnViewModelChanged(VALVARIACutCrudesWizardDefineCutPointsViewModel oldValue, VALVARIACutCrudesWizardDefineCutPointsViewModel newValue)
        {
            // When the proxy call returns any non-zero value, the notice shows the no-assay text;
            // otherwise it keeps whatever text it already has.
            if (AFAMPIMSServiceProxy.GetCreateMicrocutData() != 0)
                NoExcelTextBlock.Text = VALVARIAPimsWrapperResource.TextSetupWizardNoAssayData;
        }

        /// <summary>
        /// Builds one tab for each assay branch name.
        /// </summary>
        /// <param name="assayBranchNames"></param>
        public void BuildUi(IEnumerable<string> assayBranchNames)
        {
            // Clearing first lets repeated calls replace the tabs. On null or empty input the
            // method returns with no tabs, but the visibility bindings from an earlier call stay
            // set on the grid and the notice.
            tcDefineCutPoints.Items.Clear();

            if (assayBranchNames == null || assayBranchNames.Count() == 0)
                return;

            // gridVisibility drives the grid's visibility and noticeVisibility the notice's. Each
            // holds one binding per tab, so exactly one of the two is shown.
            MultiBinding gridVisibility = new MultiBinding();
            MultiBinding noticeVisibility = new MultiBinding();

            foreach (string assayBranchName in assayBranchNames)
            {
                TabItemEx tabItem = new TabItemEx();

                StackPanel panel = new StackPanel();
                panel.Orientation = Orientation.Horizontal;

                Image img = new Image();
                panel.Children.Add(img);

                TextBlock textblock = new TextBlock();
                textblock.Text = assayBranchName;
                panel.Children.Add(textblock);
                tabItem.Header = panel;

                Grid mainGrid = new Grid();
                VALVARIACutCrudesWizardCutMapControl cutMapControl = new VALVARIACutCrudesWizardCutMapControl();
                // Tabs are matched to child view models by name. With duplicate names, every such
                // tab gets the first match, and a name with no match leaves the control's
                // ViewModel null.
                cutMapControl.ViewModel = ChildViewModels.FirstOrDefault(x => x.Name == assayBranchName);

                // The icon binding uses the cut-map control as its Source, so the path is read
                // from that control's ViewModel and not from the tab's DataContext.
                BindingOperations.SetBinding(img, Image.SourceProperty, new Binding { Source = cutMapControl, Path = new PropertyPath("ViewModel.ImageSourceStatus") });
                mainGrid.Children.Add(cutMapControl);
                tabItem.Content = mainGrid;

                // Path "." binds to the table object itself, so the converter receives the table
                // and reads its Rows. The Source is the CutMapTable instance present at this
                // moment.
                Binding gridTableBinding = new Binding {Source = cutMapControl.CutMapTable, Path = new PropertyPath(".")};
                gridVisibility.Bindings.Add(gridTableBinding);
                
                Binding noticeTableBinding = new Binding {Source = cutMapControl.CutMapTable, Path = new PropertyPath(".")};
                noticeVisibility.Bindings.Add(noticeTableBinding);
                
                tcDefineCutPoints.Items.Add(tabItem);

                // Only the first tab added is selected, because later passes find SelectedIndex
                // already at 0. This selection raises SelectionChanged, which reports that tab's
                // name to the view model.
                if (tcDefineCutPoints.SelectedIndex == -1 && tcDefineCutPoints.Items.Count != 0)
                    tcDefineCutPoints.SelectedIndex = 0;
            }

            // Example: with two tabs whose tables hold 0 and 3 rows, the sum is 3, so the grid is
            // Visible and the notice Collapsed. With 0 and 0 the grid collapses and the notice
            // shows.
            gridVisibility.Converter = new VALVARIADataSourcesToVisibilityConverter();
            
            BindingOperations.SetBinding(DefineCutPointsGrid, VisibilityProperty, gridVisibility);
            
            noticeVisibility.Converter = new VALVARIADataSourcesToNoExcelTextBlockVisibilityConverter();
            
            BindingOperations.SetBinding(NoExcelTextBlock, VisibilityProperty, noticeVisibility);
        }


        /// <summary>
        /// Public Property: Title
        /// </summary>
        public string SetupWizardDefineCutPointsTitle
        {
            get
            {
                // Read-only title taken from the localized resources.
                return VALVARIABasicScreensResource.TitleDefinCutPoints;
            }
        }

        private void WizardDefineCutPointsControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Child view models, one per tab. Only a non-empty new list rebuilds the UI.
        /// </summary>
        public List<VALVARIACutCrudesCutMapViewModel> ChildViewModels
        {
            get { return (List<VALVARIACutCrudesCutMapViewModel>)GetValue(VALVARIACutCrudesWizardDefineCutPointsControl.ChildViewModelsProperty); }
            set { SetValue(VALVARIACutCrudesWizardDefineCutPointsControl.ChildViewModelsProperty, value); }
        }
        public static readonly DependencyProperty ChildViewModelsProperty = DependencyProperty.Register(
            "ChildViewModels", typeof(List<VALVARIACutCrudesCutMapViewModel>), typeof(VALVARIACutCrudesWizardDefineCutPointsControl), new UIPropertyMetadata(null, OnChildViewModelsPropertyChanged));

        private static void OnChildViewModelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIACutCrudesWizardDefineCutPointsControl control = d as VALVARIACutCrudesWizardDefineCutPointsControl;
            if (control == null)
                return;

            control.OnChildViewModelsChanged(e.OldValue as List<VALVARIACutCrudesCutMapViewModel>, e.NewValue as List<VALVARIACutCrudesCutMapViewModel>);
        }

        private void OnChildViewModelsChanged(List<VALVARIACutCrudesCutMapViewModel> oldChildVms, List<VALVARIACutCrudesCutMapViewModel> newChildVms)
        {
            // A null or empty list keeps the existing tabs rather than clearing them.
            if (newChildVms == null || newChildVms.Count == 0)
                return;
            // Select is lazy, so BuildUi's Count and its foreach each enumerate newChildVms again.
            IEnumerable<string> assayBranchNames = newChildVms.Select(x => x.Name); 
            BuildUi(assayBranchNames);
        }
        #endregion

        #region Events
        private void CutUp_Click(object sender, RoutedEventArgs e)
        {
            // Names come from the current tab only, even when the move is later applied to every
            // tab.
            List<string> cutNames = GetCutNames();
            if (cutNames.Count == 0)
                return;

            VALVARIACommandGeneralResult generalResult = new VALVARIACommandGeneralResult();
            // The view model writes its answer into generalResult.Result. Anything other than a
            // boxed bool aborts the move.
            ViewModel.RunCommand("GetMoveAllRows", generalResult);
            if (generalResult.Result == null || !(generalResult.Result is bool))
                return;
            bool? getFlag = generalResult.Result as bool?;

            if (getFlag == true)
            {
                // In all-tabs mode each tab's grid is asked to move cuts by name, so the move
                // lines up across tabs even where the rows sit at different positions.
                foreach (TabItemEx item in tcDefineCutPoints.Items)
                {
                    VALVARIACutCrudesWizardCutMapControl uc = VALVARIAUtility.GetChildByType(item.Content as DependencyObject, typeof(VALVARIACutCrudesWizardCutMapControl)) as VALVARIACutCrudesWizardCutMapControl;
                    uc.CutGrid.ViewModel.RunCommand("MoveCutUpByCutName", cutNames);

                    // The scroll target is the row whose first column equals the first collected
                    // name. A tab without that name simply does not scroll.
                    DataRow row = uc.CutGrid.MainGrid.BoundRows.FirstOrDefault(p => string.Equals(cutNames.First(), p[0].ToString()));
                    if (row != null)
                        uc.CutGrid.MainGrid.ScrollIntoView(row);
                }
            }
            else
            {
                // Otherwise only the currently selected tab's grid is moved.
                VALVARIACutCrudesWizardCutMapControl uc = VALVARIAUtility.GetChildByType((tcDefineCutPoints.SelectedItem as TabItemEx).Content as DependencyObject, typeof(VALVARIACutCrudesWizardCutMapControl)) as VALVARIACutCrudesWizardCutMapControl; 
                uc.CutGrid.ViewModel.RunCommand("MoveCutUpByCutName", cutNames);

                DataRow row = uc.CutGrid.MainGrid.BoundRows.FirstOrDefault(p => string.Equals(cutNames.First(), p[0].ToString()));
                if (row != null)
                    uc.CutGrid.MainGrid.ScrollIntoView(row);
            }
        }

        private void CutDown_Click(object sender, RoutedEventArgs e)
        {
            List<string> cutNames = GetCutNames();
            if (cutNames.Count == 0)
                return;

            // Same flow as CutUp_Click, but it runs the down command.
            VALVARIACommandGeneralResult generalResult = new VALVARIACommandGeneralResult();
            ViewModel.RunCommand("GetMoveAllRows", generalResult);
            if (generalResult.Result == null || !(generalResult.Result is bool))
                return;
            bool? getFlag = generalResult.Result as bool?;

            if (getFlag == true)
            {
                foreach (TabItemEx item in tcDefineCutPoints.Items)
                {
                    VALVARIACutCrudesWizardCutMapControl uc = VALVARIAUtility.GetChildByType(item.Content as DependencyObject, typeof(VALVARIACutCrudesWizardCutMapControl)) as VALVARIACutCrudesWizardCutMapControl;
                    uc.CutGrid.ViewModel.RunCommand("MoveCutDownByCutName", cutNames);

                    // When moving down, the scroll follows the last collected name instead of the
                    // first.
                    DataRow row = uc.CutGrid.MainGrid.BoundRows.FirstOrDefault(p => string.Equals(cutNames.Last(), p[0].ToString()));
                    if (row != null)
                        uc.CutGrid.MainGrid.ScrollIntoView(row);
                }
            }
            else
            {
                VALVARIACutCrudesWizardCutMapControl uc = VALVARIAUtility.GetChildByType((tcDefineCutPoints.SelectedItem as TabItemEx).Content as DependencyObject, typeof(VALVARIACutCrudesWizardCutMapControl)) as VALVARIACutCrudesWizardCutMapControl;
                uc.CutGrid.ViewModel.RunCommand("MoveCutDownByCutName", cutNames);

                DataRow row = uc.CutGrid.MainGrid.BoundRows.FirstOrDefault(p => string.Equals(cutNames.Last(), p[0].ToString()));
                if (row != null)
                    uc.CutGrid.MainGrid.ScrollIntoView(row);
            }
        }
        #endregion

        #region Util
        /// <summary>
        /// Maps each selected cell to the index of its row by comparing row references, so several
        /// cells in one row give one index, in selection order. Example: cells in rows 2, 2 and 0
        /// give [2, 0].
        /// </summary>
        private List<int> GetSelectedCutRowsIndexes()
        {
            List<int> indexes = new List<int>();
            VALVARIACutCrudesWizardCutMapControl uc = VALVARIAUtility.GetChildByType((tcDefineCutPoints.SelectedItem as TabItemEx).Content as DependencyObject, typeof(VALVARIACutCrudesWizardCutMapControl)) as VALVARIACutCrudesWizardCutMapControl;
            List<DataCellInfo> dataCellInfos = uc.CutGrid.MainGrid.SelectedCells.ToList();
            BindingDataTable bindingDataTable = uc.CutGrid.MainGrid.DataSource as BindingDataTable;
            
            foreach(DataCellInfo cellInfo in dataCellInfos)
                for (int i = 0; i < bindingDataTable.Rows.Count; i++)
                    if (cellInfo.Row == bindingDataTable.Rows[i] && !indexes.Contains(i))
                    {
                        indexes.Add(i);
                        break;
                    }

            return indexes;
        }

        /// <summary>
        /// Column 0 of a row is treated as the cut name, the same column the move handlers use to
        /// find the row to scroll to.
        /// </summary>
        private List<string> GetCutNames()
        {
            List<string> cutNames = new List<string>();
            VALVARIACutCrudesWizardCutMapControl uc = VALVARIAUtility.GetChildByType((tcDefineCutPoints.SelectedItem as TabItemEx).Content as DependencyObject, typeof(VALVARIACutCrudesWizardCutMapControl)) as VALVARIACutCrudesWizardCutMapControl;
            List<DataCellInfo> dataCellInfos = uc.CutGrid.MainGrid.SelectedCells.ToList();
            BindingDataTable bindingDataTable = uc.CutGrid.MainGrid.DataSource as BindingDataTable;

            foreach (DataCellInfo cellInfo in dataCellInfos)
                for (int i = 0; i < bindingDataTable.Rows.Count; i++)
                {
                    string cutName = bindingDataTable.Rows[i][0].ToString();
                    // Duplicates are removed by name, not by row. Example: cells in rows named X,
                    // X and Y give ["X", "Y"], and two different rows that share a name give a
                    // single entry.
                    if (cellInfo.Row == bindingDataTable.Rows[i] && !cutNames.Contains(cutName))
                    {
                        cutNames.Add(cutName);
                        // The break ends the row scan for this cell once its name has been added.
                        break;
                    }
                }
            return cutNames;
        }
        #endregion
    }

    public class VALVARIADataSourcesToVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        #region IMultiValueConverter Members
        /// <summary>
        /// Null or empty input returns DoNothing, which leaves the target's current Visibility
        /// untouched.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length == 0)
                return System.Windows.Data.Binding.DoNothing;

            int count = 0;
            foreach (object obj in values)
            {
                // Values that are not tables, such as an unset value from a failed binding, add
                // nothing to the count.
                if (obj is BelneLia.TorroRex.GridControls.DataTable)
                {                    
                    BelneLia.TorroRex.GridControls.DataTable dataTable = 
                        obj as BelneLia.TorroRex.GridControls.DataTable;
                    if (dataTable == null || dataTable.Rows == null)
                        continue;
                    // Rows from every tab are summed, so a single non-empty tab is enough to make
                    // the grid visible.
                    count += dataTable.Rows.Count;
                }
            }

            
                // Example: tables with 0 and 4 rows sum to 4, giving Visible; no table values, or
                // only empty ones, give Collapsed.
                if (count != 0)
                    return Visibility.Visible;
            
                return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bindings are only used one way, from tables to visibility, so converting back is
            // not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
    /// <summary>
    /// Inverse of VALVARIADataSourcesToVisibilityConverter, so the notice appears exactly when the
    /// grid collapses. DoNothing from the inner converter passes through unchanged.
    /// </summary>
    public class VALVARIADataSourcesToNoExcelTextBlockVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A fresh inner converter is created on each call and its result is flipped. Example:
            // a single empty table makes the inner result Collapsed, so the notice becomes
            // Visible.
            VALVARIADataSourcesToVisibilityConverter converter = new VALVARIADataSourcesToVisibilityConverter();
            object obj = converter.Convert(values, targetType, parameter, culture);

            if (!(obj is Visibility))
                return System.Windows.Data.Binding.DoNothing;

            if ((Visibility)obj == Visibility.Visible)
                return Visibility.Collapsed;

            return Visibility.Visible;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only, like the inner converter.
            throw new NotSupportedException();
        }

        #endregion        
    }
}
