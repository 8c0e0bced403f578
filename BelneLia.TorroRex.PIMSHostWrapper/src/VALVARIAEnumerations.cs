namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public enum ExcelChangedType
    {
        Update,
        Remove,
        Add,
    }

    public enum ReCutMessageBoxResult
    {
        OK,
        Override,
    }

    public enum ResultTypeOfSetupInfo
    {
        SharpSeperation,
        SCD,
        None,
    }

    public enum OperationType
    {
        NextStep,
        UpdateStatus,
        UpdateBranchStatus,
        UpdateGrid,
        BranchError,
        MessageBox,
    }

    public enum BranchStatus
    {
        NotReady,
        Ready,
        Started,
        CuttingFinished,
        StoppedWithoutStart,
        Finished,
    }

    public enum VALVARIACutCrudesWzdChaMethodType
    {
        Conventional,
        Molecular,
    }

    public enum SwingType
    {
        Up,
        Down,
        Average,
    }

    public enum VALVARIALossFractionInvalidType
    {
        Nonnumeric,
        Negative,
        /// <summary>
        /// Validation result for a loss fraction that parses and is not negative but exceeds 0.02.
        /// </summary>
        LargerThanDot02,
    }

    public enum VALVARIASetupAddRemoveAssayType
    {
        Add,
        Remove,
    }

    public enum VALVARIACutCrudesWzdIniType
    {
        PimsService,
        ValvariaEngine,
    }

    public enum VALVARIATowerLossFractionInvalidType
    {
        Nonnumeric,
        Negative,
        LargerThanDot02,
    }

    public enum VALVARIATowerInvalidType
    {
        FeedTempNotContiguous,
        OnlyOneProduct,
        ProductTempNotContiguous,
        ProductTempNotSpanIvtToFvt,
        ProductTempNotSpanFeedTemp,
        ProductBelongsToMultiTowers,
        CutIsEmpty,
        TowerIsEmpty,
        IgnoredCutBelongsToMultiTowers,
        IgnoredCutIsFeedOfOtherTower,
        IgnoredCutIsProductOfOtherTower,
        OnlyIgnoreEmptyCutInTower,
        LossCutNotAssignToTower,
    }

    public enum VALVARIAPimsCrdDistlBranchUseType
    {
        NotInUse,
        FromPims,
        NotFromPims,
    }

    public enum VALVARIACutCrudesTowerModificationType
    {
        Add,
        Rename,
    }
    /// <summary>
    /// Tells where the crude distillation table is built from.
    /// </summary>
    public enum VALVARIACutCrudesTableBuildType
    {
        PimsService, // to build from pims service
        ValvariaEngine, // to build from valvaria engine
        /// <summary>
        /// None is only for a table already built by the VALVARIA engine during wizard mapping, so
        /// building it again is skipped.
        /// </summary>
        None, // do not need to build, because crude dist info is taken from wizard mapping result which is already built by valvaria engine.
    }

    public enum VALVARIACutCrudesWzdTransferDataStatusType
    {
        NotStart,
        Transferring,
        Finished,
    }

    public enum VALVARIACutCrudesWzdChaProgress
    {
        NotStart,
        Characterizing,
        Finished,
    }

    public enum VALVARIACutCrudesLossCutRowTagRowType
    {
        Header,
        NormalRow,
    }

    public enum VALVARIACutCrudesTowerColType
    {
        /// <summary>
        /// Only the first column is kept when tower columns are rebuilt; normal and blank columns
        /// are not.
        /// </summary>
        FirstTowerColumn,     //appliates to the first column(TowerName|Yield|feed from pims) which is needed to keep for use 
        NormalTowerColumn,    //appliates to the normal tower columns
        BlankColumn,          //appliates to the two blank columns
    }

    public enum VALVARIATowerLossCutColType   // The Tower Column Type
    {
        LossCode,
        LossDescription,
        OldFraction,
        NewFraction,
        EmptyForSiTop,
        EmptyForSiBottom,
        Tower,
        Blank,
    }
    public enum VALVARIAPropsForCutsTableInfoUpdateItemType
    {
        Cut,
        Property,
    }

    public enum VALVARIAPropsForCutsTableInfoUpdateType
    {
        Add,
        Remove,
    }

    /// <summary>
    /// The explicit values rank severity: a larger number is more severe, so the values can be
    /// compared or kept at the highest.
    /// </summary>
    public enum VALVARIAMessageSeverityEnum
    {
        Informational = 0,
        Warning = 1,
        Error = 2
    }
    internal enum VALVARIAPimsRecutMessageType //Message types for PIMS Recut Prompt Functionality
    {
        PropDescriptionUpdated,
        PropValueNotUpdated,
        CrudeAdded,
        CrudeRemoved,
        CutPropertyAdded,
        CutPropertyRemoved
    }

    /// <summary>
    /// The current status of calibration.
    /// </summary>
    public enum CalibrationStatusType
    {
        /// <summary>
        /// Successful is the zero value, so a field of this type that was never assigned reads as
        /// Successful.
        /// </summary>
        Successful = 0,
        Fail,
        Modified
    }
    /// <summary>
    /// The numbers do not follow severity: Error is 0 and is the default, and Warning is 3, above
    /// Required. Comparing by value therefore does not rank severity.
    /// </summary>
    public enum  ControlEffectStatus
    {
        Error = 0,
        None = 1,
        Required = 2,
        Warning = 3,        
    }
    /// <summary>
    /// Valid is the zero value, so an unset result counts as valid.
    /// </summary>
    public enum PropertyInvalidType
    {
        Valid,
        Empty,
        Duplicated,
    }

    public enum PropertyTagInvalidType
    {
        /// <summary>
        /// As with PropertyInvalidType, the default is Valid.
        /// </summary>
        Valid,
        Empty,
        NotMatched,
        Repeated,
    }
}
