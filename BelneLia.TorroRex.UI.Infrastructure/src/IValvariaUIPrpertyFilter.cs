using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A true result hides the property.
    /// </summary>
    public interface IValvariaUIPrpertyFilter
    {
        /// <summary>
        /// Determines whether the property is filtered out.
        /// </summary>
        bool IsFilterOut(IValvariaProperty prop);
    }
}
