/*
 * Lists run types numbered 0 to 5 from Pims, so Pims is the default value.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIAPimsServicerRunType
    {
        Pims = 0,
        Standalone,
        FMB,
        Host,
        Local,
        AztecPIMS
    }
}
