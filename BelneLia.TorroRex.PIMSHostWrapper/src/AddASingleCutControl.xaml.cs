using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for AddASingleCutControl.xaml: one pure component or micro cut to add,
    /// shown in a generic window.
    /// </summary>
    public partial class AddASingleCutControl : UserControl, IValvariaGenericWindowContent
    {
        private AddASingleCutViewModel _viewModel;

        public AddASingleCutControl()
        {
            InitializeComponent();
        }

        public AddASingleCutViewModel ViewModel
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

        public bool CanClose()
        {
            return ViewModel != null && ViewModel.IsValid;
        }
    }
}
