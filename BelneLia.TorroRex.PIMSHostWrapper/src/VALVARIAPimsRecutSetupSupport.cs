/*
 * Translates recut setup values between the engine's integer codes or booleans and the strings
 * shown in the UI, with one nested class each for assay source, currently used in PIMS, action and
 * assay status, plus two update-all labels. Most classes pair a GetUI…FromEngine method with a
 * GetEngine…FromUI method. Input that matches no case becomes an empty string in one direction and
 * -1 or an undefined result code in the other. The default methods choose an action or status from
 * whether PIMS already uses the crude and whether an assay was found and is Ready. Action choices
 * compare against the exact Yes/No strings of CurrentlyUsedInPims, so callers must pass those
 * strings.
 */
using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;


namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsRecutSetupSupport
    {
        #region "AssaySource"
        #region nested class
        public class AssaySource
        {
            /// <summary>
            /// Maps engine source codes 0, 1, 2, 5 and 6 to display text. Codes 3 and 4, and any
            /// other value, have no case and give an empty string.
            /// </summary>
            public static String GetUIAssaySourceFromEngine(int engineAssaySource)
            {
                String result = string.Empty;
                switch (engineAssaySource)
                {
                    case 0:
                        result = VALVARIAPimsAssayFinder.FromPIMSSource;
                        break;
                    case 1:
                        result = VALVARIAPimsAssayFinder.CurrentModelSource;
                        break;
                    case 2:
                        result = VALVARIAPimsAssayFinder.FromLibrarySource;
                        break;
                    case 5:
                        result = VALVARIAPimsAssayFinder.None;
                        break;
                    case 6:
                        result = VALVARIABasicScreensResource.TextNotFound;
                        break;
                    default:
                        result = string.Empty;
                        break;
                }
                return result;
            }

            /// <summary>
            /// Compares the text with ordinal, case-sensitive equality against
            /// VALVARIABasicScreensResource strings and returns the first matching code; null or
            /// unknown text keeps the initial -1. For codes 0, 1, 2 and 5,
            /// GetUIAssaySourceFromEngine returns VALVARIAPimsAssayFinder strings, so its output
            /// matches here only where those strings are equal.
            /// </summary>
            public static int GetEngineAssaySourceFromUI(string uiAssaySource)
            {
                int result = -1;
                if (result < 0)
                {
                    if (String.Equals(uiAssaySource, VALVARIABasicScreensResource.TextPIMSSource))
                    {
                        result = 0; //PIMSSource;
                    }
                    else if (String.Equals(uiAssaySource, VALVARIABasicScreensResource.TextCurrentModelSource))
                    {
                        result = 1; //AppModelSource;
                    }
                    else if (String.Equals(uiAssaySource, VALVARIABasicScreensResource.TextLibrarySource))
                    {
                        result = 2; //LibrarySource;
                    }
                    else if (String.Equals(uiAssaySource, VALVARIABasicScreensResource.TextNone))
                    {
                        result = 5; //None;
                    }
                    else if (String.Equals(uiAssaySource, VALVARIABasicScreensResource.TextNotFound))
                    {
                        result = 6; //NotFound;
                    }
                }
                return result;
            }
        }
        #endregion
        #endregion
        #region "CurrentlyUsedInPims"
        #region nested class
        /// <summary>
        /// Yes and No are fixed literals, not localized resource text, and every comparison against
        /// them in this file is exact and case-sensitive.
        /// </summary>
        public class CurrentlyUsedInPims
        {
            static public string Yes { get { return "Yes"; } }
            static public string No { get { return "No"; } }
            /// <summary>
            /// Gives the same mapping as GetUICurrentlyUsedInPimsFromEngine: true gives "Yes" and
            /// false gives "No".
            /// </summary>
            static public string GetCurrentlyUsedInPims(bool isUsedInPims)
            {
                String currentlyUsedInPims = Yes;
                if (!isUsedInPims)
                {
                    currentlyUsedInPims = No;
                }
                return currentlyUsedInPims;
            }

            public static string GetUICurrentlyUsedInPimsFromEngine(bool engineCurrentlyUsedInPims)
            {
                String result = String.Empty;
                if (engineCurrentlyUsedInPims)
                {
                    result = Yes;
                }
                else
                {
                    result = No;
                }
                return result;
            }

            /// <summary>
            /// Only the exact string "Yes" maps to true; "yes", "No", empty or null all map to
            /// false.
            /// </summary>
            public static bool GetEngineCurrentlyUsedInPimsFromUI(string uiCurrentlyUsedInPims)
            {
                return uiCurrentlyUsedInPims == Yes;
            }
        }

        #endregion
        #endregion
        #region "Recut Action"
        #region nested class

        /// <summary>
        /// Recut action texts and the rules that pick them. Rows already used in PIMS are offered
        /// the PimsAssayAction texts, other rows the NewlyAddedAssayAction texts, and Empty stands
        /// for no action.
        /// </summary>
        public class Action
        {
            static public string Empty { get { return ""; } }
            /// <summary>
            /// Example: ("Yes", true) gives Update, ("No", true) gives Add, and any first argument
            /// with false gives Empty, so no action is proposed until an assay is found or built.
            /// </summary>
            static public string GetDefaultAction(string currentlyUsedInPims, bool isAssayFoundOrBuilt)
            {
                if (isAssayFoundOrBuilt)
                {
                    if (String.Equals(currentlyUsedInPims, CurrentlyUsedInPims.Yes))
                    {
                        return PimsAssayAction.Update;
                    }
                    return NewlyAddedAssayAction.Add;
                }
                return Empty;
            }
            /// <summary>
            /// Decides by PIMS use first, then by whether an assay object exists: used and present
            /// gives Update, used and null gives DoNotUpdate, unused and present gives Add, unused
            /// and null gives DoNotUse.
            /// </summary>
            static public string GetAction(IValvariaAssay assay, bool isCurrentlyUsedInPims)
            {
                if (isCurrentlyUsedInPims) //currently used in PIMS
                {
                    if (assay != null)
                    {
                        return PimsAssayAction.Update;
                    }
                    else
                    {
                        return PimsAssayAction.DoNotUpdate;
                    }
                }
                
                //currently not used in PIMS
                if (assay != null)
                {
                    return NewlyAddedAssayAction.Add;
                }
                else
                {
                    return NewlyAddedAssayAction.DoNotUse;
                }
            }

            /// <summary>
            /// A row already used in PIMS gets Update even when cutCrudeOpened is false. Otherwise
            /// it gets Add only when cutCrudeOpened is true, else DoNotUse. Unlike
            /// GetDefaultAction, this method never returns Empty.
            /// </summary>
            static public string GetNewAssayAction(string currentlyUsedInPims, bool cutCrudeOpened)
            {
                if (string.Equals(currentlyUsedInPims, CurrentlyUsedInPims.Yes))
                {
                    return PimsAssayAction.Update;
                }
                if(cutCrudeOpened)
                {
                    return NewlyAddedAssayAction.Add;
                }
                return NewlyAddedAssayAction.DoNotUse;
            }

            /// <summary>
            /// Builds a new list on each call, so callers may modify it. Any value other than the
            /// exact "Yes" gets the two new-assay choices.
            /// </summary>
            static public List<string> GetActionItems(string currentlyUsedInPims)
            {
                if (string.Equals(currentlyUsedInPims, CurrentlyUsedInPims.Yes))
                {
                    return new List<string>() { PimsAssayAction.DoNotUpdate, PimsAssayAction.Update, PimsAssayAction.Deactive };
                }
                else
                {
                    return new List<string>() { NewlyAddedAssayAction.Add, NewlyAddedAssayAction.DoNotUse };
                }
            }


            /// <summary>
            /// ACTION_UNDEFINED is checked first and gives Empty. Any code that matches none of the
            /// five integration actions also ends as Empty.
            /// </summary>
            static public string GetUIActionFromEngine(int engineAction)
            {
                String result = Action.Empty;
                if (engineAction == (int)(ValvariaResult.ResultCode.ACTION_UNDEFINED))
                {
                    return Action.Empty;
                }
                if (engineAction == (int)ValvariaPimsIntegration_Action.Action_Update)
                {
                    result = PimsAssayAction.Update;
                }
                else if (engineAction == (int)ValvariaPimsIntegration_Action.ACtion_DoNotUpdate)
                {
                    result = PimsAssayAction.DoNotUpdate;
                }
                else if (engineAction == (int)ValvariaPimsIntegration_Action.ACtion_Deactive)
                {
                    result = PimsAssayAction.Deactive;
                }
                else if (engineAction == (int)ValvariaPimsIntegration_Action.Action_Add)
                {
                    result = NewlyAddedAssayAction.Add;
                }
                else if (engineAction == (int)ValvariaPimsIntegration_Action.Action_DonotUse)
                {
                    result = NewlyAddedAssayAction.DoNotUse;
                }
                return result;
            }

            /// <summary>
            /// Inverse of GetUIActionFromEngine, using string value equality. Text that matches no
            /// action, including Empty and null, returns the ACTION_UNDEFINED code. SetAction in
            /// VALVARIAPimsSetupInfoExtension stores this result on a setup record.
            /// </summary>
            static public int GetEngineActionFromUI(string uiAction)
            {
                int engineAction = (int)(ValvariaResult.ResultCode.ACTION_UNDEFINED);
                if (uiAction == PimsAssayAction.Update)
                {
                    engineAction = (int)ValvariaPimsIntegration_Action.Action_Update;
                }
                else if (uiAction == PimsAssayAction.DoNotUpdate)
                {
                    engineAction = (int)ValvariaPimsIntegration_Action.ACtion_DoNotUpdate;
                }
                else if (uiAction == PimsAssayAction.Deactive)
                {
                    engineAction = (int)ValvariaPimsIntegration_Action.ACtion_Deactive;
                }
                else if (uiAction == NewlyAddedAssayAction.Add)
                {
                    engineAction = (int)ValvariaPimsIntegration_Action.Action_Add;
                }
                else if (uiAction == NewlyAddedAssayAction.DoNotUse)
                {
                    engineAction = (int)ValvariaPimsIntegration_Action.Action_DonotUse;
                }
                return engineAction;
            }

            #region "PIMS Assay Action"

            /// <summary>
            /// These public static fields are read from the resource class once, when the type is
            /// first initialized. They are not readonly, so an assignment from any code changes the
            /// texts that every comparison in this file uses.
            /// </summary>
            public class PimsAssayAction
            {
                //PIMS source
                public static String DoNotUpdate = VALVARIABasicScreensResource.Text_RecutAction_DoNotUpdate;
                public static String Update = VALVARIABasicScreensResource.Text_RecutAction_Update;
                public static String Deactive = VALVARIABasicScreensResource.Text_RecutAction_Deactivate;
            }

            #endregion

            #region "New Assay Action"

            /// <summary>
            /// Unlike PimsAssayAction, these are const literals: they are not localized, and their
            /// values are compiled into the calling code.
            /// </summary>
            public class NewlyAddedAssayAction //PIMS not source
            {
                public const string Add = "Add";
                public const string DoNotUse = "Do not use";
            }

            #endregion
        }

        #endregion
        #endregion
        #region "Assay Status"
        #region nested class
        /// <summary>
        /// Status texts are read from resources on every property access. In most paths
        /// Characterized means an assay with Ready status, NotCharacterized means an assay that was
        /// found but is not Ready, and NoAssayData means no assay.
        /// </summary>
        public class AssayStatus
        {
            static public string Characterized { get { return VALVARIAPimsWrapperResource.StatusTextCharacterized; } }
            static public string NotCharacterized { get { return VALVARIAPimsWrapperResource.StatusTextNotCharacterized; } }
            static public string NoAssayData { get { return VALVARIAPimsWrapperResource.StatusTextNoAssayData; } }

            /// <summary>
            /// Returns a new list on each read, in the order Characterized, NotCharacterized,
            /// NoAssayData.
            /// </summary>
            static public List<string> AssayStatuses
            {
                get { return new List<string>() { Characterized, NotCharacterized, NoAssayData }; }
            }


            static private string ReadyTooltip 
            { 
                get 
                { 
                    return VALVARIABasicScreensResource.TooltipAssayStatusReady; 
                } 
            }

            static private string NotReadyTooltip 
            { 
                get 
                {
                    return VALVARIABasicScreensResource.TooltipAssayStatusNotReady; 
                } 
            }

            static private string NoAssayDataTooltip 
            {
                get 
                {
                    return VALVARIABasicScreensResource.TooltipAssayStatusNoAssayData; 
                } 
            }

            /// <summary>
            /// A null assay gives NoAssayData. Otherwise the assay's Description.Status decides:
            /// Ready gives Characterized and any other status gives NotCharacterized.
            /// </summary>
            static public string GetDefaultAssayStatus(IValvariaAssay assay)  
            {
                if (assay == null)
                {
                    return NoAssayData;
                }

                if (assay.Description.Status == ValvariaAssayStatus.Ready)
                {
                    return Characterized;
                }
                return NotCharacterized;
            }

            /// <summary>
            /// Chooses by map source text. The PIMS source always gives NotCharacterized without a
            /// lookup, the current model source looks the assay up in the case, and any library UI
            /// text gives Characterized. None and any unmatched source give NoAssayData.
            /// </summary>
            static public string GetDefaultAssayStatus(string sMapSource, IValvariaCase valvariaCase, string assayName)
            {
                if (String.Equals(sMapSource, VALVARIAPimsAssayFinder.FromPIMSSource))
                { 
                    return NotCharacterized;
                }
                if (String.Equals(sMapSource, VALVARIAPimsAssayFinder.CurrentModelSource))
                {
                    // valvariaCase must not be null on this path, because it is dereferenced without a
                    // check.
                    IValvariaAssay assay = valvariaCase.FindAssay(assayName);
                    if (assay == null)
                    {
                        return NoAssayData;
                    }
                    if (assay.Description.Status == ValvariaAssayStatus.Ready)
                    {
                        return Characterized;
                    }
                    return NotCharacterized;
                }
                if (VALVARIALibraryConfiguration.IsLibraryUIText(sMapSource))
                {
                    return Characterized;
                }
                if(String.Equals(sMapSource, VALVARIAPimsAssayFinder.None))
                {
                    return NoAssayData;
                }
                return NoAssayData;
            }

            /// <summary>
            /// A null case gives NotCharacterized rather than NoAssayData. With a case, the result
            /// follows the same found/Ready rule as the single-assay overload.
            /// </summary>
            static public string GetDefaultAssayStatus(IValvariaCase valvariaCase, string assayName)
            {
                if (valvariaCase == null)
                {
                    return NotCharacterized;
                }
                IValvariaAssay assay = valvariaCase.FindAssay(assayName);
                if(assay==null)
                {
                    return NoAssayData;
                }
                if (assay.Description.Status == ValvariaAssayStatus.Ready)
                {
                    return Characterized;
                }
                return NotCharacterized;
            }



            /// <summary>
            /// Compares with string value equality against the current status texts; an unknown
            /// status yields an empty tooltip.
            /// </summary>
            static public string GetTooltip(string assayStatus)
            {
                String tooltip = string.Empty;
                if(assayStatus== Characterized)
                {
                    tooltip = ReadyTooltip;
                }
                else if (assayStatus == NotCharacterized)
                {
                    tooltip = NotReadyTooltip;
                }
                else if (assayStatus == NoAssayData)
                {
                    tooltip = NoAssayDataTooltip;
                }
                return tooltip;
            }

            /// <summary>
            /// Only the Ready, NotReady and NotFound integration codes map to text; any other code
            /// yields an empty string.
            /// </summary>
            public static string GetUIAssayStatusFromEngine(int engineAssayStatus)
            {
                String result = string.Empty;
                if (engineAssayStatus == (int)ValvariaPimsIntegration_AssayStatus.AssayStatus_Ready) //ready
                {
                    result = Characterized;
                }
                else if (engineAssayStatus == (int)ValvariaPimsIntegration_AssayStatus.AssayStatus_NotReady) //not ready
                {
                    result = NotCharacterized;
                }
                else if (engineAssayStatus == (int)ValvariaPimsIntegration_AssayStatus.AssayStatus_NotFound) //not found
                {
                    result = NoAssayData;
                }
                return result;
            }

            /// <summary>
            /// Unknown text, including empty or null, maps to the ASSAY_STATUS_UNDEFINED result
            /// code.
            /// </summary>
            public static int GetEngineAssayStatusFromUI(string uiAssayStatus)
            {
                int engineAssayStatus = (int)(ValvariaResult.ResultCode.ASSAY_STATUS_UNDEFINED);
                if (uiAssayStatus == Characterized)
                {
                    engineAssayStatus = (int)ValvariaPimsIntegration_AssayStatus.AssayStatus_Ready;
                }
                else if (uiAssayStatus == NotCharacterized)
                {
                    engineAssayStatus = (int)ValvariaPimsIntegration_AssayStatus.AssayStatus_NotReady;
                }
                else if (uiAssayStatus == NoAssayData)
                {
                    engineAssayStatus = (int)ValvariaPimsIntegration_AssayStatus.AssayStatus_NotFound;
                }
                return engineAssayStatus;
            }
        }
        #endregion
        #endregion
        #region "Update Pims Crudes"
        #region nested class
        /// <summary>
        /// Localized labels for the two update-all choices, read from resources on each access.
        /// </summary>
        public class UpdatePimsCrudes
        {
            static public string UpdateAllPimsCrudes { get { return VALVARIAPimsWrapperResource.TextUpdateAllPimsCrudes; } }
            static public string DonotUpdateAllPimsCrudes { get { return VALVARIAPimsWrapperResource.TextDonotUpdateAllPimsCrudes; } }
        }
        #endregion
        #endregion
    }
}
