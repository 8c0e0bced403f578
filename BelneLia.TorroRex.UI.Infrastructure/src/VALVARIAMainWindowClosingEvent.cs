/*
 * Declares a routed event for VALVARIAMainWindowClosingEventArgs; its constructor sets no routing
 * strategy.
 */
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAMainWindowClosingEvent : RoutedCompositePresentationEvent<VALVARIAMainWindowClosingEventArgs> 
    {
        public VALVARIAMainWindowClosingEvent() 
        {
        }
    }
}
