using System;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Extention for class VALVARIAPropertyInstanceInforamtion.
    /// </summary>
    public static class VALVARIAPropertyInstanceInforamtionExtensions
    {
        /// <summary>
        /// Craete property instance.
        /// </summary>
        /// <param name="property">Property instance information.</param>
        /// <param name="engineTable">Engine assay table.</param>
        /// <param name="propertyList">Property list.</param>
        /// <param name="unitTable">Unit table.</param>
        /// <returns>Create information.</returns>
        public static VALVARIAAssayTableCreationInformation CreateEngineProperty(this VALVARIAPropertyInstanceInformation property, IValvariaPropertiesForCutsTable engineTable, IValvariaPropertyList propertyList, IValvariaUnitTable unitTable)
        {
            // These hints end the failure messages. InputString is used when a required value is
            // missing, and CorrectString when a given value is not known to the engine.
            var inputString = VALVARIAAssayTableCreationInformation.InputString;
            var correctString = VALVARIAAssayTableCreationInformation.CorrectString;

            var result = new VALVARIAAssayTableCreationInformation();

            // Every check runs before CreatePropertyInstance, so a failing property adds nothing
            // to the engine table. The first failure returns at once, so Messages holds at most
            // one entry.
            if (property == null || engineTable == null || propertyList == null || unitTable == null)
            {
                result.Status = VALVARIAAssayTableCreationStatus.Failed;
                result.Messages.Add("No data to create cut.");
                return result;
            }

            if (string.IsNullOrEmpty(property.PropertyName))
            {
                result.Status = VALVARIAAssayTableCreationStatus.Failed;
                result.Messages.Add(string.Format("There is at least one property that doesn't have a name. {0}", inputString));
                return result;
            }

            var engineProperty = propertyList.Find(property.PropertyName);
            if (engineProperty == null)
            {
                result.Status = VALVARIAAssayTableCreationStatus.Failed;
                result.Messages.Add(string.Format("Property({0}) doesn't exist in engine. {1}", property.PropertyName, correctString));
                return result;
            }

            // Only the presence of the unit text is checked here. Whether it names a unit in
            // unitTable is left to Setup.
            if (engineProperty.HasUnit() && string.IsNullOrEmpty(property.PropertyUnit))
            {
                result.Status = VALVARIAAssayTableCreationStatus.Failed;
                result.Messages.Add(string.Format("There is no unit for property({0}). {1}", property.PropertyName, inputString));
                return result;
            }

            // A parameter needs both a value and a unit. Both are checked only when the engine
            // property defines a parameter unit dimension.
            if (engineProperty.HasParameterUnit())
            {
                if (string.IsNullOrEmpty(property.ParameterValue))
                {
                    result.Status = VALVARIAAssayTableCreationStatus.Failed;
                    result.Messages.Add(string.Format("There is no parameter value for property({0}). {1}", property.PropertyName, inputString));
                    return result;
                }

                if (string.IsNullOrEmpty(property.ParameterUnit))
                {
                    result.Status = VALVARIAAssayTableCreationStatus.Failed;
                    result.Messages.Add(string.Format("There is no parameter unit for property({0}). {1}", property.PropertyName, inputString));
                    return result;
                }
            }

            if (engineProperty.HasMethod() && string.IsNullOrEmpty(property.Method))
            {
                result.Status = VALVARIAAssayTableCreationStatus.Failed;
                result.Messages.Add(string.Format("There is no property method for property({0}). {1}", property.PropertyName, inputString));
                return result;
            }

            // Setup returns no result, so Successful means the instance was created, not that
            // every unit, parameter and method was applied.
            var engineInstance = engineTable.Properties.CreatePropertyInstance(property.PropertyName);
            engineInstance.Setup(property, unitTable);

            result.Status = VALVARIAAssayTableCreationStatus.Successful;
            return result;
        }

        /// <summary>
        /// Get parameter double value.
        /// </summary>
        /// <param name="propertyInstanceInfo">Property instance info.</param>
        /// <param name="propertyList">Property list.</param>
        /// <returns>Double value.</returns>
        public static double? GetParameterDoubleValue(this VALVARIAPropertyInstanceInformation propertyInstanceInfo, IValvariaPropertyList propertyList)
        {
            // Returns null whenever no double can be given: null input, unknown property, a
            // parameter type other than Double, or a NaN parse result. Callers never receive NaN.
            if (propertyInstanceInfo == null || propertyList == null)
            {
                return null;
            }

            var property = propertyList.Find(propertyInstanceInfo.PropertyName);
            if (property == null)
            {
                return null;
            }

            if (property.GetParameterType() != ValvariaValueType.Double)
            {
                return null;
            }

            var value = propertyInstanceInfo.ParameterValue.ParseDoubleByGalvara();
            if (double.IsNaN(value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Get parameter string value.
        /// </summary>
        /// <param name="propertyInstanceInfo">Property instance info.</param>
        /// <param name="propertyList">Property list.</param>
        /// <returns>String value.</returns>
        public static string GetParameterStringValue(this VALVARIAPropertyInstanceInformation propertyInstanceInfo, IValvariaPropertyList propertyList)
        {
            // Returns null unless the parameter type is String. The raw ParameterValue is returned
            // unparsed and may itself be null or empty.
            if (propertyInstanceInfo == null || propertyList == null)
            {
                return null;
            }

            var property = propertyList.Find(propertyInstanceInfo.PropertyName);
            if (property == null)
            {
                return null;
            }

            if (property.GetParameterType() != ValvariaValueType.String)
            {
                return null;
            }

            return propertyInstanceInfo.ParameterValue;
        }
    }
}
