/*
 * Wraps one cut-crude setup entry with per-entry state: sharp-separation and distillation recut
 * flags, both true until a caller clears them, and a result type that starts at None. The entry's
 * PIMS crude name is the key for finding its assay in a case.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsCutCrudesSetupInfo
    {
        private IValvariaCutCrudesSetUp _setupInfo;
        private bool _isSharpseperationRecutNeeded = true;
        private bool _isDistillationRecutNeeded = true;
        private ResultTypeOfSetupInfo _resultType = ResultTypeOfSetupInfo.None;

        public VALVARIAPimsCutCrudesSetupInfo(IValvariaCutCrudesSetUp setupInfo)
        {
            SetupInfo = setupInfo;
        }

        public IValvariaCutCrudesSetUp SetupInfo
        {
            get { return _setupInfo; }
            set { _setupInfo = value; }
        }

        public bool IsSharpseperationRecutNeeded
        {
            get { return _isSharpseperationRecutNeeded; }
            set { _isSharpseperationRecutNeeded = value; }
        }

        public bool IsDistillationRecutNeeded
        {
            get { return _isDistillationRecutNeeded; }
            set { _isDistillationRecutNeeded = value; }
        }

        /// <summary>
        /// Returns null instead of calling FindAssay when the case, the setup entry or its crude
        /// name is missing; otherwise the case does the lookup by that name.
        /// </summary>
        public IValvariaAssay GetCorrespondingAssay(IValvariaCase valvariaCase)
        {
            if (valvariaCase == null)
                return null;

            if (SetupInfo == null)
                return null;

            if (string.IsNullOrEmpty(SetupInfo.PIMSCrudeName))
                return null;

            return valvariaCase.FindAssay(SetupInfo.PIMSCrudeName);
        }

        public ResultTypeOfSetupInfo ResultType
        {
            get { return _resultType; }
            set { _resultType = value; }
        }
    }
}
