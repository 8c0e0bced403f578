/*
 * Parses text into a double, returning NaN instead of throwing when the input is null, empty or
 * unparsable.
 */
using System;

namespace BelneLia.TorroRex.Utility
{
    public static class VALVARIAStringExtensions
    {
        public static double ParseDoubleByGalvara(this string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return Double.NaN;
            }
            double res = Double.NaN;
            double tmp = Double.NaN;
            // TryParse uses the current culture's number format.
            if(Double.TryParse(s,out tmp))
            {
                res = tmp;
            }
            return res;
        }
    }
}
