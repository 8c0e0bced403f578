/*
 * Builds a PSC Assays object from one named assay branch of the currently open case, for a
 * planning model to consume. GetPscAssays checks that the branch and each cut-crude collection it
 * relies on exist, then creates one Mode. For each setup entry, the Mode gets either a crude or a
 * "!"-prefixed deactivation entry. Each added crude gets bulk properties from its assay, then one
 * Cut per cut info, carrying the checked properties and, for some cuts, an *IFVT temperature. The
 * injected Unity container supplies the unit table and the document, and the case is re-read from
 * the document on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using PSCAssayContract;
using Assay = PSCAssayContract.Assay;
using Property = PSCAssayContract.Property;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// VALVARIA psc assay builder.
    /// </summary>
    public class VALVARIAPscAssayBuilder
    {
        /// <summary>
        /// Gets or sets the Unity container.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// VALVARIA unit table.
        /// </summary>
        private IValvariaUnitTable _valvariaUnitTable;

        /// <summary>
        /// Gets the VALVARIA unit table.
        /// </summary>
        private IValvariaUnitTable ValvariaUnitTable
        {
            // The unit table is resolved once and cached. While UnityContainer is null the getter
            // returns null without caching, so a later read retries the resolve. Callers such as
            // the GetWholeCrudeProperty calls receive this value as is, including null.
            get
            {
                // The ?? assignment stores the resolved table in the field, so every later read
                // returns that same instance.
                return this._valvariaUnitTable ??
                    (this._valvariaUnitTable = this.UnityContainer != null ? this.UnityContainer.Resolve<IValvariaUnitTable>() : null);
            }
        }

        /// <summary>
        /// VALVARIA case.
        /// </summary>
        private IValvariaCase _valvariaCase;

        /// <summary>
        /// Gets hold of the current open VALVARIA case.
        /// </summary>
        private IValvariaCase ValvariaCase
        {
            // Each read resolves IValvariaDocument again and refreshes the cached case from it.
            // The field is returned as a fallback only when the document resolves to null. This
            // getter dereferences UnityContainer without a check, so the container must be
            // injected before any builder method runs.
            get
            {
                var docCont = this.UnityContainer.Resolve<IValvariaDocument>();
                if (docCont == null)
                {
                    return this._valvariaCase;
                }

                // The current case always overwrites the cached one, so a case switched in the
                // document is picked up on the next read.
                this._valvariaCase = docCont.GetCurrentCase();
                if (this._valvariaCase == null)
                {
                    // With no open case, one is created with an empty name. It is read back only
                    // if creation reports success; otherwise the getter returns null.
                    if (docCont.CreateNewCase(string.Empty))
                    {
                        this._valvariaCase = docCont.GetCurrentCase();
                    }
                }
 
                return this._valvariaCase;
            }
        }

        /// <summary>
        /// Initializes a new instance of the VALVARIAPscAssayBuilder class.
        /// </summary>
        /// <param name="assayBranchName">
        /// Assay branch name.
        /// </param>
        public VALVARIAPscAssayBuilder(string assayBranchName)
        {
            // The branch name is the key for the branch lookup in GetPscAssays and also becomes
            // the Mode name. A null or empty name makes GetPscAssays return null.
            this.AssayBranchName = assayBranchName;
        }

        /// <summary>
        /// Gets or sets the VALVARIA asssay branch name.
        /// </summary>
        private string AssayBranchName { get; set; }

        /// <summary>
        /// Gets an instance of PScAssays containing branch name and information that PIMSPlus cares about.
        /// </summary>
        /// <returns>
        /// PScAssays instance.
        /// </returns>
        public Assays GetPscAssays()
        {
            // Every missing prerequisite yields null rather than an empty Assays, so callers must
            // treat null as "nothing to export".
            if (string.IsNullOrEmpty(this.AssayBranchName))
            {
                return null;
            }

            // ValvariaCase is re-evaluated on each mention here, so these checks may each trigger
            // a fresh document resolve.
            if (this.ValvariaCase == null || this.ValvariaCase.PIMSTables == null)
            {
                return null;
            }

            if (this.ValvariaCase.PIMSTables.PIMSTableAssays == null)
            {
                return null;
            }

            // Matching uses exact string equality on the assay name. If several branches share the
            // name, only the first is used.
            IValvariaPIMSTableAssays assayBranch =
                this.ValvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == this.AssayBranchName);
            if (assayBranch == null)
            {
                return null;
            }

            // This check and the ones that follow guard collections that later steps use without
            // their own null checks. AddCrudes uses SetupList, AddCuts uses CutInfoList,
            // IsPropertyCutChecked uses PropertyCutTableInfoDic, and AddOtherProperties uses
            // ResultList.
            if (assayBranch.CutCrudes == null)
            {
                return null;
            }

            if(assayBranch.CutCrudes.SetupList == null)
            {
                return null;
            }

            if (assayBranch.CutCrudes.CutInfoList == null)
            {
                return null;
            }

            if (assayBranch.CutCrudes.PropertyCutTableInfoDic == null)
            {
                return null;
            }

            if (assayBranch.CutCrudes.ResultList == null)
            {
                return null;
            }

            // A call builds exactly one Mode inside a new Assays, so the result never holds more
            // than one branch.
            var pscAssays = new Assays();
            this.AddMode(assayBranch, pscAssays);

            return pscAssays;
        }

        /// <summary>
        /// Adds a new mode to PSCAssays.
        /// </summary>
        /// <param name="assayBranch">
        /// Assay branch.
        /// </param>
        /// <param name="pscAssays">
        /// PScAssays instance.
        /// </param>
        private void AddMode(IValvariaPIMSTableAssays assayBranch, Assays pscAssays)
        {
            // Description and Source are fixed literals, and Updated is the local time when the
            // export is built.
            var pscMode = new Mode
            {
                Description = "XXX",
                Name = this.AssayBranchName,
                Source = "YYY",
                Updated = DateTime.Now
            };
            
            // The Mode is attached before it is filled, and AddCrudes populates it in place.
            pscAssays.Add(pscMode);
            this.AddCrudes(assayBranch, pscMode);
        }

        /// <summary>
        /// Adds crudes to mode.
        /// </summary>
        /// <param name="assayBranch">
        /// Assay branch.
        /// </param>
        /// <param name="pscMode">
        /// PSCAssays mode.
        /// </param>
        private void AddCrudes(IValvariaPIMSTableAssays assayBranch, Mode pscMode)
        {
            // Setup entries are handled in list order, and the two action tests are independent.
            // An entry that passes both yields an active crude and a "!" crude, and an entry that
            // passes neither contributes nothing.
            foreach (var setupInfo in assayBranch.CutCrudes.SetupList)
            {
                if (setupInfo.IsActionUpdateOrAdd())
                {
                    this.AddCrude(assayBranch, pscMode, setupInfo);
                }

                if (setupInfo.IsActionDeactive())
                {
                    this.DeactivateCrudes(pscMode, setupInfo);
                }
            }
        }

        /// <summary>
        /// Adds a crude to mode.
        /// </summary>
        /// <param name="assayBranch">
        /// Assay branch.
        /// </param>
        /// <param name="pscMode">
        /// Mode.
        /// </param>
        /// <param name="setupInfo">
        /// Crude setup.
        /// </param>
        private void AddCrude(IValvariaPIMSTableAssays assayBranch, Mode pscMode, IValvariaCutCrudesSetUp setupInfo)
        {
            // The assay is looked up by PIMSCrudeName, while the PSC crude is named by
            // PIMSCrudeCode. If no assay is found, the setup entry adds no crude and no cuts.
            var assay = this.ValvariaCase.FindAssay(setupInfo.PIMSCrudeName);
            if (assay == null)
            {
                return;
            }

            var pscCrude = new Crude
            {
                Name = setupInfo.PIMSCrudeCode
            };
            // The crude is attached before its properties and cuts are filled in, and both of
            // those steps mutate it in place.
            pscMode.AddPscCrude(pscCrude);
            // Bulk properties are added before cuts, and both draw on the same setup entry.
            this.AddBulkProperties(assay, pscCrude);
            this.AddCuts(assayBranch, setupInfo, pscCrude);
        }

        /// <summary>
        /// Desactivates the crude.
        /// </summary>
        /// <param name="pscMode">
        /// PSC mode.
        /// </param>
        /// <param name="setupInfo">
        /// The crude set up infomation.
        /// </param>
        private void DeactivateCrudes(Mode pscMode, IValvariaCutCrudesSetUp setupInfo)
        {
            // A deactivation crude carries only its name, formed by prefixing "!" to the crude
            // code, so a code "ABC" becomes "!ABC". It has no properties and no cuts.
            var pscCrude = new Crude()
            {
                Name = string.Format("!{0}", setupInfo.PIMSCrudeCode)
            };
            pscMode.AddPscCrude(pscCrude);
        }

        /// <summary>
        /// Updates crude's bulk properties.
        /// </summary>
        /// <param name="assay">
        /// VALVARIA assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        private void AddBulkProperties(IValvariaAssay assay, Crude crude)
        {
            // Order matters here. The six named properties are added first because
            // UpdateOtherBulkProperties iterates over whatever properties the crude already holds.
            // The component properties come last, and they only update existing entries.
            this.AddNameCrdProperty(assay, crude);
            this.AddAidCrdProperty(assay, crude);
            this.AddApiCrdProperty(assay, crude);
            this.AddSpgCrdProperty(assay, crude);
            this.AddSulCrdProperty(assay, crude);
            this.AddTanCrdProperty(assay, crude);
            this.UpdateOtherBulkProperties(assay, crude);
            this.UpdateComponentCrdProperties(assay, crude);
        }

        /// <summary>
        /// Adds name bulkproperty (*NAMECRD)
        /// </summary>
        /// <param name="assay">
        /// Assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        private void AddNameCrdProperty(IValvariaAssay assay, Crude crude)
        {
            // Each Add*CrdProperty method returns silently on a null assay, so a missing assay
            // leaves the crude without that property.
            if (assay == null)
            {
                return;
            }

            const string PropertyName = "*NAMCRD";
            const string PropertyDescription = "Crude Name";
            // Value is NaN so SetCrdProperties leaves the numeric value untouched, and
            // AddIfNotExist creates the property when the crude lacks it.
            var config = new VALVARIAPscPropertyConfiguration()
            {
                Name = PropertyName,
                Description = PropertyDescription,
                StringValue = assay.Description.Name,
                Value = double.NaN,
                AddIfNotExist = true
            };

            this.SetCrdProperties(
                crude, 
                config);
        }

        /// <summary>
        /// Adds Aid bulkproperty (*AIDCRD)
        /// </summary>
        /// <param name="assay">
        /// Assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        private void AddAidCrdProperty(IValvariaAssay assay, Crude crude)
        {
            if (assay == null)
            {
                return;
            }

            const string PropertyName = "*AIDCRD";
            const string PropertyDescription = "Assay I.D.";
            // The assay description's Description text is stored as the string value of the ID
            // property.
            var description = assay.Description.Description;

            var config = new VALVARIAPscPropertyConfiguration()
            {
                Name = PropertyName,
                Description = PropertyDescription,
                StringValue = description,
                Value = double.NaN,
                AddIfNotExist = true
            };

            this.SetCrdProperties(
                crude,
                config);
        }

        /// <summary>
        /// Adds Api bulkproperty (*APICRD)
        /// </summary>
        /// <param name="assay">
        /// Assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        private void AddApiCrdProperty(IValvariaAssay assay, Crude crude)
        {
            if (assay == null)
            {
                return;
            }

            // The whole-crude standard liquid density is requested in API units. A NaN result
            // means no value, and the property is then neither added nor updated.
            var apiValue = assay.GetWholeCrudeProperty(
                "StdLiquidDensity",
                null,
                "API",
                this.ValvariaUnitTable);

            if (double.IsNaN(apiValue))
            {
                return;
            }

            const string PropertyName = "*APICRD";
            const string PropertyDescription = "API Gravity";
            // StringValue is empty, so SetCrdProperties writes only the numeric value and any
            // existing string value stays.
            var config = new VALVARIAPscPropertyConfiguration()
            {
                Name = PropertyName,
                Description = PropertyDescription,
                StringValue = string.Empty,
                Value = apiValue,
                AddIfNotExist = true
            };

            this.SetCrdProperties(
                crude,
                config);
        }

        /// <summary>
        /// Adds SPG bulkproperty (*SPGCRD)
        /// </summary>
        /// <param name="assay">
        /// Assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        private void AddSpgCrdProperty(IValvariaAssay assay, Crude crude)
        {
            if (assay == null)
            {
                return;
            }

            // The same density property is read here in SG_60/60 units, so *APICRD and *SPGCRD are
            // two unit views of one assay quantity.
            var apiValue = assay.GetWholeCrudeProperty(
                "StdLiquidDensity",
                null,
                "SG_60/60",
                this.ValvariaUnitTable);

            if (double.IsNaN(apiValue))
            {
                return;
            }

            const string PropertyName = "*SPGCRD";
            const string PropertyDescription = "Specific Gravity";
            var config = new VALVARIAPscPropertyConfiguration()
            {
                Name = PropertyName,
                Description = PropertyDescription,
                StringValue = string.Empty,
                Value = apiValue,
                AddIfNotExist = true
            };

            this.SetCrdProperties(
                crude,
                config);
        }

        /// <summary>
        /// Adds SUL bulkproperty (*SULCRD)
        /// </summary>
        /// <param name="assay">
        /// Assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        private void AddSulCrdProperty(IValvariaAssay assay, Crude crude)
        {
            if (assay == null)
            {
                return;
            }

            // Sulfur by weight is read in percent. A NaN result skips *SULCRD entirely.
            var sulCrdValue =
                assay.GetWholeCrudeProperty(
                    "SulfurByWt",
                    null,
                    "%",
                    this.ValvariaUnitTable);

            if (double.IsNaN(sulCrdValue))
            {
                return;
            }

            const string PropertyName = "*SULCRD";
            const string PropertyDescription = "Sulfur wt%";
            var config = new VALVARIAPscPropertyConfiguration()
            {
                Name = PropertyName,
                Description = PropertyDescription,
                StringValue = string.Empty,
                Value = sulCrdValue,
                AddIfNotExist = true
            };

            this.SetCrdProperties(
                crude,
                config);
        }

        /// <summary>
        /// Adds TAN bulkproperty (*TANCRD)
        /// </summary>
        /// <param name="assay">
        /// Assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        private void AddTanCrdProperty(IValvariaAssay assay, Crude crude)
        {
            if (assay == null)
            {
                return;
            }

            // Total acid number is read in mg KOH/g. A NaN result skips *TANCRD entirely.
            var tanCrdValue =
                assay.GetWholeCrudeProperty(
                    "TotalAcidNumber",
                    null,
                    "mg KOH/g",
                    this.ValvariaUnitTable);
            if (double.IsNaN(tanCrdValue))
            {
                return;
            }

            const string PropertyName = "*TANCRD";
            const string PropertyDescription = "TAN (Total Acid Number)";
            var config = new VALVARIAPscPropertyConfiguration()
            {
                Name = PropertyName,
                Description = PropertyDescription,
                StringValue = string.Empty,
                Value = tanCrdValue,
                AddIfNotExist = true
            };

            this.SetCrdProperties(
                crude,
                config);
        }
        
        /// <summary>
        /// Updates re-cut bulk properties. Except *NAME,*AID,*API,*SPG,*SUL,*TAN
        /// </summary>
        /// <param name="assay">
        /// Assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        private void UpdateOtherBulkProperties(IValvariaAssay assay, Crude crude)
        {
            if (assay == null)
            {
                return;
            }

            // ValvariaCase and PIMSTables are needed for the PropInfoList lookup inside the loop
            // below.
            if (this.ValvariaCase == null)
            {
                return;
            }

            if (this.ValvariaCase.PIMSTables == null)
            {
                return;
            }

            // Only the crude's existing properties whose names are absent from the re-cut bulk
            // name set are selected. The query is lazy and is enumerated once by Count and again
            // by ToList.
            var bulkProperties = crude.Properties.Where(
                x => !VALVARIAReCutBulkPropertyName.ContainsBulkPropertyName(x.Name));

            if (bulkProperties.Count() == 0)
            {
                return;
            }

            bulkProperties.ToList().ForEach(p =>
            {
                // The PIMS code is derived from the property name and used to find the matching
                // property info.
                string propCode = VALVARIAReCutBulkPropertyName.GetPropertyPimsCode(p.Name);
                // A NaN value is replaced with the PIMS empty marker before the code check, so
                // even a property with no code ends up with a numeric value.
                if (Double.IsNaN(p.Value))
                {
                    p.Value = VALVARIAPreDefineValue.PimsEmptyValue;
                }

                // This return leaves only the lambda, skipping the current property while the
                // remaining ones are still processed.
                if (string.IsNullOrEmpty(propCode))
                {
                    return;
                }

                if (this.ValvariaCase.PIMSTables.PropInfoList != null)
                {
                    // The first property info whose PIMS code matches is used.
                    var propInfo = this.ValvariaCase.PIMSTables.PropInfoList.FirstOrDefault(
                        propInfoX => propInfoX.PIMSPropertyCode == propCode);

                    if (propInfo != null && propInfo.AssayManagerPropInstance != null)
                    {
                        var propInstance = propInfo.AssayManagerPropInstance;
                        // The value is refreshed from the assay only when its status is Normal.
                        // Otherwise the earlier value, possibly the empty marker, stays in place,
                        // but the description is still updated.
                        if (assay.Description.Status == ValvariaAssayStatus.Normal)
                        {
                            var property = assay.BulkProperty(propInstance);
                            p.Value = VALVARIAUtility.GetPropertyValue(property, propInstance);
                        }
                        p.Description = propInfo.PIMSPropertyDesc;
                    }
                }
            });
        }

        /// <summary>
        /// Updates component bulk properties. Except LIGHTEND ETHANE, PROPANE, ISOBUTANE, N-BUTANE, ISOPENTANE, N-PENTANE, CYCLOPENTANE.
        /// </summary>
        /// <param name="assay">
        /// Assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        private void UpdateComponentCrdProperties(IValvariaAssay assay, Crude crude)
        {
            // Weight-based entries are handled before volume-based ones, so each listed component
            // is looked up twice: once per basis.
            this.UpdateComponentWtCrdProperties(assay, crude);
            this.UpdateComponentVolCrdProperties(assay, crude);
        }

        private void UpdateComponentWtCrdProperties(IValvariaAssay assay, Crude crude)
        {
            // true selects the weight basis, which maps to MassComposition in
            // UpdateComponentCrdProperty.
            this.UpdateComponentCrdProperty(assay, crude, @"ETHANE", true);
            this.UpdateComponentCrdProperty(assay, crude, @"PROPANE", true);
            this.UpdateComponentCrdProperty(assay, crude, @"ISOBUTANE", true);
            this.UpdateComponentCrdProperty(assay, crude, @"N-BUTANE", true);
            this.UpdateComponentCrdProperty(assay, crude, @"ISOPENTANE", true);
            this.UpdateComponentCrdProperty(assay, crude, @"N-PENTANE", true);
            this.UpdateComponentCrdProperty(assay, crude, @"CYCLOPENTANE", true);
        }

        private void UpdateComponentVolCrdProperties(IValvariaAssay assay, Crude crude)
        {
            // false selects the volume basis, which maps to VolumeComposition.
            this.UpdateComponentCrdProperty(assay, crude, @"ETHANE", false);
            this.UpdateComponentCrdProperty(assay, crude, @"PROPANE", false);
            this.UpdateComponentCrdProperty(assay, crude, @"ISOBUTANE", false);
            this.UpdateComponentCrdProperty(assay, crude, @"N-BUTANE", false);
            this.UpdateComponentCrdProperty(assay, crude, @"ISOPENTANE", false);
            this.UpdateComponentCrdProperty(assay, crude, @"N-PENTANE", false);
            this.UpdateComponentCrdProperty(assay, crude, @"CYCLOPENTANE", false);
        }

        /// <summary>
        /// Updates component bulk property.
        /// </summary>
        /// <param name="assay">
        /// Assay.
        /// </param>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        /// <param name="componentName">
        /// Component name.
        /// </param>
        /// <param name="isByWt">
        /// Indicates whether by weight.
        /// </param>
        private void UpdateComponentCrdProperty(
            IValvariaAssay assay, 
            Crude crude, 
            string componentName,
            bool isByWt)
        {
            if (assay == null)
            {
                return;
            }

            var componentCrdValue = double.NaN;

            // The property name and description depend on both the component and the basis, so the
            // weight and volume entries for one component stay distinct.
            var propertyName = VALVARIAReCutBulkPropertyName.GetBulkPropertyName(componentName, isByWt);
            var propertyDescription = 
                VALVARIAReCutBulkPropertyDescription.GetBulkPropertyDescription(
                componentName,
                isByWt);

            // The basis picks the composition type, and the value is always requested in percent
            // of the whole crude.
            var pimsPropertyType = isByWt ? @"MassComposition" : @"VolumeComposition";
            componentCrdValue =
                assay.GetWholeCrudeProperty(
                    pimsPropertyType,
                    componentName,
                    "%",
                    this.ValvariaUnitTable);
            
            // A NaN result means the assay has no value for this component, and the crude is left
            // unchanged.
            if (double.IsNaN(componentCrdValue))
            {
                return;
            }

            // AddIfNotExist is false, so this only overwrites properties the crude already holds
            // and never creates a new one.
            var config = new VALVARIAPscPropertyConfiguration()
            {
                Name = propertyName,
                Description = propertyDescription,
                StringValue = string.Empty,
                Value = componentCrdValue,
                AddIfNotExist = false
            };

            this.SetCrdProperties(crude, config);
        }
        
        /// <summary>
        /// Sets properties of PSC crude.
        /// </summary>
        /// <param name="crude">
        /// PSC crude.
        /// </param>
        /// <param name="propConfig">
        /// Property name, description, string value, value and whether it should be added if the property doesn't exist.
        /// </param>
        private void SetCrdProperties(
            Crude crude, 
            VALVARIAPscPropertyConfiguration propConfig)
        {
            string propertyName = propConfig.Name;
            string bulkPropDesc = propConfig.Description;
            string stringValue = propConfig.StringValue;
            double value = propConfig.Value;
            bool addIfNotExist = propConfig.AddIfNotExist;

            // The lookup may return null or an empty collection. Both are treated as "no property
            // with this name".
            var crudePropertyCol = VALVARIAPimsHostWrapperUtility.GetCrudeProperties(crude, propertyName);
            if (crudePropertyCol == null || crudePropertyCol.Count() == 0)
            {
                // When adding is not allowed, a missing property is silently skipped.
                if (!addIfNotExist)
                {
                    return;
                }

                // The new property starts with only its name, and the loop below fills in its
                // description and values.
                var crdProperty = new Property
                {
                    Name = propertyName
                };

                VALVARIAPimsHostWrapperUtility.AddPropertyToCrude(crude, crdProperty);
                // The lookup is re-run so the loop below also covers the property just added.
                crudePropertyCol = VALVARIAPimsHostWrapperUtility.GetCrudeProperties(crude, propertyName);
            }

            // Every property with the matching name gets the same update, so duplicates stay in
            // step. The description is always overwritten. The string value changes only when
            // non-empty, and the numeric value only when not NaN. For example, a config with
            // StringValue "" and Value 31.2 sets Value to 31.2 and leaves StringValue as it was.
            crudePropertyCol.ToList().ForEach(p =>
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
                }
            );
        }

        /// <summary>
        /// Adds the cuts to the Crude.
        /// </summary>
        /// <param name="assayBranch">
        /// TorroRex assay branch.
        /// </param>
        /// <param name="setupInfo">
        /// TorroRex crude setup info.
        /// </param>
        /// <param name="addedPscCrude">
        /// PSC crude.
        /// </param>
        private void AddCuts(
            IValvariaPIMSTableAssays assayBranch, 
            IValvariaCutCrudesSetUp setupInfo,
            Crude addedPscCrude)
        {
            // Every cut in CutInfoList is added to every active crude, even if no property for
            // that cut is later found.
            foreach (var cutInfo in assayBranch.CutCrudes.CutInfoList)
            {
                // Properties starts as an empty list, so AddProperty has a list to append to.
                var pscCut = new Cut
                {
                    Name = cutInfo.PIMSCutCode,
                    Description = cutInfo.PIMSCutDescription,
                    Properties = new List<Property>()
                };

                // The cut is attached first and then filled in place by AddProperties.
                addedPscCrude.AddPscCut(pscCut);
                this.AddProperties(assayBranch, setupInfo, cutInfo, pscCut);
            }
        }

        /// <summary>
        /// This gives the shared formula marker, which is stored as the string value of properties
        /// whose formula is to be kept.
        /// </summary>
        private string ExcelFormulaSigh
        {
            get
            {
                return VALVARIAPimsPropertyMapSupport.ExcelFormulaSigh;
            }
        }

        /// <summary>
        /// TorroRex properties.
        /// </summary>
        /// <param name="assayBranch">
        /// TorroRex assay branch.
        /// </param>
        /// <param name="setupInfo">
        /// TorroRex crude setup info.
        /// </param>
        /// <param name="cutInfo">
        /// TorroRex cut info.
        /// </param>
        /// <param name="pscCut">
        /// PSC cut.
        /// </param>
        private void AddProperties(
            IValvariaPIMSTableAssays assayBranch,
            IValvariaCutCrudesSetUp setupInfo,
            IValvariaCutCrudesCutInfo cutInfo,
            Cut pscCut)
        {
            // The checked properties are added before the *IFVT entry, so *IFVT is added last for
            // the cut.
            this.AddOtherProperties(assayBranch, setupInfo, cutInfo, pscCut);
            this.AddIfvtNode(pscCut, assayBranch, setupInfo, cutInfo);
        }

        /// <summary>
        /// Add the other Properties to the Cut.
        /// </summary>
        /// <param name="assayBranch">
        /// TorroRex assay branch.
        /// </param>
        /// <param name="setupInfo">
        /// TorroRex crude setup info.
        /// </param>
        /// <param name="cutInfo">
        /// TorroRex cut info.
        /// </param>
        /// <param name="pscCut">
        /// PSC cut.
        /// </param>
        private void AddOtherProperties(
            IValvariaPIMSTableAssays assayBranch,
            IValvariaCutCrudesSetUp setupInfo,
            IValvariaCutCrudesCutInfo cutInfo,
            Cut pscCut)
        {
            // use the Choices properties.
            if (this.ValvariaCase.PIMSTables.PropInfoList == null)
            {
                // Without property infos the cut gets no checked properties, but AddIfvtNode still
                // runs and may add *IFVT.
                return;
            }

            // A property is added only after four filters pass. It must be checked for this cut,
            // have a result for its code and cut, have a value for this crude, and have a new
            // value.
            foreach (var propInfo in this.ValvariaCase.PIMSTables.PropInfoList)
            {
                // The property-cut matrix decides which properties belong on this cut. Missing
                // entries count as unchecked.
                var isPropertyCutChecked = IsPropertyCutChecked(assayBranch, cutInfo, propInfo);
                if (!isPropertyCutChecked)
                {
                    continue;
                }

                // Results are keyed by property code and cut code.
                IValvariaCutCrudesResult result = assayBranch.CutCrudes.ResultList.Find(propInfo.PIMSPropertyCode, cutInfo.PIMSCutCode);
                if (result == null)
                {
                    continue;
                }

                // Within a result, values are keyed by crude code, so each crude gets its own
                // number for the same property and cut.
                IValvariaCutCrudesResultValue resultValue = result.ValueList.Find(setupInfo.PIMSCrudeCode);
                if (resultValue == null)
                {
                    continue;
                }

                // A result value without a new value is skipped rather than exported as empty.
                if (!resultValue.NewValue.HasValue)
                {
                    continue;
                }

                // The exported name is the PIMS property tag converted from the internal property
                // code.
                string propertyName = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(propInfo.PIMSPropertyCode);
                string propertyDesc = GetPropertyDescription(cutInfo, propInfo);
                double value = resultValue.NewValue.Value;
                // A formula-preserved property carries the formula marker as its string value next
                // to its number. Any other property gets an empty string.
                string strValue = propInfo.IsFormulaPreserved ? ExcelFormulaSigh : string.Empty;

                var pscProperty = new Property
                {
                    Name = propertyName,
                    Description = propertyDesc,
                    Value = value,
                    StringValue = strValue
                };
                pscCut.AddProperty(pscProperty);
            }
        }

        /// <summary>
        /// The balance codes VBAL, DBAL and WBAL take the cut's description. Every other property
        /// code takes the property's own description.
        /// </summary>
        private static string GetPropertyDescription(IValvariaCutCrudesCutInfo cutInfo, IValvariaCutCrudesPropertyInfo propInfo)
        {
            string propertyDesc = string.Empty;
            if (propInfo.PIMSPropertyCode == @"VBAL"
                || propInfo.PIMSPropertyCode == @"DBAL"
                || propInfo.PIMSPropertyCode == @"WBAL")
            {
                propertyDesc = cutInfo.PIMSCutDescription;
            }
            else
            {
                propertyDesc = propInfo.PIMSPropertyDesc;
            }

            return propertyDesc;
        }

        /// <summary>
        /// Adds the cut node.
        /// </summary>
        /// <param name="pscCut">
        /// PSC cut.
        /// </param>
        /// <param name="assayBranch">
        /// TorroRex assay branch.
        /// </param>
        /// <param name="setupInfo">
        /// TorroRex crude setup info.
        /// </param>
        /// <param name="cutInfo">
        /// TorroRex cut info.
        /// </param>
        private void AddIfvtNode(
            Cut pscCut, 
            IValvariaPIMSTableAssays assayBranch,
            IValvariaCutCrudesSetUp setupInfo,
            IValvariaCutCrudesCutInfo cutInfo)
        {
            // Only pure-component and normal cuts get an *IFVT entry. Any other cut has none.
            if (cutInfo.IsPureComponent || cutInfo.IsNormalCut())
            {
                var ifvtValue = this.GetIfvtValue(assayBranch, setupInfo, cutInfo);
                var pscProperty = new Property
                {
                    Name = @"*IFVT",
                    Description = @"Final(TBP) Cut, degF",
                    StringValue = string.Empty,
                    Value = ifvtValue
                };
                pscCut.AddProperty(pscProperty);
            }
        }

        /// <summary>
        /// Gets the *IFVT value.
        /// </summary>
        /// <param name="assayBranch">
        /// TorroRex assay branch.
        /// </param>
        /// <param name="setupInfo">
        /// TorroRex crude setup info.
        /// </param>
        /// <param name="cutInfo">
        /// TorroRex cut info.
        /// </param>
        /// <returns>
        /// *IFVT value.
        /// </returns>
        private double GetIfvtValue(
            IValvariaPIMSTableAssays assayBranch, 
            IValvariaCutCrudesSetUp setupInfo,
            IValvariaCutCrudesCutInfo cutInfo)
        {
            // NaN marks "not found yet" until one of the branches below sets a value.
            var ifvtValue = double.NaN;
            if (cutInfo.IsPureComponent)
            {
                // For a pure component, the cut description serves as the component name for the
                // boiling-point lookup, in the branch's temperature unit.
                var bpName = cutInfo.PIMSCutDescription;
                var tempUnit = assayBranch.CutCrudes.GetTemperatureUnit();
                ifvtValue = VALVARIAPimsHostWrapperUtility.GetPureComponentBoilingPoint(this.UnityContainer, bpName, tempUnit);
            }
            else if (cutInfo.IsNormalCut())
            {
                // For a normal cut, the cut's own NewFBP is used. When it equals the FBP sentinel,
                // the assay's final boiling point replaces it.
                ifvtValue = cutInfo.NewFBP;
                if (ifvtValue == VALVARIAPreDefineValue.FBP)
                {
                    ifvtValue = this.GetNewFBP(setupInfo, assayBranch.CutCrudes);
                }
            }

            // Any unresolved temperature becomes the PIMS empty marker, so *IFVT always carries a
            // number and never NaN.
            if (double.IsNaN(ifvtValue))
            {
                ifvtValue = VALVARIAPreDefineValue.PimsEmptyValue;
            }
            

            return ifvtValue;
        }

        /// <summary>
        /// Gets the new FBP from Valvaria Assay.
        /// </summary>
        /// <param name="setupInfo">
        /// TorroRex crude setup info.
        /// </param>
        /// <param name="cutCrudes">
        /// TorroRex cut crudes.
        /// </param>
        /// <returns>
        /// Returns the new FBP value.
        /// </returns>
        private double GetNewFBP(IValvariaCutCrudesSetUp setupInfo, IValvariaCutCrudes cutCrudes)
        {
            // Every early exit in this method returns NaN, which GetIfvtValue then turns into the
            // empty marker.
            if (setupInfo == null)
            {
                return double.NaN;
            }

            if (cutCrudes == null)
            {
                return double.NaN;
            }

            if (this.ValvariaCase == null)
            {
                return double.NaN;
            }
            
            // The assay is found by crude name, the same way AddCrude finds it.
            var assay = this.ValvariaCase.FindAssay(setupInfo.PIMSCrudeName);

            if (assay == null)
            {
                return double.NaN;
            }
            
            // An empty temperature unit abbreviation cannot be resolved to a unit, so the value is
            // treated as unknown.
            var tempUnitAbbr = cutCrudes.GetTemperatureUnit();

            if (string.IsNullOrEmpty(tempUnitAbbr))
            {
                return double.NaN;
            }

            // The abbreviation is resolved within the Temperature dimension of the unit table.
            // This step needs ValvariaUnitTable to be non-null.
            var tempUnit = this.ValvariaUnitTable.FindDimension(@"Temperature").FindValue(tempUnitAbbr);

            // The final boiling point is reported only for an assay with Normal status. Any other
            // status yields NaN.
            return assay.Description.Status == ValvariaAssayStatus.Normal ?
                assay.FinalBoilingPoint.GetValueInUnits(tempUnit) :
                double.NaN;
        }

        /// <summary>
        /// Checks if the property should be added to the Cut.
        /// </summary>
        /// <param name="assayBranch">
        /// TorroRex assay branch.
        /// </param>
        /// <param name="cutInfo">
        /// TorroRex cut info.
        /// </param>
        /// <param name="propInfo">
        /// TorroRex property info.
        /// </param>
        /// <returns>
        /// Indicates if the property will be added.
        /// </returns>
        private static bool IsPropertyCutChecked(
            IValvariaPIMSTableAssays assayBranch,
            IValvariaCutCrudesCutInfo cutInfo,
            IValvariaCutCrudesPropertyInfo propInfo)
        {
            // The result defaults to false, so a cut or property missing from the matrix is
            // treated as not selected.
            var isPropertyCutChecked = false;
            if (assayBranch.CutCrudes.PropertyCutTableInfoDic
                    .ContainsKey(cutInfo.PIMSCutCode)
                    &&
                    assayBranch.CutCrudes.PropertyCutTableInfoDic[cutInfo.PIMSCutCode]
                                                        .ContainsKey(propInfo.PIMSPropertyCode))
            {
                // The outer key is the cut code and the inner key is the property code. The
                // entry's IsChecked flag decides inclusion.
                isPropertyCutChecked = assayBranch.CutCrudes.PropertyCutTableInfoDic[cutInfo.PIMSCutCode][propInfo.PIMSPropertyCode].IsChecked;
            }

            return isPropertyCutChecked;
        }
        
        /// <summary>
        /// PSC property set up info.
        /// </summary>
        public class VALVARIAPscPropertyConfiguration
        {
            public string Name { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// An empty string tells SetCrdProperties to leave the existing string value unchanged.
            /// </summary>
            public string StringValue { get; set; }
            /// <summary>
            /// NaN tells SetCrdProperties to leave the existing numeric value unchanged.
            /// </summary>
            public double Value { get; set; }
            /// <summary>
            /// When true, a missing property is created before the values are applied. When false,
            /// the crude is left as is.
            /// </summary>
            public bool AddIfNotExist { get; set; }
        }
    }
}
