/*
 * Extension methods that reduce a cut-crudes result list to the distinct codes on each of its
 * three axes. Property and cut codes come from the results themselves, and crude codes come from
 * each result's value list. When the list or its Results is missing or empty, or for crudes when
 * the first result's values are missing or empty, the methods return null rather than an empty
 * sequence, so callers must test for null. Codes keep first-seen order. Duplicates are dropped
 * with a linear Contains check, so cost grows quadratically with the number of results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsResultListExtensions
    {
        public static IEnumerable<string> GetPropertyCodes(this IValvariaCutCrudesResultList resultList)
        {
            if (resultList == null)
                return null;

            if (resultList.Results == null)
                return null;

            if (resultList.Results.Count() == 0)
                return null;

            List<string> propertyCodes = new List<string>();
            // Example: results with property codes P1, P2, P1 give [P1, P2]. A null PropertyCode
            // is kept once, like any other value.
            resultList.Results.ToList().ForEach(
                    result =>
                    {
                        if (!propertyCodes.Contains(result.PropertyCode))
                            propertyCodes.Add(result.PropertyCode);
                    }
                );

            return propertyCodes;
        }

        public static IEnumerable<string> GetCutCodes(this IValvariaCutCrudesResultList resultList)
        {
            if (resultList == null)
                return null;

            if (resultList.Results == null)
                return null;

            if (resultList.Results.Count() == 0)
                return null;

            List<string> cutCodes = new List<string>();
            resultList.Results.ToList().ForEach(
                    result =>
                    {
                        if (!cutCodes.Contains(result.CutCode))
                            cutCodes.Add(result.CutCode);
                    }
                );
            return cutCodes;
        }

        public static IEnumerable<string> GetCrudeCodes(this IValvariaCutCrudesResultList resultList)
        {
            if (resultList == null)
                return null;

            if (resultList.Results == null)
                return null;

            if (resultList.Results.Count() == 0)
                return null;

            // Only the first result and its first value are checked here. If either is missing,
            // the whole method returns null even when later results carry crude codes.
            IValvariaCutCrudesResult result = resultList.Results.FirstOrDefault();

            if (result == null)
                return null;

            if (result.ValueList == null)
                return null;

            if (result.ValueList.Values == null)
                return null;

            if (result.ValueList.Values.Count() == 0)
                return null;

            IValvariaCutCrudesResultValue value = result.ValueList.Values.FirstOrDefault();

            if (value == null)
                return null;

            List<string> crudeCodes = new List<string>();

            // Later results with a null ValueList or Values are skipped and do not end the method.
            // Example: values A, B in one result and B, C in another give [A, B, C].
            foreach (IValvariaCutCrudesResult item in resultList.Results)
            {
                if (item.ValueList == null)
                    continue;

                if (item.ValueList.Values == null)
                    continue;

                foreach (IValvariaCutCrudesResultValue valueList in item.ValueList.Values)
                {
                    if (!crudeCodes.Contains(valueList.CrudeCode))
                        crudeCodes.Add(valueList.CrudeCode);
                }
            }
            return crudeCodes;
        }
    }
}
