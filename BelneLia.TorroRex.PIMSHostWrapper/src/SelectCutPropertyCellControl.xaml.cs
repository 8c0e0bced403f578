/*
 * A WPF user control that takes a view model through its ViewModel dependency property, makes it
 * the control's DataContext and passes it on to the inner SelectCutPropertyCellGridControl, so
 * each change of the property reaches both.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for SelectCutPropertyCellControl.xaml
    /// </summary>
    public partial class SelectCutPropertyCellControl : UserControl
    {
        /// <summary>
        /// Because the metadata has a change callback, every change to this property, whether set
        /// directly or through a binding, goes through OnViewModelPropertyChanged; no default is
        /// given, so it starts as null.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(SelectCutPropertyCellControl), new PropertyMetadata(OnViewModelPropertyChanged));

        public SelectCutPropertyCellControl()
        {
            // This builds the children declared in XAML, including
            // SelectCutPropertyCellGridControl, which OnViewModelChanged later uses.
            InitializeComponent();
        }

        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the instance is recovered from d; the as casts turn a
            // value that is not an IValvariaViewModel into null.
            SelectCutPropertyCellControl control = d as SelectCutPropertyCellControl;
            if (control != null)
            {
                control.DataContext = e.NewValue;
                var oldValue = e.OldValue as IValvariaViewModel;
                var newValue = e.NewValue as IValvariaViewModel;
                control.OnViewModelChanged(oldValue, newValue);
            }
        }

        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            this.DataContext = newValue;
            this.SelectCutPropertyCellGridControl.ViewModel = newValue;
        }
    }
}
