/*
 * Builds a case assay from one PIMS crude. CreateAssay finds the crude by branch name and tag in
 * the info's PIMS assays and replaces any assay of the same name in the current case. It then
 * makes one cut per eligible cut info, copies each mapped property instance into a raw data table
 * named after the branch, and fills the cells with the crude's values for each cut code and PIMS
 * property tag. CreateCut converts a cut info's old boiling points into cut temperatures in the
 * info's temperature unit.
 */
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Makes a case assay out of a PIMS crude: its cuts (old IVT/FVT of the cut map) and the cut
    /// values of the mapped properties become the assay's raw data.
    /// </summary>
    public class VALVARIAPimsAssayCreator
    {
        private readonly IUnityContainer _container;

        public VALVARIAPimsAssayCreator(IUnityContainer container, VALVARIAPimsAssayCreatorInfo info)
        {
            _container = container;
            Info = info;
        }

        public VALVARIAPimsAssayCreatorInfo Info { get; private set; }

        /// <summary>
        /// Creates the assay for the crude tagged assayTag in the PIMS branch branchOrLibName. An
        /// assay of the same name in the case is replaced. Null when PIMS has no such crude.
        /// </summary>
        public IValvariaAssay CreateAssay(string assayTag, string assayName, string branchOrLibName)
        {
            // These checks come before the case is touched. An empty name, or a branch or crude
            // PIMS lacks, returns null and leaves any existing assay in place.
            if (Info == null || Info.PimsAssays == null || string.IsNullOrEmpty(assayName))
            {
                return null;
            }
            PSCAssayContract.Mode mode = Info.PimsAssays.FirstOrDefault(x => x.Name == branchOrLibName);
            if (mode == null || mode.Crudes == null)
            {
                return null;
            }
            PSCAssayContract.Crude crude = mode.Crudes.FirstOrDefault(x => x.Name == assayTag);
            if (crude == null)
            {
                return null;
            }

            IValvariaCase valvariaCase = _container.Resolve<IValvariaDocument>().GetCurrentCase();
            IValvariaUnitTable unitTable = _container.Resolve<IValvariaUnitTable>();
            // Once the crude is found, an older assay of this name is removed and its data lost,
            // even if no values are filled later.
            if (valvariaCase.FindAssay(assayName) != null)
            {
                valvariaCase.RemoveAssay(assayName);
            }
            IValvariaAssay assay = valvariaCase.CreateAssay(assayName);
            assay.Description.PIMSTag = assayTag;
            assay.Description.FromSource = VALVARIABasicScreensResource.Text_AssaySource_PIMSTable;

            IValvariaPropertiesForCutsTable table = assay.CreateRawDataTable(branchOrLibName);
            // Pure components, non-distillation cuts and cuts whose old IBP or FBP is NaN get no
            // cut. Every other cut info gets one in CutInfos order, even if no value lands in it.
            var cuts = (Info.CutInfos ?? Enumerable.Empty<IValvariaCutCrudesCutInfo>().ToList())
                .Where(x => !x.IsPureComponent && !x.IsNonDistillationCut && !double.IsNaN(x.OldIBP) && !double.IsNaN(x.OldFBP))
                .Select(x => new { Info = x, Cut = CreateCut(table, x, unitTable) }).ToList();

            // Only properties mapped to an assay manager instance are taken. Each gets a new
            // instance in the table, with the source instance's settings copied over through the
            // unit table.
            foreach (IValvariaCutCrudesPropertyInfo propInfo in (Info.PropInfos ?? Enumerable.Empty<IValvariaCutCrudesPropertyInfo>().ToList()).Where(x => x.AssayManagerPropInstance != null))
            {
                IValvariaPropertyInstance source = propInfo.AssayManagerPropInstance;
                IValvariaPropertyInstance instance = table.Properties.CreatePropertyInstance(source.Property.Name);
                ReCutUtilities.CopyPropertyInstance(unitTable, source, instance);
                string pimsTag = VALVARIAPimsHostWrapperUtility.GetPimsPropertyTag(propInfo.PIMSPropertyCode);
                foreach (var cut in cuts)
                {
                    // NaN values and values at or above PimsEmptyValue stand for no data, so those
                    // cells are never created.
                    double value = this.GetPimsCutYield(crude, cut.Info.PIMSCutCode, pimsTag);
                    if (double.IsNaN(value) || value >= VALVARIAPreDefineValue.PimsEmptyValue)
                    {
                        continue;
                    }
                    // An existing cell is reused, otherwise created. The value is read as being in
                    // the copied instance's unit.
                    IValvariaPropertyValue cell = table[cut.Cut, instance] ?? table.CreateAt(cut.Cut, instance);
                    cell.SetValueInUnits(value, instance.UnitValue);
                }
            }
            return assay;
        }

        /// <summary>
        /// IVT/FVT cut ends are left open (-12345/12345 SI).
        /// </summary>
        private static IValvariaCutDescription CreateCut(IValvariaPropertiesForCutsTable table, IValvariaCutCrudesCutInfo cutInfo, IValvariaUnitTable unitTable)
        {
            // A cut info without a temperature unit is read in C.
            IValvariaUnitValue unit = unitTable.FindDimension("Temperature").FindValue(string.IsNullOrEmpty(cutInfo.TemperatureUnit) ? "C" : cutInfo.TemperatureUnit);
            IValvariaCutDescription cut = table.Cuts.CreateCut();
            cut.Name = cutInfo.PIMSCutCode;
            // An old IBP up to IBP + TOL counts as the initial end, so a value equal to IBP + TOL
            // is still left open.
            if (cutInfo.OldIBP <= VALVARIAPreDefineValue.IBP + VALVARIAPreDefineValue.TOL)
            {
                cut.LowerTemperature.ValueSI = -12345.0;
            }
            else
            {
                cut.LowerTemperature.SetValueInUnits(cutInfo.OldIBP, unit);
            }
            // The same applies at the top: an old FBP down to FBP - TOL counts as the final end.
            if (cutInfo.OldFBP >= VALVARIAPreDefineValue.FBP - VALVARIAPreDefineValue.TOL)
            {
                cut.UpperTemperature.ValueSI = 12345.0;
            }
            else
            {
                cut.UpperTemperature.SetValueInUnits(cutInfo.OldFBP, unit);
            }
            return cut;
        }
    }
}
