/*
 * Contract that generates a plot control from a plot type string and an object.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaPlotCaller
    {
        void GeneratePlotControl(string plottype, object obj);
    }
}
