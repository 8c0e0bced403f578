using BelneLia.TorroRex.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Turns data read from an import into assays in a case.
    /// </summary>
    public interface IValvariaBuildAssaysFromDataSet
    {
        /// <summary>
        /// Get Unit Tables
        /// </summary>
        IValvariaUnitTable ValvariaUnitTable { get; }

        /// <summary>
        /// Build Assay From Dataset
        /// </summary>
        /// <param name="valvariaCase">case object</param>
        /// <param name="valvariaUnitTable">valvaria unit table</param>
        /// <param name="dsAssays">data set</param>
        /// <param name="logFile">download log</param>
        /// <returns>ids of the built assays</returns>
        List<Guid> BuildAssaysFromDataSet(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, Dictionary<int, List<DataTable>> dsAssays, VALVARIADownloadLog logFile);

        /// <summary>
        /// Build Assay From Dataset
        /// </summary>
        /// <param name="valvariaCase">case object</param>
        /// <param name="valvariaUnitTable">valvaria unit table</param>
        /// <param name="dsAssays">data set</param>
        /// <returns>ids of the built assays</returns>
        List<Guid> BuildAssaysFromDataSet(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, Dictionary<int, List<DataTable>> dsAssays);

        /// <summary>
        /// Fills the given assay in place with test data.
        /// </summary>
        void BuildTestAssay(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, IValvariaAssay valvariaAssay);
    }
}
