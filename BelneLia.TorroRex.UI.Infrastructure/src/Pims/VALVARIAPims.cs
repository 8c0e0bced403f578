namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// PIMS data classes.
    /// </summary>
    public class VALVARIAPims
    {
        /// <summary>
        /// AssayExcelFileList backing store
        /// </summary>
        private VALVARIAPimsAssayExcelFileList _assayExcelFileList = new VALVARIAPimsAssayExcelFileList();

        /// <summary>
        /// AssayLibraryInfoList backing store
        /// </summary>
        private VALVARIAPimsAssayLibraryInfoList _assayLibraryInfoList = new VALVARIAPimsAssayLibraryInfoList();

        /// <summary>
        /// AssayList backing store
        /// </summary>
        private VALVARIAPimsAssayList _assayList = new VALVARIAPimsAssayList();

        /// <summary>
        /// SupplyList backing store
        /// </summary>
        private VALVARIAPimsSupplyList _supplyList = new VALVARIAPimsSupplyList();

        /// <summary>
        /// DistillationUnitsInfoList backing store
        /// </summary>
        private VALVARIAPimsDistillationUnitsInfoList _distillationUnitsInfoList = new VALVARIAPimsDistillationUnitsInfoList();

        /// <summary>
        /// Gets the AssayExcelFileList property.
        /// </summary>
        public VALVARIAPimsAssayExcelFileList AssayExcelFileList
        {
            // Created with the instance and never reassigned, so this getter never returns null,
            // and additions made through it are kept in this object.
            get { return _assayExcelFileList; }
        }

        /// <summary>
        /// Gets the AssayLibraryInfoList property.
        /// </summary>
        public VALVARIAPimsAssayLibraryInfoList AssayLibraryInfoList
        {
            // Same instance on every call; there is no setter, so callers fill the list through
            // Add.
            get { return _assayLibraryInfoList; }
        }

        /// <summary>
        /// Gets the AssayList property.
        /// </summary>
        public VALVARIAPimsAssayList AssayList
        {
            // Never null; starts empty.
            get { return _assayList; }
        }

        /// <summary>
        /// Gets the SupplyList property.
        /// </summary>
        public VALVARIAPimsSupplyList SupplyList
        {
            // Never null; starts empty.
            get { return _supplyList; }
        }

        /// <summary>
        /// Gets the DistillationUnitsInfoList property.
        /// </summary>
        public VALVARIAPimsDistillationUnitsInfoList DistillationUnitsInfoList
        {
            // Never null; starts empty.
            get { return _distillationUnitsInfoList; }
        }
    }
}
