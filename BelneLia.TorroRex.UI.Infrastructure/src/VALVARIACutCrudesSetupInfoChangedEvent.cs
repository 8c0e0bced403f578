using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      The event will be fired when Assay Name or PIMS Code has been changed.
    //
    public class VALVARIACutCrudesSetupInfoChangedEvent 
        : RoutedCompositePresentationEvent<VALVARIACutCrudesSetupInfoChangedEventAgrs>
    {
        /// <summary>
        /// Carries a view model ID and the new code and name; uses the base routing.
        /// </summary>
        public VALVARIACutCrudesSetupInfoChangedEvent()
            : base()
        {
        }
    }
}
