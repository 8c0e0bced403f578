/*
 * Declares a routed event for VALVARIAInputCutNameChangedEventArgs; its constructor switches
 * routing to Bidirectional instead of keeping the base default.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAInputCutNameChangedEvent : RoutedCompositePresentationEvent<VALVARIAInputCutNameChangedEventArgs>
    {
        public VALVARIAInputCutNameChangedEvent()
            : base()
        {
            RoutingStrategy = CompositeEventRoutingStrategy.Bidirectional;
        }
    }
}
