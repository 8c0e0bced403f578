using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      The event will be fired when BuyRate, MinRate, MaxRate, or Buy Availiable has been changed.
    //
    public class VALVARIACutCrudesBuyInfoChangedEvent : RoutedCompositePresentationEvent<VALVARIACutCrudesBuyInfoChangedEventArgs>
    {
        /// <summary>
        /// Carries the changed buy table and the view model it belongs to; uses the base routing.
        /// </summary>
        public VALVARIACutCrudesBuyInfoChangedEvent()
            : base()
        {
        }
    }
}
