using BelneLia.Visualisation.CommonShell;
namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      VALVARIA .. Recut Setup will update Assay name map with Recut assay, Recut can use the Recut assay.
    //      Recut should subscribe this event, and recover the its Combobox Ctrl in cut-edit-grid via this event's hanlder.
    //
    public class VALVARIAPimsRecutSetupAssayMapUpdatedEvent : RoutedCompositePresentationEvent<VALVARIAPimsRecutSetupAssayMapUpdatedEventArgs>
    {
        /// <summary>
        /// Subscribers take the items and the update type from the args.
        /// </summary>
        public VALVARIAPimsRecutSetupAssayMapUpdatedEvent()
            : base()
        {
        }
    }
}
