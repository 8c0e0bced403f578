/*
 * String keys naming the navigator's case, PIMS table and library views, plus a context-menu key.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIANavigatorViewTypes
    {
        public const string ModelAssays = "CaseView";
        public const string PimsTables = "PIMSView";
        public const string Libraries = "LibraryView";
        public const string ContextMenu = "Context";
    }
}
