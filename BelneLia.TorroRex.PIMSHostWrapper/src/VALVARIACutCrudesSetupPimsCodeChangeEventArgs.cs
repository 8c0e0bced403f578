namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// VALVARIACutCrudesSetupPimsCodeChangeEventArgs
    /// </summary>
    public class VALVARIACutCrudesSetupPimsCodeChangeEventArgs
    {
        /// <summary>
        /// Gets or sets OldPimsAssayCode
        /// </summary>
        public string OldPimsAssayCode
        {
            // The code before the change; the handler uses it to find existing entries keyed by
            // that code.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets NewPimsAssayCode
        /// </summary>
        public string NewPimsAssayCode
        {
            get;
            set;
        }
    }
}
