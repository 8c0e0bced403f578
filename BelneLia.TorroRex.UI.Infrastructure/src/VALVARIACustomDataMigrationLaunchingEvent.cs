/*
 * Declares a routed event for VALVARIACustomDataMigrationLaunchingEventArgs; its constructor sets
 * bidirectional routing, naming the enum by its fully qualified name.
 */
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIACustomDataMigrationLaunchingEvent : RoutedCompositePresentationEvent<VALVARIACustomDataMigrationLaunchingEventArgs>
    {
        public VALVARIACustomDataMigrationLaunchingEvent() : base()
        {
            RoutingStrategy = BelneLia.Visualisation.CommonShell.CompositeEventRoutingStrategy.Bidirectional; 
        }
    }         
}
