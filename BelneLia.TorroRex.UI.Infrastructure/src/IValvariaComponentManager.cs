/*
 * Contract with one parameterless call that generates the component manager.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaComponentManager
    {
        void GenerateComponentManager();
    }
}
