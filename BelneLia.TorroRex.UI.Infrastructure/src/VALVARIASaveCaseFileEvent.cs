/*
 * Declares a routed event for VALVARIASaveCaseFileEventArgs; no routing strategy is set.
 */
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIASaveCaseFileEvent : RoutedCompositePresentationEvent<VALVARIASaveCaseFileEventArgs>
    {
        public VALVARIASaveCaseFileEvent()
            : base()
        {
        }
    }
}
