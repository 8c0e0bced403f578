namespace BelneLia.TorroRex.PIMSHostWrapper
{
	/// <summary>
	/// Cut loss fraction.
	/// Notes: Only used for Cut Crudes wizard.
	/// </summary>
	public class VALVARIACutCrudesCutLossFraction
	{
		/// <summary>
		/// Loss fraction value.
		/// </summary>
		private double? _lossFraction;

		/// <summary>
		/// Constructor.
		/// </summary>
		public VALVARIACutCrudesCutLossFraction(string cutCode, double lossFraction)
		{
			this.CutCode = cutCode;
			// The constructor always stores a value, so LossFraction only becomes null if a caller
			// assigns null later.
			this.LossFraction = lossFraction;
		}

		/// <summary>
		/// Gets or sets the cut code.
		/// </summary>
		public string CutCode { get; set; }

		/// <summary>
		/// Gets or sets the loss fraction value.
		/// </summary>
		public double? LossFraction
		{
			get { return this._lossFraction; }
			set { this._lossFraction = value; }
		}
	}
}
