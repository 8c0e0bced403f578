/*
 * Maps each loss-fraction invalid type to a message template whose {0} placeholder is later filled
 * by string.Format with the rejected input. Types that have no case here get an empty template.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{	
	/// <summary>
	/// Extensions for <see cref="VALVARIALossFractionInvalidType"/>.
	/// </summary>
	public static class VALVARIALossFractionInvalidTypeExtensions
	{
		/// <summary>
		/// Gets the invalid message.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <returns></returns>
		public static string GetInvalidMessage(this VALVARIALossFractionInvalidType type)
		{
			switch (type)
			{
				case VALVARIALossFractionInvalidType.Nonnumeric:
					return "The input ({0}) is invalid. Loss fraction should be a number.";
				case VALVARIALossFractionInvalidType.Negative:
					return "The input ({0}) is invalid. Loss fraction should be positive.";
				case VALVARIALossFractionInvalidType.LargerThanDot02:
					return "The input ({0}) is invalid. Loss fraction should be less than 0.02.";
				// Any other type returns an empty string, so the formatted message is empty too.
				default:
					return string.Empty;
			}
		}
	}
}
