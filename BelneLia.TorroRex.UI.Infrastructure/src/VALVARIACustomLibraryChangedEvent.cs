/*
 * Declares an event derived directly from the Microsoft.Practices.Composite
 * CompositePresentationEvent, not the routed variant used elsewhere, so it has no routing strategy
 * to set.
 */
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIACustomLibraryChangedEvent : Microsoft.Practices.Composite.Presentation.Events.CompositePresentationEvent<VALVARIACustomLibraryChangedEventArgs>
    {
        public VALVARIACustomLibraryChangedEvent() :base()
        {
        }
    }
}
