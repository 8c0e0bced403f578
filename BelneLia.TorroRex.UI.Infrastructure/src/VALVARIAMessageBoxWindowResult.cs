/*
 * Lists result codes: None through No run from 0 to 7, YesAll is 14 and NoAll is 15.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIAMessageBoxWindowResult
    {
        None = 0,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        YesAll = Yes + 8,
        NoAll = No + 8,
    }
}
