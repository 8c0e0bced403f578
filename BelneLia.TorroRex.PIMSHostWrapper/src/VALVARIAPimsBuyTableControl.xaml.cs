using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The table's grid under the table's warning text.
    /// </summary>
    public partial class VALVARIAPimsBuyTableControl : UserControl
    {
        public VALVARIAPimsBuyTableControl()
        {
            InitializeComponent();
        }

        public VALVARIAPimsBuyTableViewModel ViewModel
        {
            get { return DataContext as VALVARIAPimsBuyTableViewModel; }
            set { DataContext = value; }
        }
    }
}
