using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Manager which handle navigator.
    /// </summary>
    public interface IValvariaNavigatorManager
    {
        /// <summary>
        /// Builds the navigator tree and returns its root.
        /// </summary>
        SimpleNavigatorTreeNode GenerateNavigatorTree();
    }
}
