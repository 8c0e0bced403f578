namespace BelneLia.TorroRex.PIMSHostWrapper
{
	/// <summary>
	/// Command parameter indicating wether need to validate cell value.
	/// </summary>
	public class VALVARIANeedValidateCellValueCommandParameter
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public VALVARIANeedValidateCellValueCommandParameter()
		{
			// Validation is on by default, so a caller has to opt out explicitly.
			this.NeedValidateCellValue = true;
		}

		/// <summary>
		/// NeedValidateCellValue.
		/// </summary>
		public bool NeedValidateCellValue { get; set; }
	}
}
