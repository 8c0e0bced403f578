/*
 * Splits the requested assays by their all-branches flag into two code lists. For each non-empty
 * list it publishes a request to move those codes from the cut crudes buy list to the active recut
 * list. The all-branches list goes out as an all-branch event, and the other as a current-branch
 * event that carries ValvariaOptions.CurrentPimsBranch. For example, items A (all), B (current)
 * and C (all) give the lists [A, C] and [B]. Unlike the other handlers, this one checks neither
 * the event aggregator nor the options for null.
 */
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler
{
    public class VALVARIAAddAssaysRecutNeededHandler : VALVARIAAddAssaysHandlerBase
    {
        public override void AddAssaysEventHandler(VALVARIAAddAssaysEventArgs e)
        {
            var addToAllBranchItemsCodes = e.Items.Where(x => x.IsAddedToAllBranches)
                .Select(x => x.AssayCode).ToList();
            var addToCurrentBranchItemsCodes = e.Items.Where(x => !x.IsAddedToAllBranches)
                .Select(x => x.AssayCode).ToList();
            if (addToAllBranchItemsCodes.Count != 0)
            {
                var pimsActiveRecutListArgs = new VALVARIAPimsHandleAllBranchRecutListEventArgs();
                pimsActiveRecutListArgs.HandleType = VALVARIAPimsRecutListEditType.MoveFromCutCrudesBuyListToActiveRecutList;
                pimsActiveRecutListArgs.RecutAssayList = addToAllBranchItemsCodes.ToList();
                EventAggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>().Publish(pimsActiveRecutListArgs);
            }

            if (addToCurrentBranchItemsCodes.Count != 0)
            {
                var pimsActiveRecutListArgs = new VALVARIAPimsHandleCurrentBranchRecutListEventArgs();
                pimsActiveRecutListArgs.HandleType = VALVARIAPimsRecutListEditType.MoveFromCutCrudesBuyListToActiveRecutList;
                pimsActiveRecutListArgs.RecutAssayList = addToCurrentBranchItemsCodes.ToList();
                pimsActiveRecutListArgs.CurrentBranchName = ValvariaOptions.CurrentPimsBranch;
                EventAggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Publish(pimsActiveRecutListArgs);
            }
        }
    }
}
