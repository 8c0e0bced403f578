using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Extensions for the grid control DataTable (Base class) or the BindingDataTable (Derived class)
    /// </summary>
    public static class VALVARIAGridCtrlBindingDataTableExtensions
    {
        #region BindingDataTable

        /// <summary>
        /// Clear items by GALVARA way
        /// </summary>
        /// <param name="dt"></param>
        public static void ClearByGalvara(this DataTable dt)
        {
            // A null table or one that is not a BindingDataTable is left untouched, so callers can
            // pass any grid table.
            if (dt == null)
            {
                return;
            }

            var bdt = dt as BindingDataTable;
            if (bdt == null)
            {
                return;
            }

            // Delegates to the BindingDataTable overload, which also detaches the items source
            // before resetting.
            bdt.ClearByGalvara();
        }

        /// <summary>
        /// Clear items by GALVARA way
        /// </summary>
        /// <param name="bdt"></param>
        public static void ClearByGalvara(this BindingDataTable bdt)
        {
            if(bdt == null)
            {
                return;
            }

            // Captured before ItemsSource is set to null, because the collection can no longer be
            // reached through the table afterwards.
            var dataItems = bdt.ItemsSource as VALVARIADataCollection;
            // Detaching first means the grid no longer sees the collection while it is emptied
            // below.
            bdt.ItemsSource = null;
            // Only a VALVARIADataCollection is cleared; any other items source is just detached
            // and left as it is.
            if (dataItems != null)
            {
                dataItems.Clear();
            }

            ((DataTable)bdt).Reset();
        }

        #endregion
    }
}
