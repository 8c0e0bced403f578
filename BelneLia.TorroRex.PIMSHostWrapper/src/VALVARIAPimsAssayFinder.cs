/*
 * Resolves an assay from one of three places, chosen by comparing a localized source label. These
 * are the PSC assays on the PIMS service paired with a named PIMS table assay, an assay library
 * copied into the current case, or the assays already in the current case. Services come from the
 * global Unity container captured at construction. The library path replaces any same-named assay
 * in the case and refreshes the navigation pane and the case view model.
 */
using System;
using System.Linq;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    class VALVARIAPimsAssayFinder
    {
        #region Constructor

        public VALVARIAPimsAssayFinder()
        {
            // The container is taken once, but the document and library manager are resolved again
            // on each use, so they reflect whatever is current at that moment.
            UnityContainer = VALVARIAGlobalObjectAccessor.Instance.UnityContainer;
        }

        #endregion

        #region Fields

        private IUnityContainer _unityContainer;

        #endregion

        /// <summary>
        /// These labels come from localized resources, so FindAssay matches the current UI text,
        /// not fixed strings.
        /// </summary>
        public static string FromPIMSSource { get { return VALVARIABasicScreensResource.TextFromPimsSource; } }

        public static string FromLibrarySource { get { return VALVARIABasicScreensResource.TextFromLibrarySource; } }

        public static string None { get { return VALVARIABasicScreensResource.TextNone; } }

        public static string CurrentModelSource { get { return VALVARIABasicScreensResource.TextCurrentModelSource; } }

        #region Properties

        private IUnityContainer UnityContainer
        {
            get { return _unityContainer; }
            set { _unityContainer = value; }
        }

        /// <summary>
        /// Returns the current case, creating one with an empty name if none exists. It returns
        /// null when no document resolves or creation fails. Each read resolves again, so even a
        /// read-only caller can cause a case to be created.
        /// </summary>
        private IValvariaCase ValvariaCase
        {
            get
            {
                IValvariaCase valvariaCase = null;
                var valvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                if (valvariaDocument != null)
                {
                    valvariaCase = valvariaDocument.GetCurrentCase();
                    if (valvariaCase == null)
                    {
                        if (valvariaDocument.CreateNewCase(string.Empty))
                        {
                            valvariaCase = valvariaDocument.GetCurrentCase();
                        }
                    }
                }
                return valvariaCase;
            }
        }

        /// <summary>
        /// Unlike ValvariaCase, this never creates a case and assumes a current case exists.
        /// </summary>
        private IValvariaPIMSTables PimsTable { get { return UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables; } }

        #endregion
        #region Function

        /// <summary>
        /// Any other label, including None and CurrentModelSource, takes the current-model search,
        /// which ignores the assay code and the branch or library name.
        /// </summary>
        public IValvariaAssay FindAssay(string assayCode, string assayName, string assaySource, string branchOrLibName)
        {
            if (assaySource == FromPIMSSource)
            {
                return FindAssayFromPims(assayCode, assayName, branchOrLibName);
            }
            else if (assaySource == FromLibrarySource)
            {
                //Pass in assayName in library:
                return FindAssayFromLibrary(assayName, branchOrLibName);
            }
            else ////Only the assayName is useful.
            {
                return FindAssayFromCurrentModel(assayName);
            }
        }

        private IValvariaAssay FindAssayFromPims(string assayTag, string assayName, string branchOrLibName)
        {
            PSCAssayContract.Assays pscAssays = AFAMPIMSServiceProxy.GetPscAssays();
            // The PIMS table assay is matched by branch name. The assay tag and name only go on to
            // the creator.
            IValvariaPIMSTableAssays pimsAssay = PimsTable.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == branchOrLibName);
            if (pimsAssay == null)
            {
                return null;
            }
            if (pimsAssay.CutCrudes == null)
            {
                return null;
            }
            // Cut infos come from the matched table assay, but property infos come from the whole
            // PIMS table set.
            VALVARIAPimsAssayCreatorInfo creatorInfo = new VALVARIAPimsAssayCreatorInfo()
            {
                PimsAssays = pscAssays,
                CutInfos = pimsAssay.CutCrudes.CutInfoList,
                PropInfos = PimsTable.PropInfoList,
            };
            VALVARIAPimsAssayCreator creator = new VALVARIAPimsAssayCreator(UnityContainer, creatorInfo);
            return creator.CreateAssay(assayTag, assayName, branchOrLibName);
        }

        private IValvariaAssay FindAssayFromLibrary(string assayNameInLibrary, string libraryName)
        {
            IValvariaAssay assay = null;
            IValvariaAssayLibraryManager libraryManager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();

            // The UI library text is first mapped to the engine's library name. The library must
            // list this exact assay name, otherwise null is returned and the case is left
            // untouched.
            var libraryNameForEngine = VALVARIALibraryConfiguration.GetLibraryNameByUIText(libraryName);
            IValvariaAssayLibrary libraryInStorage = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(libraryManager, libraryNameForEngine);
            if (libraryInStorage == null || !libraryInStorage.AssayNames.Contains(assayNameInLibrary))
            {
                return null;
            }

            //try to remove before add to prevent conflict
            var assayInValvariaCase = ValvariaCase.FindAssay(assayNameInLibrary);
            // The old assay is removed from both the case and the navigation pane, so that the
            // copy can be added back to both without leaving a stale entry.
            if (assayInValvariaCase != null)
            {
                ValvariaCase.RemoveAssay(assayInValvariaCase);
                VALVARIAUtility.RemoveAssayViewModelFromNavigationPane(UnityContainer, assayInValvariaCase);
            }
            //Should not set up assay name to be the user assay name, because it maybe duplicated.
            assay = libraryInStorage.CopyToCase(assayNameInLibrary, ValvariaCase, assayNameInLibrary);
            if (assay != null)
            {
                VALVARIAUtility.AddAssayViewModelToNavigationPane(UnityContainer, assay);
                // Assays from the user library get the custom-library source label. All others
                // record the UI library text passed in, not the mapped engine name.
                if (string.Equals(libraryNameForEngine, VALVARIABasicScreensResource.TextUserAssayLibrary))
                {
                    assay.Description.FromSource = VALVARIABasicScreensResource.TextCustomLibrarySource;
                }
                else
                {
                    assay.Description.FromSource = libraryName;
                }
                ////Update the UI to show the new added assay.
                var valvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                var caseModel = valvariaDocument.GetCurrentCaseModel();
                if (caseModel != null)
                {
                    caseModel.UpdateChildren();
                }
                // The view model is looked up by the copied assay's uuid, so its status change
                // belongs to the new object, not the removed one.
                var assayModel = valvariaDocument.GetAssayViewModelByUUID(((IValvariaObject)assay).uuid);
                if (assayModel != null)
                {
                    assayModel.RaiseStatusChanged();
                }
            }
            return assay;
        }

        private IValvariaAssay FindAssayFromCurrentModel(string assayName)
        {
            IValvariaAssay assay = null;
            // Reading ValvariaCase here may create a case when none is current. A missing or empty
            // assay list gives null.
            if (ValvariaCase == null || ValvariaCase.Assays == null || ValvariaCase.Assays.Count() == 0)
            {
                return assay;
            }
            foreach (var a in ValvariaCase.Assays)
            {
                // string.Equals is an ordinal, case-sensitive comparison, so "Crude A" does not
                // match "crude a". The first exact match is returned, or null if there is none.
                if (string.Equals(a.Name, assayName))
                {
                    assay = a;
                    break;
                }
            }
            return assay;
        }

        #endregion
    }
}
