/*
 * Empty payload class; unlike the other payloads here, it derives from no EventArgs type.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAPimsCalibrationUpdateEventArgs
    {
        public VALVARIAPimsCalibrationUpdateEventArgs() : base()
        {
        }
    }
}
