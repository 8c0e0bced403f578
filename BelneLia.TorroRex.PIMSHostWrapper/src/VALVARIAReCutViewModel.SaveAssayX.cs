/*
 * Builds and sends the PIMS assay set for a recut save. SaveAssayX is the entry point and works in
 * order. When the service is set to create data in PIMS, it first has the service create micro-cut
 * data. It then records the removed and added cut property tags and runs the crude, cut, property
 * and cut-value update steps in that order. Last, if a proxy and a named current mode exist, it
 * sets the current assay and pushes the assays to the server. Setup entries in CutCrudeObject
 * decide which crudes and Valvaria assays count as updated, added, kept or deactivated, and each
 * read of PimsAssays or CurrentMode calls the server again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using PSCAssayContract;
using System.ServiceModel;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Data;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Win32;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using Infrastructure;
    using UI.Infrastructure;

	public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IItemFilter,
        IValvariaRecutSaveFormat, IValvariaRecutGeneratePreviewResults, IValvariaPlotData, IValvariaPlotsForRecut, IValvariaPlotForTargetAssays, IValvariaSaveRecutMappingData
    {
        /// <summary>
        /// Returns null without a proxy. Otherwise every read calls GetPscAssays, stores the result
        /// in _pimsAssays and returns it, so code that reads this property twice makes two server
        /// calls.
        /// </summary>
        public Assays PimsAssays
        {
            get
            {
                // Get PSC assay from server
                if (AFAMPIMSServiceProxy.Proxy == null)
                {
                    return null;
                }

                _pimsAssays = AFAMPIMSServiceProxy.GetPscAssays();
                return _pimsAssays;
            }
        }

        /// <summary>
        /// Null when no assays were fetched or there is no Parent, and also null when no mode
        /// matches. Each read goes through PimsAssays, so each read calls the server again and
        /// overwrites _currentMode.
        /// </summary>
        private Mode CurrentMode
        {
            get
            {
                if (PimsAssays == null)
                {
                    return null;
                }

                if (Parent == null)
                {
                    return null;
                }

                // The names are compared with ==, which is ordinal and case-sensitive, and only
                // the first matching mode is taken.
                _currentMode = PimsAssays.FirstOrDefault(m => m.Name == Parent.Name);

                return _currentMode;
            }
        }

        /// <summary>
        /// Crude codes of setup entries whose engine action maps to the Update UI action; the null
        /// case comes from GetActionCrudeTags.
        /// </summary>
        IEnumerable<string> ActionUpdateCrudeTags
        {
            get
            {
                string uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update;
                return GetActionCrudeTags(uiAction);
            }
        }

        IEnumerable<string> ActionDoNotUpdateCrudeTags
        {
            get
            {
                string uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.DoNotUpdate;
                return GetActionCrudeTags(uiAction);
            }
        }

        IEnumerable<string> ActionDeactiveCrudeTags
        {
            get
            {
                string uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Deactive;
                return GetActionCrudeTags(uiAction);
            }
        }

        /// <summary>
        /// The Add and Do not use lookups pass literal UI action strings instead of PimsAssayAction
        /// constants, so they match only when GetUIActionFromEngine returns exactly these texts.
        /// </summary>
        IEnumerable<string> ActionAddCrudeTags
        {
            get
            {
                string uiAction = "Add";
                return GetActionCrudeTags(uiAction);
            }
        }

        IEnumerable<string> ActionDoNotUseCrudeTags
        {
            get
            {
                string uiAction = "Do not use";
                return GetActionCrudeTags(uiAction);
            }
        }

        /// <summary>
        /// Update codes come first, then Add codes, with each code kept once; for example, update
        /// tags [A, B] and add tags [B, C] give [A, B, C]. ToList throws if either lookup returns
        /// null, so CutCrudeObject and its SetupList must be set.
        /// </summary>
        IEnumerable<string> ActionUpdateAndAddCrdueTags
        {
            get
            {
                List<string> crudeTags = new List<string>();
                ActionUpdateCrudeTags.ToList().ForEach(tag =>
                {
                    if (!crudeTags.Contains(tag))
                    {
                        crudeTags.Add(tag);
                    }
                });

                ActionAddCrudeTags.ToList().ForEach(tag =>
                {
                    if (!crudeTags.Contains(tag))
                    {
                        crudeTags.Add(tag);
                    }
                });

                return crudeTags;
            }
        }

        /// <summary>
        /// Returns null when there is no setup list. Otherwise it returns a deferred query that
        /// maps each entry's engine Action to a UI action string and keeps the entries equal to
        /// uiAction (ordinal, case-sensitive). It yields their PIMSCrudeCode, and a code repeats
        /// when several entries share it.
        /// </summary>
        private IEnumerable<string> GetActionCrudeTags(string uiAction)
        {
            if (CutCrudeObject == null || CutCrudeObject.SetupList == null)
            {
                return null;
            }

            return CutCrudeObject.SetupList.Where(x =>
            {
                if (VALVARIAPimsRecutSetupSupport.Action.GetUIActionFromEngine(x.Action) == uiAction)
                {
                    return true;
                }

                return false;

            }).Select(x => { return x.PIMSCrudeCode; });
        }

        public IEnumerable<IValvariaAssay> ActionUpdateValvariaAssays
        {
            get
            {
                string uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update;
                var assays = GetActionValvariaAssays(uiAction);
                return assays;
            }
        }

        public IEnumerable<IValvariaAssay> ActionAddValvariaAssays
        {
            get
            {
                string uiAction = "Add";
                var assays = GetActionValvariaAssays(uiAction);
                return assays;
            }
        }

        /// <summary>
        /// Concatenates the Update assays and then the Add assays with no duplicate check, unlike
        /// the tag union above, so an assay whose name has both an Update and an Add entry appears
        /// twice. ToList throws if either lookup returns null.
        /// </summary>
        public IEnumerable<IValvariaAssay> ActionUpdateAndAddValvariaAssays
        {
            get
            {
                List<IValvariaAssay> updateAndAddAssays = new List<IValvariaAssay>();
                ActionUpdateValvariaAssays.ToList().ForEach(x =>
                {
                    updateAndAddAssays.Add(x);
                });

                ActionAddValvariaAssays.ToList().ForEach(x =>
                {
                    updateAndAddAssays.Add(x);
                });

                return updateAndAddAssays;
            }
        }

        public IEnumerable<IValvariaAssay> ActionDoNotUpdateValvariaAssays
        {
            get
            {
                string uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.DoNotUpdate;
                var assays = GetActionValvariaAssays(uiAction);
                return assays;
            }
        }

        public IEnumerable<IValvariaAssay> ActionDeactiveValvariaAssays
        {
            get
            {
                string uiAction = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Deactive;
                var assays = GetActionValvariaAssays(uiAction);
                return assays;
            }
        }

        /// <summary>
        /// Unlike GetActionCrudeTags, this matches setup entries by PIMSCrudeName against each
        /// Valvaria assay's Name, not by crude code. It returns null when there is no case or no
        /// setup list.
        /// </summary>
        private IEnumerable<IValvariaAssay> GetActionValvariaAssays(string action)
        {
            if (ValvariaCase == null)
            {
                return null;
            }

            if (CutCrudeObject == null || CutCrudeObject.SetupList == null)
            {
                return null;
            }

            // updateCrudeNames is itself deferred, so the setup list is filtered again for every
            // assay tested by the Contains call below.
            IEnumerable<string> updateCrudeNames = CutCrudeObject.SetupList.Where(x =>
            {
                if (VALVARIAPimsRecutSetupSupport.Action.GetUIActionFromEngine(x.Action) == action)
                {
                    return true;
                }

                return false;
            }).Select(x => x.PIMSCrudeName);

            // Throws if ValvariaCase.Assays is null. The result is also deferred, so it follows
            // later changes to the case and the setup.
            return ValvariaCase.Assays.Where(x => updateCrudeNames.Contains(x.Name));
        }

        private VALVARIAPimsRecutMessageItemList MessageItemList
        {
            get
            {
                return _messageItemList;
            }
        }

        /// <summary>
        /// Crudes of the current mode whose Name is among the Update and Add crude codes, or an
        /// empty list when there is no mode or crude list. The Where predicate reads
        /// ActionUpdateAndAddCrdueTags for each crude it tests, so the tag union is rebuilt once
        /// per crude.
        /// </summary>
        private IEnumerable<Crude> ActionUpdateAndAddPscCrudes
        {
            get
            {
                if (CurrentMode == null || CurrentMode.Crudes == null)
                {
                    return new List<Crude>();
                }

                return CurrentMode.Crudes.Where(x => ActionUpdateAndAddCrdueTags.Contains(x.Name));
            }
        }

        public void SaveAssayX()
        {
            // When the service reports the CreateDataInPIMS option, the data is refreshed and a
            // micro-cut assay is created before any other step of the save.
            if (AFAMPIMSServiceProxy.GetCreateMicrocutData() == (int)BelneLia.TorroRex.Infrastructure.Interopt.AFAMPIMSHostWrapper.CreateMicroCutDataOptions.CreateDataInPIMS)
            {
                AFAMPIMSServiceProxy.RefreshData();
                AFAMPIMSServiceProxy.CreateMicroCutAssay();
            }

            // Both tag dictionaries are stored in fields before the update steps run, so they are
            // computed from the state as it is before any update in this save.
            _removedCutProps = GetRemovedCutPropTagsDic();

            _addedCutProps = GetAddedCutPropTagsDic();

            // The four update steps run in this order even when there is no proxy; UpdateCrudes
            // itself returns early when no current mode is found.
            UpdateCrudes();

            UpdateCuts();

            UpdateProperties();

            UpdatePropertyCutValues();

            // Without a proxy, a current mode or a mode name, nothing is sent to the server,
            // although the update steps above have already run.
            if (AFAMPIMSServiceProxy.Proxy == null)
            {

                return;
            }

            if (CurrentMode == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(CurrentMode.Name))
            {
                return;
            }

            // Set CRUDE/OIL Assay to work on.
            AFAMPIMSServiceProxy.Proxy.SetCurrentAssay(CurrentMode.Name);

            // PimsAssays is read again here, which calls GetPscAssays once more before the result
            // is passed to SetAssays, after SetCurrentAssay has named the mode.
            AFAMPIMSServiceProxy.Proxy.SetAssays(PimsAssays);
        }

        /// <summary>
        /// Converts each mode of PimsStructure into a new contract Mode, copying towers, utilities,
        /// crudes, cuts, cut properties and components field by field into new contract objects,
        /// and appends it to _assays. A mode is appended only when it has at least one crude; a
        /// mode with a null or empty crude list is built and then dropped.
        /// </summary>
        private void CopyDataToPscAssayContract(Assays _assays )
        {
            if (PimsStructure.Modes != null)
            {
                foreach (VALVARIAMode mode in PimsStructure.Modes)
                {
                    Mode _mode = new Mode();
                    _mode.Description = mode.Description;
                    _mode.Name = mode.Name;
                    _mode.References = mode.References;
                    _mode.Source = mode.Source;
                    DateTime _updated = mode.Updated;
                    _mode.Updated = mode.Updated;

                    // Each tower is copied only when present, and its Utilities become a fresh
                    // list of Property copies.
                    if (mode.Atmospheric != null)
                    {
                        if (_mode.Atmospheric == null)
                        {
                            _mode.Atmospheric = new Tower();
                        }
                        _mode.Atmospheric.Description = mode.Atmospheric.Description;
                        _mode.Atmospheric.Name = mode.Atmospheric.Name;
                        _mode.Atmospheric.ModeValue = mode.Atmospheric.ModeValue;
                        if (mode.Atmospheric.Utilities != null)
                        {
                            var _props = new List<Property>();
                            foreach (VALVARIAProperty property in mode.Atmospheric.Utilities)
                            {
                                Property _property = new Property();
                                _property.Name = property.Name;
                                _property.Description = property.Description;
                                _property.References = property.References;
                                _property.StringValue = property.StringValue;
                                _property.Value = property.Value;
                                _props.Add(_property);
                            }
                            _mode.Atmospheric.Utilities = _props;
                        }
                    }
                    if (mode.Vacuum != null)
                    {
                        if (_mode.Vacuum == null)
                        {
                            _mode.Vacuum = new Tower();
                        }
                        _mode.Vacuum.Description = mode.Vacuum.Description;
                        _mode.Vacuum.Name = mode.Vacuum.Name;
                        _mode.Vacuum.ModeValue = mode.Vacuum.ModeValue;
                        if (mode.Vacuum.Utilities != null)
                        {
                            var _props = new List<Property>();
                            foreach (VALVARIAProperty property in mode.Vacuum.Utilities)
                            {
                                Property _property = new Property();
                                _property.Name = property.Name;
                                _property.Description = property.Description;
                                _property.References = property.References;
                                _property.StringValue = property.StringValue;
                                _property.Value = property.Value;
                                _props.Add(_property);
                            }
                            _mode.Vacuum.Utilities = _props;
                        }
                    }
                    if (mode.Crudes != null && mode.Crudes.Count > 0)
                    {
                        var _crudes = new List<Crude>();
                        foreach (VALVARIACrude crude in mode.Crudes)
                        {

                            Crude _crude = new Crude();
                            _crude.Description = crude.Description;
                            _crude.Name = crude.Name;
                            // Basis text is matched ordinally and case-sensitively: "Volume" and
                            // "Mass" map to their BasisType, and any other text, such as "volume",
                            // maps to Unknown. A null basis leaves the contract's default
                            // untouched.
                            if (crude.Basis != null)
                            {
                                if (string.Equals(crude.Basis, "Volume"))
                                {
                                    _crude.Basis = BasisType.Volume;
                                }
                                else if (string.Equals(crude.Basis, "Mass"))
                                {
                                    _crude.Basis = BasisType.Mass;
                                }
                                else
                                {
                                    _crude.Basis = BasisType.Unknown;
                                }
                                
                            }
                            // A null cost leaves _crude.Cost as the contract object's default.
                            if (crude.Cost != null)
                            {
                                _crude.Cost = new PSCAssayContract.DataValue();
                                _crude.Cost.Fix = crude.Cost.Fix;
                                _crude.Cost.IPrice = crude.Cost.IPrice;
                                _crude.Cost.Min = crude.Cost.Min;
                                _crude.Cost.Max = crude.Cost.Max;
                                _crude.Cost.Value = crude.Cost.Value;
                            }
                            _crude.Group = crude.Group;
                            _crude.Liquid = crude.Liquid;
                            if (crude.Properties != null)
                            {
                                var _props = new List<Property>();

                                foreach (VALVARIAProperty property in crude.Properties)
                                {
                                    Property _property = new Property();
                                    _property.Description = property.Description;
                                    _property.Name = property.Name;
                                    _property.References = property.References;
                                    _property.StringValue = property.StringValue;
                                    _property.Value = property.Value;
                                    _props.Add(_property);
                                }
                                _crude.Properties = _props;
                            }

                            if (crude.Cuts != null)
                            {
                                var _cuts = new List<Cut>();

                                foreach (VALVARIACut cut in crude.Cuts)
                                {

                                    Cut _cut = new Cut();
                                    _cut.Description = cut.Description;
                                    _cut.Name = cut.Name;

                                    if (cut.Properties != null)
                                    {
                                        var _props = new List<Property>();

                                        foreach (VALVARIAProperty property in cut.Properties)
                                        {
                                            Property _property = new Property();
                                            _property.Description = property.Description;
                                            _property.Name = property.Name;
                                            _property.StringValue = property.StringValue;
                                            _property.References = property.References;
                                            _property.Value = property.Value;
                                            _props.Add(_property);
                                        }
                                        _cut.Properties = _props;
                                    }

                                    // Each composition entry becomes a contract Component with its
                                    // own copied property list.
                                    if (cut.Composition != null)
                                    {
                                        var _comps = new List<PSCAssayContract.Component>();

                                        foreach (VALVARIAComponentMapPIMS component in cut.Composition)
                                        {
                                            PSCAssayContract.Component _component = new PSCAssayContract.Component();
                                            _component.Description = component.Description;
                                            _component.Name = component.Name;
                                            if (component.Properties != null)
                                            {
                                                var _props = new List<Property>();

                                                foreach (VALVARIAProperty property in component.Properties)
                                                {
                                                    Property _property = new Property();
                                                    _property.Description = property.Description;
                                                    _property.Name = property.Name;
                                                    _property.References = property.References;
                                                    _property.StringValue = property.StringValue;
                                                    _property.Value = property.Value;
                                                    _props.Add(_property);
                                                }
                                                _component.Properties = _props;
                                            }
                                            _comps.Add(_component);
                                        }
                                        _cut.Composition = _comps;

                                    }

                                    _cuts.Add(_cut);


                                }
                                _crude.Cuts = _cuts;
                            }

                            _crudes.Add(_crude);

                        }
                        _mode.Crudes = _crudes;

                        _assays.Add(_mode);
                    }
                }
            }
        }

        /// <summary>
        /// Works only on crudes of the first PimsStructure mode whose name is a code from a setup
        /// entry not used in the PIMS table. From each of their cuts, it removes every property
        /// that NeedRemoveProperty flags. Modes[0] is indexed without checks, and each matched
        /// crude's Cuts and each cut's Properties are read without null checks.
        /// </summary>
        private void RemovePreserveFormulaProperties()
        {
            // check whether property formula is preserved.
            if (CutCrudeObject != null && CutCrudeObject.SetupList != null)
            {
                // Setup entries with IsUsedInPIMSTable false count as added crudes; their codes
                // are the crude names to clean.
                var addedCrudeTags = CutCrudeObject.SetupList.Where(s => s.IsUsedInPIMSTable == false).Select(s => s.PIMSCrudeCode);
                if (addedCrudeTags.Count() != 0)
                {
                    var addedCrudes = PimsStructure.Modes[0].Crudes.Where(crude => (addedCrudeTags.Contains(crude.Name)));
                    if (addedCrudes.Count() != 0)
                    {
                        foreach (VALVARIACrude addedCrude in addedCrudes)
                        {
                            foreach (VALVARIACut cut in addedCrude.Cuts)
                            {
                                // Iterates over a ToList snapshot so that removing from
                                // cut.Properties does not break the enumeration in progress.
                                cut.Properties.ToList().ForEach(property =>
                                {
                                    bool needRemove = NeedRemoveProperty(cut.Name, property.Name);
                                    if (needRemove)
                                    {
                                        cut.Properties.Remove(property);
                                    }
                                });
                            }
                        }
                    }
                }
            }
        }

        private bool NeedRemoveProperty(string cutTag, string sPropertyTag)
        {
            // case 1: Formula is created and preserved. Do not need to send formula to PIMS. Need to remove the reference in pims structure.
            bool needRemove = false;
            // True only when both checks hold: PimsTable marks the formula as used and preserved,
            // and the cut in the PIMS structure holds a non-empty StringValue for the property.
            // Both checks always run.
            bool usefFormula = IsFormulaPreserved(sPropertyTag);
            bool hasFormula = HasFormula(cutTag, sPropertyTag);

            needRemove = usefFormula && hasFormula;
            return needRemove;
        }

        private bool IsFormulaPreserved(string sPropertyTag)
        {
            bool needRemove = false;
            // sPropertyTag is a PIMS tag. The result stays false when PimsTable or its
            // PropInfoList is null or when no entry matches.
            string valvariaPropTag = BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities.ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(sPropertyTag);
            if (PimsTable != null && PimsTable.PropInfoList != null)
            {
                // The PIMS tag is first converted to the Valvaria tag, then matched against
                // PIMSPropertyCode. Both flags must be set for a true result.
                var propInfo = PimsTable.PropInfoList.FirstOrDefault(p => string.Equals(p.PIMSPropertyCode, valvariaPropTag));
                //of preserve flag is 1, and IsFormulaUsedInPIMS is 1, then add flag true.
                if (propInfo != null && propInfo.IsFormulaUsedInPIMS && propInfo.IsFormulaPreserved)
                {
                    needRemove = true;
                }
            }
            return needRemove;
        }

        private bool HasFormula(string cutTag, string sPropertyTag)
        {
            // Searches only the first mode of PimsStructure. In each crude it takes the first cut
            // named cutTag and that cut's first property named sPropertyTag, using ordinal
            // matches. For example, with two crudes where the first has the property with an empty
            // StringValue and the second with a non-empty one, the result is true. The loop does
            // not stop at the first hit, which leaves the result unchanged.
            bool hasFormula = false;
            // Check whether this property is defined in pims tmplate.
            if (PimsStructure != null && PimsStructure.Modes != null && PimsStructure.Modes.Count != 0)
            {
                VALVARIAMode mode = PimsStructure.Modes.First();
                if (mode.Crudes != null)
                {
                    foreach (VALVARIACrude crude in mode.Crudes)
                    {
                        if (crude.Cuts != null)
                        {
                            var cut = crude.Cuts.FirstOrDefault(c => string.Equals(c.Name, cutTag));
                            if (cut != null && cut.Properties != null)
                            {
                                var prop = cut.Properties.FirstOrDefault(p => string.Equals(p.Name, sPropertyTag));
                                if (prop != null && !string.IsNullOrEmpty(prop.StringValue))
                                {
                                    hasFormula = true;
                                }
                            }
                        }
                    }
                }
            }
            return hasFormula;
        }

        private void UpdateCrudes()
        {
            // Without a current mode, none of the three crude steps runs, which includes the case
            // where the server has no mode named like Parent.
            if (CurrentMode == null)
            {
                return;
            }

            AddCrudes();

            AddAllWholeCrudeProperties();

            RemoveCrudeToAssayX();
        }

        private void AddCrudes()
        {
            if (CurrentMode == null)
            {
                return;
            }

            // Collects each distinct crude code whose setup entry has the Update or Add engine
            // action, compared as integers with the interop enum rather than through UI action
            // strings. SetupList is read without a null check, so CutCrudeObject and its SetupList
            // must be set.
            List<string> updateOrAddCrudeCode = new List<string>();
            foreach (var setup in CutCrudeObject.SetupList)
            {
                if (!updateOrAddCrudeCode.Contains(setup.PIMSCrudeCode))
                {
                    if (setup.Action == (int)BelneLia.TorroRex.Infrastructure.Interopt.AFAMPIMSHostWrapper.PimsAssayAction.Update || setup.Action == (int)BelneLia.TorroRex.Infrastructure.Interopt.AFAMPIMSHostWrapper.PimsAssayAction.Add)
                    {
                        updateOrAddCrudeCode.Add(setup.PIMSCrudeCode);
                    }
                }
            }

            // The crude names that already exist in the current mode.
            // A code is new only when it is missing from this list.
            List<string> existingCrudeNames = new List<string>();
            // Reads PimsAssays again, which is another server call, and gathers the crude names of
            // every mode with the current mode's name; each such mode's Crudes must be non-null.
            foreach (var mode in PimsAssays)
            {
                if (string.Equals(mode.Name, CurrentMode.Name))
                {
                    foreach (var crude in mode.Crudes)
                    {
                        if (!existingCrudeNames.Contains(crude.Name))
                        {
                            existingCrudeNames.Add(crude.Name);
                        }
                    }
                }
            }

            // For example, setup entries A1 Update, A1 Add, B2 Add and C3 DoNotUpdate give the
            // codes [A1, B2]; if the current mode already holds A1, only B2 is added.
            List<string> toBeAddedCrudeCodes = new List<string>();
            foreach (var updateOrAddCrudeCodeItem in updateOrAddCrudeCode)
            {
                if (!existingCrudeNames.Contains(updateOrAddCrudeCodeItem))
                {
                    toBeAddedCrudeCodes.Add(updateOrAddCrudeCodeItem);
                }
            }
           

            foreach (string code in toBeAddedCrudeCodes)
            {
                // Codes with no matching Valvaria assay are skipped. Each CurrentMode access below
                // repeats the server lookup.
                var assay = FindValvariaAssayByCrudeTag(code);
                if (assay != null)
                {
                    List<Crude> crudeList = CurrentMode.Crudes.ToList();
                    // A crude whose Description equals the assay name is reused and renamed to the
                    // code. Otherwise a new crude is appended to a copy of the list, and that copy
                    // replaces the mode's crude list.
                    var crude = crudeList.FirstOrDefault(x => string.Equals(x.Description, assay.Name));
                    if (crude != null)
                    {
                        crude.Name = code;
                    }
                    else
                    {
                        crude = new Crude();
                        crudeList.Add(crude);
                        CurrentMode.Crudes = crudeList;
                        crude.Name = code;
                        crude.Description = assay.Name;
                    }

                    // The crude's cuts are replaced with an empty list, so any cuts a reused crude
                    // had are dropped before one cut is built for each PropertyCutTableInfoDic
                    // key.
                    List<Cut> cutList = new List<Cut>();
                    crude.Cuts = cutList;

                    if (CutCrudeObject != null && CutCrudeObject.PropertyCutTableInfoDic != null)
                    {
                        foreach (var cutInfoKVP in CutCrudeObject.PropertyCutTableInfoDic)
                        {
                            string cutTag = cutInfoKVP.Key;
                            Cut cut = new Cut();
                            cut.Name = cutTag;
                            cut.Description = FindCutDescriptionByTag(cutTag);
                            AddPropertiesToCut(cutInfoKVP, cut);

                            AddIFVTToCut(cut);

                            // cutList is already attached to the crude, so adding to it fills the
                            // crude's cuts directly.
                            cutList.Add(cut);
                        }
                    }
                }
            }

        }

        private void AddPropertiesToCut(List<string> assaysNotAdded, Cut cut, List<Crude> crudes )
        {
            // Uses the first crude whose name is not in assaysNotAdded as a template and copies
            // the properties of its cut with the same name into cut, with placeholder values. At
            // least one crude must be outside assaysNotAdded; otherwise _crude stays null and the
            // Cuts access throws. A template with no matching cut adds nothing.
            Crude _crude = null;

            foreach (Crude crude in crudes)
            {
                if (!(assaysNotAdded.Contains(crude.Name)))
                {
                    _crude = crude; 
                    break;
                }
            }

            var _cut = _crude.Cuts.FirstOrDefault(cutFromCrude => string.Equals(cutFromCrude.Name, cut.Name));

            if (_cut == null)
	        {
                return;
	        }

            foreach (Property prop in _cut.Properties)
            {
                // The template property name is converted to a Valvaria tag and then back to a
                // PIMS tag, so the added property carries the PIMS tag that this mapping yields.
                var propName = VALVARIAPimsHostWrapperUtility.GetValvariaPropertyTag(prop.Name);

                string pimsTag = BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities.ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(propName);

                // A property is skipped when it has no PIMS tag or when its Valvaria tag has no
                // description.
                if (!string.IsNullOrEmpty(pimsTag) && !string.IsNullOrEmpty(FindPropertyDescriptionByTag(propName)))
                {
                    // Only the tag and the description come from the template; the value is set to
                    // the PimsEmptyValue placeholder rather than the template's value.
                    Property propertyItem = new Property();
                    propertyItem.Name = pimsTag;
                    propertyItem.Description = FindPropertyDescriptionByTag(propName);
                    propertyItem.Value = VALVARIAPreDefineValue.PimsEmptyValue;
                    VALVARIAPimsHostWrapperUtility.AddPropertyToCut(cut, propertyItem);
                }
            }
        }
    }
}
