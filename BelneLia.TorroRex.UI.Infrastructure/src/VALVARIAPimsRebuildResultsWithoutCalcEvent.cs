using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    // <summary>
    // This command will rebuild the results tables for PIMS Manager.
    // </summary>
    public class VALVARIAPimsRebuildResultsWithoutCalcEvent : RoutedCompositePresentationEvent<VALVARIAPimsRebuildResultsWithoutCalcEventArgs>
    {
        /// <summary>
        /// Carries no data; uses the base routing.
        /// </summary>
        public VALVARIAPimsRebuildResultsWithoutCalcEvent() : 
            base()
        {
        }
    }
}
