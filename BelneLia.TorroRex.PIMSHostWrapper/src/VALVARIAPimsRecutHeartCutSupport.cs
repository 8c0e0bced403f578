/*
 * Converts bp values between the engine, which stores them as doubles, and the UI, which shows
 * them as text. The engine encodes named points as predefined numbers from VALVARIAPreDefineValue,
 * and the UI shows them as IVT, FVT, PC and C5. The reverse methods also accept IBP and FBP as
 * aliases, so an input of "IBP" comes back from the engine side as "IVT". NaN stands for "no
 * value" in both directions.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using BelneLia.TorroRex.Localization;
    using System;

    public class VALVARIAPimsRecutHeartCutSupport
    {
        /// <summary>
        /// Gets the UI bp from engine.
        /// </summary>
        /// <param name="engineBp">The engine bp.</param>
        /// <returns></returns>
        public static string GetUIBpFromEngine(double engineBp)
        {
            // NaN is what both GetEngineBpFromUI overloads return for unusable input, and it is
            // shown as an empty cell.
            if (double.IsNaN(engineBp))
            {
                return string.Empty;
            }

            var uiBp = string.Empty;

            // The predefined values are tried in the order IBP, FBP, PC, C5, FEMPTY. The first one
            // that CompareDoubleValue matches decides the label.
            if (VALVARIAComparison.CompareDoubleValue(engineBp, VALVARIAPreDefineValue.IBP))
            {
                uiBp = "IVT";
            }
            else if (VALVARIAComparison.CompareDoubleValue(engineBp, VALVARIAPreDefineValue.FBP))
            {
                uiBp = "FVT";
            }
            else if (VALVARIAComparison.CompareDoubleValue(engineBp, VALVARIAPreDefineValue.PC))
            {
                uiBp = "PC";
            }
            else if (VALVARIAComparison.CompareDoubleValue(engineBp, VALVARIAPreDefineValue.C5))
            {
                uiBp = "C5";
            }
            else if (VALVARIAComparison.CompareDoubleValue(engineBp, VALVARIAPreDefineValue.FEMPTY))
            {
                // FEMPTY is also shown as empty, so the UI cannot tell it from NaN. Converting the
                // empty text back gives NaN, not FEMPTY.
                uiBp = string.Empty;
            }
            else
            {
                // Any other number is shown with ToString() in the current culture. For example,
                // 350.5 may appear as "350.5" or "350,5" depending on that culture.
                uiBp = engineBp.ToString();
            }

            return uiBp;
        }

        /// <summary>
        /// Gets the engine bp from UI.
        /// </summary>
        /// <param name="uiBp">The UI bp.</param>
        /// <returns></returns>
        public static double GetEngineBpFromUI(string uiBp)
        {
            // Stays NaN when the text matches no name and does not parse. Null and empty input
            // also end here, because the equality checks and Double.TryParse simply fail for them.
            var engineBp = double.NaN;

            // Both spellings map to the same engine value, but GetUIBpFromEngine always produces
            // "IVT". The same holds for "FBP" and "FVT" below.
            if (uiBp == "IBP" || uiBp == "IVT")
            {
                engineBp = VALVARIAPreDefineValue.IBP;
            }
            else if (uiBp == "FBP" || uiBp == "FVT")
            {
                engineBp = VALVARIAPreDefineValue.FBP;
            }
            else if (uiBp == "PC")
            {
                engineBp = VALVARIAPreDefineValue.PC;
            }
            else if (uiBp == "C5")
            {
                engineBp = VALVARIAPreDefineValue.C5;
            }
            else
            {
                double dummy;
                // Parsing uses the current culture. For example, "370" becomes 370.0, while "abc"
                // leaves the result at NaN.
                if (Double.TryParse(uiBp, out dummy))
                {
                    engineBp = dummy;
                }
            }

            return engineBp;
        }

        /// <summary>
        /// Gets the engine bp from UI.
        /// </summary>
        /// <param name="uiBp">The UI bp.</param>
        /// <returns></returns>
        public static double GetEngineBpFromUI(object uiBp)
        {
            // A boxed double is returned unchanged. Null, or any other boxed type such as an int,
            // returns NaN because neither type test matches.
            var engineBp = double.NaN;

            if (uiBp is double)
            {
                engineBp = (double)uiBp;
            }
            else if (uiBp is string)
            {
                // Uses the same names and aliases as the string overload.
                var uiString = uiBp as string;

                if (uiString == "IBP" || uiString == "IVT")
                {
                    engineBp = VALVARIAPreDefineValue.IBP;
                }
                else if (uiString == "FBP" || uiString == "FVT")
                {
                    engineBp = VALVARIAPreDefineValue.FBP;
                }
                else if (uiString == "PC")
                {
                    engineBp = VALVARIAPreDefineValue.PC;
                }
                else if (uiString == "C5")
                {
                    engineBp = VALVARIAPreDefineValue.C5;
                }
                else
                {
                    // Numeric text here goes through ParseDoubleByGalvara, not Double.TryParse as in
                    // the string overload.
                    engineBp = uiString.ParseDoubleByGalvara();
                }
            }


            return engineBp;
        }
    }
}
