/*
 * Shows a transfer data view model in a progress list. Setting ViewModel makes it the DataContext,
 * moves the PropertyChanged handler from the old model to the new one and copies the model's
 * TransferItems into ProgressControl's CrudeMapInfos. When the model later replaces its
 * TransferItems collection, the handler copies the new collection in the same way, so the list
 * follows each rebuild.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIACutCrudesWizardTransferDataControl.xaml: the progress of the
    /// transfer and the crudes to transfer with their status.
    /// </summary>
    public partial class VALVARIACutCrudesWizardTransferDataControl : UserControl
    {
        /// <summary>
        /// Each change of the value runs OnViewModelPropertyChanged; the default is null, so
        /// nothing is hooked until a model is set.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(VALVARIACutCrudesWizardTransferDataViewModel),
            typeof(VALVARIACutCrudesWizardTransferDataControl), new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        public VALVARIACutCrudesWizardTransferDataControl()
        {
            InitializeComponent();
        }

        public VALVARIACutCrudesWizardTransferDataViewModel ViewModel
        {
            get { return (VALVARIACutCrudesWizardTransferDataViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIACutCrudesWizardTransferDataControl control = (VALVARIACutCrudesWizardTransferDataControl)d;
            VALVARIACutCrudesWizardTransferDataViewModel oldValue = e.OldValue as VALVARIACutCrudesWizardTransferDataViewModel;
            VALVARIACutCrudesWizardTransferDataViewModel newValue = e.NewValue as VALVARIACutCrudesWizardTransferDataViewModel;
            // Unhooking the old model stops it from refreshing this list after it has been
            // replaced.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= control.ViewModel_PropertyChanged;
            }
            control.DataContext = newValue;
            // A null model clears the DataContext but leaves the list as it was, because
            // ShowTransferItems runs only for a non-null model.
            if (newValue != null)
            {
                newValue.PropertyChanged += control.ViewModel_PropertyChanged;
                control.ShowTransferItems();
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a replaced collection is caught here; this control does not listen to
            // CollectionChanged of the current collection.
            if (e.PropertyName == "TransferItems")
            {
                ShowTransferItems();
            }
        }

        /// <summary>
        /// The progress list shows the view model's own items, so their status changes show at
        /// once.
        /// </summary>
        private void ShowTransferItems()
        {
            // Clearing first drops the items of an earlier collection; ViewModel is non-null here
            // in both callers, which run only for a set model.
            ProgressControl.CrudeMapInfos.Clear();
            foreach (CrudeMapInfo item in ViewModel.TransferItems)
            {
                ProgressControl.CrudeMapInfos.Add(item);
            }
        }
    }
}
