/*
 * Declares a routed composite presentation event for RefsysCreateNewFPEventArgs; unlike the other
 * events here, its constructor picks the Enhanced routing strategy.
 */
using BelneLia.Visualisation.CommonShell; // where will resolve CompositePresentationEvent

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class RefsysCreateNewFPEvent : RoutedCompositePresentationEvent<RefsysCreateNewFPEventArgs> 
    {
        public RefsysCreateNewFPEvent()
            : base()
        {
            RoutingStrategy = CompositeEventRoutingStrategy.Enhanced;
        }
    }
}
