using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Require PIMS Manager to build blend map --> property map for the base HT case,
    //   the result will be used for creating assays (for 0% blend) and validation.
    //
    public class VALVARIAPimsBuildPropertyMapEvent : RoutedCompositePresentationEvent<VALVARIAPimsBuildPropertyMapEventArgs>
    {
        /// <summary>
        /// No data is passed; the handler works from its own base case state.
        /// </summary>
        public VALVARIAPimsBuildPropertyMapEvent()
            : base()
        {
        }
    }
}
