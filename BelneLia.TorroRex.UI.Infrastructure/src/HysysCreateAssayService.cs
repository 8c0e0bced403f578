/*
 * Creates an assay in a case, or copies one from a library into a case, then switches
 * cold-property and pure-component consistency off and sets shifting method 1. A null case in
 * CreateAssay, or a null result from either call, is returned as null with no settings applied.
 */
using BelneLia.TorroRex.Infrastructure;
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class HysysCreateAssayService : IValvariaCreateAssayService
    {
        #region IValvariaCreateAssayService Members

        public IValvariaAssay CreateAssay(IValvariaCase curcase, string name)
        {
            IValvariaAssay result = null;
            if (curcase != null)
            {
                result = curcase.CreateAssay(name);
                if (result != null)
                {
                    result.AdvSetting.IsColdPropertyConsistency = false;
                    result.AdvSetting.IsPureCompConsistency = false;
                    result.AdvSetting.ShiftingMethod = 1;
                }
            }
            return result;
        }

        public IValvariaAssay CopyAssayToCase(IValvariaAssayLibrary selectLib, string assaylibraryname, IValvariaCase curcase, string assaycasename)
        {
            // selectLib must be non-null; only the returned assay is checked.
            var result = selectLib.CopyAssayToCase(assaylibraryname, curcase, assaycasename);
            if (result != null)
            {
                result.AdvSetting.IsColdPropertyConsistency = false;
                result.AdvSetting.IsPureCompConsistency = false;
                result.AdvSetting.ShiftingMethod = 1;
            }
            return result;
        }


        #endregion
    }
}
