using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler
{
    /// <summary>
    /// Adds each new assay as an estimated-crude row ("EST" + code) of the crude distillation
    /// table, on the crude units its evaluation ran it on, then asks the table to rebuild.
    /// </summary>
    public class VALVARIAAddAssayCrdDistlHandler : VALVARIAAddAssaysHandlerBase
    {
        private const string EST = "EST";

        /// <summary>
        /// The charge an evaluated crude gets on each of its crude units.
        /// </summary>
        private const double EstValue = 1.0;

        public override void AddAssaysEventHandler(VALVARIAAddAssaysEventArgs e)
        {
            if (Container == null || EventAggregator == null || ValvariaCase == null)
            {
                return;
            }

            var pimsTable = ValvariaCase.PIMSTables;
            if (pimsTable == null || pimsTable.PIMSTableAssays == null || pimsTable.PIMSTableAssays.Count == 0)
            {
                return;
            }

            foreach (var item in e.Items)
            {
                string crdDistName = EST + item.AssayCode.ToUpperInvariant();
                if (pimsTable.CrdDistTable.Any(x => x.CrdDistName == crdDistName))
                {
                    continue;
                }

                // The new row gets the crude units of the existing estimated-crude rows, empty.
                var firstEstRow = pimsTable.CrdDistTable.FirstOrDefault(x => x.CrdDistName.StartsWith(EST) && x.CrdDistConfig != null);
                var crdDistInfo = pimsTable.CreateCrdDistTable(crdDistName, false);
                crdDistInfo.CrdDistText = item.AssayName;
                crdDistInfo.CrdDistConfig = firstEstRow == null ? new System.Collections.Generic.Dictionary<string, double>()
                    : firstEstRow.CrdDistConfig.Keys.ToDictionary(x => x, x => double.NaN);
                if (item.Sce != null && item.Sce.Cds != null)
                {
                    foreach (var cd in item.Sce.Cds.Where(x => !string.IsNullOrEmpty(x)))
                    {
                        crdDistInfo.CrdDistConfig[cd] = EstValue;
                    }
                }
            }

            EventAggregator.GetEvent<VALVARIAPimsBuildCrdDistlTableEvent>().Publish(new VALVARIAPimsBuildCrdDistlTableEventArgs());
        }
    }
}
