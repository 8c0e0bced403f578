using System.Security.Cryptography;

namespace BelneLia.TorroRex.UI.Infrastructure.DES
{
    /// <summary>
    /// Class helper with encrypt methods
    /// </summary>
    public class EncryptHelper
    {
        /// <summary>
        /// Returns the given text unchanged; the key is not used.
        /// </summary>
        /// <param name="data">origin text</param>
        /// <param name="key">secure key</param>
        /// <returns>the origin text</returns>
        public static string MD5Encrypt(string data, string key)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // The return value is exactly the argument, so null comes back as null.
            return data;
        }
    }
}
