using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Role of this subclass is to override the OnCreateAutomationPeer method
    /// to return null, so the combobox in the column header is hidden from automation
    /// and the mouse can be used to select other columns.
    /// </summary>
    public class VALVARIAHeaderComboBox : ComboBox
    {
        /// <summary>
        /// Without a peer, this combo box and its items are invisible to UI Automation clients.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return null;
        }
    }
}
