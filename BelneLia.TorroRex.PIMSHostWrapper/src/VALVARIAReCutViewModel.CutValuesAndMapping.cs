/*
 * Supports the recut workflow by keeping PIMS cut data in step with the VALVARIA case and by
 * saving the mappings between the two. It reads the shared CutCrudeObject, PimsTable, CurrentMode
 * and ActionUpdateAndAddPscCrudes state to rewrite cut descriptions, IFVT and loss-cut properties,
 * and single property values found by crude, cut and tag. Some of the work is passed to the
 * preview child view model through named commands ("UpdatePropertyCutValues", "GetSPG_SPGA").
 * Recut mapping files are written through RecutService, either built fresh from the current setup
 * or merged into RecutService.RecutMapping from the PIMS dialog tables.
 * FindAddOrSuppressCutPropertiesMap compares the selected and template property-cut maps to fill
 * the added and suppressed dictionaries, and later message builders read those dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using PSCAssayContract;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
using PSCCase;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Events;
using System.Windows;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Diagnostics.CodeAnalysis;
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IItemFilter, IValvariaRecutSaveFormat, IValvariaRecutGeneratePreviewResults, IValvariaPlotData, IValvariaPlotsForRecut, IValvariaPlotForTargetAssays, IValvariaSaveRecutMappingData
    {    
        #region private method


        #region add or remove
        /// <summary>
        /// Set IFVT value for properties
        /// </summary>
        /// <param name="cut">cut</param>
        /// <param name="fvtValue">fvtValue</param>
        private void SetIFVTValue(Cut cut, double fvtValue, string unit = null)
        {
            // The cut is asked for properties matching either StarIFVT or IFVT, so a cut holding
            // both forms gets both updated.
            var ifvtList = cut.FindIFVTProps( StarIFVT, IFVT);
            if (ifvtList == null || ifvtList.Count() == 0)
            {
                // This method only updates IFVT properties that already exist. AddIFVTNode is the
                // method that creates one, so a cut without it keeps no final cut value.
                return;
            }

            // Every matching property gets the same value. The description is rewritten only when
            // a unit is given; for example, unit "C" produces "Final(TBP) Cut, degC". A null or
            // empty unit leaves the existing description, such as the degF default from
            // AddIFVTNode, as it is.
            ifvtList.ToList().ForEach(property =>
                                              {
                                                  property.Value = fvtValue;
                                                  if (!string.IsNullOrEmpty(unit))
                                                  {
                                                      property.Description = "Final(TBP) Cut, deg" + unit;
                                                  }
                                              });
        }

        /// <summary>
        /// Get new FBP value.
        /// </summary>
        /// <param name="crude">Crude</param>
        /// <returns>new FBP value</returns>
        private double GetNewFBP(Crude crude)
        {
            // NaN is the single "no new FBP" result. Each failed lookup below returns it, so
            // callers must test with double.IsNaN rather than comparing values.
            double fbp = double.NaN;
            if (ValvariaCase == null)
            {
                return double.NaN;
            }

            var targetCrudeTag = crude.Name;
            if (CutCrudeObject == null || CutCrudeObject.SetupList == null)
            {
                return double.NaN;
            }
            // The crude's Name is matched against the setup's PIMSCrudeCode, and the setup's
            // PIMSCrudeName is then used to look up the assay. A crude named by its PIMS code
            // therefore reaches the assay under its setup name.
            IValvariaCutCrudesSetUp setup = CutCrudeObject.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == targetCrudeTag);
            if (setup == null)
            {
                return double.NaN;
            }
            if (ValvariaCase == null)
            {
                return double.NaN;
            }
            IValvariaAssay assay = ValvariaCase.FindAssay(setup.PIMSCrudeName);
            if (assay == null)
            {
                return double.NaN;
            }
            if (CutUnit == null || CutUnit.Unit == null)
            {
                return double.NaN;
            }
            // The target temperature unit is found in the "Temperature" dimension by the unit
            // string selected in CutUnit, so the FBP comes back in the same unit as the cut
            // values.
            IValvariaUnitValue unitTemperature = ValvariaUnitTable.FindDimension("Temperature").FindValue(CutUnit.Unit);
            // Only assays whose status is Update give an FBP. A found assay with any other status
            // still returns NaN.
            if (assay.Description.Status == ValvariaAssayStatus.Update)
            {
                fbp = assay.FinalBoilingPoint.GetValueInUnits(unitTemperature);
            }
            return fbp;
        }

        /// <summary>
        /// Add IFVT node to PIMS structure
        /// </summary>
        /// <param name="cut">cut</param>
        private void AddIFVTNode(Cut cut)
        {
            // Cuts without a property collection are skipped, because there is nowhere to add the
            // node.
            if (cut == null || cut.Properties == null)
            {
                return;
            }

            // The node is created only when neither IFVT form is present, so repeated calls add no
            // duplicate. It starts with the PIMS empty value and an empty StringValue (no
            // formula), and its description assumes degF until SetIFVTValue rewrites it with a
            // unit.
            var ifvtList = cut.FindIFVTProps( StarIFVT, IFVT);
            if (ifvtList == null ||ifvtList.Count() == 0)
            {         
                Property ifvt = new Property();
                ifvt.Name = "*IFVT";
                ifvt.Description = "Final(TBP) Cut, degF";
                ifvt.StringValue = string.Empty;
                ifvt.Value = VALVARIAPreDefineValue.PimsEmptyValue;
                cut.AddProperty(ifvt);
            }
        }
        #endregion




        #region Methods used by modes page
        /// <summary>
        /// Update Cut Description, this method must be called after setup in order to get cetegory names.
        /// </summary>
        private void UpdateCutDescription()
        {
            // Both exits leave all descriptions untouched. An empty cut info list produces an
            // empty dictionary, which happens when setup has not run yet.
            if (ActionUpdateAndAddPscCrudes == null || ActionUpdateAndAddPscCrudes.Count() == 0)
            {
                return;
            }
            // The dictionary maps PIMS cut code to the description from the setup's cut info list,
            // and the lookups below use cut names as these codes.
            Dictionary<string, string> cutTagDescription = GetCutTagDescDictionary();
            if (cutTagDescription == null || cutTagDescription.Count == 0)
            {
                return;
            }
            ActionUpdateAndAddPscCrudes.ToList().ForEach(crude =>
            {
                if (crude.Cuts == null)
                {
                    return;
                }
                crude.Cuts.ToList().ForEach(cut =>
                {
                    // Cuts with no entry in the dictionary keep their current description. A
                    // description is only assigned when it differs from the stored one.
                    if (!cutTagDescription.ContainsKey(cut.Name))
                    {
                        return;
                    }
                    string desc = cutTagDescription[cut.Name];
                    if (cut.Description != desc)
                    {
                        cut.Description = desc;
                    }
                });
            });
        }

        /// <summary>
        /// Get Cut Tag Desc Dictionary
        /// </summary>
        /// <returns>cut tag desc dictionary</returns>
        private Dictionary<string, string> GetCutTagDescDictionary()
        {
            // Dictionary.Add throws an ArgumentException if two cut info entries share a
            // PIMSCutCode. When no cut info is available, the method returns an empty dictionary,
            // not null.
            var cutDic = new Dictionary<string, string>();
            if (this.CutCrudeObject != null && this.CutCrudeObject.CutInfoList != null)
            {
                this.CutCrudeObject.CutInfoList.ToList().ForEach(x => { cutDic.Add(x.PIMSCutCode, x.PIMSCutDescription); });
            }           
            return cutDic;
        }

        /// <summary>
        /// Update each cut's propertie' value. This may be required if cut changed its value after running.
        /// Do not do this for propertis which preserve formula.
        /// </summary>
        private void UpdatePropertyCutValues()
        {
            if (ActionUpdateAndAddPscCrudes == null || ActionUpdateAndAddPscCrudes.Count() == 0)
            {
                return;
            }
            // The work is passed to the preview child view model through the
            // "UpdatePropertyCutValues" command. Without a template, a preview table or a child of
            // that type, nothing is updated.
            if (ValvariaTemplate == null || GetPreviewTableFromPreviewViewModel() == null)
            {
                return;
            }
            //now need to update PSCAssay.
            var priviewVm = GetChildByType("VALVARIAReCutPreviewViewModel");
            if(priviewVm != null)
            {
                priviewVm.RunCommand("UpdatePropertyCutValues", null);
            }
        }

        /// FVT or LOSS cut needs to be updated too.
        private void UpdatePropertyCutValueForLossCut()
        {
            // For each crude, only the first cut that PimsRecutHelper.IsLossCut recognises is
            // treated. Every property of that cut outside the balance property codes is reset to
            // the PIMS empty value with an empty string (no formula), while balance properties
            // keep their values.
            foreach (var crude in ActionUpdateAndAddPscCrudes)
            {
                if (crude.Cuts != null)
                {
                    var losscut = crude.Cuts.FirstOrDefault(x => PimsRecutHelper.IsLossCut(x.Name, CutCrudeObject));
                    if (losscut != null && losscut.Properties != null)
                    {
                        foreach (var prop in losscut.Properties)
                        {
                            if(!VALVARIAPimsPropertyMapSupport.BalPropCodes.Contains(prop.Name))
                            {
                                prop.StringValue = string.Empty;
                                prop.Value = VALVARIAPreDefineValue.PimsEmptyValue;
                            }
                        }
                    }
                }
            }
        }
       
        /// <summary>
        /// Update property value for selected cut and property
        /// </summary>
        /// <param name="propTag">propTag</param>
        /// <param name="cutName">cutName</param>
        /// <param name="crudeName">crudeName</param>
        /// <param name="propertyValue">propertyValue</param>
        private void UpdatePropertiesValue(string propTag, string cutName, string crudeName, double propertyValue)
        {
            // A NaN value is never written. It is logged as an INFO PropValueNotUpdated message
            // for that crude, cut and tag. A real value is first passed through BlockMinus32766
            // and then written into the current mode.
            var newVal = double.NaN;
            if (!double.IsNaN(propertyValue))
            {
                newVal = ReCut.Utilities.ReCutUtilities.BlockMinus32766(propertyValue);   
                SetNewPropertyValueToPims(crudeName, cutName, propTag, newVal);
            }
            else
            {
                VALVARIAPimsRecutMessageType type = VALVARIAPimsRecutMessageType.PropValueNotUpdated;
                PSCMessageContract.Severity severity = PSCMessageContract.Severity.INFO;
                MessageItemList.Add(crudeName, cutName, propTag, type, 1, severity);               
            }     
        }

        /// <summary>
        /// Check whether property preserve formula.
        /// </summary>
        /// <param name="propTag">PIMSPropertyCode</param>
        /// <returns>true if preserve, otherwise false.</returns>
        private bool IsPreservedFormula(string propTag)
        {
            // An unknown property code, or a missing table, counts as not preserving its formula.
            // Callers therefore treat unmapped properties as freely overwritable.
            if (PimsTable == null || PimsTable.PropInfoList == null)
            {
                return false;
            }
            IValvariaCutCrudesPropertyInfo prop = PimsTable.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == propTag);
            if (prop == null)
            {
                return false;
            }
            return prop.IsFormulaPreserved;
        }

        /// <summary>
        /// Check whether property has formula.
        /// </summary>
        /// <param name="crudeName">crude name</param>
        /// <param name="cutName">cut name</param>
        /// <param name="propertyTag">property tag</param>
        /// <returns>true if has, otherwise false.</returns>
        private bool HasFormula(string crudeName, string cutName, string propertyTag)
        {
            // A property is considered to have a formula when its StringValue in the current mode
            // is non-empty. A property that cannot be found counts as having none.
            var pscProp = FindCrudeCutPropertyInCurrentMode(crudeName, cutName, propertyTag);
            if (pscProp == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(pscProp.StringValue);
        }

        /// <summary>
        /// Set new value to Perservers structure.
        /// </summary>
        /// <param name="crudeName">crudename</param>
        /// <param name="cutName">cutname</param>
        /// <param name="propertyTag">property tag</param>
        /// <param name="newVal">value to be set</param>
        public void SetNewPropertyValueToPims(string crudeName, string cutName, string propertyTag, double newVal)
        {
            // A crude, cut or property that is not found in the current mode is ignored without
            // notice, so the write is lost silently.
            var prop = FindCrudeCutPropertyInCurrentMode(crudeName, cutName, propertyTag);
            if (prop == null)
            {
                return;
            }
            prop.Value = newVal;
        }

        /// <summary>
        /// Find crude cut property
        /// </summary>
        /// <param name="crudeName">crude name</param>
        /// <param name="cutName">cut name</param>
        /// <param name="propertyTag">property tag</param>
        /// <returns>Property</returns>
        private Property FindCrudeCutPropertyInCurrentMode(string crudeName, string cutName, string propertyTag)
        {
            // The lookup goes crude by name, then cut by name, then property by converted tag. At
            // each step the first name match wins, and any missing link returns null.
            if (CurrentMode == null || CurrentMode.Crudes == null || CurrentMode.Crudes.Count() == 0)
            {
                return null;
            }
            var crude = CurrentMode.Crudes.FirstOrDefault(x=>x.Name == crudeName);
            if(crude == null || crude.Cuts == null)
            {
                return null;
            }

            var cut = crude.Cuts.FirstOrDefault(x=>x.Name == cutName);
            if(cut == null || cut.Properties == null)
            {
                return null;
            }
            // The incoming tag is in VALVARIA form and must be converted to the PIMS tag before it is
            // compared with cut property names.
            var pimsPropTag = PIMSHostWrapper.ReCut.Utilities.ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(propertyTag);
            return cut.Properties.FirstOrDefault(x=>x.Name == pimsPropTag);
        }

        /// <summary>
        /// Remove non current modes from PimsAssays.
        /// </summary>
        private void RemoveNonCurrentModes()
        {
            // The list is copied with ToList so that PimsAssays can be changed while it is walked.
            // Only modes whose Name differs from CurrentMode's are removed, so a mode sharing that
            // name is kept.
            PimsAssays.ToList().ForEach(mode =>
            {
                if (mode.Name != CurrentMode.Name)
                {
                    PimsAssays.Remove(mode);
                }
            });
        }
        #endregion

        /// <summary>
        /// Save case as the same name as PIMS case.
        /// </summary>
        /// <param name="option">IValvariaOptions</param>
        /// <remarks>Define public because run by TEPS.</remarks>
        public bool SaveCaseAs(IValvariaOptions option)
        {
            // False is returned only when the folder of the PIMS model path does not exist.
            // Otherwise the case is saved and true is returned.
            if (Directory.Exists(Path.GetDirectoryName(option.PimsModelPath)) == false)
            {
                return false;
            }
            string sFileName = option.GetPimsModelSaveCaseName();
            IValvariaDocument document = _container.Resolve<IValvariaDocument>();
            // The resolved document gets the save name before saving, so later work on the
            // document refers to that file name.
            document.FileName = sFileName;

            var caseManager = _container.Resolve<IValvariaCaseManager>();
            // A new file name goes through SaveCaseAs with that name. When the file already
            // exists, SaveCase is used on the case instead.
            if (File.Exists(sFileName) == false)
            {
                caseManager.SaveCaseAs(ValvariaCase, sFileName, "");                
            }
            else
            {
                caseManager.SaveCase(ValvariaCase);
            }
            return true;
        }

        /// <summary>
        /// Save recut mapping and proerpty cut map.
        /// Mapping file is initially generated in VALVARIAReCutModesViewModel or VALVARIAPimsReportViewmodel
        /// </summary>
        /// <param name="sFileName"></param>
        public void SaveRecutMapping(string sFileName)
        {
            // A missing target folder makes the call return silently. Otherwise a new mapping is
            // built from current state, replacing any earlier file content, instead of merging
            // into RecutService.RecutMapping.
            if(Directory.Exists(Path.GetDirectoryName(sFileName)) == false)
            {
                return;
            }
            // The three Add steps fill separate sections: assays, properties and property-cut
            // maps. A section whose source data is missing stays unset in the saved file.
            VALVARIARecutMapping mapping = new VALVARIARecutMapping();
            AddSetupToMapping(mapping);
            AddPropertyMapToMapping(mapping);
            AddPropertyCutMapToMapping(mapping);
            RecutService.SaveRecutMapping(sFileName, mapping);
        }

        /// <summary>
        /// Merges the PIMS dialog's assay and property tables into RecutService.RecutMapping in
        /// place and saves the result. Existing property-cut maps are kept. Entries are matched by
        /// Tag, so a known tag is updated and an unknown one is appended.
        /// </summary>
        public void SaveAssayAndPropertyMappingOnly(BindingDataTable assayMap, BindingDataTable propertyMap,  string sFileName)
        {
            if (Directory.Exists(Path.GetDirectoryName(sFileName)) == false)
            {           
                return;
            }
            var assays       = ReCut.Utilities.ReCutUtilities.GetAssaysFromAssayTableOnPIMSDialog(assayMap);
            var properties   = ReCut.Utilities.ReCutUtilities.GetPropertyFromPropertyTableOnPIMSDialog(propertyMap);

            if (RecutService.RecutMapping == null)
            {
                RecutService.RecutMapping = new VALVARIARecutMapping();
            }

            if (null != assays)
            {
                if (null == RecutService.RecutMapping.Assays)
                {
                    RecutService.RecutMapping.Assays = new VALVARIAMappingAssay<MappingAssay>();
                }

                foreach (var assay in assays)
                {
                    // FindIndex returns -1 when no entry has this tag. Stored entries with a null
                    // Tag never match, so an incoming null tag always appends a new entry.
                    int index = RecutService.RecutMapping.Assays.FindIndex(x => ((x.Tag != null) && (x.Tag.Equals(assay.Tag))));
                    MappingAssay newMappingAssay = null;

                    if (-1 != index)
                    {
                        newMappingAssay = RecutService.RecutMapping.Assays[index];
                    }
                    else
                    {
                        newMappingAssay = new MappingAssay();
                        newMappingAssay.Tag = assay.Tag;
                        RecutService.RecutMapping.Assays.Add(newMappingAssay);
                    }

                    newMappingAssay.AssayName = assay.AssayName;

                    // AssayNames array
                    if (newMappingAssay.AssayNames == null)
                    {
                        newMappingAssay.AssayNames = new List<string>();
                    }
                    if (assay.AssayNames != null)
                    {
                        newMappingAssay.AssayNames = assay.AssayNames.ToList();
                    }
                    newMappingAssay.AssaySource = assay.Source;
                        
                }
            }

            if (null != properties)
            {
                if (null == RecutService.RecutMapping.Properties)
                {
                    RecutService.RecutMapping.Properties = new VALVARIAMappingProperty<MappingProperty>();
                }

                foreach (var property in properties)
                {
                    // Stored properties with an empty tag never match, so an incoming property
                    // with an empty tag is always added as a new entry.
                    int index = RecutService.RecutMapping.Properties.FindIndex(x => (!string.IsNullOrEmpty(x.Tag) && (x.Tag.Equals(property.Tag))));
                    MappingProperty newMappingProperty = null;

                    if (-1 != index)
                    {
                        newMappingProperty = RecutService.RecutMapping.Properties[index];
                    }
                    else
                    {
                        newMappingProperty = new MappingProperty();
                        newMappingProperty.Tag = property.Tag;
                        RecutService.RecutMapping.Properties.Add(newMappingProperty);
                    }

                    newMappingProperty.Desc = property.Descrption;
                    newMappingProperty.SampleValueFromPIMS = property.SampleValueFromPIMS;
                    if (null == newMappingProperty.PropertyInformation)
                    {
                        newMappingProperty.PropertyInformation = new PropertyInfo();
                    }
                    newMappingProperty.PropertyInformation.PropertyName = property.PropertyName;
                    newMappingProperty.PropertyInformation.PropertyUnit = property.PropertyUnit;
                    newMappingProperty.PropertyInformation.ParameterValue = property.ParameterValue;
                    newMappingProperty.PropertyInformation.ParameterUnit = property.ParameterUnit;
                    if (null != property.PropertyInstance)
                    {
                        // For the Distillation group the method is always copied, even when empty.
                        // For other groups only a non-empty method overwrites, so an earlier saved
                        // method survives a blank one.
                        if (property.PropertyInstance.Property.GroupName.Equals("Distillation"))
                        {
                            newMappingProperty.PropertyInformation.Method = property.PropertyInstance.Method;
                        }
                        else if (!string.IsNullOrEmpty(property.PropertyInstance.Method))
                        {
                            // Save last dimension unless it is emtpy
                            newMappingProperty.PropertyInformation.Method = property.PropertyInstance.Method;
                        }
                    }
                    newMappingProperty.Digit = property.Digit;
                    newMappingProperty.Accuracy = property.Accuracy;
                    newMappingProperty.IsIncluded = property.IsIncluded;
                    newMappingProperty.Formula = property.Formula;
                    newMappingProperty.PreserveFormula = property.PreserveFormula;
                }
            }

            RecutService.SaveRecutMapping(sFileName, RecutService.RecutMapping);
        }

        /// <summary>
        /// Add set up to RecutMapping
        /// </summary>
        /// <param name="mapping">VALVARIARecutMapping</param>
        private void AddSetupToMapping(VALVARIARecutMapping mapping)
        {
            // One MappingAssay is built per setup row. The engine's flag and integer codes are
            // converted to UI values by VALVARIARecutUIEngineService.Setup before saving.
            if (CutCrudeObject != null && CutCrudeObject.SetupList != null)
            {
                mapping.Assays = new VALVARIAMappingAssay<MappingAssay>();
                foreach (IValvariaCutCrudesSetUp setup in CutCrudeObject.SetupList)
                {
                    var tag = setup.PIMSCrudeCode;
                    var assayName = setup.PIMSCrudeName;
                    var names = setup.AssayName;
                    bool b = setup.IsUsedInPIMSTable;
                    int i = setup.Action;
                    int j = setup.AssayStatus;

                    MappingAssay assay = new MappingAssay()
                    {
                        Tag = tag,
                        AssayName = assayName,
                        AssayNames = names,
                        CurrentlyUsedInPims = VALVARIARecutUIEngineService.Setup.GetUICurrentlyUsedInPimsFromEngine(b),
                        Action = VALVARIARecutUIEngineService.Setup.GetUIActionFromEngine(i),
                        AssayStatus = VALVARIARecutUIEngineService.Setup.GetUIAssayStatusFromEngine(j)
                    };
                    mapping.Assays.Add(assay);
                }
            }
        }

        /// <summary>
        /// Add property map to RecutMapping
        /// </summary>
        /// <param name="mapping">VALVARIARecutMapping</param>
        private void AddPropertyMapToMapping(VALVARIARecutMapping mapping)
        {
            if (PimsTable != null && PimsTable.PropInfoList != null)
            {
                // Formula is converted from the engine's used-in-PIMS flag, while PreserveFormula
                // is copied as is. When GetPropertyInstanceInformation returns null, the property
                // information keeps its defaults.
                mapping.Properties = new VALVARIAMappingProperty<MappingProperty>();
                foreach (IValvariaCutCrudesPropertyInfo propInfo in PimsTable.PropInfoList)
                {
                    var tag = propInfo.PIMSPropertyCode;
                    var desc = propInfo.PIMSPropertyDesc;

                    bool b = propInfo.IsFormulaUsedInPIMS;
                    bool bb = propInfo.IsFormulaPreserved;
                    var propertyInstance = propInfo.AssayManagerPropInstance;
                    MappingProperty map = new MappingProperty()
                    {
                        Tag = tag,
                        Desc = desc,
                        PropertyInformation = new PropertyInfo(),
                        Formula = VALVARIARecutUIEngineService.PropertyMap.GetUIExcelFormulaUsedInPimsFromEngine(b),
                        PreserveFormula = bb
                    };
                    var info = PIMSHostWrapper.ReCut.Utilities.ReCutUtilities.GetPropertyInstanceInformation(propertyInstance);
                    if (info != null)
                    {
                        map.PropertyInformation.PropertyName = info.PropertyName;
                        map.PropertyInformation.PropertyUnit = info.PropertyUnit;
                        map.PropertyInformation.ParameterValue = info.ParameterValue;
                        map.PropertyInformation.ParameterUnit = info.ParameterUnit;
                        map.PropertyInformation.Method = info.Method;
                    }
                    mapping.Properties.Add(map);
                }
            }
        }

        /// <summary>
        /// Add property cut map in show on modes page and modify on setup page to RecutMapping
        /// </summary>
        /// <param name="mapping"></param>
        private void AddPropertyCutMapToMapping(VALVARIARecutMapping mapping)
        {
            if (CutCrudeObject != null && CutCrudeObject.PropertyCutTableInfoDic != null)
            {
                // One map is written per cut tag, holding a check value for each mapped property
                // tag. A repeated property tag is skipped by the ContainsKey test. A value stays
                // false unless PropertyCutTableInfoDic has an entry for that cut and that
                // property; for example, cut "A" without an entry for property "B" saves B as
                // false.
                mapping.PropertyCutMaps = new VALVARIAMappingPropertyCutMap<MappingPropertyCutMap>();
                foreach (string cutTag in CutTags)
                {                   
                    MappingPropertyCutMap map = new MappingPropertyCutMap();
                    map.Name = cutTag;
                    map.Values = new Dictionary<string, bool>();
                    foreach (var name in MappedPropertyTags)
                    {
                        if (!map.Values.ContainsKey(name))
                        {
                            bool v = false;
                            if (CutCrudeObject.PropertyCutTableInfoDic.ContainsKey(cutTag) &&
                                CutCrudeObject.PropertyCutTableInfoDic[cutTag].ContainsKey(name))
                            {
                                v = CutCrudeObject.PropertyCutTableInfoDic[cutTag][name].IsChecked;
                            }
                            map.Values.Add(name, v); 
                        }
                    }
                    mapping.PropertyCutMaps.Add(map);
                }
            }
        }

        /// <summary>
        /// Find added or suppressed cut properties.
        /// </summary>
        /// <remarks>
        /// DicPropertyCutMapSelectedFromASSAY2 is assay manager 7.3 screen structure.
        /// _dicPropertyCutMapInValvariaTemplate reprsents nested structure.
        /// A cut property selected in DicPropertyCutMapSelectedFromASSAY2 but unchecked in _dicPropertyCutMapInValvariaTemplate is suppressed.
        /// A cut property checked in _dicPropertyCutMapInValvariaTemplate but not selected in DicPropertyCutMapSelectedFromASSAY2 is added.
        /// Another scenario - in the new selected setup list, no SPGA, but properties has SPGA checked.
        /// In this case, _dicPropertyCutMapInValvariaTemplate has SPGA and it has true for SPGA's cut item,
        /// DicPropertyCutMapSelectedFromASSAY2 has no SPGA, therefore need to use the following if.
        /// if (_dicPropertyCutMapInValvariaTemplate.ContainsKey(RecutService.SPGA))
        /// {
        ///   if (!_dicPropertyCutMapInValvariaTemplate[RecutService.SPGA][cutItem]) AddCutPropertyToSuppressedDictionary(cutItem, propTag);}
        /// }
        /// else{ AddCutPropertyToSuppressedDictionary(cutItem, propTag); }
        /// </remarks>
        private void FindAddOrSuppressCutPropertiesMap()
        {
            // Suppressed pass: for each property, every cut selected for it that the template has
            // as unchecked is recorded as suppressed. The exception is when the template's SPGA
            // entry has that cut checked. Cuts that the template does not list for the property
            // are not recorded.
            foreach (string propTag in DicPropertyCutMapSelectedFromASSAY2.Keys)
            {
                if (_dicPropertyCutMapInValvariaTemplate.ContainsKey(propTag))
                {
                    foreach (string cutItem in DicPropertyCutMapSelectedFromASSAY2[propTag])
                    {
                        if (_dicPropertyCutMapInValvariaTemplate[propTag].ContainsKey(cutItem))
                        {
                            if (!_dicPropertyCutMapInValvariaTemplate[propTag][cutItem])
                            {
                                if (_dicPropertyCutMapInValvariaTemplate.ContainsKey(RecutService.SPGA))
                                {
                                    if (!_dicPropertyCutMapInValvariaTemplate[RecutService.SPGA][cutItem])
                                    {
                                        AddCutPropertyToSuppressedDictionary(cutItem, propTag);}
                                }
                                else
                                {
                                    AddCutPropertyToSuppressedDictionary(cutItem, propTag);
                                }
                            }
                        }
                    }
                }
            }
            
            // Should get SPG and SPGA out of the loop.
            Dictionary<string, string> dicTable = new Dictionary<string, string>();
            // The SPG and SPGA tags come from the preview child through "GetSPG_SPGA". If there is
            // no child or the result is not a string dictionary, the table stays empty and no tag
            // is excluded below.
            IValvariaViewModel previewVm = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (previewVm != null)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                previewVm.RunCommand("GetSPG_SPGA", result);
                if (result != null && result.Result != null && result.Result is Dictionary<string, string>)
                {
                    dicTable = result.Result as Dictionary<string, string>;
                }
            }

            // Added pass: template properties whose tag appears among the SPG/SPGA values are
            // skipped. Neither map is cleared here, so calling the method twice records entries
            // twice.
            foreach (string propTag in _dicPropertyCutMapInValvariaTemplate.Keys)
            {
                if (!dicTable.Values.Contains(propTag))
                {
                    // A property absent from the selection has every cut checked in the template
                    // recorded as added, keyed by cut name.
                    if (!DicPropertyCutMapSelectedFromASSAY2.ContainsKey(propTag))
                    {
                        foreach (KeyValuePair<string, bool> keyPair in _dicPropertyCutMapInValvariaTemplate[propTag])
                        {
                            if (keyPair.Value)
                            {
                                if (!_addedCutPropertiesMap.ContainsKey(keyPair.Key))
                                {
                                    _addedCutPropertiesMap.Add(keyPair.Key, new List<string>());
                                }
                                _addedCutPropertiesMap[keyPair.Key].Add(propTag);
                            }
                        }
                    }
                    else
                    {
                        // The list holds the cut names selected for this property. For example,
                        // template P = {C1: true, C2: false} with selection P = [C2] adds P under
                        // C1 only.
                        List<string> propTagsInAssay = DicPropertyCutMapSelectedFromASSAY2[propTag];

                        foreach (KeyValuePair<string, bool> keyPair in _dicPropertyCutMapInValvariaTemplate[propTag])
                        {
                            if (keyPair.Value)
                            {
                                if (!propTagsInAssay.Contains(keyPair.Key))
                                {
                                    if (!_addedCutPropertiesMap.ContainsKey(keyPair.Key))
                                    {
                                        _addedCutPropertiesMap.Add(keyPair.Key, new List<string>());
                                    }
                                    _addedCutPropertiesMap[keyPair.Key].Add(propTag);
                                }
                            }
                        }
                    } 
                }
            }
        }

        /// <summary>
        /// The suppressed map is keyed by cut name with a list of property tags. The same property
        /// can be added to a cut's list more than once.
        /// </summary>
        private void AddCutPropertyToSuppressedDictionary(string cut, string property)
        {
            if (!_suppressedCutPropertiesMap.ContainsKey(cut))
            {
                _suppressedCutPropertiesMap.Add(cut, new List<string>());
            }
            _suppressedCutPropertiesMap[cut].Add(property);

        }  

        /// <summary>
        /// The selected map is filled lazily by SetPropertyCutMapSelectedFromPIMS whenever it is
        /// empty. If filling leaves it empty, the fill runs again on every read.
        /// </summary>
        private Dictionary<string, List<string>> DicPropertyCutMapSelectedFromASSAY2
        {
            get
            {
                if (_dicPropertyCutMapSelectedFromASSAY2.Count == 0)
                {
                    SetPropertyCutMapSelectedFromPIMS();
                }
                return _dicPropertyCutMapSelectedFromASSAY2;
            }
            set { _dicPropertyCutMapSelectedFromASSAY2 = value; }
        }

        public List<VALVARIAMessageMessage> MessageOnAssayX
        {
            get { return _messageOnAssayX; }
            set { _messageOnAssayX = value; }
        }

        /// <summary>
        /// Messages collected from the assay step are appended after any already in the structure,
        /// in their stored order.
        /// </summary>
        private void AddMessageFromAssayX(VALVARIAMessageXmlStructure structure)
        {
            if (MessageOnAssayX.Count != 0)
            {
                foreach (VALVARIAMessageMessage m in MessageOnAssayX)
                {
                    structure.MessageList.Add(m);
                }
            }
        }

        /// <summary>
        /// Add message when call run
        /// </summary>
        /// <param name="structure"></param>
        private void AddMessageOnRemovingOrAddingCrudes(VALVARIAMessageXmlStructure structure)
        {
            // One informational message is added per deactivated crude tag, then one per added
            // crude tag. Each uses the localized text with the tag inserted and MsgRef 0.
            foreach (string tag in ActionDeactiveCrudeTags)
            {
                VALVARIAMessageMessage message = new VALVARIAMessageMessage();
                message.MessageText = string.Format(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.TextMessage_CrudeSuppressed, tag);
                message.MsgRef = 0;
                message.Severity = VALVARIAMessageSeverityEnum.Informational;
                structure.MessageList.Add(message);
            }

            foreach (string tag in ActionAddCrudeTags)
            {
                VALVARIAMessageMessage message = new VALVARIAMessageMessage();
                message.MessageText = string.Format(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.TextMessage_NewCrudeAdded, tag);
                message.MsgRef = 0;
                message.Severity = VALVARIAMessageSeverityEnum.Informational;
                structure.MessageList.Add(message);
            }
        }

        /// <summary>
        /// Add message when call run
        /// </summary>
        /// <param name="structure"></param>
        private void AddMessageOnRemovingOrAddingCutProperties(VALVARIAMessageXmlStructure structure)
        {
            // Removal messages are added before addition messages, which sets their order in the
            // message list.
            AddMsgOnRemovingCutProps(structure);
            AddMsgOnAddingCutProps(structure);
        }

        #endregion
    }
}
