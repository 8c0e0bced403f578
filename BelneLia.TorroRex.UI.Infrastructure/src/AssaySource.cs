/*
 * Defines the four stored assay source values and converts each one to its localized label and
 * back, returning string.Empty for anything unrecognised.
 */
using BelneLia.TorroRex.Localization;
using System;


namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class AssaySource
    {
        //assay source
 
        public const string FromPIMSSource = "From PIMS";
        public const string NoneSource = "None";
        public const string LibrarySource = "From Library";
        public const string CurrentModelSource = "Current Model";

        //assay source to display text
        public static string AssaySourceToDisplayText(string assaySource)
        {
            // The comparisons are exact, ordinal and checked in order; a null source, or one in a
            // different case such as "none", matches nothing and falls through to string.Empty at
            // the end.
            if (string.Equals(FromPIMSSource, assaySource))
            {
                return VALVARIABasicScreensResource.TextFromPimsSource;
            }
            if (string.Equals(NoneSource, assaySource))
            {
                return VALVARIABasicScreensResource.TextNone;
            }
            if (string.Equals(LibrarySource, assaySource))
            {
                return VALVARIABasicScreensResource.TextFromLibrarySource;
            }
            if(string.Equals(CurrentModelSource, assaySource))
            {
                return VALVARIABasicScreensResource.TextCurrentModelSource;
            }

            return string.Empty;
        }

        //Display text to Assay source
        public static string DisplayTextToAssaySource(string displayText)
        {
            // Looks up the current resource texts in reverse, so a label produced by
            // AssaySourceToDisplayText maps back to the same constant; if two resources returned
            // identical text, the earlier check would decide.
            if (string.Equals(VALVARIABasicScreensResource.TextFromPimsSource, displayText))
            {
                return FromPIMSSource;
            }
            if (string.Equals(VALVARIABasicScreensResource.TextNone, displayText))
            {
                return NoneSource;
            }
            if (string.Equals(VALVARIABasicScreensResource.TextFromLibrarySource, displayText))
            {
                return LibrarySource;
            }
            if(string.Equals(VALVARIABasicScreensResource.TextCurrentModelSource, displayText))
            {
                return CurrentModelSource;
            }
            return string.Empty;
        }

    }
}
