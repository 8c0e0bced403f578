/*
 * Translates assay description field keys, which are fixed English strings such as "Oil Field" or
 * "Sample ID", into their localized dialog labels and back, and also supplies two fixed lists.
 * AssayDescriptionToDisplayText and DisplayTextToAssayDescription cover the same 14 fields and
 * undo each other: turning a key into its label and back yields the original key, as long as no
 * two resources return identical text. Both methods return string.Empty for anything they do not
 * recognise instead of throwing. The label list follows the same field order as both methods, so a
 * caller can pair its positions with the keys.
 */
using BelneLia.TorroRex.Localization;
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class AssayReportResources
    {
        /// <summary>
        /// The list is built once, when the class is first initialized, so it keeps whatever texts
        /// the resource properties returned at that moment; the two methods below read the
        /// resources again on every call. Its 14 entries are in the same order as the cases in both
        /// conversion methods.
        /// </summary>
        public static List<string> AssayDescriptionDisplayTextList = new List<string>()
        { 
            VALVARIABasicScreensResource.Text_AssayDescDlg_Name,
            VALVARIABasicScreensResource.Text_AssayDescDlg_PISMTag,
            VALVARIABasicScreensResource.Text_AssayDescDlg_ID,
            VALVARIABasicScreensResource.Text_AssayDescDlg_Region,
            VALVARIABasicScreensResource.Text_AssayDescDlg_Country,
            VALVARIABasicScreensResource.Text_AssayDescDlg_Well,
            VALVARIABasicScreensResource.Text_AssayDescDlg_MeasureLabName,
            VALVARIABasicScreensResource.Text_AssayDescDlg_SampleDate,
            VALVARIABasicScreensResource.Text_AssayDescDlg_AssayDate,
            VALVARIABasicScreensResource.Text_AssayDescDlg_SampleID,
            VALVARIABasicScreensResource.Text_AssayDescDlg_SourceAssay,
            VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationPerson,
            VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationDate,
            VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationNote,
        };

        /// <summary>
        /// Maps an internal key to its localized label through an exact, case-sensitive switch; for
        /// example, "Oil Field" returns the Text_AssayDescDlg_Well resource. A null, empty or
        /// unknown key, including one that differs only in case or spacing, falls to the default
        /// and yields string.Empty.
        /// </summary>
        public static string AssayDescriptionToDisplayText(string des)
        {            
            switch(des)
            {
                case "Name": return VALVARIABasicScreensResource.Text_AssayDescDlg_Name;
                case "PIMS Code": return VALVARIABasicScreensResource.Text_AssayDescDlg_PISMTag;
                case "Assay ID": return VALVARIABasicScreensResource.Text_AssayDescDlg_ID;
                case "Region": return VALVARIABasicScreensResource.Text_AssayDescDlg_Region;
                case "Country": return VALVARIABasicScreensResource.Text_AssayDescDlg_Country;
                case "Oil Field": return VALVARIABasicScreensResource.Text_AssayDescDlg_Well;
                case "Lab Name": return VALVARIABasicScreensResource.Text_AssayDescDlg_MeasureLabName;
                case "Sample Date" : return VALVARIABasicScreensResource.Text_AssayDescDlg_SampleDate;
                case "Assay Date": return VALVARIABasicScreensResource.Text_AssayDescDlg_AssayDate;
                case "Sample ID": return VALVARIABasicScreensResource.Text_AssayDescDlg_SampleID;
                case "Source Reference": return VALVARIABasicScreensResource.Text_AssayDescDlg_SourceAssay;
                case "Characterized By": return VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationPerson;
                case "Last Characterized": return VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationDate;
                case "Notes": return VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationNote;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Reverses AssayDescriptionToDisplayText by comparing the text ordinally against each
        /// label in turn and returning the key of the first match, so if two resources ever
        /// returned the same text, the earlier check would win. Passing the Text_AssayDescDlg_Well
        /// label returns "Oil Field"; null or unmatched text reaches the end and returns
        /// string.Empty.
        /// </summary>
        public static string DisplayTextToAssayDescription(string text)
        {
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_Name, text))
            {
                return "Name";
            }
            if(String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_PISMTag, text))
            {
                return "PIMS Code";
            }
            if(String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_ID, text))
            {
                return "Assay ID";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_Region, text))
            {
                return "Region";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_Country, text))
            {
                return "Country";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_Well, text))
            {
                return "Oil Field";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_MeasureLabName, text))
            {
                return "Lab Name";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_SampleDate, text))
            {
                return "Sample Date";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_AssayDate, text))
            {
                return "Assay Date";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_SampleID, text))
            {
                return "Sample ID";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_SourceAssay, text))
            {
                return "Source Reference";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationPerson, text))
            {
                return "Characterized By";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationDate, text))
            {
                return "Last Characterized";
            }
            if (String.Equals(VALVARIABasicScreensResource.Text_AssayDescDlg_CharacterizationNote, text))
            {
                return "Notes";
            }
            return string.Empty;
        }

        /// <summary>
        /// Holds fourteen upper-case component names in a fixed order; a case-sensitive lookup such
        /// as List.Contains finds "TOLUENE" but not "Toluene".
        /// </summary>
        public static List<string> PureComponentList = new List<string>()
        {
            "METHANE",
            "ETHANE",
            "PROPANE",
            "ISOBUTANE",
            "N-BUTANE",
            "ISOPENTANE",
            "N-PENTANE",
            "BENZENE",
            "CYCLOPENTANE",
            "C6-NAPHTHENES",
            "C6-PARAFFINS",
            "C7-NAPHTHENES",
            "C7-PARAFFINS",
            "TOLUENE",
        };      
    }
}
