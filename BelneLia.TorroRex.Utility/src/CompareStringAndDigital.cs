/*
 * Orders strings character by character with ordinal comparison, except that where a digit meets a
 * Char.IsSymbol character at the same position, the digit sorts first; the first differing
 * position decides.
 */
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    public class CompareStringAndDigital : System.Collections.Generic.IComparer<string>
    {
        public int Compare(string x, string y)
        {
            int xLength = x.Length;
            int flag = 0;
            for (int i = 0; i < xLength; i++)
            {
                if (i < y.Length)
                {
                    // Overrides the ordinal order. For example, "a1" against "a+" returns -1,
                    // though '+' (43) is below '1' (49).
                    if (Char.IsDigit(x[i]) && Char.IsSymbol(y[i]))
                    {
                        flag = -1;
                    }
                    else if (Char.IsSymbol(x[i]) && Char.IsDigit(y[i]))
                    {
                        flag = 1;
                    }
                    else
                    {
                        flag = x[i].CompareTo(y[i]);
                    }
                    if (flag != 0)
                    {
                        break;
                    }
                }
                else
                {
                    // All of y matched and x is longer, so x sorts after. For example, "ab"
                    // against "a" returns 1.
                    flag = 1;
                    break;
                }
            }
            // x is a prefix of a longer y, so x sorts first. For example, "a" against "ab" returns
            // -1, and equal strings return 0.
            if (flag == 0 && y.Length > xLength)
            {
                return -1;
            }
            return flag;
        }
    }

}
