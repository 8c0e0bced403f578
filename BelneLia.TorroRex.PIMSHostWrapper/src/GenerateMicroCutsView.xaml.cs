using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for GenerateMicroCutsView.xaml: start and end FVT and the spacing of the
    /// micro cuts to generate, shown in a generic window.
    /// </summary>
    public partial class GenerateMicroCutsView : UserControl, IValvariaGenericWindowContent
    {
        private GenerateMicroCutsViewModel _viewModel;

        public GenerateMicroCutsView()
        {
            InitializeComponent();
        }

        public GenerateMicroCutsViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        public Control GetUI()
        {
            return this;
        }

        /// <summary>
        /// The window closes only with valid entries.
        /// </summary>
        public bool CanClose()
        {
            return ViewModel != null && !ViewModel.HasErrors;
        }
    }
}
