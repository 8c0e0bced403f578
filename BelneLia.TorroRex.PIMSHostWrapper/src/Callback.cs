/*
 * Receives status messages through ICallback.Send and turns each into boolean flags that a caller
 * can poll. Every call clears all flags first, so they describe only the latest message. A
 * recognised message then sets one ready flag for its operation, plus an outcome or error flag
 * where one applies. Send then clears the static waiting flag on AFAMPIMSServiceProxy, which
 * signals that a reply arrived whether or not the text matched a case.
 */
using PSCAssayContract;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class Callback : ICallback
    {
        /// <summary>
        /// The ready flags say which operation the last message belonged to. They are set for both
        /// success and error messages, so a caller reads the error or outcome flags to tell the two
        /// apart.
        /// </summary>
        public bool isReadyAssayManager;
        public bool isReadySpotCrude;
        public bool isError;
        public bool isErrorDB;
        public bool isErrorSolve;
        public bool isReadySetAssayExcelFiles;
        public bool isReadyRefreshData;
        public bool isUpdateAssayExcelFilesComplete;
        public bool isUpdateAssayExcelFilesError;
        public bool isRefreshDataComplete;
        public bool isRefreshDataError;

        public Callback()
        {
            isReadyAssayManager = false;
            isReadySpotCrude = false;
            isError = false;
            isErrorDB = false;
            isErrorSolve = false;
            isReadySetAssayExcelFiles = false;
            isReadyRefreshData = false;
            isUpdateAssayExcelFilesComplete = false;
            isUpdateAssayExcelFilesError = false;
            isRefreshDataComplete = false;
            isRefreshDataError = false;
        }

        /// <summary>
        /// Resetting first means an earlier message never leaves flags set. Text that matches none
        /// of the cases below, including null, leaves every flag false.
        /// </summary>
        public void Send(string data)
        {
            isReadyAssayManager = false;
            isReadySpotCrude = false;
            isError = false;
            isErrorDB = false;
            isErrorSolve = false;
            isReadySetAssayExcelFiles = false;
            isReadyRefreshData = false;
            isUpdateAssayExcelFilesComplete = false;
            isUpdateAssayExcelFilesError = false;
            isRefreshDataComplete = false;
            isRefreshDataError = false;

            if (data == "UpdateAssaysComplete")
                isReadyAssayManager = true;
            else if (data == "UpdateAssaysError")
            {
                isReadyAssayManager = true;
                isError = true;
            }
            else if (data == "CrudeEvaluationComplete")
            {
                isReadySpotCrude = true;
            }
            else if (data == "CrudeEvaluationError")
            {
                isReadySpotCrude = true;
                isError = true;
            }
            else if (data == "CrudeEvaluationErrorDB")
            {
                // The DB and solve variants set only their own error flag and leave isError false,
                // so each kind has to be checked separately.
                isReadySpotCrude = true;
                isErrorDB = true;
            }
            else if (data == "CrudeEvaluationErrorSolve")
            {
                isReadySpotCrude = true;
                isErrorSolve = true;
            }
            else if (data == "UpdateAssayExcelFilesComplete")
            {
                isReadySetAssayExcelFiles = true;
                isUpdateAssayExcelFilesComplete = true;
            }
            else if (data == "UpdateAssayExcelFilesError")
            {
                isReadySetAssayExcelFiles = true;
                isUpdateAssayExcelFilesError = true;
            }
            else if (data == "RefreshDataComplete")
            {
                isReadyRefreshData = true;
                isRefreshDataComplete = true;
            }
            else if (data == "RefreshDataError")
            {
                isReadyRefreshData = true;
                isRefreshDataError = true;
            }

            // This runs after the flags are set, so the flags already hold the new state when the
            // waiting flag turns false.
            AFAMPIMSServiceProxy.IsWaitingForPIMSCallback = false;
        }
    }
}
