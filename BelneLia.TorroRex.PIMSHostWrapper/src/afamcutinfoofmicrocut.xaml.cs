/*
 * Code-behind for the cut-info user control; it only loads its XAML layout through
 * InitializeComponent.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIACutInfoOfMicroCut.xaml
    /// </summary>
    public partial class VALVARIACutInfoOfMicroCut : UserControl
    {
        public VALVARIACutInfoOfMicroCut()
        {
            InitializeComponent();
        }
    }
}
