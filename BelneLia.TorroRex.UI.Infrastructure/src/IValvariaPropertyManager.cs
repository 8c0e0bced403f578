/*
 * Contract with one parameterless call that generates the property manager.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaPropertyManager
    {
        void GeneratePropertyManager();
    }
}
