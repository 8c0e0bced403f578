using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The VALVARIA cut crudes fraction module information extensions
    /// </summary>
    public static class VALVARIAPimsCutCrudesFracModelInfoExtensions
    {
        /// <summary>
        /// Gets the old ibp.
        /// </summary>
        /// <param name="fracModelInfo">The fraction module information.</param>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <returns>Get the old IBP value.</returns>
        public static double GetOldIBP(this IValvariaCutCrudesFracModelInfo fracModelInfo, IValvariaCutCrudes cutCrudes)
        {
            // Every getter below finds its cut by matching PIMSCutCode; when no cut matches, it
            // returns NaN, the same value used for an empty boiling point.
            IValvariaCutCrudesCutInfo cutInfo = fracModelInfo.GetCutInfo(cutCrudes);
            if (cutInfo == null)
            {
                return double.NaN;
            }

            return cutInfo.OldIBP;
        }

        /// <summary>
        /// Gets the old FBP.
        /// </summary>
        /// <param name="fracModelInfo">The fraction module information.</param>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <returns>Get the old FBP value.</returns>
        public static double GetOldFBP(this IValvariaCutCrudesFracModelInfo fracModelInfo, IValvariaCutCrudes cutCrudes)
        {
            IValvariaCutCrudesCutInfo cutInfo = fracModelInfo.GetCutInfo(cutCrudes);
            if (cutInfo == null)
            {
                return double.NaN;
            }

            return cutInfo.OldFBP;
        }

        /// <summary>
        /// Gets the new ibp.
        /// </summary>
        /// <param name="fracModelInfo">The fraction module information.</param>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <returns>Get the new IBP value.</returns>
        public static double GetNewIBP(this IValvariaCutCrudesFracModelInfo fracModelInfo, IValvariaCutCrudes cutCrudes)
        {
            IValvariaCutCrudesCutInfo cutInfo = fracModelInfo.GetCutInfo(cutCrudes);
            if (cutInfo == null)
            {
                return double.NaN;
            }

            return cutInfo.NewIBP;
        }

        /// <summary>
        /// Gets the new FBP.
        /// </summary>
        /// <param name="fracModelInfo">The fraction module information.</param>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <returns>Get the new FBP value.</returns>
        public static double GetNewFBP(this IValvariaCutCrudesFracModelInfo fracModelInfo, IValvariaCutCrudes cutCrudes)
        {
            IValvariaCutCrudesCutInfo cutInfo = fracModelInfo.GetCutInfo(cutCrudes);
            if (cutInfo == null)
            {
                return double.NaN;
            }

            return cutInfo.NewFBP;
        }

        /// <summary>
        /// Sets the new ibp.
        /// </summary>
        /// <param name="fracModelInfo">The fraction module information.</param>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <param name="newIBP">The new IBP.</param>
        public static void SetNewIBP(this IValvariaCutCrudesFracModelInfo fracModelInfo, IValvariaCutCrudes cutCrudes, double newIBP)
        {
            // NaN input is ignored, so a setter can never clear a boiling point that already holds
            // a value.
            if (double.IsNaN(newIBP))
            {
                return;
            }

            IValvariaCutCrudesCutInfo cutInfo = fracModelInfo.GetCutInfo(cutCrudes);
            if (cutInfo == null)
            {
                return;
            }

            cutInfo.NewIBP = newIBP;
        }

        /// <summary>
        /// Sets the new FBP.
        /// </summary>
        /// <param name="fracModelInfo">The fraction module information.</param>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <param name="newFBP">The new FBP.</param>
        public static void SetNewFBP(this IValvariaCutCrudesFracModelInfo fracModelInfo, IValvariaCutCrudes cutCrudes, double newFBP)
        {
            if (double.IsNaN(newFBP))
            {
                return;
            }

            IValvariaCutCrudesCutInfo cutInfo = fracModelInfo.GetCutInfo(cutCrudes);
            if (cutInfo == null)
            {
                return;
            }

            cutInfo.NewFBP = newFBP;
        }

        /// <summary>
        /// Gets the cut information.
        /// </summary>
        /// <param name="fracModelInfo">The fraction module information.</param>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <returns>Get the specific cut information.</returns>
        public static IValvariaCutCrudesCutInfo GetCutInfo(this IValvariaCutCrudesFracModelInfo fracModelInfo, IValvariaCutCrudes cutCrudes)
        {
            if (fracModelInfo == null)
            {
                return null;
            }

            if (cutCrudes == null)
            {
                return null;
            }

            if (cutCrudes.CutInfoList == null)
            {
                return null;
            }

            string cutCode = fracModelInfo.PIMSCutCode;
            // The code is copied into a local before the lambda, so the match uses the code read
            // at this point.
            return cutCrudes.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutCode);
        }
    }
}
