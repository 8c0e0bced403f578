/*
 * Declares a routed event for VALVARIAGetHYSYSPropertyIDEventArgs; its constructor switches
 * routing to Bidirectional.
 */
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAGetHYSYSPropertyIDEvent : RoutedCompositePresentationEvent<VALVARIAGetHYSYSPropertyIDEventArgs>
    {
        public VALVARIAGetHYSYSPropertyIDEvent()
            : base()
        {
            RoutingStrategy = CompositeEventRoutingStrategy.Bidirectional;
        }
    }
}
