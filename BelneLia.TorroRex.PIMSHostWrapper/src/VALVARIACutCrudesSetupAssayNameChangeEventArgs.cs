namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// VALVARIACutCrudesSetupAssayNameChangeEventArgs
    /// </summary>
    public class VALVARIACutCrudesSetupAssayNameChangeEventArgs
    {
        /// <summary>
        /// Gets or sets PimsAssayCode
        /// </summary>
        public string PimsAssayCode
        {
            // Identifies the crude whose assay name changed; the code itself does not change.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets OldAssayName
        /// </summary>
        public string OldAssayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets NewAssayName
        /// </summary>
        public string NewAssayName
        {
            get;
            set;
        }
    }
}
