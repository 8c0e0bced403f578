namespace BelneLia.TorroRex.PIMSHostWrapper
{
	/// <summary>
	/// Loss fraction validation result.
	/// </summary>
	public class VALVARIALossFractionValidationResult
	{
		/// <summary>
		/// Gets the value that indicates whether the value is valid.
		/// </summary>
		public bool IsValid { get; private set; }

		/// <summary>
		/// Gets the invalid message.
		/// </summary>
		public string InvalidMessage { get; private set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		public VALVARIALossFractionValidationResult()
		{
			// A new result is valid until SetInvalidation is called; only the last failure's
			// message is kept.
			this.IsValid = true;
		}

		/// <summary>
		/// Sets the invalidation.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="value">Value.</param>
		public void SetInvalidation(VALVARIALossFractionInvalidType type, object value)
		{
			this.IsValid = false;
			// The value is placed in {0}; an unknown type gives an empty message while still
			// marking the result invalid.
			this.InvalidMessage = string.Format(type.GetInvalidMessage(), value);
		}
	}
}
