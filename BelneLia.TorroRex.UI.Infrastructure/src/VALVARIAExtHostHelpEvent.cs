/*
 * Declares a routed event for VALVARIAExtHostHelpEventArgs and keeps the base routing default.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAExtHostHelpEvent : RoutedCompositePresentationEvent<VALVARIAExtHostHelpEventArgs>
    {
        public VALVARIAExtHostHelpEvent()
            : base()
        {
        }
    }
}
