/*
 * Builds the property and cut entries of a PIMS recut table from one VALVARIA case and one assay
 * branch. The helper finds that branch's cut crudes once, in its constructor, and every tag list
 * and cut lookup reads them afterwards. Property instances are copied through
 * VALVARIAPropertyInstanceInformation: an existing instance is read into strings, a GC component
 * parameter may be renamed, and then a new instance is built on the table. Cuts are added as a
 * pure component, as a temperature range, or as the whole crude. A small holder class and an
 * extension method that converts cut-crude results into recutting results sit beside it.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Holds the recut information handling between VALVARIA and PIMS.
    /// </summary>
    public class VALVARIAServicerRecutInfo
    {
        #region Constructor
        #endregion

        #region Members
        private IValvariaCase _valvariaCase;
        private string _assayBranchName;
        private IValvariaCutCrudes _cutCrudes;
        #endregion

        #region Public Properties
        public IValvariaCase ValvariaCase
        {
            get
            {
                return _valvariaCase;
            }
            set
            {
                _valvariaCase = value;
            }
        }

        public string AssayBranchName
        {
            get
            {
                return _assayBranchName;
            }
            set
            {
                _assayBranchName = value;
            }
        }

        public IValvariaCutCrudes CutCrudes
        {
            get
            {
                return _cutCrudes;
            }
            set
            {
                _cutCrudes = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Every member that reads cut data goes through _cutCrudes, which the constructor sets only
    /// when a table assay matches the branch name; otherwise the tag methods return null or empty
    /// lists and no cut descriptions can be resolved.
    /// </summary>
    public class VALVARIAServicerHelper
    {
        #region Constructors & Destructor
        /// <summary>
        /// valvariaCase must not be null because it is dereferenced at once, and the container must
        /// be able to resolve IValvariaUnitTable. The branch name is matched with ordinal string
        /// equality against PIMSTableAssayName.
        /// </summary>
        public VALVARIAServicerHelper(IUnityContainer container, IValvariaCase valvariaCase, String branchName)
        {
            _container = container;
            _valvariaCase = valvariaCase;
            _branchName = branchName;

            // Get the cut crudes information given the branchName.
            if (_valvariaCase.PIMSTables != null && _valvariaCase.PIMSTables.PIMSTableAssays != null)
            {
                // When several table assays share the branch name, the first one in list order
                // supplies the cut crudes.
                IValvariaPIMSTableAssays tableAssay = _valvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault<IValvariaPIMSTableAssays>(x => x.PIMSTableAssayName == branchName);
                if (tableAssay != null)
                {
                    _cutCrudes = tableAssay.CutCrudes;
                }
            }

            // The unit table is resolved once here and reused for every unit lookup when cut
            // temperatures and property units are written.
            _valvariaUnitTable = container.Resolve<IValvariaUnitTable>();

            // The value getter is built after the cut-crude lookup, so it receives the same cut
            // crudes as this helper, or null when no branch matched.
            _valueGetter = new VALVARIAReCutPropertyValueGetter(_container, _valvariaCase, _cutCrudes);
        }

        #endregion

        #region Members
        private IUnityContainer _container;
        private IValvariaCase _valvariaCase;
        private String _branchName;
        /// <summary>
        /// Stays null when the case has no PIMS tables, no table assays, or no assay with the
        /// branch name; each reader checks for null before use.
        /// </summary>
        private IValvariaCutCrudes _cutCrudes;
        private IValvariaUnitTable _valvariaUnitTable;
        private VALVARIAReCutPropertyValueGetter _valueGetter;
        #endregion

        #region Public Properties

        public IValvariaCase ValvariaCase
        {
            get { return _valvariaCase; }
        }

        public IValvariaCutCrudes CutCrudes
        {
            get { return _cutCrudes; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Value lookup is left entirely to the getter built in the constructor.
        /// </summary>
        public double? GetCutPropertyValue(IValvariaAssay assay, string cutTag, string propertyTag)
        {
            return _valueGetter.GetCutPropertyValue(assay, cutTag, propertyTag);
        }

        /// <summary>
        /// Returns null, not an empty list, when there are no cut crudes or no setup list. Codes
        /// keep the setup order and duplicates are not removed.
        /// </summary>
        public List<String> GetCrudeTags()
        {
            List<String> crudeTageList = null;
            if (_cutCrudes != null && _cutCrudes.SetupList != null)
            {
                crudeTageList = _cutCrudes.SetupList.Select(x => x.PIMSCrudeCode).ToList();
            }

            return crudeTageList;
        }

        /// <summary>
        /// Only properties that carry an assay-manager instance are listed, so each returned tag
        /// can be used with AddPropertyInstanceToTable. Returns null when the case has no PIMS
        /// tables or no property list.
        /// </summary>
        public List<String> GetPropTags()
        {
            List<String> propTagList = null;
            if (_valvariaCase.PIMSTables != null && _valvariaCase.PIMSTables.PropInfoList != null)
            {
                propTagList = _valvariaCase.PIMSTables.PropInfoList.Where(x => x.AssayManagerPropInstance != null)
                    .Select(x => x.PIMSPropertyCode).ToList();
            }
            return propTagList;

        }

        /// <summary>
        /// Excludes non-distillation cuts but, unlike NormalCutTags, keeps pure components.
        /// Repeated codes are dropped and first-seen order is kept. For example, codes A, B, A with
        /// B marked non-distillation give [A]. Returns an empty list, never null.
        /// </summary>
        public List<String> GetCutTags()
        {
            List<String> normalCutTags = new List<string>();

            if (_cutCrudes != null && _cutCrudes.CutInfoList != null)
            {
                _cutCrudes.CutInfoList.Where(x => x.IsNonDistillationCut == false)
                                      .Select(x => x.PIMSCutCode).ToList()
                                      .ForEach(tag =>
                                      {
                                          if (!normalCutTags.Contains(tag))
                                          {
                                              normalCutTags.Add(tag);
                                          }
                                      });
            }

            return normalCutTags;

        }

        /// <summary>
        /// PropInfoList is read without a null check here, unlike in GetPropTags. Returns false
        /// only when the tag is unknown or has no instance. The result of GetPropertyInstance is
        /// not inspected, so true means only that a source instance existed.
        /// </summary>
        public bool AddPropertyInstanceToTable(IValvariaPropertiesForCutsTable table, string propTag)
        {
            var info = _valvariaCase.PIMSTables.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == propTag);
            if (info == null || info.AssayManagerPropInstance == null)
            {
                return false;
            }

            // Add Property Instance to Table
            VALVARIAPropertyInstanceInformation propInsInformation = GetPropertyInstanceInformation(info.AssayManagerPropInstance);
            // Has to run before GetPropertyInstance, because it may rewrite ParameterValue, which
            // SetPropInsParameter then writes to the new instance.
            UseComponentName(propInsInformation);
            GetPropertyInstance(table, propInsInformation);
            return true;
        }

        /// <summary>
        /// For properties in the "GC Properties" group, a parameter that is not already a known
        /// component name is taken as a display name and replaced by the component name that the
        /// component list returns for it.
        /// </summary>
        private void UseComponentName(VALVARIAPropertyInstanceInformation propertyInformation)
        {
            IValvariaPropertyList propList = _container.Resolve<IValvariaPropertyList>();
            IValvariaProperty valvariaProperty = propList.Find(propertyInformation.PropertyName);

            // The group is matched by exact, case-sensitive string comparison; properties that are
            // missing from the property list are left as they are.
            if (valvariaProperty != null && valvariaProperty.GroupName == "GC Properties")
            {
                IValvariaComponentList valvariaComponentList = _container.Resolve<IValvariaComponentList>();
                if (!valvariaComponentList.ComponentNames.Contains<string>(propertyInformation.ParameterValue))
                {
                    string componentName = valvariaComponentList.GetComponentNameByDisplayName(propertyInformation.ParameterValue);
                    propertyInformation.ParameterValue = componentName;
                }
            }
        }

        /// <summary>
        /// Rebuilt on every access from the current cut list, keeping duplicates; returns an empty
        /// list when there are no cut crudes.
        /// </summary>
        private IEnumerable<string> PureComponentTags
        {
            get
            {
                List<String> pureComponentTags = new List<string>();

                if (_cutCrudes != null && _cutCrudes.CutInfoList != null)
                {
                    _cutCrudes.CutInfoList.Where(x => x.IsPureComponent)
                                          .Select(x => x.PIMSCutCode).ToList().ForEach(x =>
                                          {
                                              pureComponentTags.Add(x);
                                          });
                }

                return pureComponentTags;
            }
        }

        /// <summary>
        /// Keeps only cuts that are neither non-distillation cuts nor pure components, which are
        /// the ones given a temperature range.
        /// </summary>
        private IEnumerable<string> NormalCutTags
        {
            get
            {
                List<String> normalCutTags = new List<string>();

                if (_cutCrudes != null && _cutCrudes.CutInfoList != null)
                {
                    _cutCrudes.CutInfoList.Where(x => x.IsNonDistillationCut == false && x.IsPureComponent == false)
                                          .Select(x => x.PIMSCutCode).ToList().ForEach(x =>
                                          {
                                              normalCutTags.Add(x);
                                          });
                }

                return normalCutTags;
            }
        }

        /// <summary>
        /// Decides how the cut is described: pure-component codes get a component name and
        /// normal-cut codes get a temperature range. Because the NormalCutTags check runs second, a
        /// code listed both as a pure cut and as a normal cut is treated as normal. Both tag lists
        /// are rebuilt on each access here.
        /// </summary>
        public void AddCutDescriptionToTable(IValvariaPropertiesForCutsTable assayTable, string cutTag)
        {
            bool isHypo = false;
            if (PureComponentTags.Contains(cutTag))
            {
                isHypo = false;
            }

            if (NormalCutTags.Contains(cutTag))
            {
                isHypo = true;
            }

            // A tag found in neither list reaches this branch and takes the whole-crude
            // description.
            if (isHypo == false && !PureComponentTags.Contains(cutTag))
            {
                // Uses the fixed whole-crude description, which spans IBP to FBP.
                VALVARIACutDescriptionInformation cutInformation = GetCutDescriptionInformation();
                AddCutDescriptionToAssayTable(assayTable, cutInformation);
                return;
            }

            // isHypo false means the tag is a pure component here and true means a normal cut;
            // either lookup may return null, in which case no cut is added.
            VALVARIACutDescriptionInformation cutDescriptionInformation = GetCutDescriptionInformation(isHypo, cutTag);
            AddCutDescriptionToAssayTable(assayTable, cutDescriptionInformation);
        }

        /// <summary>
        /// The whole crude is marked as a hypo cut so that its IBP/FBP temperatures are written in
        /// degrees C instead of a component name.
        /// </summary>
        private VALVARIACutDescriptionInformation GetCutDescriptionInformation()
        {
            return new VALVARIACutDescriptionInformation
            {
                CutName = "Whole Crude",
                LowerTemperature = VALVARIAPreDefineValue.IBP,
                UpperTemperature = VALVARIAPreDefineValue.FBP,
                Unit = "C",
                IsHypo = true
            };
        }

        /// <summary>
        /// Sends pure components (isHypo false) to the component lookup and normal cuts (isHypo
        /// true) to the temperature lookup.
        /// </summary>
        private VALVARIACutDescriptionInformation GetCutDescriptionInformation(bool isHypo, string cutTag)
        {
            VALVARIACutDescriptionInformation cutDescriptionInformation = null;

            if (isHypo == false)
            {
                cutDescriptionInformation = GetPureComponentCutDescriptionInformation(cutTag);
            }
            else
            {
                cutDescriptionInformation = GetNormalCutDescriptionInformation(cutTag);
            }

            return cutDescriptionInformation;
        }

        /// <summary>
        /// Returns null when no pure-component cut matches the tag or its name resolves to empty.
        /// The temperature fields are left unset because non-hypo cuts are written with a component
        /// name only.
        /// </summary>
        private VALVARIACutDescriptionInformation GetPureComponentCutDescriptionInformation(string cutTag)
        {
            VALVARIACutDescriptionInformation cutDescriptionInformation = null;

            string componemtName = FindComponentNameByCutTag(cutTag);
            if (!string.IsNullOrEmpty(componemtName))
            {
                cutDescriptionInformation = new VALVARIACutDescriptionInformation
                {
                    IsHypo = false,
                    CutName = cutTag,
                    ComponentName = componemtName,
                };
            }

            return cutDescriptionInformation;
        }

        /// <summary>
        /// Takes the first cut info whose code matches and uses its NewIBP, NewFBP and
        /// TemperatureUnit as the hypo cut range; returns null when the code is not found.
        /// </summary>
        private VALVARIACutDescriptionInformation GetNormalCutDescriptionInformation(string cutName)
        {
            VALVARIACutDescriptionInformation cutDescriptionInformation = null;

            if (_cutCrudes != null && _cutCrudes.CutInfoList != null)
            {
                IValvariaCutCrudesCutInfo valvariaCutInfo = _cutCrudes.CutInfoList.Find(x => x.PIMSCutCode == cutName);
                if (valvariaCutInfo != null)
                {
                    cutDescriptionInformation = new VALVARIACutDescriptionInformation
                    {
                        IsHypo = true,
                        CutName = cutName,
                        LowerTemperature = valvariaCutInfo.NewIBP,
                        UpperTemperature = valvariaCutInfo.NewFBP,
                        Unit = valvariaCutInfo.TemperatureUnit,
                    };
                }
            }

            return cutDescriptionInformation;
        }

        /// <summary>
        /// A null description adds nothing and raises no error. Otherwise one cut is created on the
        /// table and named, and then it gets either a temperature range or a component name,
        /// depending on IsHypo.
        /// </summary>
        private void AddCutDescriptionToAssayTable(IValvariaPropertiesForCutsTable assayTable, VALVARIACutDescriptionInformation cutInformation)
        {
            if (cutInformation != null)
            {
                string cutName = cutInformation.CutName;
                IValvariaCutDescription cutDescription = assayTable.Cuts.CreateCut();
                cutDescription.Name = cutName;

                if (cutInformation.IsHypo == true)
                {
                    double lowerTemperature = cutInformation.LowerTemperature;
                    double upperTemperature = cutInformation.UpperTemperature;
                    string temperatureUnit = cutInformation.Unit;
                    // The unit name is looked up in the "Temperature" dimension, so the same unit
                    // applies to both ends of the range.
                    IValvariaUnitValue unitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(_valvariaUnitTable, "Temperature", temperatureUnit);

                    cutDescription.LowerTemperature.SetValueInUnits(lowerTemperature, unitValue);
                    cutDescription.UpperTemperature.SetValueInUnits(upperTemperature, unitValue);
                }
                else
                {
                    cutDescription.ComponentName = cutInformation.ComponentName;
                }

            }
        }
        #endregion

        #region Utilities that would be moved out of the class
        /// <summary>
        /// Builds the information for a balance property on a pure-component cut. The property name
        /// comes from the BAL tag, the parameter from the cut's component, and the unit from the
        /// case's matching property instance. An unrecognised tag leaves PropertyName empty.
        /// </summary>
        public VALVARIAPropertyInstanceInformation GetPropertyInstanceInformation(string cutTag, string propertyTag)
        {
            string compositionPropertyName = FindCompositionPropertyNameByBALTag(propertyTag);
            string componentName = FindComponentNameByCutTag(cutTag);
            string unit = GetPropertyUnitFromPropertyTag(propertyTag);

            VALVARIAPropertyInstanceInformation info = new VALVARIAPropertyInstanceInformation
            {
                PropertyName = compositionPropertyName,
                PropertyUnit = unit,
                ParameterValue = componentName,
                ParameterUnit = string.Empty,
            };

            return info;
        }

        /// <summary>
        /// VBAL maps to volume composition and WBAL to mass composition. DBAL follows VBAL when the
        /// case lists a VBAL property and otherwise uses mass. Any other tag gives an empty string.
        /// For DBAL, PropInfoList is read without a null check.
        /// </summary>
        private string FindCompositionPropertyNameByBALTag(string propertyTag)
        {
            string compositionPropertyName = string.Empty;

            if (propertyTag == "VBAL")
            {
                compositionPropertyName = "VolumeComposition";
            }
            else if (propertyTag == "WBAL")
            {
                compositionPropertyName = "MassComposition";
            }
            else if (propertyTag == "DBAL")
            {
                IValvariaCutCrudesPropertyInfo info = _valvariaCase.PIMSTables.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == "VBAL");

                if (info != null)
                {
                    compositionPropertyName = "VolumeComposition";
                }
                else
                {
                    compositionPropertyName = "MassComposition";
                }
            }

            return compositionPropertyName;
        }

        /// <summary>
        /// Only pure-component cuts are searched, and their PIMSCutDescription is treated as the
        /// display name. When nothing matches, an empty display name is still passed to the
        /// utility, and its result is returned unchanged.
        /// </summary>
        private string FindComponentNameByCutTag(string cutTag)
        {
            string componentDisplayName = string.Empty;

            if (_cutCrudes != null && _cutCrudes.CutInfoList != null)
            {
                IValvariaCutCrudesCutInfo info = _cutCrudes.CutInfoList.FirstOrDefault<IValvariaCutCrudesCutInfo>(x => x.IsPureComponent &&
                                                                       x.PIMSCutCode == cutTag);
                if (info != null)
                {
                    componentDisplayName = info.PIMSCutDescription;
                }
            }

            return VALVARIAUtility.getCompNameByDisplayName(_container, componentDisplayName);
        }

        /// <summary>
        /// Returns an empty string when the case has no property list, the tag is unknown, the
        /// property has no instance, or the instance has no unit.
        /// </summary>
        private string GetPropertyUnitFromPropertyTag(string propertyTag)
        {
            string unit = string.Empty;

            if (_valvariaCase.PIMSTables != null && _valvariaCase.PIMSTables.PropInfoList != null)
            {
                if (_valvariaCase.PIMSTables == null || _valvariaCase.PIMSTables.PropInfoList == null)
                {
                    return string.Empty;
                }
                IValvariaCutCrudesPropertyInfo propInfo = _valvariaCase.PIMSTables.PropInfoList.Find(x => x.PIMSPropertyCode == propertyTag);
                if (propInfo != null)
                {
                    IValvariaPropertyInstance ins = propInfo.AssayManagerPropInstance;
                    if (ins != null && ins.UnitValue != null)
                    {
                        unit = ins.UnitValue.Name;
                    }
                }
            }
            return unit;
        }

        #region Property Instance Control Methods

        /// <summary>
        /// Returns null for a missing instance or property. A Float parameter is written as text in
        /// its own parameter unit when both the dimension name and the unit exist, and in SI with
        /// an empty unit otherwise. Double.ToString and the later Double.TryParse both use the
        /// current culture, so the round trip agrees within one process.
        /// </summary>
        public VALVARIAPropertyInstanceInformation GetPropertyInstanceInformation(IValvariaPropertyInstance ins)
        {
            // Check the Parameter
            if (ins == null)
            {
                return null;
            }

            if (ins.Property == null)
            {
                return null;
            }

            VALVARIAPropertyInstanceInformation propInfo = new VALVARIAPropertyInstanceInformation
            {
                PropertyName = ins.Property.Name,
                PropertyUnit = ins.UnitValue != null ? ins.UnitValue.Name : string.Empty,
            };

            // For parameter types other than Float and String, ParameterValue stays null;
            // SetPropInsParameter then fails to parse it and leaves the new parameter as created.
            switch (ins.Property.ParameterType)
            {
                case ValvariaValueType.Float:
                    if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                    {
                        propInfo.ParameterValue = ins.Parameter.GetValueInUnits(ins.ParameterUnitValue).ToString();
                        propInfo.ParameterUnit = ins.ParameterUnitValue.Name;
                    }
                    else
                    {
                        propInfo.ParameterValue = ins.Parameter.ValueSI.ToString();
                        propInfo.ParameterUnit = string.Empty;
                    }
                    break;

                case ValvariaValueType.String:
                    propInfo.ParameterValue = ins.Parameter.StringValue;
                    break;
            }
            // The method is copied whatever the parameter type is, and SetPropInsMethod applies it
            // only when it is non-empty.
            propInfo.Method = ins.Method;

            return propInfo;
        }

        /// <summary>
        /// Steps run in this order because SetPropInsParameter writes a Float value through
        /// ins.ParameterUnitValue, which SetPropInsParameterUnitValue sets first. Any failed unit
        /// step returns null.
        /// </summary>
        public IValvariaPropertyInstance GetPropertyInstance(IValvariaPropertiesForCutsTable table, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            // Parameter Checking
            if (table == null || propInsInfo == null)
            {
                return null;
            }

            IValvariaPropertyInstance ins = null;

            // Get Instance
            if (propInsInfo == null)
            {
                return ins;
            }

            // A null result from CreatePropertyInstance is passed straight back to the caller.
            ins = table.Properties.CreatePropertyInstance(propInsInfo.PropertyName);
            if (ins == null)
            {
                return ins;
            }

            // Set Property unit value
            if (SetPropInsUnitValue(ins, propInsInfo) == false)
            {
                return null;
            }

            // Set Parameter Unit Value
            if (SetPropInsParameterUnitValue(ins, propInsInfo) == false)
            {
                return null;
            }

            // Set Property Method
            SetPropInsMethod(ins, propInsInfo);

            // Set Property Parameter
            SetPropInsParameter(ins, propInsInfo);

            return ins;
        }

        /// <summary>
        /// Dimensionless instances succeed without change. Otherwise the stored unit name is looked
        /// up inside the instance's own dimension, and an empty name fails.
        /// </summary>
        private bool SetPropInsUnitValue(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            if (ins == null || propInsInfo == null)
            {
                return false;
            }
            if (ins.UnitDimension == null)
            {
                return true;
            }

            string unitSetName = ins.UnitDimensionName;
            string unit = propInsInfo.PropertyUnit;
            if (string.IsNullOrEmpty(unit))
            {
                return false;
            }

            ins.UnitValue = VALVARIAUtility.GetUnitValue(_valvariaUnitTable, unitSetName, unit);
            return true;
        }

        /// <summary>
        /// Applies only to parameters that have a type and a unit dimension. For example, a source
        /// Float parameter that had a dimension but no parameter unit was captured with an empty
        /// ParameterUnit, so this returns false and GetPropertyInstance gives null.
        /// </summary>
        private bool SetPropInsParameterUnitValue(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            if (ins.Property.ParameterType != ValvariaValueType.None && !string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
            {
                string unitSetName = ins.Property.ParameterUnitDimensionName;
                string unit = propInsInfo.ParameterUnit;

                if (string.IsNullOrEmpty(unit))
                {
                    return false;
                }
                
                ins.ParameterUnitValue = VALVARIAUtility.GetUnitValue(_valvariaUnitTable, unitSetName, unit);
            }            
            return true;
        }

        /// <summary>
        /// An empty or null method leaves the method the new instance was created with.
        /// </summary>
        private static void SetPropInsMethod(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            if (!string.IsNullOrEmpty(propInsInfo.Method))
            {
                ins.Method = propInsInfo.Method;
            }
        }

        /// <summary>
        /// Each value is parsed according to the property's parameter type. When parsing fails, the
        /// parameter and its state are left as they are. For example, "3.5" on a Float parameter
        /// that has a unit is written in that unit. Types None and any unlisted types are ignored.
        /// </summary>
        private static void SetPropInsParameter(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            ValvariaValueType type = ins.Property.ParameterType;

            switch (type)
            {
                case ValvariaValueType.Integer:
                    int intVal = Int32.MinValue;
                    if (!Int32.TryParse(propInsInfo.ParameterValue, out intVal))
                    {
                        break;
                    }
                    ins.Parameter.IntegerValue = intVal;
                    // Makr the Parameter is valided by the PMIServeceWrapper
                    ins.Parameter.State = ValvariaValueState.NotNeeded;
                    break;

                case ValvariaValueType.Float:
                    double dblVal = Double.NaN;
                    if (!Double.TryParse(propInsInfo.ParameterValue, out dblVal))
                    {
                        break;
                    }
                    // This is the same condition that GetPropertyInstanceInformation used to read
                    // the value, so a value read in the parameter unit is written back in that
                    // unit.
                    if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                    {
                        ins.Parameter.SetValueInUnits(dblVal, ins.ParameterUnitValue);
                    }
                    else
                    {
                        ins.Parameter.ValueSI = dblVal;
                    }
                    // Makr the Parameter is valided by the PMIServeceWrapper                    
                    ins.Parameter.State = ValvariaValueState.NotNeeded;
                    break;

                case ValvariaValueType.String:
                    // Strings are copied without parsing, even when null, and are always marked as
                    // not needing validation.
                    ins.Parameter.StringValue = propInsInfo.ParameterValue;
                    ins.Parameter.State = ValvariaValueState.NotNeeded;
                    break;

                case ValvariaValueType.Boolean:
                    bool boolVal = false;
                    if (!Boolean.TryParse(propInsInfo.ParameterValue, out boolVal))
                    {
                        break;
                    }
                    ins.Parameter.BooleanValue = boolVal;
                    ins.Parameter.State = ValvariaValueState.NotNeeded;
                    break;

                case ValvariaValueType.DateTime:
                    // Parsing uses the current culture; when it fails, the parameter and its state
                    // are left as they are.
                    DateTime dt = DateTime.Now;
                    if (DateTime.TryParse(propInsInfo.ParameterValue, out dt))
                    {
                        ins.Parameter.DateTimeValue = dt;
                        ins.Parameter.State = ValvariaValueState.NotNeeded;
                    }
                    break;
                
                default:
                    return;
            }
        }
        #endregion
        #endregion

        #region public methods
        #endregion
    }

    /// <summary>
    /// A static class used to provide extension methods for the type <see cref="BelneLia.TorroRex.Infrastructure.IValvariaCutCrudesResultList"/>.
    /// </summary>
    public static class VALVARIACutCrudesResultListExtensions
    {
        #region Public Static Methods

        /// <summary>
        /// Returns null for a null list. Otherwise, for each result in order, it creates a
        /// recutting result keyed by property code and cut code and adds one crude value per entry
        /// in its value list. Results and each ValueList are read without null checks.
        /// </summary>
        public static VALVARIARecuttingResultList CovertToRecuttingResultList(this IValvariaCutCrudesResultList cutCrudesResultList)
        {
            // Parameter Checking
            if (cutCrudesResultList == null)
            {
                return null;
            }

            // Create the Recutting Result List.
            VALVARIARecuttingResultList results = new VALVARIARecuttingResultList();
            
            // Add Recutting Result.
            foreach (IValvariaCutCrudesResult r in cutCrudesResultList.Results)
            {
                VALVARIARecuttingResult rr = results.Create(r.PropertyCode, null, r.CutCode);
                foreach (IValvariaCutCrudesResultValue v in r.ValueList.Values)
                {                    
                    // Only the new value is carried over, keyed by crude code.
                    rr.AddCrudeValue(v.CrudeCode, null, v.NewValue);
                }
            }
            
            return results;
        }
        #endregion
    }
}
