/*
 * Contract that shows a wizard for a startup type or generates a micro-cut wizard.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaCutCrudesEntrance
    {
        void ShowWizard(VALVARIAReCutStartupType startupType);

        void GenerateMicroCutWizard();
    }
}
