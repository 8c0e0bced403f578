/*
 * Code-behind for the key active constraints grid control; its constructor only loads the layout
 * defined in XAML.
 */
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
     /// <summary>
     /// Interaction logic for VALVARIAKeyActiveContraintsSuperGrid.xaml
     /// </summary>
     public partial class VALVARIAKeyActiveContraintsSuperGrid : UserControl
     {
          public VALVARIAKeyActiveContraintsSuperGrid()
          {
               InitializeComponent();
          }
     }
}
