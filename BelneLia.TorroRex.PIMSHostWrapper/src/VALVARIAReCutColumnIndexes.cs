namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using BelneLia.TorroRex.Localization;

    /// <summary>
    /// VALVARIAReCutColumnIndexes
    /// </summary>
    public class VALVARIAReCutColumnIndexes
    {
        /// <summary>
        /// SetupColumns
        /// </summary>
        public static class SetupColumns
        {
            /// <summary>
            /// Gets or sets PimsCrudeCode
            /// </summary>
            public static int PimsCrudeCode = 0;

            /// <summary>
            /// Gets or sets AssayName
            /// </summary>
            public static int AssayName = 1;

            /// <summary>
            /// Gets or sets CurrentlyUsedInPims
            /// </summary>
            public static int CurrentlyUsedInPims = 2;

            /// <summary>
            /// Gets or sets Action
            /// </summary>
            public static int Action = 3;

            /// <summary>
            /// Gets or sets AssayStatus
            /// </summary>
            public static int AssayStatus = 4;
        }

        /// <summary>
        /// Pure component list
        /// </summary>
        public static class PureComponentColumns
        {
            /// <summary>
            /// PimsCode
            /// </summary>
            public static int PimsCode = 0;

            /// <summary>
            /// ComponentName
            /// </summary>
            public static int ComponentName = 1;

            /// <summary>
            /// PimsDescription
            /// </summary>
            public static int PimsDescription = 2;

            /// <summary>
            /// Include
            /// </summary>
            public static int Include = 3;
        }

        /// <summary>
        /// HeartCutColumns
        /// </summary>
        public static class HeartCutColumns
        {
            /// <summary>
            /// Gets or sets PimsCutCode
            /// </summary>
            public static int PimsCutCode = 0;

            /// <summary>
            /// Gets or sets PimsCutDescription
            /// </summary>
            public static int PimsCutDescription = 1;

            /// <summary>
            /// Gets or sets OldIBP
            /// </summary>
            public static int OldIBP = 2;

            /// <summary>
            /// Gets or sets OldFBP
            /// </summary>
            public static int OldFBP = 3;

            /// <summary>
            /// Gets or sets NewIBP
            /// </summary>
            public static int NewIBP = 4;

            /// <summary>
            /// Gets or sets NewFBP
            /// </summary>
            public static int NewFBP = 5;
        }

        /// <summary>
        /// PropertyMapColumns
        /// </summary>
        public static class PropertyMapColumns
        {
            /// <summary>
            /// Gets or sets Text
            /// </summary>
            public static string PimsPropertyCodeAsString = VALVARIABasicScreensResource.TextPropertyTagColumn;

            /// <summary>
            /// Gets or sets AssayManangerPropertyName
            /// </summary>
            public static string AssayManangerPropertyNameAsString = VALVARIABasicScreensResource.TextVALVARIAPropDescriptionColumn;

            /// <summary>
            /// Gets or sets Digit
            /// </summary>
            public static string DigitAsString = VALVARIABasicScreensResource.TextPropDigitColumn;

            /// <summary>
            /// Gets or sets Accuracy
            /// </summary>
            public static string AccuracyAsString = VALVARIABasicScreensResource.TextPropAccuracyColumn;

            /// <summary>
            /// PimsPropertyCode
            /// </summary>
            public static int PimsPropertyCode = 0;

            /// <summary>
            /// PimsPropertyDescription
            /// </summary>
            public static int PimsPropertyDescription = 1;

            /// <summary>
            /// AssayManangerPropertyName
            /// </summary>
            public static int AssayManangerPropertyName = 2;

            /// <summary>
            /// UseFormulaInPims
            /// </summary>
            public static int UseFormulaInPims = 3;

            /// <summary>
            /// PreserveFormula
            /// </summary>
            public static int PreserveFormula = 4;
        }

        /// <summary>
        /// VALVARIACutMapColumns
        /// </summary>
        public static class PropertyCutMapColumns
        {
            /// <summary>
            /// Gets or sets CutTagIndex
            /// </summary>
            public static int CutTagIndex;
        }

        /// <summary>
        /// Buy and Distilation Columns
        /// </summary>
        public static class BuyColumns
        {
            #region Buy Columns

            /// <summary>
            /// Tag
            /// </summary>
            public static int Tag = 0;

            /// <summary>
            /// Text
            /// </summary>
            public static int Text = 1;

            /// <summary>
            /// Min
            /// </summary>
            public static int Min = 2;

            /// <summary>
            /// Max
            /// </summary>
            public static int Max = 3;

            /// <summary>
            /// Fix
            /// </summary>
            public static int Fix = 4;

            /// <summary>
            /// Cost
            /// </summary>
            public static int Cost = 5;

            /// <summary>
            /// IPrice
            /// </summary>
            public static int IPrice = 6;

            /// <summary>
            /// WGT
            /// </summary>
            public static int WGT = 7;

            /// <summary>
            /// Group
            /// </summary>
            public static int Group = 8;

            /// <summary>
            /// LIQ
            /// </summary>
            public static int LIQ = 9;

            /// <summary>
            /// API
            /// </summary>
            public static int API = 10;

            /// <summary>
            /// SPG
            /// </summary>
            public static int SPG = 11;

            #endregion
        }

        /// <summary>
        /// Crude Distillation Columns
        /// </summary>
        public static class CrdDistlColumns
        {
            /// <summary>
            /// Tag
            /// </summary>
            public static int Tag = 0;

            /// <summary>
            /// Text
            /// </summary>
            public static int Text = 1;
        }

        /// <summary>
        /// Preview Columns
        /// </summary>
        public static class PreviewColumns
        {
            /// <summary>
            /// Property
            /// </summary>
            public static int Property = 0;

            /// <summary>
            /// Cut
            /// </summary>
            public static int Cut = 1;

            /// <summary>
            /// Text
            /// </summary>
            public static int Text = 2;
        }

        /// <summary>
        /// PIMS Assay Mapping Columns
        /// </summary>
        public static class PimsAssayMapColumns
        {
            /// <summary>
            /// Pims Crude Code
            /// </summary>
            public static int PimsCrudeCode = 0;

            /// <summary>
            /// PimsCrudeName
            /// </summary>
            public static int PimsCrudeName = 1;

            /// <summary>
            /// AssayDataSource
            /// </summary>
            public static int AssayDataSource = 2;
        }

        /// <summary>
        /// Pims Cut Mapping Columns
        /// </summary>
        public static class PimsCutMapColumns
        {
            /// <summary>
            /// PimsCutCode
            /// </summary>
            public static int PimsCutCode = 0;

            /// <summary>
            /// PimsCutDescription
            /// </summary>
            public static int PimsCutDescription = 1;

            /// <summary>
            /// IsPure Component column
            /// </summary>
            public static int CutIsPureComponent = 2;

            /// <summary>
            /// IBP
            /// </summary>
            public static int IBP = 4;

            /// <summary>
            /// FBP
            /// </summary>
            public static int FBP = 5;

            /// <summary>
            /// NonDistillationCut
            /// </summary>
            public static int NonDistillationCut = 3;
        }

        /// <summary>
        /// PimsPropertyMapColumns
        /// </summary>
        public static class PimsPropertyMapColumns
        {
            /// <summary>
            /// Property TAG
            /// </summary>
            public static int PimsPropertyCode = 0;

            /// <summary>
            /// Property Description
            /// </summary>
            public static int PimsPropertyDescription = 1;

            /// <summary>
            /// MappedAssayManagerProperty
            /// </summary>
            public static int MappedAssayManagerProperty = 2;

            /// <summary>
            /// Sample value
            /// </summary>
            public static int SampleValueFromPims = 3;

            /// <summary>
            /// Digit
            /// </summary>
            public static int Digit = 4;

            /// <summary>
            /// Accuracy
            /// </summary>
            public static int Accuracy = 5;

            /// <summary>
            /// Include
            /// </summary>
            public static int Include = 6;

            /// <summary>
            /// Formual
            /// </summary>
            public static int Formual = 7;

            /// <summary>
            /// PreserveFormula
            /// </summary>
            public static int PreserveFormula = 8;
        }
    }
}
