/*
 * Holds the inputs an assay creator reads: the PSC assay set from the PIMS service, the cut infos
 * of one PIMS table assay, and the property infos of the whole PIMS table set.
 */
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsAssayCreatorInfo
    {
        #region Fields

        private PSCAssayContract.Assays _pimsAssays;
        private List<IValvariaCutCrudesCutInfo> _cutInfos;
        private List<IValvariaCutCrudesPropertyInfo> _propInfos;

        #endregion

        #region Properties

        public PSCAssayContract.Assays PimsAssays
        {
            get { return _pimsAssays; }
            set { _pimsAssays = value; }
        }

        /// <summary>
        /// Must be set before GetPimsCutYield runs, because it searches this list by PIMSCutCode
        /// with no null check of its own.
        /// </summary>
        public List<IValvariaCutCrudesCutInfo> CutInfos
        {
            get { return _cutInfos; }
            set { _cutInfos = value; }
        }

        public List<IValvariaCutCrudesPropertyInfo> PropInfos
        {
            get { return _propInfos; }
            set { _propInfos = value; }
        }

        #endregion
    }
}
