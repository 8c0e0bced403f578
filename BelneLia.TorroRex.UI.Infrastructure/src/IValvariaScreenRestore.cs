namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaScreenRestore
    {
        /// <summary>
        /// Restore the opening screen for previous Screen ID at first start up.
        /// </summary>
        /// <param name="sid">Previous SIDs including those of global options screen, recently open screen, and control manager screen.</param>
        void Restore(string[] sid);
    }
}
