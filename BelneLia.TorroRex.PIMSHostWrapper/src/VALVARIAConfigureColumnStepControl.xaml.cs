/*
 * Wires a tower selector to a calibration view model. Assigning ViewModel makes the view model the
 * control's data context and fetches the tower names through the "GetTowers" command into the
 * selector combo box. The first tower is made current and sent as the context, and the inner grid
 * gets the same view model. After that, every selection in the combo box sends the chosen tower
 * name through "UpdateContext".
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIAConfigureColumnStepControl.xaml: the tower to configure and
    /// its products.
    /// </summary>
    public partial class VALVARIAConfigureColumnStepControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIAConfigureColumnStepControl),
            new PropertyMetadata(null, OnViewModelPropertyChanged));

        public VALVARIAConfigureColumnStepControl()
        {
            InitializeComponent();
            SelectorCombobox.SelectionChanged += (s, e) =>
            {
                // When the selection is cleared, for example when the items source is replaced,
                // SelectedValue is null and no command is sent.
                if (SelectorCombobox.SelectedValue != null)
                {
                    ViewModel.RunCommand("UpdateContext", SelectorCombobox.SelectedValue.ToString());
                }
            };
        }

        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// The first tower is shown at once.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIAConfigureColumnStepControl control = (VALVARIAConfigureColumnStepControl)d;
            IValvariaViewModel viewModel = e.NewValue as IValvariaViewModel;
            if (viewModel == null)
            {
                return;
            }
            control.DataContext = viewModel;
            // GetTowers fills the result object it is given instead of returning a value; anything
            // other than a List<string> leaves towers null and the combo box empty.
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            viewModel.RunCommand("GetTowers", result);
            List<string> towers = result.Result as List<string>;
            control.SelectorCombobox.ItemsSource = towers;
            if (towers != null && towers.Count > 0)
            {
                // The tower is made current first and then used to update the context, the same
                // command that a later selection sends.
                viewModel.RunCommand("SetCurrentTower", towers.First());
                viewModel.RunCommand("UpdateContext", towers.First());
            }
            control.DataGrid.ViewModel = viewModel;
        }
    }
}
