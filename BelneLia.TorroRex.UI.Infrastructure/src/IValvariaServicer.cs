namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Interface Servicer.
    /// </summary>
    public interface IValvariaServicer
    {
        /// <summary>
        /// Runs a command.
        /// </summary>
        /// <param name="command">The command.</param>
        void RunCommand(VALVARIAServicerCommand command);
    }
}
