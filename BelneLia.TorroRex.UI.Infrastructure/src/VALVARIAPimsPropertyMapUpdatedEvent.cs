using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      VALVARIA .. PIMS Manager should fire this event when Build Property Map is completed by PIMS Manager.
    //      VALVARIA should subscribe this event, and receive Blend .. Property map and recover its nessary tables.
    //
    public class VALVARIAPimsPropertyMapUpdatedEvent : RoutedCompositePresentationEvent<VALVARIAPimsPropertyMapUpdatedEventArgs>
    {
        /// <summary>
        /// Carries no data; subscribers read the updated map elsewhere.
        /// </summary>
        public VALVARIAPimsPropertyMapUpdatedEvent()
            : base()
        {
        }
    }
}
