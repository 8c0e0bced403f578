/*
 * Exposes the step's view model as a dependency property so XAML can bind it. On each change the
 * new value is handed to both the control's DataContext and the CutDefineGrid.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for DefineMicroCutControl.xaml: the micro cut grid of the define micro
    /// cut step.
    /// </summary>
    public partial class DefineMicroCutControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(DefineMicroCutControl),
            new PropertyMetadata(null, OnViewModelPropertyChanged));

        public DefineMicroCutControl()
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
            DefineMicroCutControl control = (DefineMicroCutControl)d;
            control.DataContext = e.NewValue;
            // A value that is not an IValvariaViewModel reaches the grid as null, while
            // DataContext still takes it unchanged.
            control.CutDefineGrid.ViewModel = e.NewValue as IValvariaViewModel;
        }
    }
}
