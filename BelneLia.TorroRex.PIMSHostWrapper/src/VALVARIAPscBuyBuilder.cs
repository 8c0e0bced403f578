/*
 * Builds a PSC Supplies list for one assay branch from the case's PIMS buy table. GetPscSupplies
 * finds the PIMS table assay named like the branch and collects the crude codes from setup rows
 * whose engine action maps to the UI action "Add". It then turns each buy row that is not from
 * PIMS and has one of those codes into a Crude with cost figures, group, liquid flag and weight,
 * API and specific gravity properties. Each value is looked up in the row's BuySpecify map by a
 * localized column header, and a missing key yields the predefined PIMS empty value.
 */
using PSCAssayContract;
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// To support building list of Crude for Pimsstore
    /// </summary>
    public class VALVARIAPscBuyBuilder
    {
        #region Private and public fields

        /// <summary>
        /// This cache is rewritten on each read of ValvariaCase and keeps its old value only when
        /// the document cannot be resolved.
        /// </summary>
        private IValvariaCase _valvariaCase = null;

        [Dependency]
        public IUnityContainer UnityContainer
        {
            get;
            set;
        }

        // The VALVARIA case
        private IValvariaCase ValvariaCase
        {
            get
            {
                UI.Infrastructure.IValvariaDocument doc = UnityContainer.Resolve<UI.Infrastructure.IValvariaDocument>();
                if (doc != null)
                {
                    _valvariaCase = doc.GetCurrentCase();
                    if (_valvariaCase == null)
                    {
                        if (doc.CreateNewCase(string.Empty))
                        {
                            _valvariaCase = doc.GetCurrentCase();
                        }
                    }
                }

                return _valvariaCase;
            }
        }

        public VALVARIAPscBuyBuilder(string assayBranchName)
        {
            AssayBranchName = assayBranchName;
        }

        private string AssayBranchName { get; set; }

        #region Common const values

        /// <summary>
        /// These headers are the lookup keys into each row's BuySpecify map, so they must match the
        /// header text stored there. Wgt, API and SPG also become the names of the crude
        /// properties.
        /// </summary>
        string Min
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyMin;
            }
        }

        string Max
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyMax;
            }
        }

        string Fix
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyFix;
            }
        }

        string Cost
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyCost;
            }
        }

        string IPrice
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyIPrice;
            }
        }

        string Wgt
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyWGT;
            }
        }

        string Group
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyGroup;
            }
        }

        string Liq
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyLIQ;
            }
        }

        string API
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyAPI;
            }
        }

        string SPG
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuySPG;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Returns null when the branch name is empty or when the case, tables, table assays,
        /// matching table assay or its cut crudes are missing.
        /// </summary>
        public Supplies GetPscSupplies()
        {
            if (string.IsNullOrEmpty(AssayBranchName))
                return null;
            // ValvariaCase is re-resolved on each access here, and may create a case if none
            // exists.
            if (ValvariaCase == null || ValvariaCase.PIMSTables == null)
                return null;
            if (ValvariaCase.PIMSTables.PIMSTableAssays == null)
                return null;
            // The name match is exact and case-sensitive. If several table assays share the name,
            // the first one is used.
            IValvariaPIMSTableAssays pimsTableAssay = ValvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == AssayBranchName);
            if (pimsTableAssay == null)
                return null;
            if (pimsTableAssay.CutCrudes == null)
                return null;
            // Returns null when the setup list is null; that is treated as no added crude tags.
            IEnumerable<string> addedCrudeTags = GetActionAddCrudeTags(pimsTableAssay.CutCrudes) ?? Enumerable.Empty<string>();

            // The result always holds exactly one Supply, even when no buy row matches and it
            // stays empty.
            Supplies supplies = new Supplies();
            Supply initialSupply = new Supply();
            supplies.Add(initialSupply);

            // A row is converted only when IsFromPIMS is false and its PIMSAssayCode is among the
            // Add tags. Crudes are added in buy-table order.
            ValvariaCase.PIMSTables.BuyTable.Where(x => !x.IsFromPIMS && addedCrudeTags.Contains(x.PIMSAssayCode)).ToList().ForEach(buyInfo =>
            {
                var newCrude = GetAddedPimsCrude(buyInfo);
                initialSupply.AddPscCrude(newCrude);
            });

            return supplies;
        }

        /// <summary>
        /// Get crude tags of the add action from the assay branch setup
        /// </summary>
        IEnumerable<string> GetActionAddCrudeTags(IValvariaCutCrudes assayBranchCutCrudes)
        {
            // This string is compared with GetUIActionFromEngine's result for each setup row's
            // engine action.
            string uiAction = "Add";
            return GetActionCrudeTags(assayBranchCutCrudes, uiAction);
        }

        /// <summary>
        /// Get crude tag from setup table
        /// </summary>
        /// <param name="assayBranchCutCrudes">set up info from current assay branch</param>
        /// <param name="uiAction">UI action for cutting</param>
        IEnumerable<string> GetActionCrudeTags(IValvariaCutCrudes assayBranchCutCrudes, string uiAction)
        {
            // This returns null rather than an empty sequence; GetPscSupplies turns that null into
            // an empty sequence.
            if (assayBranchCutCrudes == null || assayBranchCutCrudes.SetupList == null)
                return null;
            // The query is lazy, so it runs each time the result is enumerated. Each Contains call
            // in GetPscSupplies therefore scans the setup list again.
            return assayBranchCutCrudes.SetupList.Where(x =>
            {
                if (VALVARIAPimsRecutSetupSupport.Action.GetUIActionFromEngine(x.Action) == uiAction)
                    return true;
                return false;
            }).Select(x => x.PIMSCrudeCode);
        }

        PSCAssayContract.Crude GetAddedPimsCrude(IValvariaCutCrudesBuyTable buyInfo)
        {
            Crude newCrude = new Crude();
            newCrude.Name = buyInfo.PIMSAssayCode;
            newCrude.Description = buyInfo.BuyTableText;

            // A DataValue is created here only if the new Crude did not already carry one.
            if (newCrude.Cost == null)
                newCrude.Cost = new PSCAssayContract.DataValue();
            newCrude.Cost.Min = GetValue(buyInfo, Min);
            newCrude.Cost.Max = GetValue(buyInfo, Max);
            newCrude.Cost.Fix = GetValue(buyInfo, Fix);
            newCrude.Cost.Value = GetValue(buyInfo, Cost);
            newCrude.Cost.IPrice = GetValue(buyInfo, IPrice);

            // The cast truncates toward zero, for example 3.9 becomes group 3. A missing Group key
            // casts the PIMS empty value instead.
            newCrude.Group = (int)GetValue(buyInfo, Group);
            // The stored Liq number is mapped to the UI liquid flag by the engine service.
            newCrude.Liquid = VALVARIARecutUIEngineService.Buy.GetUILiqFromEngine(GetValue(buyInfo, Liq));
            AddWgtApiSpgProperty(buyInfo, newCrude);

            return newCrude;
        }

        /// <summary>
        /// A null row, a null BuySpecify map or a missing key each give
        /// VALVARIAPreDefineValue.PimsEmptyValue. Otherwise the stored number is returned
        /// unchanged.
        /// </summary>
        double GetValue(IValvariaCutCrudesBuyTable buyInfo, string buySpecifyName)
        {
            if (buyInfo == null
                || buyInfo.BuySpecify == null)
                return VALVARIAPreDefineValue.PimsEmptyValue;
            if (!buyInfo.BuySpecify.ContainsKey(buySpecifyName))
                return VALVARIAPreDefineValue.PimsEmptyValue;
            return buyInfo.BuySpecify[buySpecifyName];
        }

        void AddWgtApiSpgProperty(IValvariaCutCrudesBuyTable buyInfo, PSCAssayContract.Crude newCrude)
        {
            // The list is always built in the order Wgt, API, SPG and replaces any Properties
            // already on the crude.
            List<PSCAssayContract.Property> wgtApiSpg = new List<PSCAssayContract.Property>();

            var wgt = CreatePimsProperty(buyInfo, Wgt);
            wgtApiSpg.Add(wgt);
            var api = CreatePimsProperty(buyInfo, API);
            wgtApiSpg.Add(api);
            var spg = CreatePimsProperty(buyInfo, SPG);
            wgtApiSpg.Add(spg);

            newCrude.Properties = wgtApiSpg;
        }

        PSCAssayContract.Property CreatePimsProperty(IValvariaCutCrudesBuyTable buyInfo, string propName)
        {
            PSCAssayContract.Property property = new PSCAssayContract.Property();
            property.Name = propName;
            // A missing key gives the PIMS empty value, so each of the three properties is present
            // even when the buy row lacks it.
            property.Value = GetValue(buyInfo, propName);

            return property;
        }

    }
}
