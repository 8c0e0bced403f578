/*
 * Column-header control like the limited variant: a unit picked from its open combo box is sent,
 * with the header's fixed text, to the enclosing VALVARIACompositeEditorControl; it also supplies
 * its own UI Automation peer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for PropertyCutAndUnitSelectorColumnHeader.xaml
    /// </summary>
    public partial class PropertyCutAndUnitSelectorColumnHeader : UserControl
    {
        public PropertyCutAndUnitSelectorColumnHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exposes this header to UI Automation through a dedicated peer instead of the default
        /// UserControl one.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PropertyCutAndUnitSelectorColumnHeaderAutomationPeer(this);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only selections made through the open drop-down are forwarded; selection changes
            // while it is closed are ignored.
            if (!((ComboBox)sender).IsDropDownOpen)
            {
                return;
            }
            VALVARIACompositeEditorControl gridControl = VALVARIAUtility.GetParentByType(this, typeof(VALVARIACompositeEditorControl)) as VALVARIACompositeEditorControl;
            if (gridControl != null && gridControl.ViewModel != null)
            {
                // Both values are passed as strings.
                gridControl.UpdatePropertyData(this.UnEditableText.Text.ToString(), this.cbUnits.SelectedItem.ToString());
            }
        }
    }
}
