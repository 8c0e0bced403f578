using BelneLia.TorroRex.Infrastructure;
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Builds plot controls; the plot is tied to StreamAssayGUid.
    /// </summary>
    public interface IValvariaPlotGenerator
    {
        void GeneratePlotControl(string plottype, object obj, Guid StreamAssayGUid);

        /// <summary>
        /// Shared initilize graph for adding new graph
        /// </summary>
        void InitPlotGraph(IValvariaViewModel plotvm);
    }
}
