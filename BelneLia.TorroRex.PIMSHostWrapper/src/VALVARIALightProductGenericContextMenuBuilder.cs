/*
 * Adds row commands to the top of the main grid's default context menu. An item is built only when
 * the base class supplies a parameter delegate that returns true and a non-null command. The
 * remove-row item is placed according to where the menu was opened. The insert-row item is then
 * inserted at index 0, so it ends up above the remove-row item.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using System;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIALightProductGenericContextMenuBuilder : GenericContextMenuBuilder, IGenericCntxMnuBuilder
    {
        public override void BuildMainGridDefaultContextMenu(object sender, DefaultContextMenuEventArgs e)
        {
            object removeEntireRowParameter = null;
            MenuItem removeEntireRowItem = null;
            // The delegate, its true result and the command must all hold. A false return
            // suppresses the item even when the command exists.
            if (GetCmdParamForRemoveEntireRow != null &&
                GetCmdParamForRemoveEntireRow(sender, e, out removeEntireRowParameter) &&
                RemoveEntireRowCommand != null)
            {
                removeEntireRowItem = new MenuItem() { Command = RemoveEntireRowCommand, Header = RemoveEntireRowHeader, CommandParameter = removeEntireRowParameter };
            }

            // For a row-header menu the remove item goes first. A column-header menu skips both
            // branches, so it gets no remove item.
            if (e.IsOpenFromRowHeader)
            {
                //remove row and insert generic menu items
                if (removeEntireRowItem != null)
                {
                    e.DefaultContextMenu.Items.Insert(0, removeEntireRowItem);
                }
            }
            else if (!e.IsOpenFromColumnHeader && e.IsOpenFromGridCell)
            {
                //insert generic menu items for main grid cell
                GridControl gridControl = sender as GridControl;
                // A sender that is not a GridControl leaves the method here, so the insert-row
                // item is never added either.
                if (gridControl == null)
                {
                    return;
                }


                // Together the four branches cover every selection combination, and each one
                // inserts the remove item when it was built. For example, 0 selected columns and 3
                // selected rows take the second branch.
                if ((gridControl.SelectedColumns.Count() <= 0 && gridControl.SelectedRows.Count() <= 0) ||
                    (gridControl.SelectedColumns.Count() > 0 && gridControl.SelectedRows.Count() > 0))
                {
                    //no selected cells, the current cell is the context menu opener
                    if (removeEntireRowItem != null)
                    {
                        e.DefaultContextMenu.Items.Insert(0, removeEntireRowItem);
                    }
                }
                else if (gridControl.SelectedColumns.Count() <= 0 && gridControl.SelectedRows.Count() > 0)
                {
                    //selected complete rows
                    if (removeEntireRowItem != null)
                    {
                        e.DefaultContextMenu.Items.Insert(0, removeEntireRowItem);
                    }
                }
                else if (gridControl.SelectedColumns.Count() > 0 && gridControl.SelectedRows.Count() <= 0)
                {
                    //selected complete columns
                    if (removeEntireRowItem != null)
                    {
                        e.DefaultContextMenu.Items.Insert(0, removeEntireRowItem);
                        
                    }
                }
            }

            object insertEntireRowParameter = null;
            if (GetCmdParamForInsertEntireRow != null && GetCmdParamForInsertEntireRow(sender, e, out insertEntireRowParameter) && InsertEntireRowCommand != null)
            {
                MenuItem cmdItemForInsertEntireRow = new MenuItem() { Command = InsertEntireRowCommand, Header = InsertEntireRowHeader, CommandParameter = insertEntireRowParameter };
                // Inserting at index 0 after the remove item makes the menu read insert, then
                // remove. Unlike the remove item, this one is also added to column-header menus.
                e.DefaultContextMenu.Items.Insert(0, cmdItemForInsertEntireRow);
            }
        }
    }
}
