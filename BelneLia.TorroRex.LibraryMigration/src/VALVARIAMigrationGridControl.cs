using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
    /// Grid of the migration chooser: shows ViewModel.Table; the base builds the data when a view
    /// model is set.
    /// </summary>
    public class VALVARIAMigrationGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAMigrationGridControl()
        {
            SetGridBinding("ViewModel.Table");
        }
    }
}
