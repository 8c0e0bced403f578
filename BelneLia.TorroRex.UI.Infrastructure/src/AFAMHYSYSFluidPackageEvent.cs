/*
 * Declares a routed composite presentation event whose payload is AFAMHYSYSFluidPackageEventArgs
 * and whose constructor switches routing to Bidirectional.
 */
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class AFAMHYSYSFluidPackageEvent : RoutedCompositePresentationEvent<AFAMHYSYSFluidPackageEventArgs>
    {
        public AFAMHYSYSFluidPackageEvent()
            : base()
        {
            RoutingStrategy = CompositeEventRoutingStrategy.Bidirectional;
        }
    }
}
