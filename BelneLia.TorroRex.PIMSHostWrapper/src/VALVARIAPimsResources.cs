/*
 * Code-behind partial class for a WPF ResourceDictionary, with a constructor and Checked/Unchecked
 * handlers for a check-all checkbox.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAPimsResources : ResourceDictionary
    {
        public VALVARIAPimsResources()
        {
        }
        
        private void CheckAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
        }
    }
}
