/*
 * Presents results per tower, switching one presenter between a lazily created table view and a
 * plot view. Setting ViewModel makes it the DataContext, loads the tower list through the
 * GetTowers command, selects the first tower and rebuilds the custom button list. ShowTable is
 * bound to ViewModel.ShowTable, so flipping that flag on the view model swaps the presenter's
 * content and hands the matching view model to the view being shown. Picking another tower in the
 * combo box saves the old tower, moves the context to the new one and refreshes the plot.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIAResultStepControl.xaml
    /// </summary>
    public partial class VALVARIAResultStepControl : UserControl, IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// Its change callback does all the wiring for a new view model; a null new value leaves
        /// the previous DataContext in place.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIAResultStepControl), new PropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// Defaults to false, and the constructor binds it to ViewModel.ShowTable, so its callback
        /// runs only when the bound value actually differs from the current one.
        /// </summary>
        public static readonly DependencyProperty ShowTableProperty = DependencyProperty.Register("ShowTable", typeof(bool), typeof(VALVARIAResultStepControl), new PropertyMetadata(false, OnShowTableChanged));

        public static readonly DependencyProperty CustomerizedButtonsProperty =
            DependencyProperty.Register("CustomerizedButtons", typeof(List<Button>), typeof(VALVARIAResultStepControl), new UIPropertyMetadata(null));
        /// <summary>
        /// Backing list that is cleared and refilled on every view model change, then assigned to
        /// CustomerizedButtons.
        /// </summary>
        private List<Button> _customizedButtons = new List<Button>();
        private TableResultControl _tableResultUI;
        private DataPlotControl _plotResultUI;
        /// <summary>
        /// Created on first access and then reused, so switching views keeps the same control
        /// instance.
        /// </summary>
        public TableResultControl TableResultUI
        {
            get
            {
                if (_tableResultUI == null)
                {
                    _tableResultUI = new TableResultControl();
                }
                return _tableResultUI;
            }
        }
        public DataPlotControl PlotResultUI
        {
            get
            {
                if (_plotResultUI == null)
                {
                    _plotResultUI = new DataPlotControl();
                }
                return _plotResultUI;
            }
        }
        public VALVARIAResultStepControl()
        {
            InitializeComponent();
            this.Loaded += VALVARIAResultStepControl_Loaded;
            // A binding sourced on the control itself follows ViewModel even if DataContext is
            // something else.
            BindingOperations.SetBinding(this, VALVARIAResultStepControl.ShowTableProperty, new Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("ViewModel.ShowTable")
            });
            SelectorCombobox.SelectionChanged += SelectorCombobox_SelectionChanged;
        }

        private void SelectorCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectorCombobox.SelectedValue != null)
            {
                // RemovedItems is empty on the first selection, so there is no previous tower to
                // save.
                if (e.RemovedItems.Count > 0)
                {
                    var tower = e.RemovedItems[0].ToString();
                    ViewModel.RunCommand("SaveCurrentTower", tower);
                }
                ViewModel.RunCommand("UpdateContext", SelectorCombobox.SelectedValue.ToString());
                PlotResultUI.Refresh();
            }
        }

        private void VALVARIAResultStepControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var control = d as VALVARIAResultStepControl;
            if (control != null)
            {
                if (e.NewValue != null)
                    control.DataContext = e.NewValue;
                var oldValue = e.OldValue as IValvariaViewModel;
                var newValue = e.NewValue as IValvariaViewModel;

                control.OnViewModelChanged(oldValue, newValue);
                // Only the table view gets the new view model here, and only while it is on
                // screen. The plot view receives its view model when ShowTable switches to false.
                if (control._tableResultUI != null && control.ResultPresenter.Content == control._tableResultUI)
                    control._tableResultUI.ViewModel = newValue;
                control.InitializeCustomizedButtons();
            }
        }


        void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                this.DataContext = newValue;
                var result = new VALVARIACommandGeneralResult();
                // GetTowers fills the result object's Result; anything other than a List<string>
                // becomes null and leaves the combo box empty.
                newValue.RunCommand("GetTowers", result);
                var towerList = result.Result as List<string>;
                SelectorCombobox.ItemsSource = towerList;
                if (towerList != null && towerList.Count > 0)
                {
                    newValue.RunCommand("SetCurrentTower", towerList.First());
                    newValue.RunCommand("UpdateContext", towerList.First());
                    // Detaching the handler stops this programmatic selection from sending
                    // SaveCurrentTower and a second UpdateContext, and from refreshing the plot.
                    SelectorCombobox.SelectionChanged -= SelectorCombobox_SelectionChanged;
                    SelectorCombobox.SelectedIndex = 0;
                    SelectorCombobox.SelectionChanged += SelectorCombobox_SelectionChanged;
                }
            }

        }

        public bool ShowTable
        {
            get { return (bool)GetValue(ShowTableProperty); }
            set { SetValue(ShowTableProperty, value); }
        }

        /// <summary>
        /// Non-boolean values are ignored. True shows the table view with the control's view model.
        /// False rebuilds the child found by type and shows it in the plot view.
        /// </summary>
        static void OnShowTableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as VALVARIAResultStepControl;
            if (control != null)
            {
                var value = e.NewValue as bool?;
                if (value != null)
                {
                    if (value == true)
                    {
                        control.ResultPresenter.Content = control.TableResultUI;

                        control.TableResultUI.ViewModel = control.ViewModel;
                    }
                    else
                    {
                        // The plot's data is rebuilt before it is displayed; if no child of that
                        // type exists, the plot view is given null.
                        var resultPlotViewModel = control.ViewModel.GetChildByType("ResultPlotViewModel");
                        if (resultPlotViewModel != null)
                            resultPlotViewModel.BuildData();
                        control.ResultPresenter.Content = control.PlotResultUI;

                        control.PlotResultUI.ViewModel = resultPlotViewModel;
                    }


                }
            }
        }

        public List<Button> CustomerizedButtons
        {
            get { return (List<Button>)GetValue(CustomerizedButtonsProperty); }
            set { SetValue(CustomerizedButtonsProperty, value); }
        }
        /// <summary>
        /// Recreates one button whose Command is bound to TransferParameterCommand on the current
        /// ViewModel, so the button acts on whichever view model is set when this runs.
        /// </summary>
        void InitializeCustomizedButtons()
        {
            _customizedButtons.Clear();

            Button tuningParameterButton = new Button();
            tuningParameterButton.Content = BelneLia.TorroRex.Localization.VALVARIAPimsWrapperResource.ButtonContentTransferTuningParameters;
            BindingOperations.SetBinding(tuningParameterButton, System.Windows.Controls.Button.CommandProperty, new Binding("TransferParameterCommand")
            {
                Source = ViewModel
            });
            _customizedButtons.Add(tuningParameterButton);
            CustomerizedButtons = _customizedButtons;
        }
    }
}
