/*
 * Contract with entry points for two template editors and for cut crude mapping; two of the three
 * calls take a recut view model.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaReCutEntrance
    {
        void ShowPIMSTemplateEditorControl(bool bUpdateFromSpotCrudeEvaluation, IValvariaViewModel recutVM);

        void ShowRefSYSTemplateEditorControl();

        void MapShowCutCrudes(IValvariaViewModel recutVM);
    }
}
