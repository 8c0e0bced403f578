using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Assay table adding information.
    /// </summary>
    public class VALVARIAAssayTableCreationInformation
    {
        /// <summary>
        /// Get input string.
        /// </summary>
        public static string InputString
        {
            get
            {
                // Added to messages about missing values; it tells the user to fill them in the
                // source file and import again.
                return "Please input it, save the BelneLia file and re-import it.";
            }
        }

        /// <summary>
        /// Get correct string.
        /// </summary>
        public static string CorrectString
        {
            get
            {
                // Added when a given value, such as a property name, is not known to the engine.
                return "Please correct it, save the BelneLia file and re-import it.";
            }
        }

        /// <summary>
        /// Gets or sets Assay adding status.
        /// </summary>
        public VALVARIAAssayTableCreationStatus Status { get; set; }

        /// <summary>
        /// Gets messages.
        /// </summary>
        public List<string> Messages
        {
            // This property is read-only and the list is created per instance, so Messages is
            // never null and callers add to it directly.
            get { return this._messages; }
        }

        /// <summary>
        /// Messages.
        /// </summary>
        private List<string> _messages = new List<string>();
    }
}
