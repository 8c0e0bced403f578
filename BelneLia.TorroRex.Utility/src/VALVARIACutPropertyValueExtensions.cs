using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// VALVARIACutPropertyValue extetion class.
    /// </summary>
    public static class VALVARIACutPropertyValueExtensions
    {
        /// <summary>
        /// Set cut property value.
        /// </summary>
        /// <param name="cpv">Cut property value.</param>
        /// <param name="engineTable">Assay management table.</param>
        /// <param name="engineCut">Cut info.</param>
        /// <param name="engineProperty">Property info.</param>
        /// <returns>Creation information.</returns>
        public static VALVARIAAssayTableCreationInformation SetCutPropertyValue(this VALVARIACutPropertyValue cpv,
            IValvariaPropertiesForCutsTable engineTable,
            IValvariaCutDescription engineCut,
            IValvariaPropertyInstance engineProperty)
        {
            VALVARIAAssayTableCreationInformation resultInfo = new VALVARIAAssayTableCreationInformation();

            if (cpv == null || engineTable == null || engineCut == null || engineProperty == null)
            {
                resultInfo.Status = VALVARIAAssayTableCreationStatus.Failed;
                resultInfo.Messages.Add("There are no data.");
                return resultInfo;
            }

            // When there is no value, nothing is written to the cell, yet the result is still
            // Successful. The number is read in the instance's UnitValue, so Setup must have set
            // that unit first.
            if (cpv.CutPropertyValue.HasValue)
            {
                engineTable[engineCut, engineProperty].SetValueInUnits(cpv.CutPropertyValue.Value, engineProperty.UnitValue);
            }

            resultInfo.Status = VALVARIAAssayTableCreationStatus.Successful;
            return resultInfo;
        }
    }
}
