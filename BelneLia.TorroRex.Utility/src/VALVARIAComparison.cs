using BelneLia.TorroRex.UI.Infrastructure;
using System;

namespace BelneLia.TorroRex.Utility
{
    //CompareTo return value
    //After this method returns, if the result is a:
    //Negative integer, the valueOfThisInstance is less than the value parameter
    //Zero, the valueOfThisInstance is equal to the value parameter within the tolerance
    //Positive integer, the valueOfThisInstance is greater than the value parameter
    public class VALVARIAComparison
    {
        public static int CompareDouble(double d1, double d2)
        {
            // The tolerance is absolute, so values closer than TOL compare equal at any magnitude.
            // Because this equality is not transitive, it does not suit sorting or hashing.
            if (Math.Abs(d1 - d2) < VALVARIAPreDefineValue.TOL)
            {
                return 0;
            }
            else if (d1 > d2)
            {
                return 1;
            }
            return -1;
        }

        public static bool CompareDoubleValue(double d1, double d2)
        {
            return CompareDouble(d1, d2) == 0;
        }

        public static bool CompareString(string s1, string s2)
        {
            // This is an ordinal-or-culture comparison as String.Compare defines it, and two nulls
            // count as equal.
            return String.Compare(s1, s2) == 0;
        }
    }
}
