using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Require PIMS Manager to build crude code map by the information of the base PIMS HT case.
    //
    public class VALVARIAPimsBuildCrudeMapEvent : RoutedCompositePresentationEvent<VALVARIAPimsBuildCrudeMapEventArgs>
    {
        /// <summary>
        /// No data is passed; the handler builds the map from its own base case.
        /// </summary>
        public VALVARIAPimsBuildCrudeMapEvent()
            : base()
        {
        }
    }
}
