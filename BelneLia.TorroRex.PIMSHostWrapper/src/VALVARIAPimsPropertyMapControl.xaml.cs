using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The property map grid, bound to the view model's table.
    /// </summary>
    public partial class VALVARIAPimsPropertyMapControl : UserControl
    {
        public VALVARIAPimsPropertyMapControl()
        {
            InitializeComponent();
            PropertyMapGrid.SetGridBinding("ViewModel.Table");
        }

        public VALVARIAPimsPropertyMapViewModel ViewModel
        {
            get { return DataContext as VALVARIAPimsPropertyMapViewModel; }
            set { DataContext = value; }
        }
    }
}
