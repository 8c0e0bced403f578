using System.Windows.Controls;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Content hosted in a generic window.
    /// </summary>
    public interface IValvariaGenericWindowContent
    {
        /// <summary>
        /// Returns the UI for this control.
        /// </summary>
        /// <returns>A UI element.</returns>
        Control GetUI();

        /// <summary>
        /// A false result keeps the window open.
        /// </summary>
        bool CanClose();
    }
}
