/*
 * Column-header control that pushes a unit chosen in its combo box up to the enclosing
 * VALVARIACompositeEditorControl, along with the header's fixed text, so the grid can update that
 * property's data.
 */
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for LimitedPropertyCutAndUnitSelectorColumnHeader.xaml
    /// </summary>
    public partial class LimitedPropertyCutAndUnitSelectorColumnHeader : UserControl
    {
        public LimitedPropertyCutAndUnitSelectorColumnHeader()
        {
            InitializeComponent();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes made while the list is closed, such as ones set from code or by binding, are
            // ignored.
            if (!((ComboBox)sender).IsDropDownOpen)
            {
                return;
            }
            // If the header isn't inside such a control, or it has no view model, nothing is sent.
            VALVARIACompositeEditorControl gridControl = VALVARIAUtility.GetParentByType(this, typeof(VALVARIACompositeEditorControl)) as VALVARIACompositeEditorControl;
            if (gridControl != null && gridControl.ViewModel != null)
            {
                gridControl.UpdatePropertyData(this.UnEditableText.Text.ToString(), this.cbUnits.SelectedItem.ToString());
            }
        }
    }
}
