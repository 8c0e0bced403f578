/*
 * Declares a routed event for VALVARIADeleteViewModelEventArgs; its constructor sets nothing, so
 * the base routing default applies.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIADeleteViewModelEvent : RoutedCompositePresentationEvent<VALVARIADeleteViewModelEventArgs>
    {
        public VALVARIADeleteViewModelEvent()
            : base()
        {
        }
    }
}
