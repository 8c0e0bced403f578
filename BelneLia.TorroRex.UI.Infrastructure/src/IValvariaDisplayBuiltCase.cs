using BelneLia.TorroRex.Infrastructure;
using System.Collections.Generic;
using System.Data;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Fills header and content tables for showing a case in a grid.
    /// </summary>
    public interface IValvariaDisplayBuiltCase
    {
        /// <summary>
        /// Display built Case
        /// </summary>
        /// <param name="valvariaCase">valvaria case, include default assay</param>
        /// <param name="valvariaUnitTable">valvaria unit table</param>
        /// <param name="isFlip">can eidt or not? if can edit, must flip</param>
        /// <param name="lstHeaderOfCase">head of Case</param>
        /// <param name="dsContentOfCase">content of Case</param>
        void DisplayBuiltCase(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, bool isFlip, ref List<Dictionary<int, List<string>>> lstHeaderOfCase, ref DataSet dsContentOfCase);
    }
}
