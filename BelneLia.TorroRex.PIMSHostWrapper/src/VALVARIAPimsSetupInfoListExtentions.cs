/*
 * Filters setup lists down to the rows whose UI action text is Update or Add, and collects the
 * PIMS crude names of those rows. A null list gives null; otherwise each call returns a new list
 * in input order.
 */
using System.Linq;
using System.Collections.Generic;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsSetupInfoListExtentions
    {
        static public List<IValvariaCutCrudesSetUp> GetUpdateAndAddSetupInfos(this List<IValvariaCutCrudesSetUp> setupInfoList)
        {
            if(setupInfoList==null)
            {
                return null;
            }
            List<IValvariaCutCrudesSetUp> setupInfos = new List<IValvariaCutCrudesSetUp>();
            // ToList iterates over a copy, so the input list itself is not modified.
            setupInfoList.ToList().ForEach(x => 
            {
                // Uses string value equality. Update is the localized resource text, while Add is
                // a fixed literal.
                if(x.GetUiAction()==VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update ||
                   x.GetUiAction()==VALVARIAPimsRecutSetupSupport.Action.NewlyAddedAssayAction.Add)
                {
                    setupInfos.Add(x);
                }
            });
            return setupInfos;
        }

        static public List<string> GetUpdateAndAddCrudeNames(this List<IValvariaCutCrudesSetUp> setupInfoList)
        {
            if (setupInfoList == null)
            {
                return null;
            }
            List<IValvariaCutCrudesSetUp> updateAndAddSetupInfos = GetUpdateAndAddSetupInfos(setupInfoList);
            if (updateAndAddSetupInfos == null)
            {
                return null;
            }
            // Rows with null or empty crude names are dropped and duplicates are kept. For
            // example, rows Update "A", Add "" and DoNotUse "B" give ["A"].
            return updateAndAddSetupInfos.Where(x => !string.IsNullOrEmpty(x.PIMSCrudeName)).Select(x => x.PIMSCrudeName).ToList();
           
        }
    }
}
