/*
 * Contract with one parameterless call that shows the molecular characterization screen.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaMolecularCharacterizationEntrance
    {
        void ShowMolecularCharacterizationScreen();
    }
}
