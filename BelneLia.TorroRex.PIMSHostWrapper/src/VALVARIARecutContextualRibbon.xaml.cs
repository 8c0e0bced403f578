/*
 * Code-behind for an Infragistics ribbon whose constructor only loads its XAML-defined content.
 */
using Infragistics.Windows.Ribbon;
using System.Windows;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIARecutContextualRibbon : XamRibbon
    {
        public VALVARIARecutContextualRibbon()
        {
            InitializeComponent();
        }
    }
}
