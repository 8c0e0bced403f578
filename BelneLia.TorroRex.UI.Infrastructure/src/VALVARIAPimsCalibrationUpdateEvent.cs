/*
 * Declares a routed event for VALVARIAPimsCalibrationUpdateEventArgs and keeps the base routing
 * default.
 */
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAPimsCalibrationUpdateEvent : RoutedCompositePresentationEvent<VALVARIAPimsCalibrationUpdateEventArgs>
    {
        public VALVARIAPimsCalibrationUpdateEvent()
            : base()
        {
        }
    }
}
