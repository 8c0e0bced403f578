/*
 * WPF control for the map crudes step, whose view model is supplied through a dependency property.
 * Each new value becomes both the DataContext and the view model of the embedded crude map grid,
 * and a branch chosen in the combo box is passed to the view model by its text.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIACutCrudesWizardMapCrudesControl.xaml: the unit set, the
    /// branch to map the checked PIMS crudes to, and the crude map grid.
    /// </summary>
    public partial class VALVARIACutCrudesWizardMapCrudesControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(VALVARIACutCrudesWizardMapCrudesViewModel),
            typeof(VALVARIACutCrudesWizardMapCrudesControl), new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        public VALVARIACutCrudesWizardMapCrudesControl()
        {
            InitializeComponent();
        }

        public VALVARIACutCrudesWizardMapCrudesViewModel ViewModel
        {
            get { return (VALVARIACutCrudesWizardMapCrudesViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIACutCrudesWizardMapCrudesControl control = (VALVARIACutCrudesWizardMapCrudesControl)d;
            // Both are set from the same value, so the XAML bindings and the grid always use one
            // view model; a null value clears both.
            control.DataContext = e.NewValue;
            control.MapCrudesGrid.ViewModel = e.NewValue as VALVARIACutCrudesWizardMapCrudesViewModel;
        }

        private void BranchComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items that are not SelectorButtonItem are ignored, as is a selection made before a
            // view model is set.
            SelectorButtonItem item = BranchComboBox.SelectedItem as SelectorButtonItem;
            if (item != null && ViewModel != null)
            {
                ViewModel.ChangeBranchOrLibName(item.Content);
            }
        }
    }
}
