/*
 * Extension methods that keep a string-to-double BuySpecify dictionary on a buy table. Both
 * AddSpecifyInfo overloads create the dictionary when it is null and give a missing key the value
 * NaN, and the value overload then writes its value. UpdateSpecifyInfo only changes keys that
 * already exist. All three do nothing when buyInfo is null.
 */
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsBuyInfoExtentions
    {
        public static void AddSpecifyInfo(this IValvariaCutCrudesBuyTable buyInfo, string key)
        {
            if (buyInfo == null)
            {
                return;
            }

            if (buyInfo.BuySpecify == null)
            {
                buyInfo.BuySpecify = new Dictionary<string, double>();
            }

            if (!buyInfo.BuySpecify.ContainsKey(key))
            {
                // NaN marks a key that was registered without a value yet.
                buyInfo.BuySpecify.Add(key, double.NaN);
            }
        }

        public static void AddSpecifyInfo(this IValvariaCutCrudesBuyTable buyInfo, string key, double value)
        {
            if (buyInfo == null)
            {
                return;
            }

            if (buyInfo.BuySpecify == null)
            {
                buyInfo.BuySpecify = new Dictionary<string, double>();
            }

            if (!buyInfo.BuySpecify.ContainsKey(key))
            {
                buyInfo.BuySpecify.Add(key, double.NaN);
            }

            // An existing key is overwritten, so two calls with the same key keep the last value.
            buyInfo.BuySpecify[key] = value;
        }

        public static void UpdateSpecifyInfo(this IValvariaCutCrudesBuyTable buyInfo, string key, double value)
        {
            if (buyInfo == null)
            {
                return;
            }

            if (buyInfo.BuySpecify == null)
            {
                return;
            }

            // A missing key is ignored here rather than added, unlike AddSpecifyInfo.
            if (!buyInfo.BuySpecify.ContainsKey(key))
            {
                return;
            }

            buyInfo.BuySpecify[key] = value;
        }
    }
}
