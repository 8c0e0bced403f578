/*
 * Models an assay document as data contracts: the root, named "Assays", holds modes. Each mode
 * holds atmospheric and vacuum towers plus crudes, crudes hold properties and cuts, and cuts hold
 * properties and a composition of components that carry their own properties. Each class has a
 * Copy method that builds a new object graph, and the static helpers on the root copy one
 * collection by calling each element's Copy. Copying a mode therefore reaches down to every
 * property. Strings are shared between original and copy, lists and nested objects are recreated,
 * and null collections or towers stay null.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    [DataContract(Name = "Assays")]
    public class AFAMPIMSXmlStructure
    {
        /// <summary>
        /// Only members marked DataMember are serialized on a DataContract type, so this instance
        /// field is never written even though its text matches the Modes member name.
        /// </summary>
        public String MODES = "Modes";

        [DataMember(Name = "Modes")]
        public VALVARIAModes<VALVARIAMode> Modes { get; set; }

        /// <summary>
        /// Returns a new List holding the same strings in enumeration order, so the copy is
        /// unaffected by later changes to the source. A lazy sequence is enumerated here, once.
        /// Null gives null and an empty sequence gives an empty list.
        /// </summary>
        public static IEnumerable<string> CopyReferences(IEnumerable<string> origReferences)
        {
            if (origReferences == null)
                return null;

            List<string> ret = new List<string>();

            foreach (var reference in origReferences)
            {
                ret.Add(reference);
            }

            return ret;
        }

        /// <summary>
        /// Builds a new list by calling Copy on each property in order, so edits to a copied
        /// property do not reach the original. A null list gives null, and a null element throws
        /// NullReferenceException when its Copy is called.
        /// </summary>
        public static VALVARIAProperties<VALVARIAProperty> CopyProperties(VALVARIAProperties<VALVARIAProperty> origProperties)
        {
            if (origProperties == null)
                return null;

            var ret = new VALVARIAProperties<VALVARIAProperty>();

            foreach (var property in origProperties)
            {
                var retProperty = property.Copy();

                ret.Add(retProperty);
            }

            return ret;
        }

        /// <summary>
        /// Follows the CopyProperties pattern for components, which in turn copy their own property
        /// lists.
        /// </summary>
        public static VALVARIAComponents<VALVARIAComponentMapPIMS> CopyComponents(VALVARIAComponents<VALVARIAComponentMapPIMS> origComponents)
        {
            if (origComponents == null)
                return null;

            var ret = new VALVARIAComponents<VALVARIAComponentMapPIMS>();

            foreach (var component in origComponents)
            {
                var retComponent = component.Copy();

                ret.Add(retComponent);
            }

            return ret;
        }

        /// <summary>
        /// Follows the CopyProperties pattern for cuts, each of which copies its properties and
        /// composition.
        /// </summary>
        public static VALVARIACuts<VALVARIACut> CopyCuts(VALVARIACuts<VALVARIACut> origCuts)
        {
            if (origCuts == null)
                return null;

            var ret = new VALVARIACuts<VALVARIACut>();

            foreach (var cut in origCuts)
            {
                var retCut = cut.Copy();

                ret.Add(retCut);
            }

            return ret;
        }

        /// <summary>
        /// Follows the CopyProperties pattern for crudes, each of which copies its properties, cost
        /// and cuts.
        /// </summary>
        public static VALVARIACrudes<VALVARIACrude> CopyCrudes(VALVARIACrudes<VALVARIACrude> origCrudes)
        {
            if (origCrudes == null)
                return null;

            var ret = new VALVARIACrudes<VALVARIACrude>();

            foreach (var crude in origCrudes)
            {
                var retCrude = crude.Copy();

                ret.Add(retCrude);
            }

            return ret;
        }
    }

    /// <summary>
    /// The type parameter shadows the VALVARIAMode class name; serialized items appear as "Mode"
    /// elements under "Modes".
    /// </summary>
    [CollectionDataContract(Name = "Modes", ItemName = "Mode")]
    public class VALVARIAModes<VALVARIAMode> : List<VALVARIAMode>
    {
    }

    [DataContract]
    public class VALVARIAMode
    {
        /// <summary>
        /// Each constant's text equals the name of one property of this class.
        /// </summary>
        public const string DESCRIPTION = "Description";
        public const string NAME = "Name";
        public const string ATMOSPHERIC = "Atmospheric";
        public const string CRUDES = "Crudes";
        public const string SOURCE = "Source";
        public const string UPDATED = "Updated";
        public const string VACUUM = "Vacuum";

        [DataMember()]
        public String Description { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public VALVARIATower Atmospheric { get; set; }

        [DataMember]
        public IEnumerable<string> References { get; set; }

        [DataMember]
        public VALVARIACrudes<VALVARIACrude> Crudes { get; set; }

        [DataMember]
        public String Source { get; set; }

        [DataMember]
        public DateTime Updated { get; set; }

        [DataMember]
        public VALVARIATower Vacuum { get; set; }

        /// <summary>
        /// Towers are copied only when present. References becomes a new List&lt;string&gt;
        /// whatever sequence type the original held. Updated is a DateTime value, so plain
        /// assignment copies it.
        /// </summary>
        public VALVARIAMode Copy()
        {
            var ret = new VALVARIAMode()
            {
                Description = this.Description,
                Name = this.Name,
                Atmospheric = Atmospheric != null ? Atmospheric.Copy() : null,
                References = AFAMPIMSXmlStructure.CopyReferences(References),
                Crudes = AFAMPIMSXmlStructure.CopyCrudes(Crudes),
                Source = Source,
                Updated = Updated,
                Vacuum = Vacuum != null ? Vacuum.Copy() : null
            };

            return ret;
        }
    }

    [CollectionDataContract(Name = "Crudes", ItemName = "Crude")]
    public class VALVARIACrudes<VALVARIACrude> : List<VALVARIACrude>
    {
    }

    [DataContract]
    public class VALVARIACrude
    {
        public const string DESCRIPTION = "Description";
        public const string NAME = "Name";
        public const string PROPERTIES = "Properties";
        public const string BASIS = "Basis";
        public const string COST = "Cost";
        public const string GROUP = "Group";
        public const string LIQUID = "Liquid";
        public const string CUTS = "Cuts";

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember(Name = "Properties")]
        public VALVARIAProperties<VALVARIAProperty> Properties { get; set; }

        [DataMember]
        public String Basis { get; set; }

        [DataMember]
        public DataValue Cost { get; set; }

        [DataMember]
        public int Group { get; set; }

        [DataMember]
        public bool Liquid { get; set; }

        [DataMember(Name = "Cuts")]
        public VALVARIACuts<VALVARIACut> Cuts { get; set; }

        /// <summary>
        /// Cost is cloned through DataValue.Copy when present, so the two crudes never share a cost
        /// object. Group and Liquid are value types, so assignment copies them.
        /// </summary>
        public VALVARIACrude Copy()
        {
            var ret = new VALVARIACrude()
            {
                Description = Description,
                Name = Name,
                Properties = AFAMPIMSXmlStructure.CopyProperties(this.Properties),
                Basis = Basis,
                Cost = Cost != null ? Cost.Copy() : null,
                Group = Group,
                Liquid = Liquid,
                Cuts = AFAMPIMSXmlStructure.CopyCuts(Cuts)
            };

            return ret;
        }
    }

    [CollectionDataContract(Name = "Cuts", ItemName = "Cut")]
    public class VALVARIACuts<VALVARIACut> : List<VALVARIACut>
    {
    }

    [DataContract]
    public class VALVARIACut
    {
        public const string DESCRIPTION = "Description";
        public const string NAME = "Name";
        public const string PROPERTIES = "Properties";
        public const string COMPOSITION = "Composition";

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember(Name = "Properties")]
        public VALVARIAProperties<VALVARIAProperty> Properties { get; set; }

        /// <summary>
        /// Written under the member name Composition, while its items are written as Component
        /// elements, following the collection contract on VALVARIAComponents.
        /// </summary>
        [DataMember]
        public VALVARIAComponents<VALVARIAComponentMapPIMS> Composition { get; set; }

        public VALVARIACut Copy()
        {
            var ret = new VALVARIACut()
            {
                Description = Description,
                Name = Name,
                Properties = AFAMPIMSXmlStructure.CopyProperties(this.Properties),
                Composition = AFAMPIMSXmlStructure.CopyComponents(Composition),
            };

            return ret;
        }      
    }
   
    [CollectionDataContract(Name = "Properties", ItemName = "Property")]
    public class VALVARIAProperties<VALVARIAProperty> : List<VALVARIAProperty>
    {
    }

    [DataContract]
    public class VALVARIAProperty
    {
        public const string DESCRIPTION = "Description";
        public const string NAME = "Name";
        public const string STRINGVALUE = "StringValue";
        public const string VALUE = "Value";

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public IEnumerable<string> References { get; set; }

        [DataMember]
        public String StringValue { get; set; }

        /// <summary>
        /// A property built with new starts with Value at VALVARIAPreDefineValue.PimsEmptyValue
        /// rather than 0. DataContractSerializer creates objects without running field
        /// initializers, so a deserialized property that has no Value element holds 0 instead.
        /// </summary>
        double _value = VALVARIAPreDefineValue.PimsEmptyValue;

        [DataMember]
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Value is read through its property, so the copy also keeps the empty marker when the
        /// original still has it.
        /// </summary>
        public VALVARIAProperty Copy()
        {
            var ret = new VALVARIAProperty()
            {
                Description = Description,
                Name = Name,
                References = AFAMPIMSXmlStructure.CopyReferences(References),
                StringValue = StringValue,
                Value = Value
            };

            return ret;
        }
    }

    /// <summary>
    /// All five members are doubles, so Copy's member-by-member assignment gives a copy that shares
    /// nothing with the original.
    /// </summary>
    public class DataValue
    {
        [DataMember]
        public double Fix { get; set; }

        [DataMember]
        public double IPrice { get; set; }

        [DataMember]
        public double Max { get; set; }

        [DataMember]
        public double Min { get; set; }

        [DataMember]
        public double Value { get; set; }

        public DataValue Copy()
        {
            var ret = new DataValue()
            {
                Fix = Fix,
                IPrice = IPrice,
                Max = Max,
                Min = Min,
                Value = Value
            };

            return ret;
        }
    }

    [CollectionDataContract(Name = "Components", ItemName = "Component")]
    public class VALVARIAComponents<VALVARIAComponentMapPIMS> : List<VALVARIAComponentMapPIMS>
    {
    }

    /// <summary>
    /// No DataContract on this class, unlike VALVARIACut, so its DataMember marks may not be
    /// honoured by the serializer.
    /// </summary>
    public class VALVARIAComponentMapPIMS
    {
        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember(Name = "Properties")]
        public VALVARIAProperties<VALVARIAProperty> Properties { get; set; }

        /// <summary>
        /// CopyProperties gives the copied component its own property objects, and a null list
        /// stays null.
        /// </summary>
        public VALVARIAComponentMapPIMS Copy()
        {
            var ret = new VALVARIAComponentMapPIMS()
            {
                Description = Description,
                Name = Name,
                Properties = AFAMPIMSXmlStructure.CopyProperties(this.Properties)
            };

            return ret;
        }
    }

    /// <summary>
    /// Utilities reuses the property list type, and Copy gives the new tower its own list of copied
    /// properties.
    /// </summary>
    public class VALVARIATower
    {
        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public double ModeValue { get; set; }

        [DataMember]
        public VALVARIAProperties<VALVARIAProperty> Utilities { get; set; }

        public VALVARIATower Copy()
        {
            var ret = new VALVARIATower()
            {
                Description = Description,
                Name = Name,
                ModeValue = ModeValue,
                Utilities = AFAMPIMSXmlStructure.CopyProperties(this.Utilities)
            };

            return ret;
        }
    }
}
