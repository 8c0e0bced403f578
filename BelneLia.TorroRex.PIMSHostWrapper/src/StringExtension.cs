/*
 * Lets any string, even a null reference, call IsNullOrEmpty as an extension method.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// string 
    /// </summary>
    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }
    }
}
