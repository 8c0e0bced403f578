/*
 * Exposes the step's view model as a bindable dependency property; each new value becomes the
 * control's DataContext and the SelectPropertyGrid's view model.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for SelectPropertiesControl.xaml: the property grid of the select
    /// properties step.
    /// </summary>
    public partial class SelectPropertiesControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(SelectPropertiesControl),
            new PropertyMetadata(null, OnViewModelPropertyChanged));

        public SelectPropertiesControl()
        {
            InitializeComponent();
        }

        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the control is taken from the sender; a value that is not
            // an IValvariaViewModel reaches the grid as null.
            SelectPropertiesControl control = (SelectPropertiesControl)d;
            control.DataContext = e.NewValue;
            control.SelectPropertyGrid.ViewModel = e.NewValue as IValvariaViewModel;
        }
    }
}
