/*
 * Contract exposing, as a get-only property, the list of assays targeted for plotting.
 */
using BelneLia.TorroRex.Infrastructure;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaPlotForTargetAssays
    {
        #region Command Target Assays

        List<IValvariaAssay> SelectedPlotAssays { get; }

        #endregion
    }
}
