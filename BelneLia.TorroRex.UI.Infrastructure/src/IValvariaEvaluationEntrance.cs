/*
 * Contract that shows the evaluation screen and holds the current assay branch.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaEvaluationEntrance
    {
        void ShowEvaluationScreen();

        string CurrentAssayBranch { get; set; }
    }
}
