/*
 * Declares a composite editor control for tables that adds nothing to its base class.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsTablesGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAPimsTablesGridControl()
        {
        }

    }
}
