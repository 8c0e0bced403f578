using System;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The explicit values fix each function type to a number that does not change if members are
    /// reordered.
    /// </summary>
    public enum AFAMMCParametersFunctionType
    {
        Gamma = 0,

        Uniform = 1,

        Constant = 2,

        Discrete = 3
    }

    /// <summary>
    /// VALVARIA select window result
    /// </summary>
    public enum VALVARIASelectorWindowResult
    {
        /// <summary>
        /// The selector window result is either OK or Cancel; there is no third result.
        /// </summary>
        OK,

        Cancel
    }

    /// <summary>
    /// Assay table creation status
    /// </summary>
    public enum VALVARIAAssayTableCreationStatus
    {
        /// <summary>
        /// SuccessfulWithWarning lets callers tell apart a table that was created but has warnings.
        /// </summary>
        Successful,

        SuccessfulWithWarning,

        Failed
    }

    /// <summary>
    /// Data source of VALVARIA grid editor
    /// </summary>
    public enum VALVARIAGridDataSource
    {
        /// <summary>
        /// Members have no explicit values, so inserting one shifts the numbers of those after it.
        /// </summary>
        Input,

        GC,

        Distillation
    }

    /// <summary>
    /// VALVARIA data column type.
    /// </summary>
    public enum VALVARIADataColumnType
    {
        /// <summary>
        /// Property description
        /// </summary>
        PropDes,

        /// <summary>
        /// Data
        /// </summary>
        Data,

        /// <summary>
        /// Temperature
        /// </summary>
        Temperature,

        /// <summary>
        /// Property, only property
        /// </summary>
        Property,

        /// <summary>
        /// This type is for entering a blank space in UI
        /// </summary>
        Blank,

        /// <summary>
        /// Std density
        /// </summary>
        StdDensity,

        /// <summary>
        /// Property instance
        /// </summary>
        PropertyInstance,

        /// <summary>
        /// Customized.
        /// </summary>
        Customized,

        /// <summary>
        /// Component.
        /// </summary>
        Component,

        /// <summary>
        /// Component blank. Used for label data column in component composition table.
        /// </summary>
        ComponentBlank,

        /// <summary>
        /// Component basis.
        /// </summary>
        ComponentBasis,

        /// <summary>
        /// Distillation property instance.
        /// </summary>
        DistillationPropertyInstance,

        // Used by the grids of the planning-model part.
        Analysis,
        DataTag,
        DistillationMassColumn,
        DistillationName,
        DistillationPercent,
        DistillationValueColumn,
        Editable,
        Editable_Component,
        EmptyAdd,
        FVT,
        LabUOM,
        NeedMapping,
        OpenTower,
        PropertyAndUnit,
        PropertyAndUnitSelector,
        PropertyColumn,
        ReadOnly,
        RealGravity,
        String,
        TBPCut,
        Textbox,
        Unit,
        Value,
        ValueAndLabUOM
    }
}
