namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// This Enum is used to check the particular status for Tree menu when we use Tree grid control
    /// </summary>
    public enum PresentionStatus
    {
        /// <summary>
        /// Specifies that Sibling is required.
        /// </summary>
        Required,

        /// <summary>
        /// Specifies that Sibling have Error status.
        /// </summary>
        Error,

        /// <summary>
        /// Specifies that Sibling have Warning status.
        /// </summary>
        Warning,

        /// <summary>
        /// Specifies that Sibling is Complete.
        /// </summary>
        Complete,

        /// <summary>
        /// Specifies that Sibling has no status.
        /// </summary>
        None
    }
}
