using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure.Events
{
    /// <summary>
    /// VALVARIA UI Event to save back up grid width.
    /// </summary>
    public class VALVARIAGridBackUpColumnWidthEvent : RoutedCompositePresentationEvent<VALVARIAGridBackUpColumnWidthEventArgs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAGridBackUpColumnWidthEvent"/> class.
        /// </summary>
        public VALVARIAGridBackUpColumnWidthEvent()
        {
            // Set once at construction, in contrast to the Direct strategy chosen by
            // VALVARIAInputViewEvent.
            RoutingStrategy = CompositeEventRoutingStrategy.Broadcast;
        }
    }
}
