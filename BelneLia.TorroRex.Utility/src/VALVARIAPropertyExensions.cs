using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// VALVARIA property extension.
    /// </summary>
    public static class VALVARIAPropertyExensions
    {
        /// <summary>
        /// Whether property has unit.
        /// </summary>
        /// <param name="property">Property.</param>
        /// <returns>True has, or false not has.</returns>
        public static bool HasUnit(this IValvariaProperty property)
        {
            // A null property counts as having no unit, no parameter unit and no method, and its
            // parameter type is Unknown.
            if (property == null)
            {
                return false;
            }

            // An empty dimension name means no unit is required for this property.
            return !string.IsNullOrEmpty(property.UnitDimensionName);
        }

        /// <summary>
        /// Get parameter type.
        /// </summary>
        /// <param name="property">Property.</param>
        /// <returns>Value type.</returns>
        public static ValvariaValueType GetParameterType(this IValvariaProperty property)
        {
            if (property == null)
            {
                return ValvariaValueType.Unknown;
            }

            return property.ParameterType;
        }

        /// <summary>
        /// Whether has parameter unit.
        /// </summary>
        /// <param name="property">Property.</param>
        /// <returns>True has, or false not has.</returns>
        public static bool HasParameterUnit(this IValvariaProperty property)
        {
            if (property == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(property.ParameterUnitDimensionName);
        }

        /// <summary>
        /// Whether has method.
        /// </summary>
        /// <param name="property">Property.</param>
        /// <returns>True has, or false not has.</returns>
        public static bool HasMethod(this IValvariaProperty property)
        {
            if (property == null)
            {
                return false;
            }

            // A null method list and an empty one both mean no method is required.
            return property.EstimationMethods != null && property.EstimationMethods.Count() != 0;
        }
    }
}
