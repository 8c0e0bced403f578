namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Shows the start page.
    /// </summary>
    public interface IValvariaStartPage
    {
        /// <summary>
        /// Display start page
        /// </summary>
        void ShowStartPage();
    }
}
