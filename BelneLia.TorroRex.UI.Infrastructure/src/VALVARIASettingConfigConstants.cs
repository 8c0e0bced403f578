/*
 * Defines the string codes stored for distillation curve types, composition basis, blending
 * method, numeric output format and extrapolation method, and converts between those codes and the
 * captions supplied by VALVARIABasicScreensResource. Each converter is an if-else chain of
 * ordinal, case-sensitive string.Equals checks that returns the first match, or string.Empty when
 * nothing matches. For any recognized caption, converting to a code and back returns that same
 * caption. A static list of view model type names closes the file.
 */
using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class CurveType
    {
        public const string TBP = "TBP";
        public const string D86 = "D86";
        public const string D2887 = "D2887";
        public const string D1160 = "D1160";

        /// <summary>
        /// Checks TBP, D86, D2887 and D1160 in that order. For example, the text returned by
        /// TextD2887 yields "D2887", while a caption with different casing or a trailing space
        /// yields string.Empty.
        /// </summary>
        public static string DisplayTextToCurveType(string displaytext)
        {
            if (string.Equals(VALVARIABasicScreensResource.TextTBP, displaytext))
            {
                return TBP;
            }
            else if (string.Equals(VALVARIABasicScreensResource.TextD86, displaytext))
            {
                return D86;
            }
            else if (string.Equals(VALVARIABasicScreensResource.TextD2887, displaytext))
            {
                return D2887;
            }
            else if (string.Equals(VALVARIABasicScreensResource.TextD1160, displaytext))
            {
                return D1160;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Codes are compared ordinally, so "tbp" yields string.Empty rather than the TBP caption.
        /// </summary>
        public static string CurveTypeToDisplayText(string curvetype)
        {
            if (string.Equals(TBP, curvetype))
            {
                return VALVARIABasicScreensResource.TextTBP;
            }
            else if (string.Equals(D86, curvetype))
            {
                return VALVARIABasicScreensResource.TextD86;
            }
            else if (string.Equals(D2887, curvetype))
            {
                return VALVARIABasicScreensResource.TextD2887;
            }
            else if (string.Equals(D1160, curvetype))
            {
                return VALVARIABasicScreensResource.TextD1160;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public class Basis
    {
        /// <summary>
        /// Unlike the other code classes, these values are lowercase words, so "Volume" does not
        /// match ByVolume.
        /// </summary>
        public const string ByVolume = "volume";
        public const string ByMass = "mass";
        public const string ByMole = "mole";

        /// <summary>
        /// Tests mass before volume and mole, which is not the order of the constants above;
        /// TextVolumeBasis yields "volume".
        /// </summary>
        public static string DisplayTextToBasis(string displaytext)
        {
            if (string.Equals(VALVARIABasicScreensResource.TextMassBasis, displaytext))
            {
                return ByMass;
            }
            else if (string.Equals(VALVARIABasicScreensResource.TextVolumeBasis, displaytext))
            {
                return ByVolume;
            }
            else if (string.Equals(VALVARIABasicScreensResource.TextMoleBasis, displaytext))
            {
                return ByMole;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Expects the lowercase codes: an unknown code such as "MASS" yields string.Empty.
        /// </summary>
        public static string BasisToDisplayText(string basis)
        {
            if (string.Equals(ByMass, basis))
            {
                return VALVARIABasicScreensResource.TextMassBasis;
            }
            else if (string.Equals(ByVolume, basis))
            {
                return VALVARIABasicScreensResource.TextVolumeBasis;
            }
            else if (string.Equals(ByMole, basis))
            {
                return VALVARIABasicScreensResource.TextMoleBasis;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Holds only the two codes; no converter to or from captions is defined for them here.
    /// </summary>
    public class PropertyBlendingMethod
    {
        public const string MassBlend = "MassBlend";
        public const string VolumeBlend = "VolumeBlend";
    }

    /// <summary>
    /// Digital Output Format
    /// </summary>
    public class DigitalOutputFormat
    {
        /// Nondefault Notation
        public const string Scientific = "Scientific";
        public const string General = "General";
    }

    /// <summary>
    /// Extrapolate Method
    /// </summary>
    public class ExtrapolateMethod
    {
        public const string None = "None";
        /// <summary>
        /// The identifier FIX holds "Fixed", so the stored code is the full word.
        /// </summary>
        public const string FIX = "Fixed";
        public const string Linear = "Linear";
        public const string Spline = "Spline";


        /// <summary>
        /// TextNone maps to the real code "None", which differs from the string.Empty returned for
        /// unrecognized text. A caller testing for no extrapolation must therefore compare against
        /// None, not against an empty result.
        /// </summary>
        public static string DisplayTextToMethod(string displaytext)
        {
            if (string.Equals(VALVARIABasicScreensResource.TextNone, displaytext))
            {
                return None;
            }
            else if (string.Equals(VALVARIABasicScreensResource.TextFixed, displaytext))
            {
                return FIX;
            }
            else if (string.Equals(VALVARIABasicScreensResource.TextLinear, displaytext))
            {
                return Linear;
            }
            else if (string.Equals(VALVARIABasicScreensResource.TextSpline, displaytext))
            {
                return Spline;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// For example, MethodToDisplayText("Fixed") returns TextFixed, while "FIX" matches no
        /// branch and returns string.Empty.
        /// </summary>
        public static string MethodToDisplayText(string method)
        {
            if (string.Equals(None, method))
            {
                return VALVARIABasicScreensResource.TextNone;
            }
            else if (string.Equals(FIX, method))
            {
                return VALVARIABasicScreensResource.TextFixed;
            }
            else if (string.Equals(Linear, method))
            {
                return VALVARIABasicScreensResource.TextLinear;
            }
            else if (string.Equals(Spline, method))
            {
                return VALVARIABasicScreensResource.TextSpline;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Its only member is the static list below of 13 view model type names. List.Contains on it
    /// matches with the default ordinal string comparison.
    /// </summary>
    public class TreeNodeViewModeType
    {
        #region View Mode  --ViewModelType consts
        /// <summary>
        /// View model type names as plain strings, so renaming a class does not update this list.
        /// Casing differs between entries ("ValvariaCharacterizationViewModel"), and ordinal
        /// comparisons must match it exactly. The list is public and mutable and shared across the
        /// process.
        /// </summary>
        public static List<string> TreeNodesViewModeType = new List<string>()
            {
                    // Case View
                    "VALVARIACaseViewModel",
                    // Assays View
                    "VALVARIAAssaysViewModel",
                    // Assay View
                    "VALVARIAAssayViewModel",
                    // Assay Input View
                    "VALVARIAInputViewModel",
                    // Assay Characterization View
                    "ValvariaCharacterizationViewModel",
                    // Molecular Characterization View
                    "VALVARIAMolecularCharacterizationViewModel",
                    // Back Blending View
                    "BackBlendingViewModel",
                    // BackBlending Result View
                    "BackBlendingConventionalResultViewModel",
                    // Assay Library View
                    "VALVARIAAssayLibrarySummaryViewModel",
                    // Built-In Assay Library View
                    "VALVARIABuiltInAssayLibraryViewModel",
                    // Property Manager View
                    "VALVARIAPropertyManagerViewModel",
                    // Component Manager View
                    "VALVARIAComponentManagerViewModel",
                    // User Define Library View
                    "VALVARIAUserAssayLibraryViewModel",
            };
        #endregion
    }
}
