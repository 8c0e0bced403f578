using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// View model for navigation correlative.
    /// </summary>
    public interface IValvariaNavigatorViewModel
    {
        /// <summary>
        /// Searches the tree under root and returns the node that is selected.
        /// </summary>
        NavigatorTreeNode GetSelectedNode(NavigatorTreeNode root);
    }
}
