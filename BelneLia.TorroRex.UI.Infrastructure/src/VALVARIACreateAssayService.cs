/*
 * Gives static access to one process-wide assay creation service, which is a
 * PIMSCreateAssayService until SetCreateAssayService replaces it. CreateAssay and CopyAssayToCase
 * pass their arguments straight to whichever service is current. They return null instead of
 * throwing when the service has been set to null.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIACreateAssayService
    {



        private static IValvariaCreateAssayService _createAssayService = new PIMSCreateAssayService();

        private static IValvariaCreateAssayService CreateAssayService
        {
            get
            {
                return _createAssayService;
            }
            set
            {
                _createAssayService = value;
            }
        }

        public static void SetCreateAssayService(IValvariaCreateAssayService assayservice)
        {
            CreateAssayService = assayservice;
        }

        public static IValvariaAssay CreateAssay(IValvariaCase curcase, string name)
        {
            if (CreateAssayService != null)
            {
                return CreateAssayService.CreateAssay(curcase, name);
            }
            return null;
        }

        public static IValvariaAssay CopyAssayToCase(IValvariaAssayLibrary selectLib, string assaylibraryname, IValvariaCase curcase, string assaycasename)
        {
            if (CreateAssayService != null)
            {
                return CreateAssayService.CopyAssayToCase(selectLib, assaylibraryname, curcase, assaycasename);
            }
            return null;
        }


    }
}
