/*
 * Contract with a single parameterless Intialize call and no return value.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaPimsEntrance
    {
        void Intialize();
    }
}
