using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
    /// Grid of the migration chooser: shows ViewModel.Table and builds it when a view model is set.
    /// </summary>
    public class VALVARIAMigrationGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAMigrationGridControl()
        {
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty,
                new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            newValue?.BuildData();
        }
    }
}
