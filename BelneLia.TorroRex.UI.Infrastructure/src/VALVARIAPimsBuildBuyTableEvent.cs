using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      The main window of PIMS Manager handles this event to perform following tasks:
    //      1. Clear current PIMS crude list.
    //      2. Copy crude list from temporary table to PIMS crude list.
    //      3. Reflesh PIMS crude tab.
    //
    public class VALVARIAPimsBuildBuyTableEvent : RoutedCompositePresentationEvent<VALVARIAPimsBuildBuyTableEventArgs>
    {
        /// <summary>
        /// No data is passed; the handler reads its own temporary table.
        /// </summary>
        public VALVARIAPimsBuildBuyTableEvent()
            : base()
        {
        }
    }
}
