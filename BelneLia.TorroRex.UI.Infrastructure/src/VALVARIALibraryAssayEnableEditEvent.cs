/*
 * Declares a routed event for VALVARIALibraryAssayEnableEditEventArgs and keeps the base routing
 * default.
 */
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIALibraryAssayEnableEditEvent : RoutedCompositePresentationEvent<VALVARIALibraryAssayEnableEditEventArgs>
    {
        public VALVARIALibraryAssayEnableEditEvent()
            : base()
        {
        }
    }
}
