using BelneLia.TorroRex.Localization;
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Status strings marked with an "Error@ " prefix, and their conversion for display.
    /// </summary>
    public class VALVARIAAssayStatusString
    {
        /// <summary>
        /// This status string can be exposed. check multiple lines
        /// </summary>
        public const string NoCutYieldByWtOrCutYieldByVol = "Error@ No yield data. Please enter CutYieldByWt or CutYieldByVol data";

        
        /// <summary>
        /// This string is not exposed. only display text
        /// </summary>
        public const string CutYieldByVolLess = "Error@ CutYieldByVol (33.62532949%) is less than 50% for following cuts: LN1, MN1, please check if there are temperature gap between cuts.";

        /// <summary>
        /// This method is used to remove the 'Error@ ' string in the display string
        /// </summary>
        /// <param name="displaytext"></param>
        /// <returns></returns>
        public static string DisplayAssayStatusString(string displaytext)
        {
            // Only this exact message is swapped for a localized one; any other status keeps its
            // English text with just the prefix removed. For example "Error@ No data" becomes "No
            // data". A null displaytext throws on Replace.
            if (String.Equals(NoCutYieldByWtOrCutYieldByVol, displaytext))
            {
                return VALVARIABasicScreensResource.NoCutYieldByWtOrCutYieldByVol;
            }

            return displaytext.Replace("Error@ ", "");
        }
    }

}
