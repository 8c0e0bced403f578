using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Extension helpers over a cut crude; each returns a fallback value instead of throwing when
    /// its inputs are missing.
    /// </summary>
    public static class VALVARIACutCrudesExtensions
    {
        /// <summary>
        /// Get assay branch name.
        /// </summary>
        /// <param name="cutCrudes">The valvaria cut crudes.</param>
        /// <param name="valvariaCase">The valvaria cases.</param>
        /// <returns>The assay branch name.</returns>
        public static string GetAssayBranchName(this IValvariaCutCrudes cutCrudes, IValvariaCase valvariaCase)
        {
            if (cutCrudes == null)
            {
                return string.Empty;
            }

            if (valvariaCase == null)
            {
                return string.Empty;
            }
            
            if (valvariaCase.PIMSTables == null || valvariaCase.PIMSTables.PIMSTableAssays == null)
            {
                return string.Empty;
            }

            // Matches by uuid, not by reference, so a copy of the same cut crude still finds its
            // assay; only the first matching assay is used.
            var assay = valvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault(x => x.CutCrudes.uuid == cutCrudes.uuid);
            if (assay == null)
            {
                return string.Empty;
            }

            return assay.PIMSTableAssayName;
        }

        /// <summary>
        /// Get the temperature unit.
        /// </summary>
        /// <param name="cutCrudes">The valvaria cut crudes.</param>
        /// <returns>The temperature unit.</returns>
        public static string GetTemperatureUnit(this IValvariaCutCrudes cutCrudes)
        {
            // Fallback unit when the cut crude has no cut info; it must name a unit the
            // temperature unit table can resolve.
            string temperatureUnit = "F";

            if (cutCrudes == null)
            {
                return temperatureUnit;
            }

            if (cutCrudes.CutInfoList == null)
            {
                return temperatureUnit;
            }

            if (cutCrudes.CutInfoList.Count == 0)
            {
                return temperatureUnit;
            }

            // Only the first cut's unit is read, so all cuts are taken to share one temperature
            // unit.
            var item = cutCrudes.CutInfoList.FirstOrDefault();

            if (item != null)
            {
                return item.TemperatureUnit;
            }

            return temperatureUnit;
        }

        /// <summary>
        /// Gets the maxmum pure cut boiling point value.
        /// </summary>
        /// <param name="cutCrudes">The valvaria cut crudes.</param>
        /// <param name="container">The container.</param>
        /// <returns>The maxmum pure cut boiling point value.</returns>
        public static double GetMaxBoilingPoint(this IValvariaCutCrudes cutCrudes, IUnityContainer container)
        {
            // Result when no pure component is assigned or none resolves, so callers always get a
            // number.
            double maxBp = VALVARIAPreDefineValue.IBP;

            if (cutCrudes == null || cutCrudes.CutInfoList == null)
            {
                return maxBp;
            }

            // Get all pure cut assigned.
            var pureCutAssigned = cutCrudes.CutInfoList.Where(x => x.IsPureComponent).ToList();
            if (pureCutAssigned.Count == 0)
            {
                return maxBp;
            }

            // Boiling points are converted to the crude's own unit so the maximum compares like
            // with like.
            string unit = cutCrudes.GetTemperatureUnit();

            var bpList = new List<double>();

            // Get each bp of pure cut.
            foreach (var item in pureCutAssigned)
            {
                var component = VALVARIAUtility.GetValvariaComponent(container, item.PIMSCutDescription);
                // A cut whose description maps to no component is skipped, not counted as zero.
                if (component != null)
                {
                    // Unit lookup is repeated per component; it depends only on unit, so it could
                    // run once before the loop.
                    var toUnits = container.Resolve<IValvariaUnitTable>().FindDimension("Temperature").FindValue(unit);
                    var bp = component.BoilingPoint.GetValueInUnits(toUnits);
                    bpList.Add(bp);
                }
            }

            // Get the max BP.
            if (bpList.Count() > 0)
            {
                maxBp = bpList.Max();
            }

            return maxBp;
        }
    }
}
