/*
 * Contract that creates or activates a plot screen and returns its view model.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaPlotManager
    {
        IValvariaViewModel CreateOrActivePlotScreen(string plottype, object obj);
    }
}
