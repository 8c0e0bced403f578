/*
 * Loads the control's XAML markup and exposes its DataContext as a typed view model, so setting
 * ViewModel rebinds the control.
 */
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The table's grid under the table's warning text.
    /// </summary>
    public partial class VALVARIAPimsCrdDistlTableControl : UserControl
    {
        public VALVARIAPimsCrdDistlTableControl()
        {
            InitializeComponent();
        }

        public VALVARIAPimsCrdDistlTableViewModel ViewModel
        {
            // Returns null while the DataContext is unset or holds any other type.
            get { return DataContext as VALVARIAPimsCrdDistlTableViewModel; }
            set { DataContext = value; }
        }
    }
}
