/*
 * Holds one named property or parameter entry: text fields for names, group, dimension, units,
 * method and curve type, a nullable number, and an untyped object value. Only the ParameterValue,
 * ParameterObjectValue, ParameterUnit and ParameterName setters raise change notifications. An
 * instance can be filled from another one with Copy, written to XML text, or written as a flat
 * JSON object tagged with a fixed "Name". ParseJsonObject reads that JSON shape back. The two JSON
 * writers build the same keys and skip null text and an empty number, so a round trip leaves those
 * fields untouched on the reading side.
 */
using System;
using System.IO;
using System.Json;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// In data-contract serialization the element is named "PropertyInstance" in the given
    /// namespace, and only members marked DataMember take part. That leaves out Record and both
    /// IsCustomized flags.
    /// </summary>
    [Serializable]
    [DataContract(Name = "PropertyInstance", Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.UI.Infrastructure")]
    public class VALVARIAPropertyParameter : System.ComponentModel.INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Bindings that listen here hear only about the four properties with backing fields; the
        /// auto-properties change silently.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name. When nothing is subscribed, no
        /// event is raised.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion

        /// <summary>
        /// The data-contract name is "Name", but the JSON methods write this value under
        /// "PropertyName", because their "Name" key holds the fixed type tag.
        /// </summary>
        [DataMember(Name = "Name")]
        public string PropertyName { get; set; }

        [DataMember(Name = "Group")]
        public string Group { get; set; }

        [DataMember(Name = "DimensionName")]
        public string DimensionName { get; set; }

        [DataMember(Name = "UnitValue")]
        public string UnitValue { get; set; }

        /// <summary>
        /// Null means no numeric value; the JSON writers then leave out the "ParameterValue" key
        /// entirely.
        /// </summary>
        private double? _parameterValue;
        [DataMember(Name = "ParameterValue")]
        public double? ParameterValue
        {
            get
            {
                return _parameterValue;
            }
            set
            {
                _parameterValue = value;
                OnPropertyChanged("ParameterValue");
            }
        }

        /// <summary>
        /// Can hold any object, but JSON output keeps only its ToString text, so parsing gives back
        /// a string: a boxed int 5 returns as "5".
        /// </summary>
        private object _parameterObjectValue;
        [DataMember(Name = "ObjectValue")]
        public Object ParameterObjectValue
        {
            get
            {
                return _parameterObjectValue;
            }
            set
            {
                _parameterObjectValue = value;
                OnPropertyChanged("ParameterObjectValue");
            }
        }

        private string _parameterUnit;
        [DataMember(Name = "ParameterUnit")]
        public string ParameterUnit
        {
            get
            {
                return _parameterUnit;
            }
            set
            {
                _parameterUnit = value;
                OnPropertyChanged("ParameterUnit");
            }
        }

        [DataMember(Name = "ParameterUnitValue")]
        public string ParameterUnitValue { get; set; }
        [DataMember(Name = "CurveType")]
        public string CurveType { get; set; }
        [DataMember(Name = "Method")]
        public string Method { get; set; }

        private string _parameterName;
        [DataMember(Name = "ParameterName")]
        public string ParameterName
        {
            get { return _parameterName; }
            set
            {
                _parameterName = value;
                OnPropertyChanged("ParameterName");
            }
        }

        /// <summary>
        /// NonSerialized keeps this out of binary serialization, XmlIgnore keeps the property out
        /// of XmlSerializer, and it has no DataMember, so Record is never written by any of the
        /// paths here.
        /// </summary>
        [NonSerialized]
        private VALVARIADataRecord _record;

        [XmlIgnore]
        public VALVARIADataRecord Record
        {
            get { return _record; }
            set { _record = value; }
        }

        /// <summary>
        /// These flags lack DataMember, so only the XML export and the two JSON methods carry them.
        /// </summary>
        public bool IsCustomizedParameterUnitValue { get; set; }
        public bool IsCustomizedPropertyUnitValue { get; set; }

        #region Extension Area


        /// <summary>
        /// A null source leaves this instance unchanged. Each value is assigned through its
        /// property, so the four notifying setters raise PropertyChanged even when the value is the
        /// same. Record and ParameterObjectValue are copied as references, so both instances share
        /// those objects afterwards.
        /// </summary>
        public void Copy(VALVARIAPropertyParameter source)
        {
            if (source == null)
                return;
            this.PropertyName = source.PropertyName;
            this.DimensionName = source.DimensionName;
            this.Group = source.Group;
            this.ParameterUnit = source.ParameterUnit;
            this.ParameterUnitValue = source.ParameterUnitValue;
            this.ParameterObjectValue = source.ParameterObjectValue;
            this.ParameterValue = source.ParameterValue;
            this.UnitValue = source.UnitValue;
            this.Record = source.Record;
            this.ParameterName = source.ParameterName;
            this.Method = source.Method;
            this.CurveType = source.CurveType;
            this.IsCustomizedParameterUnitValue = source.IsCustomizedParameterUnitValue;
            this.IsCustomizedPropertyUnitValue = source.IsCustomizedPropertyUnitValue;
        }

        /// <summary>
        /// Serializes with XmlSerializer for the runtime type, so a subclass's public properties
        /// are included. Record is skipped because of XmlIgnore. The text is built in a
        /// StringWriter, and the result is returned as a string.
        /// </summary>
        public string ExportDataString()
        {
            using (var ms = new StringWriter())
            {
                var serializer = new XmlSerializer(this.GetType());
                serializer.Serialize(ms, this);
                return ms.ToString();
            }
        }

        /// <summary>
        /// Builds the same keys as ConvertToJson but returns the JSON text instead of the object; a
        /// change to the key set belongs in both.
        /// </summary>
        public string ExportJsonDataString()
        {
            JsonObject parainfo = new JsonObject();
            // ParseJsonObject accepts only objects whose "Name" is exactly this tag and ignores
            // any other object completely.
            parainfo.Add("Name", new JsonPrimitive("VALVARIAPropertyParameter"));
            if (this.PropertyName != null)
            {
                parainfo.Add("PropertyName", new JsonPrimitive(this.PropertyName));
            }

            if (this.DimensionName != null)
            {
                parainfo.Add("DimensionName", new JsonPrimitive(this.DimensionName));
            }

            if (this.Group != null)
            {
                parainfo.Add("Group", new JsonPrimitive(this.Group));
            }

            if (this.ParameterUnit != null)
            {
                parainfo.Add("ParameterUnit", new JsonPrimitive(this.ParameterUnit));
            }

            if (this.ParameterUnitValue != null)
            {
                parainfo.Add("ParameterUnitValue", new JsonPrimitive(this.ParameterUnitValue));
            }

            if (this.ParameterObjectValue != null)
            {
                // Only the ToString text of the object is stored, and it is stored as a JSON
                // string.
                parainfo.Add("ParameterObjectValue", new JsonPrimitive(this.ParameterObjectValue.ToString()));
            }

            // An empty nullable writes no key at all rather than a JSON null.
            if (this.ParameterValue.HasValue)
            {
                parainfo.Add("ParameterValue", new JsonPrimitive(this.ParameterValue.Value));
            }

            if (this.UnitValue != null)
            {
                parainfo.Add("UnitValue", new JsonPrimitive(this.UnitValue));
            }

            if (this.ParameterName != null)
            {
                parainfo.Add("ParameterName", new JsonPrimitive(this.ParameterName));
            }

            if (this.Method != null)
            {
                parainfo.Add("Method", new JsonPrimitive(this.Method));
            }

            if (this.CurveType != null)
            {
                parainfo.Add("CurveType", new JsonPrimitive(this.CurveType));
            }

            // The boolean flags have no empty state, so they are written every time.
            parainfo.Add("IsCustomizedParameterUnitValue", new JsonPrimitive(this.IsCustomizedParameterUnitValue));
            parainfo.Add("IsCustomizedPropertyUnitValue", new JsonPrimitive(this.IsCustomizedPropertyUnitValue));

            return parainfo.ToString();
        }

        /// <summary>
        /// Returns the JsonObject itself so a caller can nest it inside a larger JSON document.
        /// ExportJsonDataString produces the same content as text.
        /// </summary>
        public JsonObject ConvertToJson()
        {
            JsonObject propertyValue = new JsonObject();
            propertyValue.Add("Name", new JsonPrimitive("VALVARIAPropertyParameter"));
            if (this.PropertyName != null)
            {
                propertyValue.Add("PropertyName", new JsonPrimitive(this.PropertyName));
            }

            if (this.DimensionName != null)
            {
                propertyValue.Add("DimensionName", new JsonPrimitive(this.DimensionName));
            }

            if (this.Group != null)
            {
                propertyValue.Add("Group", new JsonPrimitive(this.Group));
            }

            if (this.ParameterUnit != null)
            {
                propertyValue.Add("ParameterUnit", new JsonPrimitive(this.ParameterUnit));
            }

            if (this.ParameterUnitValue != null)
            {
                propertyValue.Add("ParameterUnitValue", new JsonPrimitive(this.ParameterUnitValue));
            }

            if (this.ParameterObjectValue != null)
            {
                propertyValue.Add("ParameterObjectValue", new JsonPrimitive(this.ParameterObjectValue.ToString()));
            }

            if (this.ParameterValue.HasValue)
            {
                propertyValue.Add("ParameterValue", new JsonPrimitive(this.ParameterValue.Value));
            }

            if (this.UnitValue != null)
            {
                propertyValue.Add("UnitValue", new JsonPrimitive(this.UnitValue));
            }

            if (this.ParameterName != null)
            {
                propertyValue.Add("ParameterName", new JsonPrimitive(this.ParameterName));
            }

            if (this.Method != null)
            {
                propertyValue.Add("Method", new JsonPrimitive(this.Method));
            }

            if (this.CurveType != null)
            {
                propertyValue.Add("CurveType", new JsonPrimitive(this.CurveType));
            }

            propertyValue.Add("IsCustomizedParameterUnitValue", new JsonPrimitive(this.IsCustomizedParameterUnitValue));
            propertyValue.Add("IsCustomizedPropertyUnitValue", new JsonPrimitive(this.IsCustomizedPropertyUnitValue));

            return propertyValue;
        }

        /// <summary>
        /// Expects a non-null object. If "Name" is missing or differs from the type tag, nothing is
        /// assigned. Otherwise each key that is present overwrites its field through the property,
        /// and each absent key keeps its current value. Reading the output of ConvertToJson
        /// therefore restores everything except Record, and restores the object value as a string.
        /// </summary>
        public void ParseJsonObject(JsonObject parajson)
        {
            if (parajson.ContainsKey("Name") == true && String.Equals(parajson["Name"].ReadAs(typeof(string)).ToString(), "VALVARIAPropertyParameter"))
            {
                if (parajson.ContainsKey("PropertyName") == true)
                {
                    this.PropertyName = parajson["PropertyName"].ReadAs(typeof(string)).ToString();
                }

                if (parajson.ContainsKey("DimensionName") == true)
                {
                    this.DimensionName = parajson["DimensionName"].ReadAs(typeof(string)).ToString();
                }

                if (parajson.ContainsKey("Group") == true)
                {
                    this.Group = parajson["Group"].ReadAs(typeof(string)).ToString();
                }

                if (parajson.ContainsKey("ParameterUnit") == true)
                {
                    this.ParameterUnit = parajson["ParameterUnit"].ReadAs(typeof(string)).ToString();
                }

                if (parajson.ContainsKey("ParameterUnitValue") == true)
                {
                    this.ParameterUnitValue = parajson["ParameterUnitValue"].ReadAs(typeof(string)).ToString();
                }

                if (parajson.ContainsKey("ParameterObjectValue") == true)
                {
                    // The value comes back as its string text, whatever type it had when exported.
                    this.ParameterObjectValue = parajson["ParameterObjectValue"].ReadAs(typeof(string)).ToString();
                }

                if (parajson.ContainsKey("ParameterValue") == true)
                {
                    // The number is read as a double and boxed, then unwrapped by the nullable
                    // cast; for example 12.5 is stored as 12.5.
                    this.ParameterValue = parajson["ParameterValue"].ReadAs(typeof(double)) as double?;
                }

                if (parajson.ContainsKey("UnitValue") == true)
                {
                    this.UnitValue = parajson["UnitValue"].ReadAs(typeof(string)).ToString();
                }


                if (parajson.ContainsKey("ParameterName") == true)
                {
                    this.ParameterName = parajson["ParameterName"].ReadAs(typeof(string)).ToString();
                }

                if (parajson.ContainsKey("Method") == true)
                {
                    this.Method = parajson["Method"].ReadAs(typeof(string)).ToString();
                }

                if (parajson.ContainsKey("CurveType") == true)
                {
                    this.CurveType = parajson["CurveType"].ReadAs(typeof(string)).ToString();
                }

                if (parajson.ContainsKey("IsCustomizedParameterUnitValue") == true)
                {
                    // Reads the JSON boolean written by the export methods.
                    this.IsCustomizedParameterUnitValue = parajson["IsCustomizedParameterUnitValue"].ReadAs<bool>();
                }

                if (parajson.ContainsKey("IsCustomizedPropertyUnitValue") == true)
                {
                    this.IsCustomizedPropertyUnitValue = parajson["IsCustomizedPropertyUnitValue"].ReadAs<bool>();
                }
            }
        }

        #endregion



    }
}
