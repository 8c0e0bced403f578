/*
 * Publishes a rebuild-results-without-calc event through a property map view model's event
 * aggregator, using a new args object on each call.
 */
using BelneLia.TorroRex.UI.Infrastructure;
namespace BelneLia.TorroRex.PIMSHostWrapper
{
   public static class VALVARIAPimsPropertyMapViewModelExtensions
   {
      public static void PublishRebuildResultsWithoutCalcEvent(this VALVARIAPimsPropertyMapViewModel vm)
      {
         // A null view model or a null aggregator makes the call a silent no-op.
         if(vm == null)
         {
            return;
         }
         if(vm.EventAggregator == null)
         {
            return;
         }
         var eva = new VALVARIAPimsRebuildResultsWithoutCalcEventArgs();
         vm.EventAggregator.GetEvent<VALVARIAPimsRebuildResultsWithoutCalcEvent>().Publish(eva);
      }
   }

}
