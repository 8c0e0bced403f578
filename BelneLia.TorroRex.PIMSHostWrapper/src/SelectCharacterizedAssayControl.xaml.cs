using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for SelectCharacterizedAssayControl.xaml
    /// </summary>
    public partial class SelectCharacterizedAssayControl : UserControl
    {
        /// <summary>
        /// Bindings and styles reach this property by its registered name "ViewModel". The callback
        /// runs only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(SelectCharacterizedAssayControl), new PropertyMetadata(null, OnViewModelPropertyChanged));
        public SelectCharacterizedAssayControl()
        {
            InitializeComponent();
        }



        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Bindings set the value without calling the ViewModel setter, so all forwarding must
        /// happen here.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectCharacterizedAssayControl control = d as SelectCharacterizedAssayControl;
            if (control != null)
            {
                control.DataContext = e.NewValue;
                IValvariaViewModel oldValue = e.OldValue as IValvariaViewModel;
                IValvariaViewModel newValue = e.NewValue as IValvariaViewModel;
                control.OnViewModelChanged(oldValue, newValue);
            }
        }

        /// <summary>
        /// Sets the data context and passes the view model on to the grid
        /// </summary>
        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            DataContext = newValue;
            // Null is passed on too, so clearing the view model also clears the grid's.
            VALVARIASelectAssayGridControl.ViewModel = newValue;
        }
    }
}
