/*
 * A WPF control that reports the progress of a crude-cutting wizard run. It exposes its progress
 * value, progress text, stop-button flag, footer, assay-availability flag and list caption as
 * dependency properties so they can be bound. It also keeps an observable list of crude map
 * entries and shows it in CrudeMapList. Callers add entries keyed by assay PIMS code through
 * AddCrudeMapInfo, then change their status by crude name through UpdateCrudeMapInfo.
 * BoolToImageConverter turns such a status into a check image or no image.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Linq;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIACutCrudesWizardProgressControl.xaml
    /// </summary>
    public partial class VALVARIACutCrudesWizardProgressControl
    {
        /// <summary>
        /// Defaults for the six properties: 0.0 for the rate, empty strings for the texts and false
        /// for the flags, so an untouched control shows zero progress and blank text.
        /// </summary>
        public static readonly DependencyProperty ProgressRateProperty = DependencyProperty.Register("ProgressRate", typeof(double), typeof(VALVARIACutCrudesWizardProgressControl), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty DisplayProgressProperty = DependencyProperty.Register("DisplayProgress", typeof(string), typeof(VALVARIACutCrudesWizardProgressControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty StopButtonEnabledProperty = DependencyProperty.Register("StopButtonEnabled", typeof(bool), typeof(VALVARIACutCrudesWizardProgressControl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ProgressFooterProperty = DependencyProperty.Register("ProgressFooter", typeof(string), typeof(VALVARIACutCrudesWizardProgressControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty HandledAssaysAvailableProperty = DependencyProperty.Register("HandledAssaysAvailable", typeof(bool), typeof(VALVARIACutCrudesWizardProgressControl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ListViewDescriptionProperty = DependencyProperty.Register("ListViewDescription", typeof(string), typeof(VALVARIACutCrudesWizardProgressControl), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// ObservableCollection raises change notifications, so entries added after construction
        /// appear in any list bound to this instance.
        /// </summary>
        private ObservableCollection<CrudeMapInfo> _crudeMapInfos = new ObservableCollection<CrudeMapInfo>();

        public VALVARIACutCrudesWizardProgressControl()
        {
            InitializeComponent();

            // Assigned after InitializeComponent because CrudeMapList is a named element that the
            // call creates; before it the field is null.
            CrudeMapList.ItemsSource = CrudeMapInfos;
        }

        public ObservableCollection<CrudeMapInfo> CrudeMapInfos
        {
            get { return _crudeMapInfos; }
            set { _crudeMapInfos = value; }
        }

        /// <summary>
        /// The match is an ordinal, case-sensitive comparison of crude names, and only the first
        /// matching entry is changed. An unknown name does nothing and raises no error.
        /// </summary>
        public void UpdateCrudeMapInfo(string crudeName, bool status)
        {
            var targetItem = CrudeMapInfos.FirstOrDefault(x => string.Equals(x.CrudeName, crudeName));
            if (targetItem != null)
            {
                targetItem.Status = status;
            }
        }

        /// <summary>
        /// Duplicates are found by assay PIMS code, not crude name. Adding code "A1" twice keeps
        /// the first entry, so the second call's crude name and status are dropped.
        /// UpdateCrudeMapInfo matches by crude name instead, so with two codes sharing one crude
        /// name only the earlier entry is updated.
        /// </summary>
        public void AddCrudeMapInfo(string assayPimsCode, string crudeName, bool status)
        {
            if (CrudeMapInfos.FirstOrDefault(x => string.Equals(x.AssayPimsCode, assayPimsCode)) != null)
            {
                return;
            }
            var item = new CrudeMapInfo {AssayPimsCode = assayPimsCode, CrudeName = crudeName, Status = status};
            CrudeMapInfos.Add(item);
        }

        /// <summary>
        /// The value is stored as given, with no clamping, so its range is whatever the caller
        /// supplies.
        /// </summary>
        public double ProgressRate
        {
            get
            {
                return (double)GetValue(ProgressRateProperty);
            }
            set
            {
                SetValue(ProgressRateProperty, value);
            }
        }

        public string DisplayProgress
        {
            get
            {
                return (string)GetValue(DisplayProgressProperty);
            }
            set
            {
                SetValue(DisplayProgressProperty, value);
            }
        }

        public bool StopButtonEnabled
        {
            get
            {
                return (bool)GetValue(StopButtonEnabledProperty);
            }
            set
            {
                SetValue(StopButtonEnabledProperty, value);
            }
        }

        public string ProgressFooter
        {
            get
            {
                return (string)GetValue(ProgressFooterProperty);
            }
            set
            {
                SetValue(ProgressFooterProperty, value);
            }
        }

        public bool HandledAssaysAvailable
        {
            get
            {
                return (bool)GetValue(HandledAssaysAvailableProperty);
            }
            set
            {
                SetValue(HandledAssaysAvailableProperty, value);
            }
        }

        public string ListViewDescription
        {
            get
            {
                return (string)GetValue(ListViewDescriptionProperty);
            }
            set
            {
                SetValue(ListViewDescriptionProperty, value);
            }
        }
    }

    /// <summary>
    /// A true value maps to the shared check image and false maps to null, so no image is shown.
    /// The value must be a boolean, because the direct cast throws on null or any other type.
    /// </summary>
    public class BoolToImageConverter :IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return CommonShellImages.Check;
            }
            return null;
        }

        /// <summary>
        /// The conversion is one-way: Binding.DoNothing leaves the binding source unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// For XAML WPF designer
    /// </summary>
    class VALVARIACutCrudesWizardProgressViewModel
    {

    }

}
