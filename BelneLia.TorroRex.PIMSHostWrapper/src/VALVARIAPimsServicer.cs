/*
 * Holds a run type and two flags for whether data was retrieved and refreshed; it has no behavior
 * of its own.
 */
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsServicer : IValvariaPimsServicer
    {

        public VALVARIAPimsServicerRunType RunType { get; set; }
        public bool IsDataRetrieved { get; set; }
        public bool IsDataRefreshed { get; set; }
    }
}
