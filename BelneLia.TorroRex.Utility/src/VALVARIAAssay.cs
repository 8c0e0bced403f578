namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Representation of the oil assay.
    /// 
    /// There are 4 parts in an VALVARIA assay. They are: Description, InputTable, PureComponentTable, DistillationTable.
    /// </summary>
    public class VALVARIAAssay
    {
        #region instance fields

        private VALVARIAAssayDescription _description = new VALVARIAAssayDescription();

        private VALVARIAAssayTable _inputTable = new VALVARIAAssayTable();

        private VALVARIAAssayTable _pureComponentTable = new VALVARIAAssayTable();

        private VALVARIAAssayTable _distillationTable = new VALVARIAAssayTable();

        #endregion

        #region Properties

        public VALVARIAAssayDescription Description { get => _description; }

        public VALVARIAAssayTable InputTable { get => _inputTable; }

        public VALVARIAAssayTable PureComponentTable { get => _pureComponentTable; }

        public VALVARIAAssayTable DistillationTable { get => _distillationTable; }

        #endregion
    }
}
