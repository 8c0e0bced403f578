/*
 * Adds setup entries for requested assays to the cut crudes of either every branch or only the
 * current branch, chosen per item. It then publishes the build-setup event with the branch names
 * to rebuild. The same guard chain is repeated in each method, so if the container, event
 * aggregator, case, options, PIMS tables or any PIMS table assay is missing, nothing changes and
 * no event is sent.
 */
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler
{
    public class VALVARIAAddAssaysSetupHandler : VALVARIAAddAssaysHandlerBase
    {
        public override void AddAssaysEventHandler(VALVARIAAddAssaysEventArgs e)
        {
            if (Container == null)
            {
                return;
            }
            if (EventAggregator == null)
            {
                return;
            }
            if (ValvariaCase == null)
            {
                return;
            }
            if (ValvariaOptions == null)
            {
                return;
            }
            var pimsTable = ValvariaCase.PIMSTables;
            if (pimsTable == null)
            {
                return;
            }

            if (pimsTable.PIMSTableAssays == null || pimsTable.PIMSTableAssays.Count == 0)
            {
                return;
            }

            foreach (var item in e.Items)
            {
                // The assay is found before any setup is created, so an unknown name adds nothing
                // to any branch.
                var assay = ValvariaCase.FindAssay(item.AssayName);
                if (assay == null)
                {
                    continue;
                }
                // Targets are picked per item, because each item carries its own branch flag.
                var toAddCutCrudeses = GetToAddCutCrudeses(item);
                if (toAddCutCrudeses == null || toAddCutCrudeses.Count == 0)
                {
                    continue;
                }
                foreach (var cutCrudes in toAddCutCrudeses)
                {
                    // The check is made per cut crudes, so an item is added only where its code is
                    // missing. For example, with branches X and Y where X already lists the code,
                    // only Y gets a new setup.
                    var existSetupItem = cutCrudes.SetupList.FirstOrDefault(x => (x.PIMSCrudeCode == item.AssayCode));
                    if (existSetupItem != null)
                    {
                        continue;
                    }
                    var setup = cutCrudes.CreateSetup(item.AssayCode);
                    setup.PIMSCrudeName = assay.Name;
                    setup.IsUsedInPIMSTable = false;
                    var uiAction = "Add";
                    setup.Action = VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(uiAction);
                    var uiAssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(assay);
                    setup.AssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetEngineAssayStatusFromUI(uiAssayStatus);
                }
            }

            // Published even when no setup was created.
            PublishBuildSetupEvent(e);
        }

        /// <summary>
        /// Returns null when a guard fails, when no branch name equals CurrentPimsBranch exactly,
        /// or when that branch has no cut crudes. The all-branches path can return an empty list.
        /// </summary>
        private List<IValvariaCutCrudes> GetToAddCutCrudeses(VALVARIAAddAssayItem item)
        {
            if (Container == null)
            {
                return null;
            }

            if (EventAggregator == null)
            {
                return null;
            }

            if (ValvariaCase == null)
            {
                return null;
            }

            if (ValvariaOptions == null)
            {
                return null;
            }
            var pimsTable = ValvariaCase.PIMSTables;
            if (pimsTable == null)
            {
                return null;
            }

            if (pimsTable.PIMSTableAssays == null || pimsTable.PIMSTableAssays.Count == 0)
            {
                return null;
            }

            List<IValvariaCutCrudes> cutCrudesAddedToList = new List<IValvariaCutCrudes>();
            if (item.IsAddedToAllBranches)
            {
                // Branches without cut crudes are left out, as on the current-branch path.
                cutCrudesAddedToList = pimsTable.PIMSTableAssays.Select(x => x.CutCrudes).Where(x => x != null).ToList();
            }
            else
            {
                var pimsTableAssaysItem = pimsTable.PIMSTableAssays
                    .FirstOrDefault(x => x.PIMSTableAssayName == ValvariaOptions.CurrentPimsBranch);
                if (pimsTableAssaysItem == null)
                {
                    return null;
                }
                var cutCrudesByDefault = pimsTableAssaysItem.CutCrudes;
                if (cutCrudesByDefault == null)
                {
                    return null;
                }
                cutCrudesAddedToList.Add(cutCrudesByDefault);
            }
            return cutCrudesAddedToList;
        }

        /// <summary>
        /// If no item asks for all branches, only the current branch is named. If at least one
        /// does, every branch name is sent, including branches without cut crudes. For example, one
        /// all-branches item among current-branch items makes the event name all branches.
        /// </summary>
        private void PublishBuildSetupEvent(VALVARIAAddAssaysEventArgs e)
        {
            if (Container == null)
            {
                return;
            }
            if (EventAggregator == null)
            {
                return;
            }
            if (ValvariaCase == null)
            {
                return;
            }
            if (ValvariaOptions == null)
            {
                return;
            }
            var pimsTable = ValvariaCase.PIMSTables;
            if (pimsTable == null)
            {
                return;
            }

            if (pimsTable.PIMSTableAssays == null || pimsTable.PIMSTableAssays.Count == 0)
            {
                return;
            }

            var allBranchesItem = e.Items.FirstOrDefault(x => x.IsAddedToAllBranches);
            if (allBranchesItem == null)
            {
                EventAggregator.GetEvent<VALVARIABuildSetupEvent>().Publish(new VALVARIABuildSetupEventArgs
                {
                    AssayBranchNames = new List<string> { ValvariaOptions.CurrentPimsBranch }
                });
                return;
            }

            var pimsTableAssaysList = pimsTable.PIMSTableAssays.ToList();
            if (pimsTableAssaysList.Count != 0)
            {
                var branchNames = pimsTableAssaysList.Select(x => x.PIMSTableAssayName).ToList();
                EventAggregator.GetEvent<VALVARIABuildSetupEvent>().Publish(new VALVARIABuildSetupEventArgs
                {
                    AssayBranchNames = branchNames
                });
            }
        }
    }
}
