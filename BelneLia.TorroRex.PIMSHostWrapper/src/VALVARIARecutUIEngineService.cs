/*
 * Converts values between the engine's representation and the strings or nullable values shown in
 * the recut screens, using pairs of FromEngine and FromUI methods. Boiling points become "IBP",
 * "FBP", "C5" or a number, and the engine's empty sentinels become null. Integer codes for assay
 * source, action and assay status become display texts. The nested HeartCut, FractionationModel
 * and Buy classes forward to the shared top-level conversions, while Setup and PropertyMap hold
 * their own mappings. Unknown inputs give a fallback such as an empty string, NaN, null or -1
 * rather than throwing.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using System;

    /// <summary>
    /// VALVARIARecutUIEngineService
    /// </summary>
    public class VALVARIARecutUIEngineService
    {
        #region FranctionModel

        /// <summary>
        /// GetUIBpFromEngine
        /// </summary>
        /// <param name="engineBp">engine bp</param>
        /// <returns>ui bp</returns>
        public static string GetUIBpFromEngine(double engineBp)
        {
            // NaN is treated as an unset boiling point and shows as a blank cell;
            // GetEngineBpFromUI turns a blank back into NaN.
            if (double.IsNaN(engineBp))
            {
                return string.Empty;
            }

            string uiBp = string.Empty;
            // The three predefined values are tested first through CompareDoubleValue, so a value
            // matching IBP shows as the keyword, never as its number.
            if (VALVARIAComparison.CompareDoubleValue(engineBp, VALVARIAPreDefineValue.IBP))
            {
                uiBp = "IBP";
            }
            else if (VALVARIAComparison.CompareDoubleValue(engineBp, VALVARIAPreDefineValue.FBP))
            {
                uiBp = "FBP";
            }
            else if (VALVARIAComparison.CompareDoubleValue(engineBp, VALVARIAPreDefineValue.C5))
            {
                uiBp = "C5";
            }
            else
            {
                // Any other value is formatted with the current culture, so 350.5 becomes "350.5".
                // GetEngineBpFromUI also parses with the current culture, so the pair round-trips
                // on one machine.
                uiBp = engineBp.ToString();
            }

            return uiBp;
        }

        /// <summary>
        /// GetEngineBpFromUI
        /// </summary>
        /// <param name="uiBp">ui bp</param>
        /// <returns>engine bp</returns>
        public static double GetEngineBpFromUI(string uiBp)
        {
            double engineBp = double.NaN;
            // Keywords are compared exactly and case-sensitively. "ibp" is not a keyword, so it
            // falls to parsing, which fails and leaves NaN.
            if (uiBp == "IBP")
            {
                engineBp = VALVARIAPreDefineValue.IBP;
            }
            else if (uiBp == "FBP")
            {
                engineBp = VALVARIAPreDefineValue.FBP;
            }
            else if (uiBp == "C5")
            {
                engineBp = VALVARIAPreDefineValue.C5;
            }
            else
            {
                // Text that does not parse, including null and empty, leaves the result as NaN,
                // which GetUIBpFromEngine later shows as an empty string.
                double tempDouBp = double.NaN;
                if (double.TryParse(uiBp, out tempDouBp))
                {
                    engineBp = tempDouBp;
                }
            }

            return engineBp;
        }
        #endregion

        /// <summary>
        /// GetUIDoubleValueFromEngine
        /// </summary>
        /// <param name="engineValue">EngineValue</param>
        /// <returns>UIValue</returns>
        public static double? GetUIDoubleValueFromEngine(double engineValue)
        {
            double? uiValue = null;
            // Three engine encodings of no value, PimsEmptyValue, NaN and FEMPTY, all become null
            // so the cell shows blank; any other value passes through unchanged.
            if (engineValue != VALVARIAPreDefineValue.PimsEmptyValue &&
                !double.IsNaN(engineValue) &&
                engineValue != VALVARIAPreDefineValue.FEMPTY)
            {
                uiValue = engineValue;
            }

            return uiValue;
        }

        /// <summary>
        /// GetEngineDoubleValueFromUI
        /// </summary>
        /// <param name="uiValue">UIValue</param>
        /// <returns>EngineValue</returns>
        public static double GetEngineDoubleValueFromUI(double? uiValue)
        {
            // Null maps back only to PimsEmptyValue, so an engine value of NaN or FEMPTY comes
            // back as PimsEmptyValue after a UI round trip.
            double engineValue = VALVARIAPreDefineValue.PimsEmptyValue;
            if (uiValue.HasValue)
            {
                engineValue = uiValue.Value;
            }

            return engineValue;
        }

        #region Setup

        /// <summary>
        /// Setup
        /// </summary>
        public class Setup
        {
            /// <summary>
            /// GetUIAssaySourceFromEngine
            /// </summary>
            /// <param name="engineAssaySource">engine assay source</param>
            /// <returns>ui assay source</returns>
            public static string GetUIAssaySourceFromEngine(int engineAssaySource)
            {
                // Codes 3 and 4 have no case, so they fall to default with the other unknown codes
                // and give an empty string.
                string uiAssaySource = string.Empty;
                switch (engineAssaySource)
                {
                    case 0:
                        uiAssaySource = VALVARIAPimsAssayFinder.FromPIMSSource;
                        break;
                    case 1:
                        uiAssaySource = VALVARIAPimsAssayFinder.CurrentModelSource;
                        break;
                    case 2:
                        uiAssaySource = VALVARIAPimsAssayFinder.FromLibrarySource;
                        break;
                    case 5:
                        uiAssaySource = VALVARIAPimsAssayFinder.None;
                        break;
                    case 6:
                        uiAssaySource = VALVARIABasicScreensResource.TextNotFound;
                        break;
                    default:
                        uiAssaySource = string.Empty;
                        break;
                }

                return uiAssaySource;
            }

            /// <summary>
            /// GetEngineAssaySourceFromUI
            /// </summary>
            /// <param name="uiAssaySource">ui assay source</param>
            /// <returns>engine assay source</returns>
            public static int GetEngineAssaySourceFromUI(string uiAssaySource)
            {
                // Any text that matches none of the five resource strings, including null, returns
                // -1.
                int engineAssaySource = -1;
                // The forward mapping shows source text from VALVARIAPimsAssayFinder but this
                // reverse mapping compares against VALVARIABasicScreensResource texts; a round
                // trip only works where both give the same string.
                if (string.Equals(uiAssaySource, VALVARIABasicScreensResource.TextPIMSSource))
                {
                    engineAssaySource = 0;
                }
                else if (string.Equals(uiAssaySource, VALVARIABasicScreensResource.TextCurrentModelSource))
                {
                    engineAssaySource = 1;
                }
                else if (string.Equals(uiAssaySource, VALVARIABasicScreensResource.TextLibrarySource))
                {
                    engineAssaySource = 2;
                }
                else if (string.Equals(uiAssaySource, VALVARIABasicScreensResource.TextNone))
                {
                    engineAssaySource = 5;
                }
                else if (string.Equals(uiAssaySource, VALVARIABasicScreensResource.TextNotFound))
                {
                    engineAssaySource = 6;
                }

                return engineAssaySource;
            }

            /// <summary>
            /// GetUICurrentlyUsedInPimsFromEngine
            /// </summary>
            /// <param name="engineCurrentlyUsedInPims">engine currently used in pims</param>
            /// <returns>ui currently used in pims</returns>
            public static string GetUICurrentlyUsedInPimsFromEngine(bool engineCurrentlyUsedInPims)
            {
                string uiCurrentlyUsedInPims = string.Empty;
                if (engineCurrentlyUsedInPims)
                {
                    uiCurrentlyUsedInPims = VALVARIAPimsRecutSetupSupport.CurrentlyUsedInPims.Yes;
                }
                else
                {
                    uiCurrentlyUsedInPims = VALVARIAPimsRecutSetupSupport.CurrentlyUsedInPims.No;
                }

                return uiCurrentlyUsedInPims;
            }

            /// <summary>
            /// GetEngineCurrentlyUsedInPimsFromUI
            /// </summary>
            /// <param name="uiCurrentlyUsedInPims">ui currently used in pims</param>
            /// <returns>engine currently used in pims</returns>
            public static bool GetEngineCurrentlyUsedInPimsFromUI(string uiCurrentlyUsedInPims)
            {
                // Only an exact match with the Yes text gives true; the No text, null or anything
                // else gives false.
                return uiCurrentlyUsedInPims == VALVARIAPimsRecutSetupSupport.CurrentlyUsedInPims.Yes;
            }

            /// <summary>
            /// GetUIActionFromEngine
            /// </summary>
            /// <param name="engineAction">engine action</param>
            /// <returns>ui action</returns>
            public static string GetUIActionFromEngine(int engineAction)
            {
                // Starts from Action.Empty, so codes outside 0 to 4 show that text instead of
                // failing.
                string uiAction = VALVARIAPimsRecutSetupSupport.Action.Empty;
                if (engineAction == 0)
                {
                    uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update;
                }
                else if (engineAction == 1)
                {
                    uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.DoNotUpdate;
                }
                else if (engineAction == 2)
                {
                    uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Deactive;
                }
                else if (engineAction == 3)
                {
                    // Codes 3 and 4 use literal English text instead of the support constants.
                    // GetEngineActionFromUI matches the same literals, so both methods must change
                    // together.
                    uiAction = "Add";
                }
                else if (engineAction == 4)
                {
                    uiAction = "Do not use";
                }

                return uiAction;
            }

            /// <summary>
            /// GetEngineActionFromUI
            /// </summary>
            /// <param name="uiAction">ui action</param>
            /// <returns>engine action</returns>
            public static int GetEngineActionFromUI(string uiAction)
            {
                // Text matching none of the five action texts gives -1.
                int engineAction = -1;
                if (uiAction == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update)
                {
                    engineAction = 0;
                }
                else if (uiAction == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.DoNotUpdate)
                {
                    engineAction = 1;
                }
                else if (uiAction == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Deactive)
                {
                    engineAction = 2;
                }
                else if (uiAction == "Add")
                {
                    engineAction = 3;
                }
                else if (uiAction == "Do not use")
                {
                    engineAction = 4;
                }

                return engineAction;
            }

            /// <summary>
            /// GetUIAssayStatusFromEngine
            /// </summary>
            /// <param name="engineAssayStatus">engine assay status</param>
            /// <returns>ui assay status</returns>
            public static string GetUIAssayStatusFromEngine(int engineAssayStatus)
            {
                // Codes other than 0, 1 and 2 show as an empty string.
                string uiAssayStatus = string.Empty;
                if (engineAssayStatus == 0)
                {
                    uiAssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.Characterized;
                }
                else if (engineAssayStatus == 1)
                {
                    uiAssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.NotCharacterized;
                }
                else if (engineAssayStatus == 2)
                {
                    uiAssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.NoAssayData;
                }

                return uiAssayStatus;
            }

            /// <summary>
            /// GetEngineAssayStatusFromUI
            /// </summary>
            /// <param name="uiAssayStatus">ui assay status</param>
            /// <returns>engine assay status</returns>
            public static int GetEngineAssayStatusFromUI(string uiAssayStatus)
            {
                // Text matching none of the three status texts gives -1.
                int engineAssayStatus = -1;
                if (uiAssayStatus == VALVARIAPimsRecutSetupSupport.AssayStatus.Characterized)
                {
                    engineAssayStatus = 0;
                }
                else if (uiAssayStatus == VALVARIAPimsRecutSetupSupport.AssayStatus.NotCharacterized)
                {
                    engineAssayStatus = 1;
                }
                else if (uiAssayStatus == VALVARIAPimsRecutSetupSupport.AssayStatus.NoAssayData)
                {
                    engineAssayStatus = 2;
                }

                return engineAssayStatus;
            }
        }
        #endregion

        #region HeartCut

        /// <summary>
        /// HeartCut
        /// </summary>
        public class HeartCut
        {
            /// <summary>
            /// GetUIBpFromEngine
            /// </summary>
            /// <param name="engineBp">engine bp</param>
            /// <returns>ui bp</returns>
            public static string GetUIBpFromEngine(double engineBp)
            {
                // Heart-cut boiling points share the keyword and number handling of the top-level
                // GetUIBpFromEngine.
                return VALVARIARecutUIEngineService.GetUIBpFromEngine(engineBp);
            }

            /// <summary>
            /// GetEngineBpFromUI
            /// </summary>
            /// <param name="uiBp">ui bp</param>
            /// <returns>engine bp</returns>
            public static double GetEngineBpFromUI(string uiBp)
            {
                return VALVARIARecutUIEngineService.GetEngineBpFromUI(uiBp);
            }
        }
        #endregion

        #region FractionationModel

        /// <summary>
        /// FractionationModel
        /// </summary>
        public class FractionationModel
        {
            /// <summary>
            /// GetUIBpFromEngine
            /// </summary>
            /// <param name="engineBp">engine bp</param>
            /// <returns>ui bp</returns>
            public static string GetUIBpFromEngine(double engineBp)
            {
                // Delegates unchanged, so any change to the top-level boiling-point mapping
                // applies to both the fractionation and heart-cut screens.
                return VALVARIARecutUIEngineService.GetUIBpFromEngine(engineBp);
            }

            /// <summary>
            /// GetEngineBpFromUI
            /// </summary>
            /// <param name="uiBp">ui bp</param>
            /// <returns>engine bp</returns>
            public static double GetEngineBpFromUI(string uiBp)
            {
                return VALVARIARecutUIEngineService.GetEngineBpFromUI(uiBp);
            }
        }
        #endregion

        #region PropertyMap

        /// <summary>
        /// PropertyMap
        /// </summary>
        public class PropertyMap
        {
            /// <summary>
            /// Gets Yes
            /// </summary>
            private static string Yes
            {
                get
                {
                    // Fixed English text, not a localized resource.
                    // GetEngineExcelFormulaUsedInPimsFromUI compares against this same getter, so
                    // the pair stays consistent.
                    return "Yes";
                }
            }

            /// <summary>
            /// Gets No
            /// </summary>
            private static string No
            {
                get
                {
                    return "No";
                }
            }

            /// <summary>
            /// GetUIExcelFormulaUsedInPimsFromEngine
            /// </summary>
            /// <param name="engineExcelFormulaUsedInPIMS">engine excel formula used in pims</param>
            /// <returns>ui excel formula used in pims</returns>
            public static string GetUIExcelFormulaUsedInPimsFromEngine(bool engineExcelFormulaUsedInPIMS)
            {
                if (engineExcelFormulaUsedInPIMS)
                {
                    return Yes;
                }

                return No;
            }

            /// <summary>
            /// GetEngineExcelFormulaUsedInPimsFromUI
            /// </summary>
            /// <param name="uiExcelFormulaUsedInPIMS">ui excel formula used in pims</param>
            /// <returns>engine excel formula used in pims</returns>
            public static bool GetEngineExcelFormulaUsedInPimsFromUI(string uiExcelFormulaUsedInPIMS)
            {
                // The compare is exact and case-sensitive, so "yes" or null gives false.
                return uiExcelFormulaUsedInPIMS == Yes;
            }
        }
        #endregion

        #region BUY

        /// <summary>
        /// Buy
        /// </summary>
        public class Buy
        {
            /// <summary>
            /// GetUIDoubleValueFromEngine
            /// </summary>
            /// <param name="engineValue">EngineValue</param>
            /// <returns>UIValue</returns>
            public static double? GetUIDoubleValueFromEngine(double engineValue)
            {
                // Buy values use the same sentinel handling as the top-level methods, so
                // PimsEmptyValue, NaN and FEMPTY show as blank.
                return VALVARIARecutUIEngineService.GetUIDoubleValueFromEngine(engineValue);
            }

            /// <summary>
            /// GetEngineDoubleValueFromUI
            /// </summary>
            /// <param name="uiValue">UIValue</param>
            /// <returns>EngineValue</returns>
            public static double GetEngineDoubleValueFromUI(double? uiValue)
            {
                return VALVARIARecutUIEngineService.GetEngineDoubleValueFromUI(uiValue);
            }

            /// <summary>
            /// GetUILiqFromEngine
            /// </summary>
            /// <param name="engineLiq">EngineLiq</param>
            /// <returns>UILiq</returns>
            public static bool GetUILiqFromEngine(double engineLiq)
            {
                bool uiLiq = false;
                // Only an engine value equal to 1 under CompareDoubleValue counts as liquid; 0,
                // PimsEmptyValue and any other number give false.
                if (VALVARIAComparison.CompareDoubleValue(engineLiq, 1))
                {
                    uiLiq = true;
                }

                return uiLiq;
            }

            /// <summary>
            /// GetEngineLiqFromUI
            /// </summary>
            /// <param name="uiLiq">UILiq</param>
            /// <returns>EngineLiq</returns>
            public static double GetEngineLiqFromUI(bool uiLiq)
            {
                // Unchecked maps to PimsEmptyValue rather than 0, so an engine value of 0, read as
                // false, is written back as PimsEmptyValue.
                double engineLiq = VALVARIAPreDefineValue.PimsEmptyValue;
                if (uiLiq)
                {
                    engineLiq = 1;
                }

                return engineLiq;
            }
        }
        #endregion
    }
}
