// Stands in for the host's assay engine API (BelneLia.TorroRex.Infrastructure): the enums the plug-ins use,
// with only the members they name.
namespace BelneLia.TorroRex.Infrastructure
{

    public enum ValvariaValueType
    {
        avtNotAvailable,
        Bool,
        Boolean,
        Component,
        Data,
        DateTime,
        Disabled,
        Discrete,
        Double,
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
        wValue,
        // A number. The distillation preview reads one the engine calculated as avtCalculated (cut
        // yields), DoubleType (cut properties) or SingleValue (swing cuts): one value type under
        // these names and Double.
        DoubleType = Double,
        SingleValue = Double,
        avtCalculated = Double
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
        Blended,
        Calculated,
        CharacterizationFailure,
        Characterized,
        Edit,
        Edited,
        FluidPackage,
        InputChange,
        New,
        NotCharacterized,
        RechacterizationRecommended,
        valvariaInputComplete,
        valvariaPartiallyCalculated,
        // A characterized assay, whose results can be read, goes by several names in the plug-ins:
        // Ready (recut, PIMS setup), Characterized (characterize step, micro-cut selection),
        // SampleReady, asNormal and Base (distillation preview), OK (delink preview, evaluation),
        // Normal (PIMS assays built), Inlined and Update (bulk values and FBP written back to PIMS).
        // Each guards reading the assay's results: one status under all these names.
        Ready = Characterized,
        SampleReady = Characterized,
        asNormal = Characterized,
        Base = Characterized,
        OK = Characterized,
        Normal = Characterized,
        Inlined = Characterized,
        Update = Characterized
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
        AssayStatus_Ready,
        AssayStatus_NotReady,
        AssayStatus_NotFound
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
        SingularCut,
        Swing,
        SwingCut,
        // The distillation previews name the kinds of tower cut the calculation reads in two ways: a
        // product SingularCut or SideStripperTop (SimulationCut in the swing-cut step), a feed
        // LightInitialPoint or SideStripperHeart, a swing cut SwingCut or SMPSwingCut, a loss cut
        // LossCut or BottomHeart: one type under each set of names. The fractionation editor's own
        // types map onto them (VALVARIAReCutFractionationViewModel.GetCalculationCutType).
        SideStripperTop = SingularCut,
        SimulationCut = SingularCut,
        SideStripperHeart = LightInitialPoint,
        SMPSwingCut = SwingCut,
        BottomHeart = LossCut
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
