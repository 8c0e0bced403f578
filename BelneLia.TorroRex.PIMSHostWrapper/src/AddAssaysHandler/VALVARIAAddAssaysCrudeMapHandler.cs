/*
 * Adds a crude-map setup entry for each requested assay whose code is not already in the case's
 * setup list. The entry is named after the assay found by name, marked as not used in the PIMS
 * table, given the engine form of the "Add" action and given the assay's default status.
 * Afterwards the build-crude-map event is published. If the container, event aggregator, case,
 * PIMS tables or setup list is missing, nothing changes.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler
{
    public class VALVARIAAddAssaysCrudeMapHandler : VALVARIAAddAssaysHandlerBase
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
            var pimsTable = ValvariaCase.PIMSTables;
            if (pimsTable == null)
            {
                return;
            }

            if (pimsTable.SetupList == null)
            {
                return;
            }

            foreach (var item in e.Items)
            {
                var existSetupItem = pimsTable.SetupList.Find(x =>
                {
                    // string.Equals is ordinal and case-sensitive, and two null codes count as
                    // equal.
                    if (string.Equals(x.PIMSCrudeCode, item.AssayCode))
                    {
                        return true;
                    }
                    return false;
                });
                if (existSetupItem != null)
                {
                    continue;
                }
                var setup = pimsTable.CreateSetup(item.AssayCode);
                // CreateSetup runs before this lookup, so when the assay is missing, the returned
                // setup keeps no name, action or status.
                var assay = ValvariaCase.FindAssay(item.AssayName);
                if (assay == null)
                {
                    continue;
                }
                setup.PIMSCrudeName = assay.Name;
                setup.IsUsedInPIMSTable = false;
                var uiAction = "Add";
                // The action and the default status are produced as UI values and converted to
                // their engine equivalents before being stored.
                setup.Action = VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(uiAction);
                var uiAssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(assay);
                setup.AssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetEngineAssayStatusFromUI(uiAssayStatus);
            }

            EventAggregator.GetEvent<VALVARIABuildCrudeMapEvent>().Publish(new VALVARIABuildCrudeMapEventArgs());
        }
    }
}
