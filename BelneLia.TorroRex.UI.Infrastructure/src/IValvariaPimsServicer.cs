/*
 * Contract holding two settable status flags and a settable run type.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaPimsServicer
    {
        bool IsDataRetrieved { get; set; }
        bool IsDataRefreshed { get; set; }
        VALVARIAPimsServicerRunType RunType { get;  set; }

    }
}
