/*
 * Holds a cutpoint's code, description and string-keyed map of doubles, and hands conversions
 * between UI and engine doubles straight to VALVARIARecutUIEngineService.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class CrdDistl
    {
        public string PimsCode
        {
            get;
            set;
        }

        /// <summary>
        /// The description for the cutpoint.
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// The setter is public and the property has no initializer, so it may be null.
        /// </summary>
        public Dictionary<string, double> CDValue
        {
            get;
            set;
        }

        /// <summary>
        /// The nullable result is whatever the service returns.
        /// </summary>
        public static double? GetUIDoubleValueFromEngine(double engineValue)
        {
            return VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine(engineValue);
        }

        /// <summary>
        /// Any null input is passed through to the service unchanged.
        /// </summary>
        public static double GetEngineDoubleValueFromUI(double? uiValue)
        {
            return VALVARIARecutUIEngineService.GetEngineDoubleValueFromUI(uiValue);
        }
    }
}
