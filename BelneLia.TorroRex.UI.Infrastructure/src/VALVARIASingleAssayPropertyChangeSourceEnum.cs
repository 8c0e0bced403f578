/*
 * Lists three change sources numbered 0 to 2, so Summary is the default.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIASingleAssayPropertyChangeSourceEnum { Summary, Input, Characterize }
}
