using System;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// IValvariaPropertyInstance extension class.
    /// </summary>
    public static class ValvariaPropertyInstanceExtensions
    {
        /// <summary>
        /// Setup engine property instance.
        /// </summary>
        /// <param name="propertyInstance">Engine property instance.</param>
        /// <param name="propertyInstanceInfo">Property instance info.</param>
        /// <param name="unitTable">unit table.</param>
        public static void Setup(this IValvariaPropertyInstance propertyInstance, VALVARIAPropertyInstanceInformation propertyInstanceInfo, IValvariaUnitTable unitTable)
        {
            // A null argument leaves the instance untouched. The boolean results of the unit steps
            // are ignored, so a missing unit never stops the later steps.
            if (propertyInstance == null || propertyInstanceInfo == null || unitTable == null)
            {
                return;
            }

            SetPropertyInstancePropertyPIMSTag(propertyInstance, propertyInstanceInfo);
            SetPropertyInstanceUnitValue(propertyInstance, propertyInstanceInfo, unitTable);
            // The parameter unit must be set before SetPropertyInstanceParameter, because that
            // step reads ParameterUnitValue to interpret a double parameter.
            SetPropertyInstanceParameterUnitValue(propertyInstance, propertyInstanceInfo, unitTable);
            SetPropertyInstanceParameter(propertyInstance, propertyInstanceInfo);
            SetPropertyInstanceMethod(propertyInstance, propertyInstanceInfo);
        }

        /// <summary>
        /// Set property instance's PIMS tag.
        /// </summary>
        /// <param name="propertyInstance">Property instance.</param>
        /// <param name="info">Property instance information.</param>
        private static void SetPropertyInstancePropertyPIMSTag(IValvariaPropertyInstance propertyInstance, VALVARIAPropertyInstanceInformation info)
        {
            // An empty tag keeps whatever tag the instance's Property already holds.
            if (!string.IsNullOrEmpty(info.PimsTag))
            {
                propertyInstance.Property.PIMSTag = info.PimsTag;
            }
        }

        /// <summary>
        /// Set property instance's unit value.
        /// </summary>
        /// <param name="propertyInstance">Property instance.</param>
        /// <param name="info">Property instance information.</param>
        /// <param name="unitTable">Unit table.</param>
        /// <returns>True success, or false failed.</returns>
        private static bool SetPropertyInstanceUnitValue(IValvariaPropertyInstance propertyInstance, VALVARIAPropertyInstanceInformation info, IValvariaUnitTable unitTable)
        {
            // Without a unit dimension, UnitValue is kept. A "Unitless" dimension also keeps it.
            // Only for other dimensions is an empty unit name a failure.
            if (propertyInstance.UnitDimension != null)
            {
                var dimensionName = propertyInstance.UnitDimensionName;
                if (string.Equals(dimensionName, "Unitless"))
                {
                    return true;
                }

                var unitName = info.PropertyUnit;
                if (string.IsNullOrEmpty(unitName))
                {
                    return false;
                }

                propertyInstance.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(unitTable, dimensionName, unitName);
            }

            return true;
        }

        /// <summary>
        /// Set property instance's parameter unit value.
        /// </summary>
        /// <param name="propertyInstance">Property instance.</param>
        /// <param name="instanceInfo">Property instance information.</param>
        /// <param name="unitTable">Unit table.</param>
        /// <returns>True success, or false failed.</returns>
        private static bool SetPropertyInstanceParameterUnitValue(IValvariaPropertyInstance propertyInstance, VALVARIAPropertyInstanceInformation instanceInfo, IValvariaUnitTable unitTable)
        {
            // Skipped when the parameter type is Unknown or no parameter unit dimension is
            // defined. Otherwise the same "Unitless" and empty-name rules as for the property unit
            // apply.
            if (propertyInstance.Property.ParameterType != ValvariaValueType.Unknown
                    && !string.IsNullOrEmpty(propertyInstance.Property.ParameterUnitDimensionName))
            {
                var dimensionName = propertyInstance.Property.ParameterUnitDimensionName;
                if (string.Equals(dimensionName, "Unitless"))
                {
                    return true;
                }

                var unitName = instanceInfo.ParameterUnit;
                if (string.IsNullOrEmpty(unitName))
                {
                    return false;
                }

                propertyInstance.ParameterUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(unitTable, dimensionName, unitName);
            }

            return true;
        }

        /// <summary>
        /// Set property instance's parameter.
        /// </summary>
        /// <param name="propertyInstance">Property instance.</param>
        /// <param name="instanceInfo">Property instance information.</param>
        private static void SetPropertyInstanceParameter(IValvariaPropertyInstance propertyInstance, VALVARIAPropertyInstanceInformation instanceInfo)
        {
            switch (propertyInstance.Property.ParameterType)
            {
                case ValvariaValueType.Integer:
                    // TryParse always assigns its out argument, so these initial values are never
                    // read. A value that fails to parse leaves the parameter and its State
                    // unchanged.
                    var integerValue = int.MinValue;
                    if (int.TryParse(instanceInfo.ParameterValue, out integerValue))
                    {
                        propertyInstance.Parameter.IntegerValue = integerValue;
                        propertyInstance.Parameter.State = ValvariaValueState.Valid;
                    }

                    break;
                case ValvariaValueType.Double:
                    var doubleValue = double.NaN;
                    if (double.TryParse(instanceInfo.ParameterValue, out doubleValue))
                    {
                        // With a parameter unit, the number is taken in that unit and converted
                        // when stored. Without one, it is stored directly as the SI value.
                        if (propertyInstance.Property.ParameterUnitDimensionName != null && propertyInstance.ParameterUnitValue != null)
                        {
                            propertyInstance.Parameter.SetValueInUnits(doubleValue, propertyInstance.ParameterUnitValue);    
                        }
                        else
                        {
                            propertyInstance.Parameter.ValueSI = doubleValue;
                        }

                        propertyInstance.Parameter.State = ValvariaValueState.Valid;
                    }

                    break;
                case ValvariaValueType.String:
                    // Strings need no parsing, so any value, even null or empty, is stored and
                    // marked Valid.
                    propertyInstance.Parameter.StringValue = instanceInfo.ParameterValue;
                    propertyInstance.Parameter.State = ValvariaValueState.Valid;
                    break;
                case ValvariaValueType.Boolean:
                    var booleanValue = false;
                    if (bool.TryParse(instanceInfo.ParameterValue, out booleanValue))
                    {
                        propertyInstance.Parameter.BooleanValue = booleanValue;
                        propertyInstance.Parameter.State = ValvariaValueState.Valid;
                    }

                    break;
                case BelneLia.TorroRex.Infrastructure.ValvariaValueType.DateTime:
                    var dateTimeValue = DateTime.Now;
                    if (DateTime.TryParse(instanceInfo.ParameterValue, out dateTimeValue))
                    {
                        propertyInstance.Parameter.DateTimeValue = dateTimeValue;
                        propertyInstance.Parameter.State = ValvariaValueState.Valid;
                    }

                    break;

                // Unknown and NotApplicable parameters are left untouched.
                case BelneLia.TorroRex.Infrastructure.ValvariaValueType.Unknown:
                    break;
                case BelneLia.TorroRex.Infrastructure.ValvariaValueType.NotApplicable:
                    break;
            }
        }

        /// <summary>
        /// Set PropertyInstanceMethod.
        /// </summary>
        /// <param name="propertyInstance">Property instance.</param>
        /// <param name="instanceInfo">Property instance information.</param>
        private static void SetPropertyInstanceMethod(IValvariaPropertyInstance propertyInstance, VALVARIAPropertyInstanceInformation instanceInfo)
        {
            if (propertyInstance == null || instanceInfo == null)
            {
                return;
            }

            if (propertyInstance.Property == null)
            {
                return;
            }

            // A method is set only when the property defines estimation methods and the input
            // names one. Otherwise the existing Method stays.
            if (!propertyInstance.Property.HasMethod())
            {
                return;
            }

            if (!string.IsNullOrEmpty(instanceInfo.Method))
            {
                propertyInstance.Method = instanceInfo.Method;
            }
        }
    }
}
