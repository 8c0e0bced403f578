/*
 * Builds the PIMS property lists on the crudes and cuts of the current mode from Valvaria assays
 * for a recut. Crude tags and assay names are matched through CutCrudeObject.SetupList, in both
 * directions. AddAllWholeCrudeProperties is the main path. For each assay in
 * ActionUpdateAndAddValvariaAssays, it runs AddWholdCrudeProperties, which writes the header bulk
 * properties, the other bulk properties and the light-component properties on the matching crude.
 * It then copies mapped properties found on any crude onto every crude that has a matching assay.
 * Each writer reads values from the assay when the assay is in ActionUpdateAndAddValvariaAssays,
 * and otherwise reads back the value the crude already holds. SetCrdProperties does the actual
 * writing and creates a missing property only when CanCreateBulkProperty allows it.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using PSCAssayContract;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutViewModel :
        VALVARIABasicViewModel,
        IItemFilter,
        IValvariaRecutSaveFormat,
        IValvariaRecutGeneratePreviewResults,
        IValvariaPlotData,
        IValvariaPlotsForRecut,
        IValvariaPlotForTargetAssays,
        IValvariaSaveRecutMappingData
    {
        /// <summary>
        /// Follows crude tag to setup entry, then to the setup's PIMS crude name, then to the
        /// case's assay. Returns null if any link in that chain is missing; with duplicate crude
        /// codes the first setup entry wins.
        /// </summary>
        private IValvariaAssay FindValvariaAssayByCrudeTag(string crudeTag)
        {
            if (CutCrudeObject == null || CutCrudeObject.SetupList == null) return null;
            var setUp = CutCrudeObject.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == crudeTag);
            if (setUp == null) return null;
            if (ValvariaCase == null) return null;
            return ValvariaCase.FindAssay(setUp.PIMSCrudeName);
        }


        private string FindCutDescriptionByTag(string cutTag)
        {
            // A missing object, list or matching cut gives an empty string, not null, so callers
            // can use the result as text directly.
            if (CutCrudeObject == null || CutCrudeObject.CutInfoList == null) return string.Empty;
            var cutInfo = CutCrudeObject.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutTag);
            if (cutInfo == null) return string.Empty;
            return cutInfo.PIMSCutDescription;
        }

        private string FindPropertyDescriptionByTag(string propTag)
        {
            // Unlike the other lookups, this resolves the document from the Unity container on
            // every call and reads the current case's PIMSTables rather than the PimsTable member.
            IValvariaPIMSTables propInfos = null;
            propInfos = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            
            if (propInfos != null && propInfos.PropInfoList != null)
            {
                var propInfo = propInfos.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == propTag);
                if (propInfo != null)
                {
                    return propInfo.PIMSPropertyDesc;
                }
            }

            // Returns null, not an empty string, when the tag is unknown.
            return null;
        }

        /// <summary>
        /// The dictionary key of each entry is a Valvaria property tag. Only entries flagged
        /// IsChecked become properties on the cut. Each one gets the PIMS-converted tag as its name
        /// and the PIMS empty marker as a placeholder value.
        /// </summary>
        private void AddPropertiesToCut(
            KeyValuePair<string, Dictionary<string, IValvariaPropertyCutTableInfo>> cutPropIsChecked, Cut cut)
        {
            foreach (var propAvailable in cutPropIsChecked.Value)
            {
                string afamtag = propAvailable.Key;
                if (propAvailable.Value.IsChecked)
                {
                    string propTag = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(afamtag);
                    var property = new PSCAssayContract.Property
                                       {
                                           Name = propTag,
                                           Description = FindPropertyDescriptionByTag(afamtag),
                                           Value = VALVARIAPreDefineValue.PimsEmptyValue
                                       };
                    VALVARIAPimsHostWrapperUtility.AddPropertyToCut(cut, property);
                }
            }
        }
        /// <summary>
        /// Adds the final-cut-point property only when a cut of the same name in some crude of the
        /// current mode already carries IFVT or StarIFVT. The name it uses is the one that was
        /// found.
        /// </summary>
        private void AddIFVTToCut(Cut cut)
        {
            if (CurrentMode == null || cut == null) return;
            if (cut.Properties == null) return;

            bool ifvtExists = PropertyNameExists(cut.Name, IFVT);
            bool starIfvtExist = PropertyNameExists(cut.Name, StarIFVT);
            if (!ifvtExists && !starIfvtExist) return;
            string propertyName = GetFVTName(ifvtExists, starIfvtExist);

            var ifvt = new PSCAssayContract.Property
                           {
                               Name = propertyName,
                               Description = "Final(TBP) Cut, degF",
                               StringValue = string.Empty,
                               Value = VALVARIAPreDefineValue.PimsEmptyValue
                           };
            // Properties is rebuilt as a list, added to and assigned back, because the code treats
            // it as an enumerable rather than as a list it can append to.
            var properties = cut.Properties.ToList();
            properties.Add(ifvt);
            cut.Properties = properties;
        }
        /// <summary>
        /// Searches every crude in the current mode, not just one, and returns true at the first
        /// cut with this name that has the property.
        /// </summary>
        private bool PropertyNameExists(string cutTag, string propertyTag)
        {
            if (CurrentMode == null) return false;
            if (CurrentMode.Crudes == null) return false;
            foreach (Crude crude in CurrentMode.Crudes)
            {
                if (crude.Cuts == null) continue;
                var cut = crude.Cuts.FirstOrDefault(x => x.Name == cutTag);
                if (cut != null)
                {
                    var property = cut.Properties.FirstOrDefault(x => x.Name == propertyTag);
                    if (property != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// IFVT takes precedence when both names exist. The empty result for neither is never
        /// reached from AddIFVTToCut, which returns earlier.
        /// </summary>
        private string GetFVTName(bool ifvtExists, bool starIfvtExist)
        {
            string propertyName = string.Empty;

            if (ifvtExists)
            {
                propertyName = IFVT;
            }
            else if (starIfvtExist)
            {
                propertyName = StarIFVT;
            }

            return propertyName;
        }

        private void AddAllWholeCrudeProperties()
        {
            // The assays are copied into a separate list, which is enumerated here and searched
            // again in the later crude loop.
            var assays = new List<IValvariaAssay>();
            ActionUpdateAndAddValvariaAssays.ToList().ForEach(assay => assays.Add(assay));

            foreach (var assay in assays)
            {
                AddWholdCrudeProperties(assay);
            }
            var mappedPropTags = PimsTable.GetMappedPropTags();

            // Collects one property per name across all crudes. The first crude that has a name
            // supplies the template, including its description.
            var properties = new List<Property>();
            foreach (var crude in CurrentMode.Crudes)
            {
                foreach (var prop in crude.Properties)
                {
                    if (properties.FirstOrDefault(p => string.Equals(p.Name, prop.Name)) == null)
                    {
                        // The three characters after the first are taken as the PIMS property tag;
                        // for example "*SULCRD" gives "SUL". Only properties whose tag is in the
                        // mapped set are kept.
                        var pimsPropertyTag = prop.Name.Substring(1, 3);
                        if (mappedPropTags.Contains(pimsPropertyTag)) 
                            properties.Add(prop);
                    }
                }
            }

            // Crudes with no matching assay in the list are skipped, so they get none of the
            // collected properties.
            foreach (var crude in CurrentMode.Crudes)
            {
                IValvariaAssay assay =
                    assays.FirstOrDefault(a => string.Equals(this.GetAssayPimsCode(a), crude.Name));
                if (assay != null)
                {
                    foreach (var prop in properties)
                    {
                        var existProp =
                            crude.Properties.FirstOrDefault(p => string.Equals(p.Name, prop.Name));
                        // Only names the crude lacks are added; existing properties keep their
                        // values.
                        if (existProp == null)
                        {
                            var newProp = new Property();
                            newProp.Name = prop.Name;
                            newProp.Description = prop.Description;
                            var propCode = VALVARIAReCutBulkPropertyName.GetPropertyPimsCode(newProp.Name);
                            
                            if (double.IsNaN(newProp.Value))
                                newProp.Value = VALVARIAPreDefineValue.PimsEmptyValue;
                            // A property whose name yields no PIMS code is never added to the
                            // crude.
                            if (!string.IsNullOrEmpty(propCode))
                            {
                                if (PimsTable != null && PimsTable.PropInfoList != null)
                                {
                                    var propInfo =
                                        PimsTable.PropInfoList.FirstOrDefault(propInfoX => propInfoX.PIMSPropertyCode ==
                                                                                           propCode);

                                    if (propInfo != null && propInfo.AssayManagerPropInstance != null)
                                    {
                                        var instance = propInfo.AssayManagerPropInstance;

                                        // Only inlined assays supply a bulk value. Others keep the
                                        // empty marker but still take the PIMS description from
                                        // the table.
                                        if (assay.Description.Status == ValvariaAssayStatus.Inlined)
                                        {
                                            var value = assay.BulkProperty(instance);
                                            newProp.Value = VALVARIAUtility.GetPropertyValue(value, instance);
                                        }
                                        newProp.Description = propInfo.PIMSPropertyDesc;
                                    }
                                }
                                VALVARIAPimsHostWrapperUtility.AddPropertyToCrude(crude, newProp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the assay's PIMS code names a crude in the current mode. The header
        /// properties are written first, then the remaining bulk properties, then the
        /// light-component weight and volume properties.
        /// </summary>
        private void AddWholdCrudeProperties(IValvariaAssay assay)
        {
            if (CurrentMode == null) return;
            if (assay == null) return;
            if(CurrentMode.Crudes == null) return;
            var pimsCode = GetAssayPimsCode(assay);
            Crude crude = CurrentMode.Crudes.FirstOrDefault(x => x.Name == pimsCode);
            if (crude == null) return;

            this.AddNameCrdProperty(assay, crude);
            AddAidCrdProperty(assay, crude);
            AddApiCrdProperty(assay, crude);
            AddSpgCrdProperty(assay, crude);
            AddSulCrdProperty(assay, crude);
            AddTanCrdProperty(assay, crude);
            UpdateOtherBulkProperties(assay, crude);
            UpdateComponentCrdProperties(assay, crude);
        }
        /// <summary>
        /// This is the reverse of the lookup in FindValvariaAssayByCrudeTag: assay name to PIMS crude
        /// code. It returns an empty string when no setup entry matches.
        /// </summary>
        private string GetAssayPimsCode(IValvariaAssay assay)
        {
            string pimsCode = string.Empty;
            if (CutCrudeObject != null && CutCrudeObject.SetupList != null)
            {
                // Compares the assay's Name with PIMSCrudeName; with duplicates, the first setup
                // entry wins.
                var setUp = CutCrudeObject.SetupList.FirstOrDefault(x => x.PIMSCrudeName == assay.Name);
                if (setUp != null) pimsCode = setUp.PIMSCrudeCode;
            }
            return pimsCode;
        }

        private void AddNameCrdProperty( IValvariaAssay assay, Crude crude)
        {
            string bulkPropName = "*NAMCRD";
            string bulkPropDesc = "Crude Name";
            bool fromActionUpdateAndAdd = ActionUpdateAndAddValvariaAssays.Contains(assay);
            string stringValue =
                fromActionUpdateAndAdd ? assay.Description.Description : GetPropStringValueForNotUpdateAddAssay( crude, bulkPropName);
            // The string written is the assay description's name. NaN as the number leaves any
            // existing Value untouched.
            SetCrdProperties( crude, bulkPropName, bulkPropDesc, assay.Description.Name, double.NaN);
        }
        private void AddAidCrdProperty( IValvariaAssay assay, Crude crude)
        {
            string bulkPropName = "*AIDCRD";
            string bulkPropDesc = "Assay I.D.";
            bool fromActionUpdateAndAdd = ActionUpdateAndAddValvariaAssays.Contains(assay);
            string stringValue  = string.Empty;
            
            if (fromActionUpdateAndAdd)
            {
                stringValue = assay.Description.Description;
            }
            else 
            {
                stringValue = GetPropStringValueForNotUpdateAddAssay(crude, bulkPropName);
                
            }

            // The ID travels as the string value; the numeric slot gets the PIMS empty marker.
            SetCrdProperties( crude, bulkPropName, bulkPropDesc, stringValue, VALVARIAPreDefineValue.PimsEmptyValue);
        }
        private void AddApiCrdProperty( IValvariaAssay assay, Crude crude)
        {
            bool fromActionUpdateAndAdd = ActionUpdateAndAddValvariaAssays.Contains(assay);
            
            double value = double.NaN;
            if (fromActionUpdateAndAdd)
            {
                // Reads the whole-crude density in API units, with no component. In the other
                // branch the crude's own first available *APICRD value is read and written back,
                // so only the description is refreshed; for example, a stored 32.5 stays 32.5.
                value = GetWholeCrudeProperty(assay, "StdLiquidDensity", null, "API");
            }
            else
            {
                var bulkPropName = "*APICRD";
                value = 
                    GetPropValueForNotUpdateAddAssay(crude, bulkPropName);
            }
            
            // A NaN result skips the write entirely, so no *APICRD property is created and no
            // description is set.
            if (double.IsNaN(value)) return;
            
            var bulkPropName1 = "*APICRD";
            string bulkPropDesc = "API Gravity";
            SetCrdProperties(crude, bulkPropName1, bulkPropDesc, String.Empty, value);
        }
        private void AddSpgCrdProperty(IValvariaAssay assay, Crude crude)
        {
            bool fromActionUpdateAndAdd  = ActionUpdateAndAddValvariaAssays.Contains(assay);
            
            double value = double.NaN;
            if(fromActionUpdateAndAdd)
            {
                // Same pattern as the API property, but the density is requested in 60/60
                // specific-gravity units.
                value = GetWholeCrudeProperty(assay, "StdLiquidDensity", null, "SG_60/60");
            }
            else
            {
                var bulkPropName = "*SPGCRD";
                value = 
                    GetPropValueForNotUpdateAddAssay(crude, bulkPropName);
            }
            
            if (double.IsNaN(value)) return;
            var bulkPropName1 = "*SPGCRD";
            string bulkPropDesc = "Specific Gravity";
            SetCrdProperties(crude, bulkPropName1, bulkPropDesc, String.Empty, value);
        }
        private void AddSulCrdProperty(IValvariaAssay assay, Crude crude)
        {
            bool fromActionUpdateAndAdd  = ActionUpdateAndAddValvariaAssays.Contains(assay);
            
            double value = double.NaN;
            if(fromActionUpdateAndAdd)
            {
                // The sulfur weight fraction is requested in percent. A NaN result leaves the
                // crude without a written *SULCRD.
                value = GetWholeCrudeProperty(assay, "SulfurByWt", null, "%");
            }
            else
            {
                var bulkPropName = "*SULCRD";
                value = GetPropValueForNotUpdateAddAssay(crude, bulkPropName);
            }
            
            if (double.IsNaN(value)) return;
            var bulkPropName1 = "*SULCRD";
            string bulkPropDesc = "Sulfur wt%";
            SetCrdProperties(crude, bulkPropName1, bulkPropDesc, String.Empty, value);
        }
        private void AddTanCrdProperty(IValvariaAssay assay, Crude crude)
        {
            bool fromActionUpdateAndAdd  = ActionUpdateAndAddValvariaAssays.Contains(assay);
            
            double value = double.NaN;
            if (fromActionUpdateAndAdd)
            {
                // The total acid number is requested in mg KOH/g; a NaN result skips the write.
                value = GetWholeCrudeProperty(assay, "TotalAcidNumber", null, "mg KOH/g");
            }
            else
            {
                var bulkPropName = "*TANCRD";
                value = 
                    GetPropValueForNotUpdateAddAssay(crude, bulkPropName);
            }
            if (double.IsNaN(value)) return;
            var bulkPropName1 = "*TANCRD";
            string bulkPropDesc = "TAN (Total Acid Number)";
            SetCrdProperties(crude, bulkPropName1, bulkPropDesc, String.Empty, value);
        }

        /// <summary>
        /// Covers every crude property that is not a known bulk name, including ones added earlier
        /// by AddAllWholeCrudeProperties.
        /// </summary>
        private void UpdateOtherBulkProperties(IValvariaAssay assay, Crude crude)
        {
            if(PimsTable == null) return;
            var properties = crude.Properties.Where(x => !VALVARIAReCutBulkPropertyName.ContainsBulkPropertyName(x.Name));
            if (properties.Count() != 0)
            {
                properties.ToList().ForEach(p =>
               {
                   var propCode = VALVARIAReCutBulkPropertyName.GetPropertyPimsCode(p.Name);
                   // NaN is turned into the empty marker before the code check, so properties
                   // without a PIMS code are still normalised.
                   if (double.IsNaN(p.Value)) p.Value = VALVARIAPreDefineValue.PimsEmptyValue;
                   if (string.IsNullOrEmpty(propCode)) return;
                   if (PimsTable != null && PimsTable.PropInfoList != null)
                   {
                       var propInfo =
                           PimsTable.PropInfoList.FirstOrDefault(propInfoX => propInfoX.PIMSPropertyCode ==
                                                                              propCode);

                       if (propInfo != null && propInfo.AssayManagerPropInstance != null)
                       {
                           var instance = propInfo.AssayManagerPropInstance;

                           // As in AddAllWholeCrudeProperties, only inlined assays overwrite the
                           // value; the description is refreshed either way.
                           if (assay.Description.Status == ValvariaAssayStatus.Inlined)
                           {
                               var value = assay.BulkProperty(instance);
                               p.Value = VALVARIAUtility.GetPropertyValue(value, instance);
                           }
                           p.Description = propInfo.PIMSPropertyDesc;
                       }
                   }
               });
            }
        }

        /// <summary>
        /// Weight properties are written before volume properties, giving fourteen calls for the
        /// seven components.
        /// </summary>
        private void UpdateComponentCrdProperties( IValvariaAssay assay, Crude crude)
        {
            this.UpdateComponentWtCrdProperties(assay, crude);
            this.UpdateComponentVolCrdProperties(assay, crude);
        }

        private void UpdateComponentWtCrdProperties( IValvariaAssay assay, Crude crude)
        {
            this.UpdateComponentCrdProperty(assay, crude, "ETHANE", true);
            this.UpdateComponentCrdProperty(assay, crude, "PROPANE", true);
            this.UpdateComponentCrdProperty(assay, crude, "ISOBUTANE", true);
            this.UpdateComponentCrdProperty(assay, crude, "N-BUTANE", true);
            this.UpdateComponentCrdProperty(assay, crude, "ISOPENTANE", true);
            this.UpdateComponentCrdProperty(assay, crude, "N-PENTANE", true);
            this.UpdateComponentCrdProperty(assay, crude, "CYCLOPENTANE", true);
        }

        private void UpdateComponentVolCrdProperties( IValvariaAssay assay, Crude crude)
        {
            this.UpdateComponentCrdProperty( assay, crude, "ETHANE", false);
            this.UpdateComponentCrdProperty( assay, crude, "PROPANE", false);
            this.UpdateComponentCrdProperty( assay, crude, "ISOBUTANE", false);
            this.UpdateComponentCrdProperty( assay, crude, "N-BUTANE", false);
            this.UpdateComponentCrdProperty( assay, crude, "ISOPENTANE", false);
            this.UpdateComponentCrdProperty( assay, crude, "N-PENTANE", false);
            this.UpdateComponentCrdProperty( assay, crude, "CYCLOPENTANE", false);
        }


        /// <summary>
        /// The property name and description both depend on the component and on whether the basis
        /// is weight or volume. For an update/add assay, the value is the mass or volume
        /// composition of that component in percent. Otherwise the crude's existing first available
        /// value is reused, and a NaN from either source means nothing is written.
        /// </summary>
        private void UpdateComponentCrdProperty( IValvariaAssay assay, Crude crude, string componentName, bool isByWt)
        {
            double value = double.NaN;

            var bulkPropName = VALVARIAReCutBulkPropertyName.GetBulkPropertyName(componentName, isByWt);
            var bulkPropDesc = VALVARIAReCutBulkPropertyDescription.GetBulkPropertyDescription(componentName, isByWt);



            if(ActionUpdateAndAddValvariaAssays.Contains(assay))
            {
                var pureComponentName = isByWt ? "MassComposition" : "VolumeComposition";
                value = this.GetWholeCrudeProperty(assay, pureComponentName, componentName, "%");
            }
            else
            {
                value = VALVARIAPimsHostWrapperUtility.GetFirstAvailableValue(VALVARIAPimsHostWrapperUtility.GetCrudeProperties(crude, bulkPropName));
            }
            

             if (double.IsNaN(value)) return;


            this.SetCrdProperties(crude, bulkPropName, bulkPropDesc, String.Empty, value);
        }


        /// <summary>
        /// Takes the first available string among the crude's properties with this name, so earlier
        /// duplicates win.
        /// </summary>
        private string GetPropStringValueForNotUpdateAddAssay( Crude crude, string bulkPropName)
        {
            var value = string.Empty;
            
            value = VALVARIAPimsHostWrapperUtility.GetFirstAvailableStringValue(
                VALVARIAPimsHostWrapperUtility.GetCrudeProperties(crude, bulkPropName));
            
            return value;
        }

        /// <summary>
        /// The numeric twin of the string lookup. The result can be NaN, which callers treat as "do
        /// not write".
        /// </summary>
        private static double GetPropValueForNotUpdateAddAssay( Crude crude, string bulkPropName)
        {
            double value = double.NaN;
            
            value =
                VALVARIAPimsHostWrapperUtility.GetFirstAvailableValue(
                    VALVARIAPimsHostWrapperUtility.GetCrudeProperties(crude, bulkPropName));
            return value;
        }

        /// <summary>
        /// When the name is missing on the crude, it is created only if CanCreateBulkProperty
        /// agrees, and the list is then re-read so the new property is included. If creation is
        /// refused, the match list stays empty and nothing is written.
        /// </summary>
        private void SetCrdProperties( Crude crude, string bulkPropName, string bulkPropDesc, string stringValue, double value)
        {
            var properties = VALVARIAPimsHostWrapperUtility.GetCrudeProperties(crude, bulkPropName);
            if (properties == null || properties.Count() == 0)
            {
                if (CanCreateBulkProperty(bulkPropName))
                {
                    var newProp = new Property { Name = bulkPropName };
                    VALVARIAPimsHostWrapperUtility.AddPropertyToCrude(crude, newProp);
                    properties = VALVARIAPimsHostWrapperUtility.GetCrudeProperties(crude, bulkPropName);
                }

            }
            // Every property with this name is updated, not only the first. The description is
            // always overwritten, but an empty string or a NaN value leaves that field as it was.
            properties.ToList().ForEach(p =>
           {
               p.Description = bulkPropDesc;
               if (!string.IsNullOrEmpty(stringValue))
               {
                   p.StringValue = stringValue;
               }
               if (!double.IsNaN(value))
               {
                   p.Value = value;
               }
           });
        }

        /// <summary>
        /// Header bulk names can always be created. Light-component names can be created only if
        /// some crude already has one with that name; for example, an ethane weight property is
        /// never introduced when no crude carries it. Any other name is only updated, never
        /// created.
        /// </summary>
        private bool CanCreateBulkProperty(string bulkPropertyName)
        {
            if (VALVARIAReCutBulkPropertyName.IsHeaderBulkPropertyName(bulkPropertyName))
            {
                return true;
            }
            if (VALVARIAReCutBulkPropertyName.IsPureCompBulkPropertyName(bulkPropertyName) &&
                 ExistInOtherCrudes(bulkPropertyName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks every crude in the current mode, the one being written included, and skips crudes
        /// whose property list is null.
        /// </summary>
        private bool ExistInOtherCrudes(string bulkPropertyName)
        {
            if (CurrentMode == null) return false;
            if (CurrentMode.Crudes == null) return false;
            foreach (Crude crude in CurrentMode.Crudes)
            {
                if (crude.Properties == null) continue;
                var prop = crude.Properties.FirstOrDefault(x => x.Name == bulkPropertyName);
                if (prop != null)
                {
                    return true;
                }
            }
            return false;
        }


    }
}
