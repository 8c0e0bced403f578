using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      VALVARIA .. PIMS Manager should fire this event when Build Crude Code Map is completed by PIMS Manager.
    //      VALVARIA should subscribe this event, and recover the crude table such as Select PIMS Crude Map. 
    //
    public class VALVARIAPimsCrudeMapUpdatedEvent : RoutedCompositePresentationEvent<VALVARIAPimsCrudeMapUpdatedEventArgs>
    {
        /// <summary>
        /// The changed crude codes travel in the args' Items.
        /// </summary>
        public VALVARIAPimsCrudeMapUpdatedEvent()
            : base()
        {
        }
    }
}
