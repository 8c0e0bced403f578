/*
 * Declares a routed event for VALVARIAPimsAddAssayToAllBranchesEventArgs, keeping the base routing
 * default.
 */
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAPimsAddAssayToAllBranchesEvent : RoutedCompositePresentationEvent<VALVARIAPimsAddAssayToAllBranchesEventArgs>
    {
        public VALVARIAPimsAddAssayToAllBranchesEvent()
            : base()
        {
        }
    }
}
