/*
 * A user control that serves as its own content in a generic window, never blocks closing, and
 * shows whatever text SetMessage is given in its Message element.
 */
using System.Windows.Controls;

using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.LibraryMigration
{
    public partial class DeleteCustomLibrary : UserControl, IValvariaGenericWindowContent
    {
        #region Create and Destroy
        public DeleteCustomLibrary()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        public bool CanClose()
        {
            return true;
        }
        public Control GetUI()
        {
            return this;
        }
        public void SetMessage(string message)
        {
            // Replaces any earlier text; Message is the named element created by
            // InitializeComponent.
            Message.Text = message;
        }
        #endregion
    }
}
