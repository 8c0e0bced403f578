/*
 * Contract for a UI content item with a header and an index; the item can build its display data
 * and close.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    using System.Windows.Controls;

    public interface IValvariaUIContent
    {
        string HeaderString { get; set; }

        Control UIContent { get; set; }

        int Index { get; set; }

        void CloseUIContent();

        void BuildDataToDisplay();
    }
}
