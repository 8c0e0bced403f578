namespace BelneLia.TorroRex.UI.Infrastructure
{
    using System;

    /// <summary>
    /// Source of any on the asssay input changes. It can be Description, Input, PureCompoent, Distillation, MolecularMethod
    /// </summary>
    public enum VALVARIAAssayInputChangeSource
    {
        /// <summary>
        /// Changes come from assay description
        /// </summary>
        Description,

        /// <summary>
        /// Changes come from assay input
        /// </summary>
        Input,

        /// <summary>
        /// Changes come from Pure Component
        /// </summary>
        PureComponent,

        /// <summary>
        /// Changes come from distillation
        /// </summary>
        Distillation,

        /// <summary>
        /// default value, no any change
        /// </summary>
        None,  // Nothing

        /// <summary>
        /// Changes come from MolecularMethod
        /// </summary>
        MolecularMethod
    }

    /// <summary>
    /// The assay changed status is used to specify assay changed status after the user clcik save button in VALVARIA
    /// </summary>
    public enum VALVARIAAssayChangedType
    {
        /// <summary>
        /// The assay is renamed
        /// </summary>
        Rename,

        /// <summary>
        /// The assay is charactorized
        /// </summary>
        Charactorize,

        /// <summary>
        /// The assay is inputchanged
        /// </summary>
        InputChanged,

        /// <summary>
        /// The assay is deleted
        /// </summary>
        Delete,

        /// <summary>
        /// A new assay is created
        /// </summary>
        NewAdded,

        /// <summary>
        /// The assay is unchanged
        /// </summary>
        None,

        /// <summary>
        /// The assay is GuidePointChanged
        /// </summary>
        GuidePointChanged,

        /// <summary>
        /// The assay is FPChanged
        /// </summary>
        FPChanged,
        PropertyChanged,
        PropertySheetChanged,
        TBPCurveChanged,
        EditorSettingChanged,
        ColorChanged,
        Modify,
        Save,
        Replace,
        Renamed = Rename,
        Deleted = Delete,
        AssayDeleted = Delete,
        REMOVED = Delete,
        Added = NewAdded,
    }

    /// <summary>
    /// the Assay Template type
    /// </summary>
    public enum VALVARIAAssayTemplate
    {
        /// <summary>
        /// BelneLia Template
        /// </summary>
        Belnelia,

        /// <summary>
        /// StatOil Template 
        /// </summary>
        Statoil,

        /// <summary>
        /// Total Template
        /// </summary>
        Total,

        /// <summary>
        /// BP Template
        /// </summary>
        BP,

        /// <summary>
        /// ExxonMobile Template
        /// </summary>
        ExxonMobil,

        /// <summary>
        /// Chevron Template
        /// </summary>
        Chevron,

        /// <summary>
        /// USDOE Template
        /// </summary>
        USDOE,

        /// <summary>
        /// OGJ Template
        /// </summary>
        OGJ,

        /// <summary>
        /// CSV Template
        /// </summary>
        CSV,

        /// <summary>
        /// ENI Template
        /// </summary>
        ENI,

        /// <summary>
        /// AspenNOISESimDis Template
        /// </summary>
        AspenNOISESimDis,

        /// <summary>
        /// AspenNOISEResidue Template
        /// </summary>
        AspenNOISEResidue,

        /// <summary>
        /// Equinor Template
        /// </summary>
        Equinor
    }

    /// <summary>
    /// the Assay Filter Item Type
    /// </summary>
    public enum VALVARIAFilterItemType
    {
        /// <summary>
        /// PureComponent
        /// </summary>
        PureComponent,

        /// <summary>
        /// Property
        /// </summary>
        Property,

        /// <summary>
        /// Cut
        /// </summary>
        Cut
    }
}
