namespace BelneLia.TorroRex.UI.Infrastructure.DataType
{
    /// <summary>
    /// Options for a new assay: both names default to an empty string, the stream handler to zero
    /// and both flags to false.
    /// </summary>
    public class VALVARIANewAssaysOptions
    {
        /// <summary>
        /// backing store for _AssayOwnerStreamHandler
        /// </summary>
        private long _AssayOwnerStreamHandler;

        /// <summary>
        /// backing store for Associated Fluid Package
        /// </summary>
        private string _AssociatedFluidPackageName = string.Empty;

        /// <summary>
        /// backing store for Assay Name
        /// </summary>
        private string _AssayName = string.Empty;

        #region public property

        /// <summary>
        /// Gets or sets a value indicating whether Multi-Assay is restricted
        /// </summary>
        public bool IsMultiAssaysRestricted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether VALVARIA is called in SIM environment
        /// </summary>
        public bool IsSimEnv { get; set; }

        /// <summary>
        /// Gets or sets AssayOwnerStreamHandler
        /// </summary>
        public long AssayOwnerStreamHandler
        {
            get { return _AssayOwnerStreamHandler; }
            // Any long is stored as given, including zero and negative values.
            set { _AssayOwnerStreamHandler = value; }
        }

        /// <summary>
        /// Gets or sets AssociatedFluidPackageName
        /// </summary>
        public string AssociatedFluidPackageName
        {
            get { return _AssociatedFluidPackageName; }
            // No null check, so the empty-string default can be replaced by null.
            set { _AssociatedFluidPackageName = value; }
        }

        /// <summary>
        /// Gets or sets Assay Name
        /// </summary>
        public string AssayName
        {
            get { return _AssayName; }
            // No null check, so the empty-string default can be replaced by null.
            set { _AssayName = value; }
        }

        #endregion
    }
}
