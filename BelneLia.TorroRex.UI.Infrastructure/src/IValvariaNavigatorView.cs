using Infragistics.Windows.Ribbon;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The view interface which works with navigator
    /// Need called BusinessView
    /// </summary>
    public interface IValvariaNavigatorView
    {
        /// <summary>
        /// The view type string, used to match plug-in commands to their context.
        /// </summary>
        string Type { get; }
        bool IsSelected { get; }
        TreeNavigatorViewModel ViewModel { get; set; }

        /// <summary>
        /// When check the cases State , make sure the node is ready for sorting 
        /// </summary>
        /// <param name="bVisible">flag</param>
        void SetNodeVisibility(bool bVisible);

        /// <summary>
        /// Form navigation binding with file service , share same ID
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// register new ribbon group easily, share same code with extension
        /// </summary>
        /// <param name="name">group name</param>
        /// <returns>ribbon group collection</returns>
        RibbonGroupCollection GetGroupInTabItem(string name);

        /// <summary>
        /// Commands are dispatched by name string.
        /// </summary>
        void RunCommand(string commandname, object args);
    }
}
