/*
 * Models the rows and cells of an assay table. A property instance is named by a property, its
 * unit, and a parameter value and unit; a cut value pairs a cut with a property instance. Each
 * list looks an entry up before creating it, so a repeated Create returns the stored object
 * instead of adding a duplicate, and Remove does nothing when nothing matches. Values are located
 * through the Equals of their stored cut and property objects, so matching depends on those types'
 * equality rather than on membership in the other lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAPropertyInstanceInformationList
    {
        #region instance fields

        private List<VALVARIAPropertyInstanceInformation> _properties = new List<VALVARIAPropertyInstanceInformation>();

        #endregion

        #region Publi methods

        public List<VALVARIAPropertyInstanceInformation> Properties { get => _properties; }

        /// <summary>
        /// Matches on the four identifying strings with ordinal comparison and returns the first
        /// hit or null. PimsTag and Method are not compared, so instances that differ only there
        /// are treated as one.
        /// </summary>
        public VALVARIAPropertyInstanceInformation Find(string propName, string propUnit, string paraValue, string paraUnit)
        {
            return _properties.FirstOrDefault(x =>
            {
                if (x.PropertyName != propName)
                {
                    return false;
                }

                if (x.PropertyUnit != propUnit)
                {
                    return false;
                }

                if (x.ParameterValue != paraValue)
                {
                    return false;
                }

                if (x.ParameterUnit != paraUnit)
                {
                    return false;
                }

                return true;
            }
            );
        }

        /// <summary>
        /// A newly created instance has null PimsTag and Method; on a hit, the stored instance is
        /// returned unchanged, whatever those fields hold.
        /// </summary>
        public VALVARIAPropertyInstanceInformation Create(string propName, string propUnit, string paraValue, string paraUnit)
        {
            var instance = Find(propName, propUnit, paraValue, paraUnit);

            if (instance != null)
            {
                return instance;
            }

            var newInstance = new VALVARIAPropertyInstanceInformation(propName, propUnit, paraValue, paraUnit);

            _properties.Add(newInstance);

            return newInstance;
        }

        public void Remove(string propName, string propUnit, string paraValue, string paraUnit)
        {
            var instance = Find(propName, propUnit, paraValue, paraUnit);

            if (instance != null)
            {
                _properties.Remove(instance);
            }
        }
        #endregion
    }

    /// <summary>
    /// One property row. The four strings the constructor sets identify it in lookups, while
    /// PimsTag and Method are extra data.
    /// </summary>
    public class VALVARIAPropertyInstanceInformation
    {
        #region Ctor

        public VALVARIAPropertyInstanceInformation()
        {
        }

        public VALVARIAPropertyInstanceInformation(string propName, string propUnit, string paraValue, string paraUnit)
        {
            PropertyName = propName;
            PropertyUnit = propUnit;
            ParameterValue = paraValue;
            ParameterUnit = paraUnit;
        }

        #endregion

        #region Properties

        public string PropertyName { get; set; }

        public string PropertyUnit { get; set; }

        public string ParameterValue { get; set; }

        public string ParameterUnit { get; set; }

        public string PimsTag { get; set; }

        public string Method { get; set; }

        /// <summary>
        /// Builds a readable label: the property name, then the unit in parentheses, then the
        /// parameter. A numeric parameter is written with '@' followed by its unit; any other
        /// parameter is written with 'of' and no unit. For example, name Density, unit kg/m3, value
        /// 15 and unit C give 'Density (kg/m3) @ 15 C', while value 'Residue' gives 'Density
        /// (kg/m3) of Residue'.
        /// </summary>
        public string Description
        {
            get
            {
                string descriptionText = string.Empty;

                string spacing = " ";

                string property = "(";

                string propertyEnd = ")";

                string parameter = "@";

                string other = "of";

                if (!string.IsNullOrEmpty(PropertyName))
                {
                    descriptionText = PropertyName;
                }

                else
                {
                    // Without a property name the label is empty, whatever the other fields hold.
                    return descriptionText;
                }

                if (!string.IsNullOrEmpty(PropertyUnit))
                {
                    descriptionText += $"{spacing}{property}{PropertyUnit}{propertyEnd}";
                }

                if (!string.IsNullOrEmpty(ParameterValue))
                {
                    double parameterValue = double.NaN;

                    // Parsing uses the current culture and only decides the wording; the stored
                    // text, not the parsed number, goes into the label.
                    if (double.TryParse(ParameterValue, out parameterValue))
                    {
                        descriptionText += $"{spacing}{parameter}{spacing}{ParameterValue}";

                        if (!string.IsNullOrEmpty(ParameterUnit))
                        {
                            descriptionText += $"{spacing}{ParameterUnit}";
                        }
                    }

                    else
                    {
                        descriptionText += $"{spacing}{other}{spacing}{ParameterValue}";
                    }
                }

                return descriptionText;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Compares Method as well as the four identifying strings, unlike the lists' Find. It is
        /// an overload taking this type, not an override of object.Equals, so it runs only where
        /// the argument is statically typed as this class, as in the value list's Find.
        /// </summary>
        public bool Equals(VALVARIAPropertyInstanceInformation property)
        {
            if (property.PropertyName != PropertyName)
            {
                return false;
            }

            if (property.PropertyUnit != PropertyUnit)
            {
                return false;
            }

            if (property.ParameterValue != ParameterValue)
            {
                return false;
            }

            if (property.ParameterUnit != ParameterUnit)
            {
                return false;
            }

            if (property.Method != Method)
            {
                return false;
            }

            return true;
        }

        #endregion
    }

    public class VALVARIACutPropertyValueList
    {
        private List<VALVARIACutPropertyValue> _values = new List<VALVARIACutPropertyValue>();

        public List<VALVARIACutPropertyValue> Values { get => _values; }

        /// <summary>
        /// Returns null for a null cut or property. Otherwise it returns the first value whose
        /// stored cut and property compare equal; the property is compared through the five-field
        /// Equals above, so an instance with a different Method does not match.
        /// </summary>
        public VALVARIACutPropertyValue Find(VALVARIACutDescriptionInformation cdi, VALVARIAPropertyInstanceInformation pii)
        {
            if (cdi == null || pii == null)
            {
                return null;
            }

            return _values.FirstOrDefault(x => x.CutDescritionInfo.Equals(cdi) && x.PropertyDescriptionInfo.Equals(pii));
        }

        /// <summary>
        /// The optional number is used only when a new value is made. For an existing pair it is
        /// ignored and the stored number is kept, so changing it goes through CutPropertyValue.
        /// </summary>
        public VALVARIACutPropertyValue Create(VALVARIACutDescriptionInformation cdi, VALVARIAPropertyInstanceInformation pii, double? cutPropValue = null)
        {
            var value = Find(cdi, pii);

            if (value != null)
            {
                return value;
            }

            var newValue = new VALVARIACutPropertyValue(cdi, pii, cutPropValue);

            _values.Add(newValue);

            return newValue;
        }

        public void Remove(VALVARIACutDescriptionInformation cdi, VALVARIAPropertyInstanceInformation pii)
        {
            var value = Find(cdi, pii);

            if (value != null)
            {
                _values.Remove(value);
            }
        }
    }

    /// <summary>
    /// One cell of the table; a null CutPropertyValue means the pair exists without a number.
    /// </summary>
    public class VALVARIACutPropertyValue
    {
        public VALVARIACutPropertyValue(VALVARIACutDescriptionInformation cdi, VALVARIAPropertyInstanceInformation pii, double? cutPropValue = null)
        {
            CutDescritionInfo = cdi;
            PropertyDescriptionInfo = pii;
            CutPropertyValue = cutPropValue;
        }

        public VALVARIACutDescriptionInformation CutDescritionInfo { get; set; }

        public VALVARIAPropertyInstanceInformation PropertyDescriptionInfo { get; set; }

        public double? CutPropertyValue { get; set; }
    }
}
