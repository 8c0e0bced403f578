using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      The main window of PIMS Manager handles this event to perform following tasks:
    //      1. Clear Finished Crudes tab.
    //      2. Copy Finished Crudes data from temporary table to Finished Crudes tab.
    //      3. Reflesh Finished Crudes tab.
    //
    public class VALVARIAPimsBuildCrdDistlTableEvent : RoutedCompositePresentationEvent<VALVARIAPimsBuildCrdDistlTableEventArgs>
    {
        /// <summary>
        /// No data is passed; the handler reads its own temporary table.
        /// </summary>
        public VALVARIAPimsBuildCrdDistlTableEvent()
            : base()
        {
        }
    }
}
