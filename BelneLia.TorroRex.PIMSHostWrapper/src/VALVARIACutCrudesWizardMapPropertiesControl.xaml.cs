/*
 * WPF control for the map properties step; its change callback makes the supplied view model the
 * DataContext for the XAML bindings and hands the same object to the property map grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIACutCrudesWizardMapPropertiesControl.xaml: the property map
    /// grid of the step's view model.
    /// </summary>
    public partial class VALVARIACutCrudesWizardMapPropertiesControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(VALVARIACutCrudesWizardMapPropertiesViewModel),
            typeof(VALVARIACutCrudesWizardMapPropertiesControl), new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        public VALVARIACutCrudesWizardMapPropertiesControl()
        {
            InitializeComponent();
        }

        public VALVARIACutCrudesWizardMapPropertiesViewModel ViewModel
        {
            get { return (VALVARIACutCrudesWizardMapPropertiesViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIACutCrudesWizardMapPropertiesControl control = (VALVARIACutCrudesWizardMapPropertiesControl)d;
            // Both are set together, so bindings and grid never point at different view models,
            // and setting null clears both.
            control.DataContext = e.NewValue;
            control.MapPropertiesGrid.ViewModel = e.NewValue as VALVARIACutCrudesWizardMapPropertiesViewModel;
        }
    }
}
