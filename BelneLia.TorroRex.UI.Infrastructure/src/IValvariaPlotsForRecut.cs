using BelneLia.TorroRex.Infrastructure;
using System.Collections.Generic;
using System.Data;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Data and actions used by the recut plots.
    /// </summary>
    public interface IValvariaPlotsForRecut
    {
        #region Restore Information

        /// <summary>
        /// Gets the assay name list.
        /// </summary>
        List<string> GetAssayNameList();

        /// <summary>
        /// Gets the assay UUID list.
        /// </summary>
        List<System.Guid> GetAssayUuidList();

        /// <summary>
        /// Gets the available cut tag list.
        /// </summary>
        List<string> GetAvailableCutTagList();

        /// <summary>
        /// Gets the available property tag list.
        /// </summary>
        List<string> GetAvailablePropertyTagList();

        /// <summary>
        /// Gets the available property list.
        /// </summary>
        IEnumerable<IValvariaPropertyInstance> GetAvailablePropertyList();

        /// <summary>
        /// Gets the cut temperature unit.
        /// </summary>
        string GetCutTemperatureUnit();

        /// <summary>
        /// Gets the property value table.
        /// </summary>
        DataTable GetPropertyValueTable();

        /// <summary>
        /// Gets the assay cut property value.
        /// </summary>
        /// <param name="dt">The table.</param>
        /// <param name="sPropertyName">Name of the property.</param>
        /// <param name="sParameterValue">The parameter value.</param>
        /// <param name="sParameterUnit">The parameter unit.</param>
        /// <param name="sCutName">Name of the cut.</param>
        /// <param name="sAssayName">Name of the assay.</param>
        /// <returns></returns>
        List<string> GetAssayCutPropertyValue(DataTable dt, string sPropertyName, string sParameterValue,
            string sParameterUnit, string sCutName, string sAssayName);

        /// <summary>
        /// Gets the assay cut property value.
        /// </summary>
        /// <param name="dt">The table.</param>
        /// <param name="sPropertyName">Name of the property.</param>
        /// <param name="sCutName">Name of the cut.</param>
        /// <param name="sAssayName">Name of the assay.</param>
        /// <returns></returns>
        List<string> GetAssayCutPropertyValue(DataTable dt, string sPropertyName, string sCutName, string sAssayName);

        /// <summary>
        /// Sets the distribution yield.
        /// </summary>
        /// <param name="assayName">Name of the assay.</param>
        /// <param name="prodName">Name of the product.</param>
        /// <param name="distYield">The dist yield.</param>
        /// <param name="numDist">The number dist.</param>
        void SetDistYield(string assayName, string prodName, double[] distYield, int numDist);

        /// <summary>
        /// Gets the dist temperature.
        /// </summary>
        /// <param name="assayName">Name of the assay.</param>
        /// <param name="prodName">Name of the product.</param>
        /// <param name="feedName">Name of the feed.</param>
        /// <param name="disTemp">The dis temperature.</param>
        /// <param name="wtflow">The wtflow.</param>
        void GetDistTemp(string assayName, string prodName, string feedName, out double[] disTemp, out double wtflow);

        #endregion
        /// <summary>
        /// Determines whether this instance is sharp separation.
        /// </summary>
        bool IsSharpSeparation();

        /// <summary>
        /// Finds the cut temperature range by tag.
        /// </summary>
        /// <param name="sTag">The tag.</param>
        List<string> FindCutTemperatureRangeByTag(string sTag);

        /// <summary>
        /// Gets or sets the recut selected plot assays.
        /// </summary>
        /// <value>
        /// The recut selected plot assays.
        /// </value>
        List<IValvariaAssay> RecutSelectedPlotAssays { get; set; }

        /// <summary>
        /// Gets the overlap unit name.
        /// </summary>
        string GetOverlapUnit();

        /// <summary>
        /// Pushes updated cutting results for the given assays.
        /// </summary>
        void UpdateCuttingResult(IEnumerable<IValvariaAssay> updateassays);
    }
}
