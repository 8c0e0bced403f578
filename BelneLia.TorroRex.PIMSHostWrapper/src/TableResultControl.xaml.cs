using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for TableResultControl.xaml: the tuned parameters and the matched
    /// product data of the calibration result step.
    /// </summary>
    public partial class TableResultControl : UserControl
    {
        private IValvariaViewModel _viewModel;

        public TableResultControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The result step; the grids show its children.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                DataContext = value;
                TuningGrid.ViewModel = value == null ? null : value.GetChildByType("TuningTableResultViewModel");
                PropertyMatchGrid.ViewModel = value == null ? null : value.GetChildByType("PropertyMatchViewModel");
            }
        }
    }
}
