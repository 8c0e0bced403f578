/*
 * Builds a DistillationUnits with one Mode of crudes for the assay branch named at construction,
 * using the current case's PIMS tables. The branch's cut-crude setup list is filtered twice by the
 * UI action each engine action maps to. Codes marked Add are prefixed with EST and matched against
 * crude distillation rows; each match becomes a crude whose single EST property takes the row's
 * value for the branch's first CD name. Codes marked Deactive then have that EST value reset to
 * the PIMS empty value, unless another branch referencing the same CD still uses them.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;
using PSCAssayContract;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPscCrdDistlBuilder
    {
        private IValvariaCase _valvariaCase;

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Each read resolves the document from the container again and re-reads its current case.
        /// When there is none, it asks the document to create one with an empty name and reads
        /// again, so a read can leave a new case behind. If the document resolves to null, the
        /// previously cached case is returned.
        /// </summary>
        private IValvariaCase ValvariaCase
        {
            get
            {
                var valvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                if (valvariaDocument != null)
                {
                    _valvariaCase = valvariaDocument.GetCurrentCase();
                    if (_valvariaCase == null)
                    {
                        var valvariaCaseCreated = valvariaDocument.CreateNewCase(string.Empty);
                        if (valvariaCaseCreated)
                        {
                            _valvariaCase = valvariaDocument.GetCurrentCase();
                        }
                    }
                }

                return _valvariaCase;
            }
        }

        private string _currentCD = string.Empty;

        public VALVARIAPscCrdDistlBuilder(string assayBranchName)
        {
            AssayBranchName = assayBranchName;
        }

        private string AssayBranchName { get; set; }

        private static string EST { get { return "EST"; } }

        /// <summary>
        /// Each read calls the service proxy for the branch's CD names and keeps only the first, or
        /// null when there are none. Every matching row and every library item repeats that call.
        /// </summary>
        private string CurrentCD
        {
            get
            {
                var cdNames = AFAMPIMSServiceProxy.GetAssayLibraryInfoList().GetCdNames(AssayBranchName);
                _currentCD = cdNames.FirstOrDefault();
                return _currentCD;
            }
        }

        /// <summary>
        /// Returns null when the branch name, case, PIMS tables, assay list, named branch or its
        /// cut crudes are missing.
        /// </summary>
        public DistillationUnits GetPscCrdDistl()
        {
            if (string.IsNullOrEmpty(AssayBranchName))
                return null;

            if (ValvariaCase == null || ValvariaCase.PIMSTables == null)
                return null;

            if (ValvariaCase.PIMSTables.PIMSTableAssays == null)
                return null;

            var assayBranch = ValvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == AssayBranchName);
            if (assayBranch == null)
                return null;

            if (assayBranch.CutCrudes == null)
                return null;

            DistillationUnits distlUnits = new DistillationUnits();
            Mode currentMode = new Mode();
            // The add step must run before the remove step, because removal only blanks EST values
            // of crudes already in this mode.
            distlUnits.Add(currentMode);

            // Add Crudes
            AddPscCrudes(assayBranch, currentMode);

            // Remove Crudes
            RemovePscCrudes(assayBranch, currentMode);

            return distlUnits;
        }

        private void AddPscCrudes(IValvariaPIMSTableAssays assayBranch, Mode currentMode)
        {
            var addedCrudeTags = GetActionAddCrudeTags(assayBranch.CutCrudes);
            AddCrudesToPims(currentMode, addedCrudeTags);
        }

        private IEnumerable<string> GetActionAddCrudeTags(IValvariaCutCrudes cutCrudes)
        {
            var uiAction = "Add";
            return GetActionCrudeTags(cutCrudes, uiAction);
        }

        /// <summary>
        /// Returns a deferred query, not a list. Every enumeration, including the callers' Count()
        /// checks, re-reads SetupList and maps each engine action again. A null cut-crudes object
        /// or setup list gives null, which callers treat like an empty result.
        /// </summary>
        private IEnumerable<string> GetActionCrudeTags(IValvariaCutCrudes cutCrudes, string uiAction)
        {
            if (cutCrudes == null || cutCrudes.SetupList == null)
                return null;

            var tags = cutCrudes.SetupList
                .Where(x =>
                {
                    var uiActionFromEngine = VALVARIAPimsRecutSetupSupport.Action.GetUIActionFromEngine(x.Action);
                    return uiActionFromEngine == uiAction;
                })
                .Select(x => { return x.PIMSCrudeCode; });

            return tags;
        }

        private void AddCrudesToPims(Mode currentMode, IEnumerable<string> addedCrudeTags)
        {
            // Only rows of the crude distillation table that match an Add-action tag are added.
            if (addedCrudeTags == null || addedCrudeTags.Count() == 0)
                return;

            // Codes are turned into crude distillation names, so code ARL becomes ESTARL, the form
            // CrdDistName must have to match.
            var updatedAddedCrudeTags = GetAddedEstCrudeTags(addedCrudeTags);
            if (updatedAddedCrudeTags == null || updatedAddedCrudeTags.Count == 0)
                return;

            if (ValvariaCase.PIMSTables.CrdDistTable == null)
                return;

            // Works on a copy of the mode's crudes and assigns it back at the end, so existing
            // crudes are kept and matches are appended in table row order.
            var pscCrudes = currentMode.Crudes.ToList();
            foreach (var crdDist in ValvariaCase.PIMSTables.CrdDistTable)
            {
                if (!updatedAddedCrudeTags.Contains(crdDist.CrdDistName))
                    continue;

                var crude = new Crude();
                // Replace strips every EST occurrence, not only the prefix: ESTARL gives ARL.
                // Removal can therefore compare crude names directly with plain crude codes.
                crude.Name = GetCrudeName(crdDist.CrdDistName);
                crude.Description = crdDist.CrdDistText;
                crude.Properties = GetProperties(crdDist);
                pscCrudes.Add(crude);
            }
            currentMode.Crudes = pscCrudes;
        }

        private List<string> GetAddedEstCrudeTags(IEnumerable<string> addedCrudeTags)
        {
            if (addedCrudeTags == null)
                return new List<string>();

            List<string> addedEstCrudeTags = new List<string>();
            addedCrudeTags.ToList().ForEach(tag => 
            {
                addedEstCrudeTags.Add(GetEstCrudeTag(tag));
            });

            return addedEstCrudeTags;
        }

        private string GetEstCrudeTag(string assayName)
        {
            if (string.IsNullOrEmpty(assayName))
                return string.Empty;

            return EST + assayName;
        }

        private string GetCrudeName(string crdDistlName)
        {
            if (string.IsNullOrEmpty(crdDistlName))
                return string.Empty;

            return crdDistlName.Replace(EST, string.Empty);
        }

        private List<Property> GetProperties(IValvariaCutCrudesCrdDistTable x)
        {
            List<Property> props = new List<Property>();

            var est = new Property();
            est.Name = EST;
            est.Description = "Estimated Crude Charge";
            est.Value = GetEstValue(x);
            props.Add(est);

            return props;
        }

        /// <summary>
        /// Falls back to the PIMS empty value when the row has no config or no entry for the
        /// current CD name.
        /// </summary>
        private double GetEstValue(IValvariaCutCrudesCrdDistTable x)
        {
            double estValue = VALVARIAPreDefineValue.PimsEmptyValue;
            if (x.CrdDistConfig != null && x.CrdDistConfig.ContainsKey(CurrentCD))
            {
                estValue = x.CrdDistConfig[CurrentCD];
            }

            return estValue;
        }

        private void RemovePscCrudes(IValvariaPIMSTableAssays assayBranch, Mode currentMode)
        {
            var removeCrudesTags = GetActionDeactiveCrudeTags(assayBranch.CutCrudes);
            RemoveCrudesFromPims(currentMode, removeCrudesTags);
        }

        private IEnumerable<string> GetActionDeactiveCrudeTags(IValvariaCutCrudes cutCrudes)
        {
            var uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Deactive;
            return GetActionCrudeTags(cutCrudes, uiAction);
        }

        /// <summary>
        /// Matched crudes stay in the mode; only their EST property is set to the PIMS empty value.
        /// Crudes without properties or without an EST property are skipped, and each return inside
        /// the lambda just moves on to the next crude.
        /// </summary>
        private void RemoveCrudesFromPims(Mode currentMode, IEnumerable<string> removedCrudeTags)
        {
            if (removedCrudeTags == null || removedCrudeTags.Count() == 0)
                return;

            var updatedRemovedCrudeTags = GetUpdatedRemovedCrudeTags(removedCrudeTags);
            if (updatedRemovedCrudeTags == null || updatedRemovedCrudeTags.Count == 0)
                return;

            currentMode.Crudes.ToList().ForEach(crude => 
            {
                if (updatedRemovedCrudeTags.Contains(crude.Name))
                {
                    if (crude.Properties == null)
                        return;

                    var estProp = crude.Properties.FirstOrDefault(x => x.Name == EST);
                    if (estProp == null)
                        return;

                    estProp.Value = VALVARIAPreDefineValue.PimsEmptyValue;
                }
            });
        }

        /// <summary>
        /// Starts from every Deactive code and drops those another in-use branch still needs.
        /// Example: codes A and B are Deactive here, and branch X, which also references the
        /// current CD, lists A with action Update; A is dropped and only B is blanked. Only the
        /// first setup entry per code in each branch is checked.
        /// </summary>
        private List<string> GetUpdatedRemovedCrudeTags(IEnumerable<string> removedCrudeTags)
        {
            var updatedRemovedCrudeTags = removedCrudeTags.ToList();

            var otherAssayBranchNames = GetInUseOtherAssayBranchNames();
            if (otherAssayBranchNames == null || otherAssayBranchNames.Count == 0)
                return updatedRemovedCrudeTags;

            otherAssayBranchNames.ForEach(otherAssayBranchName =>
            {
                var pimsTableAssay = ValvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == otherAssayBranchName);
                if (pimsTableAssay == null)
                    return;

                if (pimsTableAssay.CutCrudes == null)
                    return;

                if (pimsTableAssay.CutCrudes.SetupList == null)
                    return;

                removedCrudeTags.ToList().ForEach(removedCrudeTag =>
                {
                    var setupInfo = pimsTableAssay.CutCrudes.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == removedCrudeTag);
                    if (setupInfo != null)
                    {
                        var actionFromEngine = VALVARIAPimsRecutSetupSupport.Action.GetUIActionFromEngine(setupInfo.Action);
                        if (actionFromEngine == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update ||
                            actionFromEngine == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.DoNotUpdate ||
                            actionFromEngine == "Add")
                            updatedRemovedCrudeTags.Remove(removedCrudeTag);
                        return;
                    }
                });
            });

            return updatedRemovedCrudeTags;
        }

        /// <summary>
        /// Returns the names of library items whose references include the current CD name, minus
        /// this branch. Returns null when there is no proxy or no library, which the caller treats
        /// like an empty list.
        /// </summary>
        private List<string> GetInUseOtherAssayBranchNames()
        {
            if (AFAMPIMSServiceProxy.Proxy == null)
                return null;

            var assayLibs = AFAMPIMSServiceProxy.Proxy.GetAssayLibrary();
            if (assayLibs == null)
                return null;

            var singleShareAssaylibItems = assayLibs
                .Where(assayLibItem => assayLibItem.References != null && assayLibItem.References.Contains(CurrentCD))
                .Select(assayLibItem => assayLibItem.Name)
                .ToList();

            var otherAssayBranchNames = singleShareAssaylibItems.ToList<string>();

            if (otherAssayBranchNames.Contains(AssayBranchName))
                otherAssayBranchNames.Remove(AssayBranchName);

            return otherAssayBranchNames;
        }
    }
}
