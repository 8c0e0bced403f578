using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The VALVARIA set up information extensions
    /// </summary>
    public static class VALVARIAPimsCutCrudesSetupInfoExtensions
    {
        /// <summary>
        /// Gets the UI action.
        /// </summary>
        /// <param name="setupInfo">The set up information.</param>
        /// <returns>Gets the UI action string.</returns>
        public static string GetUiAction(this IValvariaCutCrudesSetUp setupInfo)
        {
            if (setupInfo == null)
            {
                return string.Empty;
            }

            // The engine action code is translated to its UI string, and a null setup gives an
            // empty string that matches no action.
            return VALVARIAPimsRecutSetupSupport.Action.GetUIActionFromEngine(setupInfo.Action);
        }

        /// <summary>
        /// Copies the specified target setup information.
        /// </summary>
        /// <param name="sourceSetupInfo">The source setup information.</param>
        /// <param name="destSetupInfo">The dest setup information.</param>
        public static void Copy(this IValvariaCutCrudesSetUp sourceSetupInfo, IValvariaCutCrudesSetUp destSetupInfo)
        {
            if (sourceSetupInfo == null)
            {
                return;
            }

            if (destSetupInfo == null)
            {
                return;
            }

            VALVARIAPimsHostWrapperUtility.CopyCutCrudesSetupInfo(sourceSetupInfo, destSetupInfo);
        }

        /// <summary>
        /// Determines whether [is action update or add] [the specified setup information].
        /// </summary>
        /// <param name="setupInfo">The setup information.</param>
        /// <returns><c>true</c> if [is action update or add] [the specified setup information]; otherwise, <c>false</c>.</returns>
        public static bool IsActionUpdateOrAdd(this IValvariaCutCrudesSetUp setupInfo)
        {
            if (setupInfo == null)
            {
                return false;
            }

            string action = setupInfo.GetUiAction();
            if (action == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update)
            {
                return true;
            }

            // The Add action is matched by literal text, while Update and Deactive use named
            // constants, so renaming the Add text in the action support class will not update this
            // check.
            if (action == "Add")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is action deactive] [the specified setup information].
        /// </summary>
        /// <param name="setupInfo">The setup information.</param>
        /// <returns><c>true</c> if [is action deactive] [the specified setup information]; otherwise, <c>false</c>.</returns>
        public static bool IsActionDeactive(this IValvariaCutCrudesSetUp setupInfo)
        {
            if (setupInfo == null)
            {
                return false;
            }

            if (setupInfo.GetUiAction() == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Deactive)
            {
                return true;
            }

            return false;
        }
    }
}
