/*
 * Runs a recut for a set of assays. It turns each assay into a crude code and prepares the shared
 * result list of property, cut and crude entries from the current selections. It then runs the
 * sharp or non-sharp calculation and sets loss-cut values afterwards. The result list on
 * CutCrudeObject is the state these steps share, so initialization and UpdateResultList run before
 * any calculation method is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutPreviewViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        private void ExecuteRecut(List<IValvariaAssay> assays)
        {
            if (assays == null || assays.Count == 0)
                return;

            List<string> initCrudeCodes = new List<string>();
            assays.ToList().ForEach(assay =>
            {
                // The crude code comes from the setup entry whose PIMS crude name equals the assay
                // name, and only if there is none is the assay's PIMS tag used. An assay matching
                // neither contributes no code, so the list can be shorter than assays and can hold
                // duplicates.
                var crude = ValvariaCase.PIMSTables.SetupList.FirstOrDefault(x => x.PIMSCrudeName == assay.Name);
                if (crude != null)
                {
                    initCrudeCodes.Add(crude.PIMSCrudeCode);
                }
                else
                {
                    if (!string.IsNullOrEmpty(assay.Description.PIMSTag))
                        initCrudeCodes.Add(assay.Description.PIMSTag);
                }
            });

            if (initCrudeCodes == null)
                return;
            CutCrudeObject.ResultList.Intialize(MappedPropertyTags, CutTags, initCrudeCodes);

            UpdateResultList(initCrudeCodes);

            SetDescription();

            // With sharp separation, one assay, or several under a Local run type, uses the
            // one-assay calculation, and several under a Host run type use the multiple-assay
            // calculation. Any other run type starts no calculation. Without sharp separation,
            // every path that runs uses the SCD one-assay calculation.
            if (CutCrudeObject.IsSharpSep)
            {
                if (assays.Count == 1)
                {
                    CalculateOneAssayInWorkThead(assays);
                }
                else
                {
                    IValvariaPimsServicer pimsServicer = this.UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
                    if (pimsServicer.RunType == VALVARIAPimsServicerRunType.Host)
                    {
                        CalculateMutipleAssaysInWorkThread(assays);
                    }

                    if (pimsServicer.RunType == VALVARIAPimsServicerRunType.Local)
                    {
                        CalculateOneAssayInWorkThead(assays);
                    }
                }
            }
            else
            {
                if (assays.Count == 1)
                {
                    SCDCalculationOneAssayInWorkThread(assays);
                }
                else
                {
                    IValvariaPimsServicer pimsServicer = this.UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
                    if (pimsServicer.RunType == VALVARIAPimsServicerRunType.Host)
                    {
                        SCDCalculationOneAssayInWorkThread(assays);
                    }

                    if (pimsServicer.RunType == VALVARIAPimsServicerRunType.Local)
                    {
                        SCDCalculationOneAssayInWorkThread(assays);
                    }
                }
            }

            // Loss fractions and balance values for loss cuts are set only after the chosen
            // calculation method has returned.
            SetLossFractions();
            SetBalValuesForLossCuts();

        }

        /// <summary>
        /// Brings the result list in line with the property-cut check state. Mapped properties get
        /// a result for every checked cut and lose results for unchecked cuts. Unmapped properties
        /// lose the results for every cut tag.
        /// </summary>
        private void UpdateResultList(List<string> initCrudeCodes)
        {
            foreach (string propertyCode in AllPropertyCodes)
            {
                if (MappedPropertyTags.Contains(propertyCode))
                {
                    // add result
                    foreach (string cutCode in CutTags)
                    {
                        if (GetCutPropertyIsChecked(cutCode, propertyCode) == false)
                        {
                            // Remove existed objects
                            if (CutCrudeObject.ResultList.Find(propertyCode, cutCode) != null)
                            {
                                CutCrudeObject.ResultList.Remove(propertyCode, cutCode);
                            }
                        }
                        else
                        {
                            List<string> crudeCodes = initCrudeCodes.ToList();
                            // Results that already exist are left as they are, so crude entries
                            // are added only to results created here.
                            if (CutCrudeObject.ResultList.Find(propertyCode, cutCode) == null)
                            {
                                IValvariaCutCrudesResult result = null;
                                int index = this.FindCreateIndex(propertyCode, cutCode);
                                // FindCreateIndex gives the position of the result the new one
                                // should follow. When that is the last result, the new one is
                                // appended; otherwise it is inserted right after it. Example: with
                                // five results, index 4 appends and index 2 inserts at position 3.
                                if (index == CutCrudeObject.ResultList.Results.Count() - 1)
                                {
                                    result = CutCrudeObject.ResultList.Create(propertyCode, cutCode);
                                }
                                else
                                {
                                    result = CutCrudeObject.ResultList.CreateAt(propertyCode, cutCode, index + 1);
                                }

                                foreach (string crudeCode in crudeCodes)
                                {
                                    // Each crude gets one value entry with all three values null,
                                    // ready to be filled later. A crude code listed twice still
                                    // gets only one entry.
                                    if (result.ValueList.Find(crudeCode) == null)
                                        result.ValueList.Create(crudeCode, null, null, null);
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var cutCode in CutTags)
                    {
                        // Remove existed objects
                        if (CutCrudeObject.ResultList.Find(propertyCode, cutCode) != null)
                        {
                            CutCrudeObject.ResultList.Remove(propertyCode, cutCode);
                        }
                    }
                }
            }
        }

        public VALVARIADiffDescription DiffDescription
        {
            get { return _diffDescription; }
            set
            {
                _diffDescription = value;
            }
        }
        private VALVARIADiffDescription GetDiffDescription()
        {
            VALVARIADiffDescription description = new VALVARIADiffDescription()
            {
                DiffDescription = VALVARIAPimsWrapperResource.TextLargeDiffColorDescription,
                DiffValue = 2,
                DiffPercentSign = "%"

            };
            return description;
        }
        private void DiffDescription_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }


        private void UpdateCellColor()
        {
            // Without an existing table there is nothing to recolour, so the preview is rebuilt
            // only once one exists.
            if (Table == null)
                return;
            BuildDataPreview();

        }

        private void BuildDataPreview()
        {
            // The preview table is rebuilt from scratch, then the crude cutting results grid is
            // hidden and its status note cleared.
            Table = BuildBindingDataPreview();

            CrudeCuttingResultsGridVisibility = Visibility.Collapsed;
            CrudeCuttingResultsStatusNote = string.Empty;
        }

    }
}
