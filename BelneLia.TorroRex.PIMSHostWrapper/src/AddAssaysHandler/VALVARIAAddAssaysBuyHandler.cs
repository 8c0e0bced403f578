/*
 * For each requested assay that has no buy row with the same code yet, creates a buy row in the
 * case's PIMS tables. The new row takes its specify keys from the first existing row, filled with
 * NaN, and its Min is set to 0. API and SPG are filled from the assay's whole-crude standard
 * liquid density, and any Sce quality and price go into Min, Max and Cost. The build-buy event is
 * then published so listeners rebuild the buy view. The container, event aggregator, case, options
 * and at least one PIMS table assay must all be present, or nothing changes and no event is sent.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler
{
    public class VALVARIAAddAssaysBuyHandler : VALVARIAAddAssaysHandlerBase
    {
        private IValvariaUnitTable _valvariaUnitTable;
        /// <summary>
        /// Resolves the unit table from the container on every read and overwrites the field each
        /// time, so the field only holds the last resolved value. Returns null when there is no
        /// container.
        /// </summary>
        public IValvariaUnitTable ValvariaUnitTable
        {
            get
            {
                if (Container == null)
                {
                    return null;
                }
                _valvariaUnitTable = Container.Resolve<IValvariaUnitTable>();
                return _valvariaUnitTable;
            }
        }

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

            // The handler only works on BuyTable, yet an empty PIMSTableAssays list still stops it
            // before any row is added.
            if (pimsTable.PIMSTableAssays == null || pimsTable.PIMSTableAssays.Count == 0)
            {
                return;
            }

            foreach (var item in e.Items)
            {
                // Matching is by code with ordinal, case-sensitive string equality. An existing
                // row is left exactly as it is, and its values are not refreshed.
                var existBuyItem = pimsTable.BuyTable.FirstOrDefault(x => x.PIMSAssayCode == item.AssayCode);
                if (existBuyItem != null)
                {
                    continue;
                }
                // The order matters. Keys are copied first, then Min is defaulted, then API and
                // SPG are written, and Sce last. Each later step overwrites the earlier ones for
                // the keys they share.
                var buyInfo = pimsTable.CreateBuyTable(item.AssayCode);
                buyInfo.BuyTableText = item.AssayName;
                buyInfo.IsFromPIMS = false;
                AddBuySpecify(pimsTable, buyInfo);
                SetMinByDefault(buyInfo);
                // Returning here skips the publish at the end, even for rows already created in
                // this call.
                if (ValvariaCase == null)
                {
                    return;
                }

                // The assay is looked up by name, while the buy row was keyed by code. A row whose
                // assay is not found keeps only its NaN values and Min 0.
                var assay = ValvariaCase.FindAssay(item.AssayName);
                // This skips only the rest of this item; the loop goes on and the rebuild event
                // is still published for rows created in this call.
                if (assay == null)
                {
                    continue;
                }

                // API and SPG both come from StdLiquidDensity. Only the requested unit differs,
                // "API" here and "SG_60/60" below, so the value is converted to the column's
                // scale.
                var buySpecifyKey = VALVARIABuyKeys.API;
                var unit = "API";
                AddBuySpecifyApiOrSpg(buyInfo, buySpecifyKey, assay, unit);

                buySpecifyKey = VALVARIABuyKeys.SPG;
                unit = "SG_60/60";
                AddBuySpecifyApiOrSpg(buyInfo, buySpecifyKey, assay, unit);

                // Min and Max are both given Quality, which pins the row to one amount. For
                // example, Quality 120 and Price 45 give Min 120, Max 120 and Cost 45, replacing
                // the default Min of 0.
                if (item.Sce != null)
                {
                    buyInfo.UpdateSpecifyInfo(VALVARIABuyKeys.Min, item.Sce.Quality);
                    buyInfo.UpdateSpecifyInfo(VALVARIABuyKeys.Max, item.Sce.Quality);
                    buyInfo.UpdateSpecifyInfo(VALVARIABuyKeys.Cost, item.Sce.Price);
                }
            }

            // Published once per call, even when every item already had a buy row and nothing was
            // created.
            EventAggregator.GetEvent<VALVARIABuildBuyEvent>().Publish(new VALVARIABuildBuyEventArgs());
        }

        /// <summary>
        /// Uses the first buy row as the template for the column set. For example, a first row with
        /// Min, Max and Cost gives buyInfo those three keys, each NaN. Keys that buyInfo already
        /// has keep their values, and a null or empty BuyTable leaves buyInfo unchanged.
        /// </summary>
        private void AddBuySpecify(IValvariaPIMSTables pimsTables, IValvariaCutCrudesBuyTable buyInfo)
        {
            if (pimsTables == null || pimsTables.BuyTable == null ||
                pimsTables.BuyTable.Count == 0)
            {
                return;
            }

            var buyFirst = pimsTables.BuyTable.First();
            if (buyFirst.BuySpecify == null)
            {
                return;
            }

            buyFirst.BuySpecify.Keys.ToList().ForEach(key =>
            {
                if (!buyInfo.BuySpecify.ContainsKey(key))
                {
                    buyInfo.BuySpecify.Add(key, double.NaN);
                }
            });
        }

        /// <summary>
        /// Sets Min to 0 only when the copied key set already holds Min. It never adds the key
        /// itself.
        /// </summary>
        private void SetMinByDefault(IValvariaCutCrudesBuyTable buyInfo)
        {
            if (buyInfo == null || buyInfo.BuySpecify == null)
            {
                return;
            }

            if (!buyInfo.BuySpecify.ContainsKey(VALVARIABuyKeys.Min))
            {
                return;
            }

            const double defaultValue = 0;
            buyInfo.BuySpecify[VALVARIABuyKeys.Min] = defaultValue;
        }

        /// <summary>
        /// Creates the dictionary if needed and ensures the key exists, so the key ends up holding
        /// the computed value either way. The unit table is resolved again on each call through the
        /// property.
        /// </summary>
        private void AddBuySpecifyApiOrSpg(IValvariaCutCrudesBuyTable buyInfo, string buySpecifyKey,
            IValvariaAssay assay, string unit)
        {
            if (buyInfo == null)
            {
                return;
            }

            if (assay == null)
            {
                return;
            }

            double value = VALVARIAPimsHostWrapperUtility.GetWholeCrudeProperty(assay, "StdLiquidDensity",
                null, ValvariaUnitTable, unit);
            if (buyInfo.BuySpecify == null)
            {
                buyInfo.BuySpecify = new System.Collections.Generic.Dictionary<string, double>();
            }
            if (!buyInfo.BuySpecify.ContainsKey(buySpecifyKey))
            {
                buyInfo.BuySpecify.Add(buySpecifyKey, double.NaN);
            }

            buyInfo.BuySpecify[buySpecifyKey] = value;
        }
    }

    /// <summary>
    /// Constant variables in Buy form.
    /// </summary>
    public static class VALVARIABuyKeys
    {
        /// <summary>
        /// Min
        /// </summary>
        public static string Min { get { return VALVARIABasicScreensResource.ColumnHeaderBuyMin; } }

        /// <summary>
        /// Max
        /// </summary>
        public static string Max { get { return VALVARIABasicScreensResource.ColumnHeaderBuyMax; } }

        /// <summary>
        /// Fix
        /// </summary>
        public static string Fix { get { return VALVARIABasicScreensResource.ColumnHeaderBuyFix; } }

        /// <summary>
        /// Cost
        /// </summary>
        public static string Cost { get { return VALVARIABasicScreensResource.ColumnHeaderBuyCost; } }

        /// <summary>
        /// IPrice
        /// </summary>
        public static string IPrice { get { return VALVARIABasicScreensResource.ColumnHeaderBuyIPrice; } }

        /// <summary>
        /// Wgt
        /// </summary>
        public static string Wgt { get { return VALVARIABasicScreensResource.ColumnHeaderBuyWGT; } }

        /// <summary>
        /// Group
        /// </summary>
        public static string Group { get { return VALVARIABasicScreensResource.ColumnHeaderBuyGroup; } }

        /// <summary>
        /// Liq
        /// </summary>
        public static string Liq { get { return VALVARIABasicScreensResource.ColumnHeaderBuyLIQ; } }

        /// <summary>
        /// API
        /// </summary>
        public static string API { get { return VALVARIABasicScreensResource.ColumnHeaderBuyAPI; } }

        /// <summary>
        /// SPG
        /// </summary>
        public static string SPG { get { return VALVARIABasicScreensResource.ColumnHeaderBuySPG; } }
    }
}
