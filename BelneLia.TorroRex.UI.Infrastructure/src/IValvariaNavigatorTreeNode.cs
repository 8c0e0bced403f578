using System.Windows.Input;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// the interface to pass the command to UI control
    /// </summary>
    public interface IValvariaNavigatorTreeNode
    {
        /// <summary>
        /// transfor run mode
        /// </summary>
        /// <param name="mode"></param>
        void SetRunMode(VALVARIARunMode mode);

        /// <summary>
        /// Resets the command.
        /// </summary>
        /// <param name="cmdname">The command name.</param>
        /// <param name="cmd">The command.</param>
        void ResetCommand(string cmdname, ICommand cmd);
    }
}
