namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Provides the blank-entry check that the buy-table validation shares.
    /// </summary>
    public static class EventArgsExtensions
    {
        /// <summary>
        /// Determines whether the cell value to validate  is a blank entry or not.
        /// </summary>
        public static bool IsBlankEntry(this BelneLia.TorroRex.GridControls.CellValueValidateEventArgs e)
        {
            // A null argument counts as not blank.
            if (e == null)
            {
                return false;
            }

            if (e.Value == null)
            {
                return true;
            }

            // Only null or an empty string is blank; whitespace is not.
            if ((e.Value is string) && (string.IsNullOrEmpty(e.Value as string)))
            {
                return true;
            }

            return false;
        }
    }
}
