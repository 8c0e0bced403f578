/*
 * Describes one independent property of a user-defined formula entirely as strings. The parameter
 * value is kept in two linked forms: a text number and a string encoded by VALVARIAUtility.
 * Setting either form through its property updates the other, and ResetParameterValue decides
 * whether a new encoded string is applied at all. Constructors and
 * UpdateFormulaIndependentProperty assign through the properties, so the encoded form is derived
 * as soon as a parameter value is passed in. IBP, FBP and CutTemperatureUnit are set only by the
 * eight-argument constructor or their own setters.
 */
using BelneLia.TorroRex.Infrastructure;
using System;

namespace BelneLia.TorroRex.Utility
{
    [Serializable]
    public class VALVARIAFormulaIndependentProperty
    {
        private string _PropertyName = string.Empty;
        public string PropertyName
        {
            get { return _PropertyName; }
            set { _PropertyName = value; }
        }

        private string _PropertyUnit = string.Empty;
        public string PropertyUnit
        {
            get { return _PropertyUnit; }
            set { _PropertyUnit = value; }
        }

        private string _PropertyParameterValue = string.Empty;
        public string PropertyParameterValue
        {
            get { return _PropertyParameterValue; }
            set
            {
                // An unchanged text value returns early, so assigning the same value again does
                // not re-encode it.
                if (value != _PropertyParameterValue)
                {
                    _PropertyParameterValue = value;
                    if (!string.IsNullOrEmpty(_PropertyParameterValue))
                    {
                        double valueDouble = 0;
                        // Parsing uses the current culture. A non-empty value that fails to parse
                        // is stored, but the previous encoded string is left in place. For
                        // example, assigning "abc" after "2" keeps the encoding of 2.
                        bool convSucc = double.TryParse(_PropertyParameterValue, out valueDouble);
                        if (convSucc)
                        {
                            _PropertyParameterValueBinary = VALVARIAUtility.DoubleToHexString(valueDouble);
                        }
                    }
                    else
                    {
                        // Clearing the text form also clears the encoded form.
                        _PropertyParameterValueBinary = string.Empty;
                    }
                }
            }
        }

        private string _PropertyParameterValueBinary = string.Empty;
        public string PropertyParameterValueBinary
        {
            get { return _PropertyParameterValueBinary; }
            set 
            {
                // ResetParameterValue turns no-op assignments into nothing. This includes an empty
                // string while the stored text and encoding still match.
                if (ResetParameterValue(value))
                {
                    _PropertyParameterValueBinary = value;
                    double valueDouble = VALVARIAUtility.HexStringToDouble(value);
                    // When the decoded value is NaN, the text form is cleared.
                    if (double.IsNaN(valueDouble))
                    {
                        this.PropertyParameterValue = string.Empty;
                    }
                    else
                    {
                        // Assigning the text runs the other setter, which re-encodes the ToString
                        // result, and that may differ from the given string. The next line
                        // therefore restores the exact encoded string the caller passed.
                        this.PropertyParameterValue = valueDouble.ToString();
                        _PropertyParameterValueBinary = value;
                    }
                }
            }
        }

        private string _PropertyParameterUnit = string.Empty;
        public string PropertyParameterUnit
        {
            get { return _PropertyParameterUnit; }
            set { _PropertyParameterUnit = value; }
        }

        private string _PropertyMethod = string.Empty;
        public string PropertyMethod
        {
            get { return _PropertyMethod; }
            set { _PropertyMethod = value; }
        }

        public VALVARIAFormulaIndependentProperty()
        {
        }

        public VALVARIAFormulaIndependentProperty(string propName, string propUnit, string paraVal, string paraUnit, string propMethod)
        {
            this.PropertyName = propName;
            this.PropertyUnit = propUnit;
            // Because this goes through the setter, PropertyParameterValueBinary is derived from
            // paraVal here.
            this.PropertyParameterValue = paraVal;
            this.PropertyParameterUnit = paraUnit;
            this.PropertyMethod = propMethod;
        }

        public VALVARIAFormulaIndependentProperty(string propName, string propUnit, string paraVal, string paraUnit, string propMethod, string ibp, string fbp, string cutTemperatureUnit)
        {
            this.PropertyName = propName;
            this.PropertyUnit = propUnit;
            this.PropertyParameterValue = paraVal;
            this.PropertyParameterUnit = paraUnit;
            this.PropertyMethod = propMethod;
            this.IBP = ibp;
            this.FBP = fbp;
            this.CutTemperatureUnit = cutTemperatureUnit;
        }

        /// <summary>
        /// Replaces only the five core fields and leaves IBP, FBP and CutTemperatureUnit as they
        /// were.
        /// </summary>
        public void UpdateFormulaIndependentProperty(string propName, string propUnit, string paraVal, string paraUnit, string propMethod)
        {
            this.PropertyName = propName;
            this.PropertyUnit = propUnit;
            this.PropertyParameterValue = paraVal;
            this.PropertyParameterUnit = paraUnit;
            this.PropertyMethod = propMethod;
        }

        /// <summary>
        /// Returns whether a new encoded string should be applied. A value equal to the current one
        /// gives false, and any other non-empty string gives true. An empty string gives false only
        /// when the current text parses and its encoding equals the stored encoded string, ignoring
        /// case; otherwise it gives true. Example: with text "1.5" and its matching encoding
        /// stored, assigning "" returns false and both forms stay as they are.
        /// </summary>
        private bool ResetParameterValue(string binaryValue)
        {
            if (binaryValue == _PropertyParameterValueBinary)
            {
                return false;
            }
            
            if(!string.IsNullOrEmpty(binaryValue))
            {
                return true;
            }

            double valueDouble = 0;
            bool convSucc = double.TryParse(_PropertyParameterValue, out valueDouble);
            if (convSucc)
            {
                if(string.Equals(_PropertyParameterValueBinary, VALVARIAUtility.DoubleToHexString(valueDouble), StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
            }            
            
            return true;
        }

        private string _IBP = string.Empty;
        public string IBP
	    {
            get { return _IBP; }
            set { _IBP = value; }
	    }

        private string _FBP = string.Empty;
        public string FBP
	    {
            get { return _FBP; }
            set    { _FBP = value; }
	    }

        private string _CutTemperatureUnit = string.Empty;
        public string CutTemperatureUnit
        {
            get { return _CutTemperatureUnit; }
            set { _CutTemperatureUnit = value; }
        }
    }
}
