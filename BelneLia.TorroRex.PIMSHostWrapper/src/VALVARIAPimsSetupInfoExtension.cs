/*
 * Extension methods on a cut-crudes setup record. IsMapped is true only when both arguments are
 * non-null, PIMSCrudeName is non-empty and the case finds an assay under that name. SetAction
 * stores the engine code for a UI action text and does nothing for a null record.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsSetupInfoExtension
    {
        static public bool IsMapped(this IValvariaCutCrudesSetUp setupInfo, IValvariaCase valvariaCase)
        {
            if (setupInfo == null || valvariaCase == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(setupInfo.PIMSCrudeName))
            {
                return false;
            }
            return valvariaCase.FindAssay(setupInfo.PIMSCrudeName)!=null;
        }

        static public void SetAction(this IValvariaCutCrudesSetUp setupInfo, string action)
        {
            if (setupInfo == null)
            {
                return;
            }
            // Text that matches no known action stores the ACTION_UNDEFINED code and replaces any
            // earlier action.
            int actionNumber = VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(action);
            setupInfo.Action=actionNumber;
        }

    }
}
