/*
 * Mapping is 0 and PropAdjustment is 1; Normal and Adjust are aliases of them.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIAServicePropCutMapType { Mapping, PropAdjustment, Normal = Mapping, Adjust = PropAdjustment }
}
