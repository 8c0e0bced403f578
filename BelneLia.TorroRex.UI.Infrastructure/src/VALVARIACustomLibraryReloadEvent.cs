/*
 * Declares a routed event for VALVARIACustomLibraryReloadEventArgs; the constructor leaves the
 * routing strategy at its base default.
 */
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIACustomLibraryReloadEvent : RoutedCompositePresentationEvent<VALVARIACustomLibraryReloadEventArgs> 
    {
        public VALVARIACustomLibraryReloadEvent() 
        {
        }
    }
}
