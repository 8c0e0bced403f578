/*
 * Defines the data contracts that carry mapping data (assays, pure components, cuts, properties,
 * fractionation modes, property-to-cut maps, formulas and user methods) through
 * DataContractSerializer under one shared contract namespace. Most contracts are plain property
 * bags, and several are typed list wrappers whose collection contract sets the wrapper and item
 * element names. The static Copy methods copy a source object's members into an existing
 * destination, rebuilding any list or nested object so the two do not share those instances.
 * VALVARIAProperty formats its fields into bracketed engine key and value strings.
 * MinkowskiDistance computes the Euclidean length of a Vector's values.
 */
using Microsoft.Practices.Composite.Presentation.Events;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Holds two version strings; both members use explicit wire names that differ from the C#
    /// names, so the C# properties can be renamed freely, but changing a Name argument changes the
    /// serialized element and breaks exchange with existing data.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIARecutMappingVersion
    {
        [DataMember(Name="VALVARIAVersion")]
        public string AssemblyVersion { get; set; }

        [DataMember(Name="ixreRioVersion")]
        public string AssemblyixreRioVersion { get; set; }
    }

    /// <summary>
    /// MappingAssay inside the angle brackets is a generic type parameter, not the MappingAssay
    /// class declared further down, so the element type is whatever the using code closes the list
    /// over. The contract renames the wrapper to Assays and each element to Assay.
    /// </summary>
    [CollectionDataContract(Name = "Assays", ItemName = "Assay", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingAssay<MappingAssay> : System.Collections.Generic.List<MappingAssay>
    {
    }

    [CollectionDataContract(Name = "PureComponents", ItemName = "PureComponent", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingPureComponent<MappingPureComponent> : System.Collections.Generic.List<MappingPureComponent>
    {
    }

    /// <summary>
    /// Carries no collection contract attribute, unlike its neighbours, so the serializer names its
    /// wrapper and item elements by its default rules instead of by explicit names.
    /// </summary>
    public class VALVARIAMappingCut<MappingCut> : System.Collections.Generic.List<MappingCut>
    {
    }

    [CollectionDataContract(Name = "Properties", ItemName = "Property", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingProperty<MappingProperty> : System.Collections.Generic.List<MappingProperty>
    {
    }

    [CollectionDataContract(Name = "Factionations", ItemName = "Factionation", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingFactionationMode<MappingFactionationMode> : System.Collections.Generic.List<MappingFactionationMode>
    {
    }

    [CollectionDataContract(Name = "PropertyCutMaps", ItemName = "PropertyCutMap", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingPropertyCutMap<MappingPropertyCutMap> : System.Collections.Generic.List<MappingPropertyCutMap>
    {
    }

    /// <summary>
    /// As with the other generic wrappers, VALVARIAMappingFormula here is the type parameter's name
    /// and hides the class of the same name inside this declaration.
    /// </summary>
    [CollectionDataContract(Name = "Formulas", ItemName = "Formula", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingFormulas<VALVARIAMappingFormula> : System.Collections.Generic.List<VALVARIAMappingFormula>
    {
    }

    /// <summary>
    /// Unlike the generic wrappers, this list is closed over the concrete VALVARIAMappingUserMethod
    /// class, so its items are always user methods.
    /// </summary>
    [CollectionDataContract(Name = "UserMethods", ItemName = "UserMethod", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingUerMethods : List<VALVARIAMappingUserMethod>
    {
    }

    /// <summary>
    /// Each of the name, source and branch-or-library members comes as a single string plus a list
    /// of strings, and all are serialized under their C# names.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class MappingAssay
    {
        [DataMember]
        public string Tag { get; set; }
        [DataMember]
        public string AssayName { get; set; }
        [DataMember]
        public List<string> AssayNames { get; set; }
        [DataMember]
        public string AssaySource { get; set; }
        [DataMember]
        public List<string> AssaySources { get; set; }
        [DataMember]
        public string BranchOrLibName { get; set; }
        [DataMember]
        public List<string> BranchOrLibNames { get; set; }
        [DataMember]
        public string CurrentlyUsedInPims { get; set; }
        [DataMember]
        public string Action { get; set; }
        [DataMember]
        public string AssayStatus { get; set; }

        /// <summary>
        /// Copies into an existing destination; when the source is null nothing is written, and
        /// AssayStatus is not among the members copied, so the destination keeps whatever value it
        /// already had there.
        /// </summary>
        public static void Copy(MappingAssay destAssay, MappingAssay sourceAssay)
        {
            if (destAssay == null)
            {
                destAssay = new MappingAssay();
            }
            if (sourceAssay != null)
            {
                destAssay.Tag = sourceAssay.Tag;
                destAssay.AssayName = sourceAssay.AssayName;
                // Each list is replaced by a new one before copying the items, so later edits to
                // either object's list do not show in the other, and a null source list becomes an
                // empty destination list rather than null.
                destAssay.AssayNames = new List<string>();
                if (sourceAssay.AssayNames != null)
                {
                    sourceAssay.AssayNames.ForEach(x =>
                        {
                            destAssay.AssayNames.Add(x);
                        });
                }
                destAssay.AssaySource = sourceAssay.AssaySource;
                destAssay.CurrentlyUsedInPims = sourceAssay.CurrentlyUsedInPims;
                destAssay.Action = sourceAssay.Action;
                destAssay.AssaySources = new List<string>();
                if (sourceAssay.AssaySources != null)
                {
                    sourceAssay.AssaySources.ForEach(x =>
                    {
                        destAssay.AssaySources.Add(x);
                    });
                }
                destAssay.BranchOrLibName = sourceAssay.BranchOrLibName;
                destAssay.BranchOrLibNames = new List<string>();
                if (sourceAssay.BranchOrLibNames != null)
                {
                    sourceAssay.BranchOrLibNames.ForEach(x =>
                    {
                        destAssay.BranchOrLibNames.Add(x);
                    });
                }
            }
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class MappingPureComponent
    {
        [DataMember]
        public string Tag { get; set; }
        [DataMember]
        public string CompName { get; set; }
        [DataMember]
        public string Desc { get; set; }
        [DataMember]
        public bool IsIncluded { get; set; }

        /// <summary>
        /// Copies all four members, including the IsIncluded flag; a null source leaves the
        /// destination as it was.
        /// </summary>
        public static void Copy(MappingPureComponent destPureComponent, MappingPureComponent sourcePureComponent)
        {
            if (destPureComponent == null)
            {
                destPureComponent = new MappingPureComponent();
            }
            if (sourcePureComponent != null)
            {
                destPureComponent.Tag = sourcePureComponent.Tag;
                destPureComponent.CompName = sourcePureComponent.CompName;
                destPureComponent.Desc = sourcePureComponent.Desc;
                destPureComponent.IsIncluded = sourcePureComponent.IsIncluded;
            }
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class MappingCut
    {
        [DataMember]
        public string Tag { get; set; }
        [DataMember]
        public string Desc { get; set; }
        [DataMember]
        public string OldIBP { get; set; }
        [DataMember]
        public string OldFBP { get; set; }
        [DataMember]
        public string NewIBP { get; set; }
        [DataMember]
        public string NewFBP { get; set; }
        [DataMember]
        public bool IsIncluded { get; set; }
        [DataMember]
        public string Unit { get; set; }
        [DataMember]
        public bool IsLossStream { get; set; }
        [DataMember]
        public double LossFraction { get; set; }
        [DataMember]
        public bool IsPureComponent { get; set; }
        [DataMember]
        public bool IsNonDistCut { get; set; }

        /// <summary>
        /// Copies all twelve members one to one; they are strings, flags and a double, so no nested
        /// instance ends up shared between the two objects.
        /// </summary>
        public static void Copy(MappingCut destCut, MappingCut sourceCut)
        {
            if (destCut == null)
            {
                destCut = new MappingCut();
            }
            if (sourceCut != null)
            {
                destCut.Desc = sourceCut.Desc;
                destCut.IsIncluded = sourceCut.IsIncluded;
                destCut.NewFBP = sourceCut.NewFBP;
                destCut.NewIBP = sourceCut.NewIBP;
                destCut.OldFBP = sourceCut.OldFBP;
                destCut.OldIBP = sourceCut.OldIBP;
                destCut.Tag = sourceCut.Tag;
                destCut.Unit = sourceCut.Unit;
                destCut.IsLossStream = sourceCut.IsLossStream;
                destCut.LossFraction = sourceCut.LossFraction;
                destCut.IsPureComponent = sourceCut.IsPureComponent;
                destCut.IsNonDistCut = sourceCut.IsNonDistCut;
            }
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class MappingProperty
    {
        [DataMember]
        public string Tag { get; set; }
        [DataMember]
        public string Desc { get; set; }
        [DataMember]
        public PropertyInfo PropertyInformation { get; set; }
        [DataMember]
        public string Digit { get; set; }
        [DataMember]
        public string Accuracy { get; set; }
        [DataMember]
        public bool IsIncluded { get; set; }
        [DataMember]
        public string Formula { get; set; }
        [DataMember]
        public bool PreserveFormula { get; set; }
        [DataMember]
        public string SampleValueFromPIMS { get; set; }

        /// <summary>
        /// Copies the nine members; PropertyInformation is the only nested object and is rebuilt
        /// rather than shared.
        /// </summary>
        public static void Copy(MappingProperty destProperty, MappingProperty sourceProperty)
        {
            if (destProperty == null)
            {
                destProperty = new MappingProperty();
            }
            if (sourceProperty != null)
            {
                destProperty.Accuracy = sourceProperty.Accuracy;
                destProperty.Desc = sourceProperty.Desc;
                destProperty.Digit = sourceProperty.Digit;
                destProperty.Formula = sourceProperty.Formula;
                destProperty.IsIncluded = sourceProperty.IsIncluded;
                destProperty.PreserveFormula = sourceProperty.PreserveFormula;
                // A fresh PropertyInfo is assigned even when the source has none, so after a copy
                // the destination's PropertyInformation is an empty object, never null and never
                // the source's instance.
                destProperty.PropertyInformation = new PropertyInfo();
                if (sourceProperty.PropertyInformation != null)
                {
                    PropertyInfo.Copy(destProperty.PropertyInformation, sourceProperty.PropertyInformation);
                }
                destProperty.SampleValueFromPIMS = sourceProperty.SampleValueFromPIMS;
                destProperty.Tag = sourceProperty.Tag;
            }
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class PropertyInfo
    {
        [DataMember]
        public string PropertyName { get; set; }
        [DataMember]
        public string PropertyUnit { get; set; }
        [DataMember]
        public string ParameterValue { get; set; }
        [DataMember]
        public string ParameterUnit { get; set; }
        [DataMember]
        public string Method { get; set; }

        /// <summary>
        /// Copies the five string members; with a null source the destination is left unchanged.
        /// </summary>
        public static void Copy(PropertyInfo destPI, PropertyInfo sourcePI)
        { 
            if (destPI == null)
            {
                destPI = new PropertyInfo();
            }
            if (sourcePI != null)
            {
                destPI.Method = sourcePI.Method;
                destPI.ParameterUnit = sourcePI.ParameterUnit;
                destPI.ParameterValue = sourcePI.ParameterValue;
                destPI.PropertyName = sourcePI.PropertyName;
                destPI.PropertyUnit = sourcePI.PropertyUnit;
            }
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class MappingFactionationMode
    {
        [DataMember]
        public string Tag { get; set; }
        [DataMember]
        public string CutDescription { get; set; }
        [DataMember]
        public string EffectiveCutPoint { get; set; }
        [DataMember]
        public string SITop { get; set; }
        [DataMember]
        public string SIBottom { get; set; }

        /// <summary>
        /// Copies all five string members; with a null source nothing changes.
        /// </summary>
        public static void Copy(MappingFactionationMode destFM, MappingFactionationMode sourceFM)
        {
            if (destFM == null)
            {
                destFM = new MappingFactionationMode();
            }
            if (sourceFM != null)
            {
                destFM.CutDescription = sourceFM.CutDescription;
                destFM.EffectiveCutPoint = sourceFM.EffectiveCutPoint;
                destFM.SIBottom = sourceFM.SIBottom;
                destFM.SITop = sourceFM.SITop;
                destFM.Tag = sourceFM.Tag;
            }
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class MappingPropertyCutMap
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Dictionary<string, bool> Values { get; set; }

        /// <summary>
        /// Merges rather than replaces the Values dictionary: keys that exist only in the
        /// destination survive, and keys from the source are added or overwritten. For example,
        /// destination {A:true, B:false} merged with source {B:true, C:false} gives {A:true,
        /// B:true, C:false}.
        /// </summary>
        public static void Copy(MappingPropertyCutMap destPC, MappingPropertyCutMap sourcePC)
        {
            if (destPC == null)
            {
                destPC = new MappingPropertyCutMap();
            }
            if (sourcePC != null)
            {
                destPC.Name = sourcePC.Name;
                // The destination dictionary is only created when missing, which is what lets its
                // existing entries survive the merge.
                if (destPC.Values == null)
                {
                    destPC.Values = new Dictionary<string, bool>();
                }
                if (sourcePC.Values != null)
                {
                    foreach (KeyValuePair<string, bool> kvp in sourcePC.Values)
                    {
                        // A new key is first added with false and then set on the next line, so
                        // each source key ends with the source's value whether or not it was
                        // already present.
                        if (!destPC.Values.ContainsKey(kvp.Key))
                        {
                            destPC.Values.Add(kvp.Key, false);
                        }
                        destPC.Values[kvp.Key] = kvp.Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs a PIMS-side tag and formula with a VALVARIA-side tag and formula property; all four
    /// members use upper-case wire names that differ from the C# names.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingFormula
    {
        [DataMember(Name="PIMSTag")]
        public string PimsTag { get; set; }
        [DataMember(Name="PIMSFormula")]
        public VALVARIAPimsFormula PimsFormula { get; set; }
        [DataMember(Name="VALVARIATag")]
        public string ValvariaTag { get; set; }
        [DataMember(Name="VALVARIAFormulaProperty")]
        public VALVARIAMappingFormulaProperty ValvariaFormulaProperty { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAPimsFormula
    {
        [DataMember]
        public string PropertyName { get; set; }
        [DataMember]
        public string Expression { get; set; }
        [DataMember]
        public bool PropertyInversion { get; set; }
        [DataMember]
        public string Comment { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// Holds two separate lists of doubles, one of starting values and one of ending values,
        /// each with its own item element name.
        /// </summary>
        [DataMember]
        public VALVARIAMappingPimsRanges Ranges { get; set; }
        [DataMember]
        public bool Suppressed {get;set;}
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingPimsRanges
    {
        [DataMember]
        public VALVARIAMappingPimsStartingRanges StartingRanges { get; set; }
        [DataMember]
        public VALVARIAMappingPimsEndingRanges EndingRanges { get; set; }
    }
    
    /// <summary>
    /// A concrete list of doubles whose serialized items are named StartingRange; the EndingRanges
    /// list below follows the same pattern with EndingRange items.
    /// </summary>
    [CollectionDataContract(Name = "StartingRanges", ItemName = "StartingRange", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingPimsStartingRanges : List<Double>
    {
    }
    [CollectionDataContract(Name = "EndingRanges", ItemName = "EndingRange", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingPimsEndingRanges : List<Double>
    {
    }

    /// <summary>
    /// Serialized under the contract name FormulaProperty. It inherits Tag, PropertyName,
    /// PropertyUnit, ParameterValue, ParameterUnit and Method from its base, and the serializer
    /// writes those base members before the two declared here.
    /// </summary>
    [DataContract(Name = "FormulaProperty", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingFormulaProperty : VALVARIAMappingFormulaPropertyInformation
    {
        [DataMember]
        public string FormualString{ get; set; }
        /// <summary>
        /// Here the generic wrapper is closed over the real
        /// VALVARIAMappingFormulaPropertyInformation class, so each independent property carries
        /// the same six fields as the base of this class.
        /// </summary>
        [DataMember]
        public VALVARIAMappingFormulaIndependentProperties<VALVARIAMappingFormulaPropertyInformation> IndependentProperties {get;set;}
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingFormulaPropertyInformation
    {
        [DataMember]
        public string Tag { get; set; }
        [DataMember]
        public string PropertyName { get;set; }
        [DataMember]
        public string PropertyUnit { get; set; }
        [DataMember]
        public string ParameterValue { get; set; }
        [DataMember]
        public string ParameterUnit { get; set; }
        [DataMember]
        public string Method { get; set; }
    }

    /// <summary>
    /// The name in angle brackets is again a type parameter that hides the class of the same name;
    /// the element type comes from the use site, as in the IndependentProperties member above.
    /// </summary>
    [CollectionDataContract(Name = "IndependentProperties", ItemName = "IndependentProperty", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingFormulaIndependentProperties<VALVARIAMappingFormulaPropertyInformation> : List<VALVARIAMappingFormulaPropertyInformation>
    {
    }

    /// <summary>
    /// This inherits both the formula string and the independent-properties list from
    /// VALVARIAMappingFormulaProperty, plus the base property fields.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIAMappingUserMethod : VALVARIAMappingFormulaProperty
    {
        /// <summary>
        /// These two members are serialized after all the inherited formula and property members.
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string RelatedPropertyName { get; set; }
    }
    
    /// <summary>
    /// Uses DataContract with no explicit namespace, so its contract namespace is derived from the
    /// CLR namespace rather than the one shared by the mapping contracts.
    /// </summary>
    [DataContract]
    public class VALVARIAProperty
    {
        /// <summary>
        /// Each backing field starts as an empty string, so a constructed object formats without
        /// null slots. DataContractSerializer does not run field initializers when it deserializes,
        /// though, so members missing from incoming data come back null.
        /// </summary>
        private string _propertyName = string.Empty;
        [DataMember]
        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }
        private string _propertyUnit = string.Empty;
        [DataMember]
        public string PropertyUnit
        {
            get { return _propertyUnit; }
            set { _propertyUnit = value; }
        }
        private string _parameterValue = string.Empty;
        [DataMember]
        public string ParameterValue
        {
            get { return _parameterValue; }
            set { _parameterValue = value; }
        }
        private string _parameterUnit = string.Empty;
        [DataMember]
        public string ParameterUnit
        {
            get { return _parameterUnit; }
            set { _parameterUnit = value; }
        }
        private string _method = string.Empty;
        [DataMember]
        public string Method
        {
            get { return _method; }
            set { _method = value; }
        }
        private string _dimension = string.Empty;
        [DataMember]
        public string Dimension
        {
            get { return _dimension; }
            set { _dimension = value; }
        }
        private string _parameterDimension = string.Empty;
        [DataMember]
        public string ParameterDimension
        {
            get { return _parameterDimension; }
            set { _parameterDimension = value; }
        }

        private string _cutTemperatureUnit = string.Empty;
        [DataMember]
        public string CutTemperatureUnit
        {
            get { return _cutTemperatureUnit; }
            set { _cutTemperatureUnit = value; }
        }
        private string _ibp = string.Empty;
        [DataMember]
        public string IBP
        {
            get { return _ibp; }
            set { _ibp = value; }
        }
        private string _fbp = string.Empty;
        [DataMember]
        public string FBP
        {
            get { return _fbp; }
            set { _fbp = value; }
        }

        /// <summary>
        /// Leaves every field at its empty-string default.
        /// </summary>
        public VALVARIAProperty() { }

        /// <summary>
        /// Sets eight of the ten members; Dimension and ParameterDimension are not parameters, so
        /// they keep their empty-string defaults.
        /// </summary>
        public VALVARIAProperty(string propName, string propUnit,
            string paraValue, string paraUnit,
            string method, string cutunit,
            string ibp, string fbp)
        {
            this.PropertyName = propName;
            this.PropertyUnit = propUnit;
            this.ParameterValue = paraValue;
            this.ParameterUnit = paraUnit;
            this.Method = method;
            this.CutTemperatureUnit = cutunit;
            this.IBP = ibp;
            this.FBP = fbp;
        }

        /// <summary>
        /// Matches the three composition names exactly and case-sensitively, so "masscomposition"
        /// is treated as an ordinary property.
        /// </summary>
        private bool IsCompositionProp()
        {
            if ((PropertyName == "MassComposition")
                || (PropertyName == "VolumeComposition")
                || (PropertyName == "MoleComposition"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the key as the property name followed by seven colon-separated fields in
        /// parentheses, all inside brackets. Which seven fields are used depends on whether the
        /// property is a composition.
        /// </summary>
        public string ConvertToEngineKey()
        {
            if (IsCompositionProp())
            {
                // For compositions the third slot is the literal "String", the fourth is
                // ParameterValue and the fifth is empty; ParameterUnit and Method are left out.
                // For example, MassComposition with unit wt%, parameter C1, IBP 100, FBP 200 and
                // cut unit C gives [MassComposition(wt%:String:C1::100:200:C)].
                return string.Format("[{0}({1}:{2}:{3}:{4}:{5}:{6}:{7})]",
                    PropertyName, PropertyUnit, "String",
                    ParameterValue, string.Empty, IBP, FBP, CutTemperatureUnit);
            }
            else
            {
                // For other properties all fields appear in declaration order. For example,
                // Density, kg/m3, 15, C, M1, 100, 200, C gives [Density(kg/m3:15:C:M1:100:200:C)].
                return string.Format("[{0}({1}:{2}:{3}:{4}:{5}:{6}:{7})]",
                    PropertyName, PropertyUnit, ParameterValue, ParameterUnit, Method,
                    IBP, FBP, CutTemperatureUnit);
            }
        }

        /// <summary>
        /// Same eight values as the key but all colon-separated inside one pair of brackets, with
        /// no parentheses and no literal "String" slot.
        /// </summary>
        public string ConvertToEngineValue()
        {
            if (IsCompositionProp())
            {
                // For compositions ParameterUnit and Method become two empty slots. The
                // MassComposition example above gives [MassComposition:wt%:C1:::100:200:C].
                return string.Format("[{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}]",
                    PropertyName, PropertyUnit, ParameterValue, string.Empty, string.Empty
                    , IBP, FBP, CutTemperatureUnit);
            }
            else
            {
                // The Density example above gives [Density:kg/m3:15:C:M1:100:200:C].
                return string.Format("[{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}]",
                    PropertyName, PropertyUnit, ParameterValue, ParameterUnit, Method,
                    IBP, FBP, CutTemperatureUnit);
            }
        }
    }

    /// <summary>
    /// Despite the class name, it takes a single vector and uses a fixed exponent of two, so the
    /// result is that vector's Euclidean length.
    /// </summary>
    public class MinkowskiDistance
    {
        public static double Distance(Vector vector)
        {
            int dim = vector.Data.Count;
            // An empty vector returns NaN rather than zero, so callers can tell "no data" apart
            // from a true zero length.
            if (dim <= 0)
            {
                return Double.NaN;
            }
            double area = 0;
            for (int i = 0; i < dim; i++)
            {
                area = area + Math.Pow(vector.Data[i], 2);
            }
            // Raising to 1/2d takes the square root. For example, data [3, 4] sums to 9 + 16 = 25,
            // giving 5. The d suffix matters: integer 1/2 would be 0 and the result would always
            // be 1.
            return Math.Pow(area, 1 / 2d);
        }
    }
    /// <summary>
    /// A growable list of doubles; the constructor creates the list, so Add and Distance work on a
    /// freshly built instance.
    /// </summary>
    public class Vector
    {
        public Vector()
        {
            Data = new List<double>();
        }
        /// <summary>
        /// The setter is public, so the list can be swapped out after construction; Distance reads
        /// whatever list Data holds at the time of the call.
        /// </summary>
        public List<double> Data { get; set; }

        public void Add(double v)
        {
            Data.Add(v);
        }
    }
}
