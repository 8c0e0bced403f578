using Microsoft.Practices.Unity;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for AFAMSCDcalib.xaml: the SCD calibration screen, where a branch is
    /// chosen and its calibration wizard opened.
    /// </summary>
    public partial class AFAMSCDcalib : VALVARIABasicScreen
    {
        public AFAMSCDcalib()
        {
            InitializeComponent();
        }

        public string TextCalibrate
        {
            get { return VALVARIAPimsWrapperResource.StringCalibrationWizard; }
        }

        public IValvariaViewModel ViewModel { get; private set; }

        /// <summary>
        /// The screen shows the subject's view model, or a calibration view model of its own.
        /// </summary>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
            ViewModel = screenSubject != null && screenSubject.ViewModel != null
                ? screenSubject.ViewModel
                : container.Resolve<IValvariaViewModel>("AFAMSCDcalibViewModel");
            Header = ViewModel.Name;
            ViewModel.BuildData();
            DataContext = ViewModel;
        }

        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }
    }
}
