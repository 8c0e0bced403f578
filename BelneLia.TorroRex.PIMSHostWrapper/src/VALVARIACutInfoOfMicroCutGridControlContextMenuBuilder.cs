/*
 * Fills the grid's default context menu from settable commands, headers and parameter delegates:
 * BuildMainGridDefaultContextMenu passes each command, with its delegate and header, to AddItem.
 */
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Puts "remove micro cut" and "remove pure component" at the top of the micro cut grid's
    /// default context menu, each when its delegate finds selected rows of its kind.
    /// </summary>
    public class VALVARIACutInfoOfMicroCutGridControlContextMenuBuilder : GenericContextMenuBuilder
    {
        public ICommand RemoveMicroCutCommand { get; set; }

        public string RemoveMicroCutHeader { get; set; }

        public ParseCmdParamHandler GetCmdParamForRemoveMicroCut { get; set; }

        public ICommand RemovePureComponentCommand { get; set; }

        public string RemovePureComponentHeader { get; set; }

        public ParseCmdParamHandler GetCmdParamForRemovePureComponent { get; set; }

        public override void BuildMainGridDefaultContextMenu(object sender, DefaultContextMenuEventArgs e)
        {
            // Each item goes in at index 0, so the micro cut item, added second, ends up above the
            // pure component item.
            AddItem(sender, e, GetCmdParamForRemovePureComponent, RemovePureComponentCommand, RemovePureComponentHeader);
            AddItem(sender, e, GetCmdParamForRemoveMicroCut, RemoveMicroCutCommand, RemoveMicroCutHeader);
        }

        private static void AddItem(object sender, DefaultContextMenuEventArgs e, ParseCmdParamHandler getParam, ICommand command, string header)
        {
            object param;
            // An item is left out when its delegate or command is unset, or when the delegate
            // returns false; the delegate's out value becomes the item's command parameter.
            if (getParam != null && command != null && getParam(sender, e, out param))
            {
                e.DefaultContextMenu.Items.Insert(0, new MenuItem { Command = command, Header = header, CommandParameter = param });
            }
        }
    }
}
