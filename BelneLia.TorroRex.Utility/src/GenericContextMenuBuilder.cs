using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Creates Generic Context Menu.
    /// </summary>
    public class GenericContextMenuBuilder
    {
        /// <summary>
        /// Resolves the command parameter of a context menu item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="cmdparam"></param>
        /// <returns></returns>
        public delegate bool ParseCmdParamHandler(object sender, DefaultContextMenuEventArgs e, out object cmdparam);

        /// <summary>
        /// gets/sets Command for Removing Row 
        /// </summary>
        public ICommand RemoveEntireRowCommand { get; set; }

        /// <summary>
        /// gets/sets Command for Removing Column
        /// </summary>
        public ICommand RemoveEntireColumnCommand { get; set; }

        /// <summary>
        /// gets/sets Command for Inserting a new Row
        /// </summary>
        public ICommand InsertEntireRowCommand { get; set; }

        /// <summary>
        /// gets/sets text for Remove Entire Row Header
        /// </summary>
        public string RemoveEntireRowHeader { get; set; }

        /// <summary>
        /// gets/sets text for Remove Entire Column Header
        /// </summary>
        public string RemoveEntireColumnHeader { get; set; }

        /// <summary>
        /// gets/sets text of Insert Entire Row Header
        /// </summary>
        public string InsertEntireRowHeader { get; set; }

        /// <summary>
        /// Parser returns true if it can be completed successfully.
        /// </summary>
        public ParseCmdParamHandler GetCmdParamForRemoveEntireRow { get; set; }

        /// <summary>
        /// Parser returns true if it can be completed successfully.
        /// </summary>
        public ParseCmdParamHandler GetCmdParamForRemoveEntireClm { get; set; }

        /// <summary>
        /// Parser returns true if it can be completed successfully.
        /// </summary>
        public ParseCmdParamHandler GetCmdParamForInsertEntireRow { get; set; }

        /// <summary>
        /// Customized logic to build menu item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="handler"></param>
        /// <param name="command"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        protected MenuItem BuildMenuItem(object sender, DefaultContextMenuEventArgs e, ParseCmdParamHandler handler, ICommand command, string header) 
        {
             // Yields null unless a parser exists, the parser reports success, and a command is
             // set. Callers can pass the result straight to AddMenuItem or InsertMenuItem, which
             // ignore null.
             MenuItem item = null;
            object cmdparam;
            if (handler != null && handler(sender, e, out cmdparam ))
            {
                if (command != null)
                {
                    item = new System.Windows.Controls.MenuItem
                    {
                        Command = command,
                        Header = header,
                        CommandParameter = cmdparam
                    };
                }
            }

            return item;
        }

        /// <summary>
        /// Append a MenuItem
        /// </summary>
        /// <param name="e"></param>
        /// <param name="menuItem"></param>
        protected void AddMenuItem(DefaultContextMenuEventArgs e, MenuItem menuItem)
        {
            if (menuItem == null)
            {
                return;
            }

            e.DefaultContextMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// Insert a MenuItem
        /// </summary>
        /// <param name="e"></param>
        /// <param name="menuItem"></param>
        /// <param name="index"></param>
        protected void InsertMenuItem(DefaultContextMenuEventArgs e, MenuItem menuItem, int index)
        {
            // A negative index or a null item is ignored rather than thrown. An index past the end
            // is not checked here.
            if (menuItem == null || index < 0)
            {
                return;
            }
            e.DefaultContextMenu.Items.Insert(index, menuItem);
        }

        /// <summary>
        /// Add an empty separator if last item of context menu is not separator.
        /// </summary>
        /// <param name="e"></param>
        protected void AddSeparater(DefaultContextMenuEventArgs e)
        {
            var count = e.DefaultContextMenu.Items.Count;
            // An empty menu gets no separator, and a trailing separator is never doubled.
            if (count <= 0)
            {
                return;
            }

            if (e.DefaultContextMenu.Items[count-1] is Separator)
            {
                return;
            }

            e.DefaultContextMenu.Items.Add(new Separator());
        }

        /// <summary>
        /// Insert an empty separator
        /// </summary>
        /// <param name="e"></param>
        /// <param name="index"></param>
        protected void InsertSeparater(DefaultContextMenuEventArgs e, int index)
        {
            // No separator goes into an empty menu.
            if (e.DefaultContextMenu.Items.Count <= 0 || index < 0)
            {
                return;
            }

            e.DefaultContextMenu.Items.Insert(index, new Separator());
        }

        /// <summary>
        /// Default implementation for providing a context menu for the main grid. This will
        /// override the context menu from the grid control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void BuildMainGridDefaultContextMenu(object sender, DefaultContextMenuEventArgs e)
        {
            // Remove row menu
            object rowparam = null;
            object clmparam = null; 
            MenuItem rowDelContextMenuItem = null;
            MenuItem clmDelContextMenuItem = null;
            // The parser runs before the command check, so it executes even when no command is
            // set.
            if (GetCmdParamForRemoveEntireRow != null && GetCmdParamForRemoveEntireRow(sender, e, out rowparam))
            {
                if (RemoveEntireRowCommand != null)
                {
                    rowDelContextMenuItem = new MenuItem
                    {
                        Command = RemoveEntireRowCommand,
                        Header = RemoveEntireRowHeader,
                        CommandParameter = rowparam,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                }
            }

            // Remove column menu
            if (GetCmdParamForRemoveEntireClm != null && GetCmdParamForRemoveEntireClm(sender, e, out clmparam))
            {
                if (RemoveEntireColumnCommand != null)
                {
                    clmDelContextMenuItem = new MenuItem
                    {
                        Command = RemoveEntireColumnCommand,
                        Header = RemoveEntireColumnHeader,
                        CommandParameter = clmparam,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                }
            }

            // Insert Context menu here
            if (e.IsOpenFromRowHeader)
            {
                if (rowDelContextMenuItem != null)
                    e.DefaultContextMenu.Items.Insert(0, rowDelContextMenuItem);
            }
            else if (e.IsOpenFromColumnHeader)
            {
                if (clmDelContextMenuItem != null)
                    e.DefaultContextMenu.Items.Insert(0, clmDelContextMenuItem);
            }
            else if (e.IsOpenFromGridCell)
            {

                GridControl grid = sender as GridControl;
                // When the sender is not a GridControl, the method returns at once. That menu gets
                // neither the insert-row item nor Copy and Paste.
                if (grid == null)
                    return;

                // Show both menu items if none of rows or Columns are selected.
                if ((grid.SelectedColumns.Count() <= 0 && grid.SelectedRows.Count() <= 0) ||
                    (grid.SelectedColumns.Count() > 0 && grid.SelectedRows.Count() > 0))
                {
                    if (rowDelContextMenuItem != null)
                        e.DefaultContextMenu.Items.Insert(0, rowDelContextMenuItem);
                    if (clmDelContextMenuItem != null)
                        e.DefaultContextMenu.Items.Insert(0, clmDelContextMenuItem);
                }
                    // Show Only remove row header if row gets selected.
                else if (grid.SelectedColumns.Count() <= 0 && grid.SelectedRows.Count() > 0)
                {
                    if (rowDelContextMenuItem != null)
                        e.DefaultContextMenu.Items.Insert(0, rowDelContextMenuItem);
                }
                    // Show Only remove Column header if Column gets selected.
                else if (grid.SelectedColumns.Count() > 0 && grid.SelectedRows.Count() <= 0)
                {
                    if (clmDelContextMenuItem != null)
                        e.DefaultContextMenu.Items.Insert(0, clmDelContextMenuItem);
                    else if (rowDelContextMenuItem != null)
                        e.DefaultContextMenu.Items.Insert(0, rowDelContextMenuItem);
                }
            }

            object cmdparam = null;
            if (GetCmdParamForInsertEntireRow != null && GetCmdParamForInsertEntireRow(sender, e, out cmdparam))
            {
                if (InsertEntireRowCommand != null)
                {
                    var item = new MenuItem
                    {
                        Command = InsertEntireRowCommand,
                        Header = InsertEntireRowHeader,
                        CommandParameter = cmdparam,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };


                    e.DefaultContextMenu.Items.Insert(0, item);
                }
            }

            // Add separator only if current items greater than 0.
            // Add copy and paste menu
            
            if (e.DefaultContextMenu.Items.Count > 0)
            {
                Separator itemSeparator = new Separator();
                e.DefaultContextMenu.Items.Add(itemSeparator);
            }

            // Copy and Paste are always appended, and they bind to the standard application
            // commands. Enablement therefore follows whichever control handles those commands.
            MenuItem miCopy = new MenuItem
            {
                Command = ApplicationCommands.Copy,
                Header = VALVARIABasicScreensResource.MenuItem_Copy,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            e.DefaultContextMenu.Items.Add(miCopy);
            
            MenuItem miPaste = new MenuItem
            {
                Command = ApplicationCommands.Paste,
                Header = VALVARIABasicScreensResource.MenuItem_Paste,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            
            e.DefaultContextMenu.Items.Add(miPaste);
        }
    }
}
