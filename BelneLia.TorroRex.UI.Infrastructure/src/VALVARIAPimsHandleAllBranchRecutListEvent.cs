/*
 * Declares a routed event for VALVARIAPimsHandleAllBranchRecutListEventArgs; its constructor
 * leaves the routing strategy at the base default.
 */
using BelneLia.Visualisation.CommonShell;
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAPimsHandleAllBranchRecutListEvent : RoutedCompositePresentationEvent<VALVARIAPimsHandleAllBranchRecutListEventArgs>
    {
        public VALVARIAPimsHandleAllBranchRecutListEvent()
            : base()
        {
        }
    }
}
