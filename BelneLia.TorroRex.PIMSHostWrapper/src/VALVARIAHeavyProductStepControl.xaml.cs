/*
 * Hosts a tower picker and a data grid, driving an IValvariaViewModel through string-named
 * commands. Assigning the ViewModel property makes the model the DataContext, asks it for the
 * tower list, fills the combo box, sets up the first tower on the model and passes the model to
 * the grid. Each later combo box selection sends "UpdateContext" with the chosen value.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// VALVARIAHeavyProductStepControl.xaml 的交互逻辑
    /// </summary>
    public partial class VALVARIAHeavyProductStepControl : UserControl
    {

        public VALVARIAHeavyProductStepControl()
        {
            InitializeComponent();

            this.SelectorCombobox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(SelectorCombobox_SelectionChanged);
        }

        private void SelectorCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A null SelectedValue means nothing is selected, so no command is sent.
            if (this.SelectorCombobox.SelectedValue != null)
            {
                ViewModel.RunCommand("UpdateContext", this.SelectorCombobox.SelectedValue.ToString());
            }
        }


        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set
            {
                SetValue(ViewModelProperty, value);
            }
        }

        #region ViewModel property

        // Using a DependencyProperty as the backing store for ViewModel.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIAHeavyProductStepControl), new PropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// View model specified by <see cref="ViewModelProperty" />  changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The `as` cast leaves control null for any other DependencyObject type, and such
            // calls are ignored.
            var control = d as VALVARIAHeavyProductStepControl;
            if (control != null)
            {
                // forward the datacontext to the new view model so the view will update
                if (e.NewValue != null)
                {
                    // A null new value leaves the previous model as DataContext.
                    control.DataContext = e.NewValue;
                }
                var oldValue = e.OldValue as IValvariaViewModel;
                var newValue = e.NewValue as IValvariaViewModel;
                // Only the new value is read by OnViewModelChanged.
                control.OnViewModelChanged(oldValue, newValue);

                control.InitializeCustomizedButtons();
            }
        }

        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                this.DataContext = newValue;

                // Update the UI from ViewModel
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                // The command fills result. Towers stays null unless result.Result holds a
                // List<string>.
                newValue.RunCommand("GetTowers", result);
                List<string> Towers = result.Result as List<string>;

                this.SelectorCombobox.ItemsSource = Towers;
                // With towers ["A", "B"], the model gets SetCurrentTower "A", then
                // InitializeCurveTypeAndBasis, then UpdateContext "A". A null or empty list skips
                // all three.
                if (Towers != null && Towers.Count > 0)
                {
                    newValue.RunCommand("SetCurrentTower", Towers.First());

                    newValue.RunCommand("InitializeCurveTypeAndBasis", null);

                    //Reset Heavy Product related Information
                    newValue.RunCommand("UpdateContext", Towers.First());
                }

                // The grid gets the model even when there are no towers.
                this.DataGrid.ViewModel = newValue;
            }
        }

        #endregion

        /// <summary>
        /// This is called after every ViewModel change and currently does nothing.
        /// </summary>
        private void InitializeCustomizedButtons()
        {
        }
    }
}
