/*
 * Code-behind for a user control whose constructor only loads its XAML content.
 */
namespace BelneLia.TorroRex.LibraryMigration
{
    using System.Windows.Controls;
    public partial class LibraryPrivilegeControl : UserControl
    {
        public LibraryPrivilegeControl()
        {
            InitializeComponent();
        }
    }
}
