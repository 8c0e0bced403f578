/*
 * Checks one loss-fraction input in a fixed order: missing or non-numeric, then negative, then
 * above 0.02 beyond a tolerance. It stops at the first failure and records it on a result that
 * starts out valid. A string is parsed and a boxed double is used directly. Any other runtime
 * type, including a boxed int or float, is reported as non-numeric.
 */
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
	/// <summary>
	/// Loss fraction validation.
	/// </summary>
	public class VALVARIALossFractionValidation
	{
		/// <summary>
		/// Gets the loss fraction value.
		/// </summary>
		private object LossFractionValue { get; set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="lossFractionValue">The loss fraction value.</param>
		public VALVARIALossFractionValidation(object lossFractionValue)
		{
			this.LossFractionValue = lossFractionValue;
		}

		/// <summary>
		/// Validate value.
		/// </summary>
		/// <returns></returns>
		public VALVARIALossFractionValidationResult Validate()
		{
			VALVARIALossFractionValidationResult validationResult = new VALVARIALossFractionValidationResult();

			if (LossFractionValue == null)
			{
				validationResult.SetInvalidation(VALVARIALossFractionInvalidType.Nonnumeric, LossFractionValue);
				return validationResult;
			}

			double lossFraction = double.NaN;
			if (LossFractionValue is string)
			{
				double value = double.NaN;
				// TryParse with no format arguments follows the current culture's number format.
				if (!double.TryParse(LossFractionValue as string, out value))
				{
					validationResult.SetInvalidation(VALVARIALossFractionInvalidType.Nonnumeric, LossFractionValue);
					return validationResult;
				}
				lossFraction = value;
			}
			else if (LossFractionValue is double)
			{
				lossFraction = (double)LossFractionValue;
			}
			else
			{
				validationResult.SetInvalidation(VALVARIALossFractionInvalidType.Nonnumeric, LossFractionValue);
				return validationResult;
			}

			if (lossFraction < 0)
			{
				validationResult.SetInvalidation(VALVARIALossFractionInvalidType.Negative, LossFractionValue);
				return validationResult;
			}

			// The upper bound fails only when the excess over 0.02 is greater than
			// VALVARIAPreDefineValue.TOL, so a value just above 0.02 but within that tolerance
			// still passes.
			if (lossFraction - 0.02 > VALVARIAPreDefineValue.TOL)
			{
				validationResult.SetInvalidation(VALVARIALossFractionInvalidType.LargerThanDot02, LossFractionValue);
				return validationResult;
			}

			return validationResult;
		}
	}
}
