/*
 * Declares a routed event for VALVARIARunCommandEventArgs with the base routing default.
 */
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIARunCommandEvent : RoutedCompositePresentationEvent<VALVARIARunCommandEventArgs>
    {
        public VALVARIARunCommandEvent()
            : base()
        {
        }
    }
}
