// Stands in for the host's assay engine API (BelneLia.TorroRex.Infrastructure): the enums the plug-ins use,
// with only the members they name.
namespace BelneLia.TorroRex.Infrastructure
{

    public enum ValvariaValueType
    {
        avtCalculated,
        avtNotAvailable,
        Bool,
        Boolean,
        Component,
        Data,
        DateTime,
        Disabled,
        Discrete,
        Double,
        DoubleType,
        DoubleValue,
        Empty,
        EnumString,
        Float,
        Integer,
        Interpolation,
        LineupQuery,
        ListOfValues,
        MapOfValues,
        None,
        NormalProperties,
        NotApplicable,
        nValue,
        Object,
        Real,
        RelativeValue,
        RelativeVector,
        SingleValue,
        String,
        string_,
        StringLabel,
        StringValue,
        Undefined,
        UndefinedValue,
        Unknown,
        Value,
        ValvariaDouble,
        valvariaEMPTY,
        ValvariaEmpty,
        valvariaINTEGER,
        valvariaSTRING,
        ValvariaString,
        Vector,
        wValue
    }

    public enum ValvariaValueState
    {
        Defined,
        NotNeeded,
        RawValid,
        Specified,
        Valid,
        Value
    }

    public enum ValvariaAssayStatus
    {
        asNormal,
        Base,
        Blended,
        Calculated,
        CharacterizationFailure,
        Characterized,
        Edit,
        Edited,
        FluidPackage,
        Inlined,
        InputChange,
        New,
        Normal,
        NotCharacterized,
        OK,
        RechacterizationRecommended,
        SampleReady,
        Update,
        valvariaInputComplete,
        valvariaPartiallyCalculated,
        // The plug-ins call a characterized assay Ready (recut, PIMS setup) or Characterized
        // (characterize step, micro-cut selection): one status under both names.
        Ready = Characterized
    }

    public enum ValvariaAssayType
    {
        Assay,
        BlendAssay
    }

    public enum ValvariaDescriptionItemType
    {
        Additive,
        AssayDate,
        CharacterizationDate,
        CharacterizationNote,
        CharacterizationPerson,
        Country,
        CuttingPoint,
        ID,
        MeasureLabName,
        Other,
        PISMTag,
        Region,
        SampleDate,
        SampleID,
        SourceAssay,
        Well
    }

    public enum ValvariaDisplayContext
    {
        Planning,
        UserDefineProperties
    }

    public enum ValvariaPropertyClass
    {
        PIMSProperties
    }

    public enum ValvariaPropertyRange
    {
        Fixed,
        FixedRange,
        WholeCrude
    }

    public enum ValvariaRelative
    {
        Close,
        CloseOpen,
        None,
        Open,
        OpenClose
    }

    public enum ValvariaPimsIntegration_Action
    {
        Action_Update = 0,
        ACtion_DoNotUpdate = 1,
        ACtion_Deactive = 2,
        Action_Add = 3,
        Action_DonotUse = 4
    }

    public enum ValvariaPimsIntegration_AssayStatus
    {
        AssayStatus_NotFound,
        AssayStatus_NotReady,
        AssayStatus_Ready
    }

    public enum VALVARIAPropertyDisplaySource
    {
        Assay,
        SPGA,
        Sulfur
    }

    public enum VALVARIACutCrudesPropertyCutMapMode
    {
        Adjust,
        Normal
    }

    public enum VALVARIACutCrudesPropertyExcelFormulaUseType
    {
        NewPhysicalProperty,
        No,
        PreserveExcelFormula,
        StarredYes,
        // The same "Yes*" use type under its short name.
        Star = StarredYes,
        Update,
        Yes
    }

    public enum VALVARIACutCrudesTowerCutType
    {
        A_Ave,
        A_Real,
        BottomHeart,
        Empty,
        Feed,
        HSR,
        Ignored,
        LightInitialPoint,
        LossCut,
        LSR,
        Normal,
        Product,
        SideReboiled,
        SideStripperHeart,
        SideStripperTop,
        SimulationCut,
        SingularCut,
        SMPSwingCut,
        Swing,
        SwingCut
    }

    public static class ValvariaResult
    {
        public enum ResultCode
        {
            ACTION_UNDEFINED = -1,
            ASSAY_STATUS_UNDEFINED = -2
        }
    }

    /// <summary>
    /// Positions of the buttons of the host's generic window that a plug-in can take over:
    /// Custom is the first (OK) button.
    /// </summary>
    public static class VALVARIAGenericWindowButtonType
    {
        public const int Custom = 0;
    }
}

namespace BelneLia.TorroRex.Infrastructure.Interopt.AFAMPIMSHostWrapper
{
    public enum CreateMicroCutDataOptions
    {
        CreateDataInPIMS = 2
    }

    /// <summary>The engine's action values, as the crude setups store them (ValvariaPimsIntegration_Action).</summary>
    public enum PimsAssayAction
    {
        Update = 0,
        DoNotUpdate = 1,
        Deactive = 2,
        Add = 3,
        DonotUse = 4
    }
}
