/*
 * Turns a tower validation failure, given as a VALVARIATowerInvalidType value, into its message
 * text from VALVARIAPimsWrapperResource, so callers can show a reason without knowing the resource
 * names.
 */
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Static lookup from each VALVARIATowerInvalidType to its message in VALVARIAPimsWrapperResource; it
    /// holds no state, so calls can come from any caller in any order.
    /// </summary>
    public static class VALVARIATowerInvalidTypeExtensions
    {
        /// <summary>
        /// To get the invalid string which specific to the invalid type.
        /// </summary>
        /// <param name="type">Invalid type.</param>
        /// <returns>invalid string.</returns>
        public static string GetCorrespondingInvalidString(this VALVARIATowerInvalidType type)
        {
            // Each listed enum member maps one-to-one to the resource property of the same name
            // with a "Text" prefix, so a new member added to the enum needs its own case here or
            // it falls to the default branch.
            switch (type)
            {
                case VALVARIATowerInvalidType.FeedTempNotContiguous:
                    return VALVARIAPimsWrapperResource.TextFeedTempNotContiguous;
                case VALVARIATowerInvalidType.OnlyOneProduct:
                    return VALVARIAPimsWrapperResource.TextOnlyOneProduct;
                case VALVARIATowerInvalidType.ProductTempNotContiguous:
                    return VALVARIAPimsWrapperResource.TextProductTempNotContiguous;
                case VALVARIATowerInvalidType.ProductTempNotSpanIvtToFvt:
                    return VALVARIAPimsWrapperResource.TextProductTempNotSpanIvtToFvt;
                case VALVARIATowerInvalidType.ProductTempNotSpanFeedTemp:
                    return VALVARIAPimsWrapperResource.TextProductTempNotSpanFeedTemp;
                case VALVARIATowerInvalidType.ProductBelongsToMultiTowers:
                    return VALVARIAPimsWrapperResource.TextProductBelongsToMultiTowers;
                case VALVARIATowerInvalidType.CutIsEmpty:
                    return VALVARIAPimsWrapperResource.TextCutIsEmpty;
                case VALVARIATowerInvalidType.TowerIsEmpty:
                    return VALVARIAPimsWrapperResource.TextTowerIsEmpty;
                case VALVARIATowerInvalidType.IgnoredCutIsFeedOfOtherTower:
                    return VALVARIAPimsWrapperResource.TextIgnoredCutIsFeedOfOtherTower;
                case VALVARIATowerInvalidType.IgnoredCutIsProductOfOtherTower:
                    return VALVARIAPimsWrapperResource.TextIgnoredCutIsProductOfOtherTower;
                case VALVARIATowerInvalidType.IgnoredCutBelongsToMultiTowers:
                    return VALVARIAPimsWrapperResource.TextIgnoredCutBelongsToMultiTowers;
                case VALVARIATowerInvalidType.OnlyIgnoreEmptyCutInTower:
                    return VALVARIAPimsWrapperResource.TextOnlyIgnoreEmptyCutInTower;
                case VALVARIATowerInvalidType.LossCutNotAssignToTower:
                    return VALVARIAPimsWrapperResource.TextLossCutNotAssignToTower;
                // Any value without a case returns string.Empty instead of throwing, including a
                // number cast to the enum that matches no named member, so the caller gets an
                // empty message rather than an exception.
                default:
                    return string.Empty;
            }
        }
    }
}
