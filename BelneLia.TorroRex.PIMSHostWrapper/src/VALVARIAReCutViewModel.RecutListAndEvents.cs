/*
 * Keeps this recut view model's list of crudes to recut (RecutList) in step with the crude setups
 * and with recut events from the event aggregator. RecutList starts as one entry per entry in
 * CutCrudeObject.SetupList. Two recut-list handlers send each edit type to a helper that adds,
 * removes or flags entries: the all-branch handler acts in any instance that receives the event,
 * and the current-branch handler acts only when the event's branch name matches the parent's name.
 * Adding or removing a crude code also adds or removes that code's slot in every result's
 * ValueList, so the list and the results hold the same codes. Formula property changes either
 * republish an active-list event or clear property links and ask for the property map to be
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using System.IO;
using Microsoft.Practices.Composite.Events;
using System.Windows;
using System.Linq.Expressions;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using System.Windows.Threading;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel,
        IItemFilter,
        IValvariaRecutSaveFormat,
        IValvariaRecutGeneratePreviewResults,
        IValvariaPlotData,
        IValvariaPlotsForRecut,
        IValvariaPlotForTargetAssays,
        IValvariaSaveRecutMappingData
    {
        /// <summary>
        /// Auto-property override: the value lives in this class's own backing field, and the base
        /// implementation is never called.
        /// </summary>
        public override string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the reminder text from the localized top message (with the parent's name), one
        /// crude code per line, and the localized floor message.
        /// </summary>
        public string GetRecutReminderMsg()
        {
            var msg = new StringBuilder();
            string msg_top = string.Format(Localization.VALVARIAPimsWrapperResource.MessageRecutReminderTop, this.Parent.Name);
            foreach (var recut_crude in RecutList)
            {
                // Which flag counts depends on the current mode: the sharp-separation flag when
                // IsSharpSeparation() is true, otherwise the distillation flag.
                if (( (IsSharpSeparation()
                        && recut_crude.IsSharpseperationRecutNeeded))
                    || ((!IsSharpSeparation()
                        && recut_crude.IsDistillationRecutNeeded)))
                {
                    string code = recut_crude.SetupInfo.PIMSCrudeCode;
                    var setup = this.CutCrudeObject.SetupList
                        .Find(x => string.Equals(x.PIMSCrudeCode, code));
                    // Only crudes whose setup UI action is the Update action or the literal "Add"
                    // are listed. Example: crudes A and B qualify, so the result is top + "\n" +
                    // "A\n" + "B\n" + floor.
                    if (string.Equals(setup.GetUiAction()
                        , VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update)
                    || string.Equals(setup.GetUiAction()
                        , "Add"))
                    {
                        msg.Append(recut_crude.SetupInfo.PIMSCrudeCode + "\n");
                    }
                }
            }
            string msg_floor = Localization.VALVARIAPimsWrapperResource.MessageRecutReminderFloor;
            // With no qualifying crude the middle part is empty, and the text is just top, a
            // newline and floor.
            return msg_top + "\n" + msg.ToString() + msg_floor;
        }

        /// <summary>
        /// Appends one setup-info entry per crude setup. It does not clear RecutList first, so both
        /// handlers call it only when the list is null or empty, to avoid duplicate entries.
        /// </summary>
        private void InitializeRecutListFromScratch()
        {
            // The list is created before the CutCrudeObject checks, so RecutList is non-null after
            // this call even when there is nothing to fill it with.
            if (RecutList == null)
            {
                RecutList = new List<VALVARIAPimsCutCrudesSetupInfo>();
            }
            if (CutCrudeObject == null)
            {
                return;
            }
            if (CutCrudeObject.SetupList == null
                || CutCrudeObject.SetupList.Count == 0)
            {
                return;
            }
            // ToList() iterates over a copy of the setup list, and RecutList is the one being
            // changed.
            CutCrudeObject.SetupList.ToList().ForEach(x =>
            {
                var info = new VALVARIAPimsCutCrudesSetupInfo(x);
                RecutList.Add(info);
            });
        }

        /// <summary>
        /// Clears the needed flag only for the current mode. The other mode's flag keeps its value,
        /// so switching modes brings back that mode's earlier choices.
        /// </summary>
        private void ChangeRecutListUnneeded()
        {
            if (RecutList == null)
            {
                return;
            }
            foreach(var recut_crude in RecutList)
            {
                if(IsSharpSeparation())
                {
                    recut_crude.IsSharpseperationRecutNeeded = false;
                }
                else
                {
                    recut_crude.IsDistillationRecutNeeded = false;
                }
            }
        }

        /// <summary>
        /// For each crude code, builds a new entry from the matching setup, passes it through
        /// PimsRecutHelper.SetRecutNeededAsTrue, and adds it only if RecutList has no entry with
        /// that code yet.
        /// </summary>
        private void AddItemToRecutList(List<string> list)
        {
            if (list == null)
            {
                return;
            }
            if (list.Count == 0)
            {
                return;
            }
            foreach (var it in list)
            {
                var setup = this.CutCrudeObject.SetupList.Find(x => x.PIMSCrudeCode.Equals(it));
                // A code with no matching setup ends the whole method, so codes after it in the
                // input are not processed.
                if (setup == null)
                {
                    return;
                }
                var setupInfo = new VALVARIAPimsCutCrudesSetupInfo(setup);
                PimsRecutHelper.SetRecutNeededAsTrue(setupInfo);
                // Matching is by PIMS crude code. If an entry already exists, the newly built
                // entry is dropped and the existing one keeps its flags as they were.
                var target = this.RecutList
                    .FirstOrDefault(i => string.Equals(i.SetupInfo.PIMSCrudeCode, setupInfo.SetupInfo.PIMSCrudeCode));
                if (target == null)
                {
                    RecutList.Add(setupInfo);
                    // Each result gets a value slot keyed by the new code with null values, so
                    // results and RecutList carry the same codes. A repeated code in the input
                    // finds the entry added on its first pass and creates no second slot.
                    foreach (var result in CutCrudeObject.ResultList.Results)
                    {
                        result.ValueList.Create(it,null,null,null);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the entry for each code and that code's value from every result, the reverse of
        /// AddItemToRecutList.
        /// </summary>
        private void RemoveItemFromRecutList(List<string> list)
        {
            if (list == null)
            {
                return;
            }
            if (list.Count == 0)
            {
                return;
            }
            foreach (var it in list)
            {
                var find_in_recut = RecutList.Find(x => x.SetupInfo.PIMSCrudeCode.Equals(it));
                // A code not in RecutList ends the method, so later codes in the input stay in the
                // list and in the results.
                if (find_in_recut == null)
                {
                    return;
                }
                RecutList.Remove(find_in_recut);
                foreach (var result in CutCrudeObject.ResultList.Results)
                {
                    result.ValueList.Remove(it);
                }
            }
        }

        /// <summary>
        /// Flags existing entries through PimsRecutHelper.SetRecutNeededAsTrue. It never adds
        /// entries, and a code that is not found stops the loop.
        /// </summary>
        private void ActiveItemInRecutList(List<string> list)
        {
            if (list == null)
            {
                return;
            }
            foreach (var it in list)
            {
                var find_in_recut = RecutList.Find(x => x.SetupInfo.PIMSCrudeCode.Equals(it));
                if (find_in_recut == null)
                {
                    return;
                }
                PimsRecutHelper.SetRecutNeededAsTrue(find_in_recut);
            }
        }

        /// <summary>
        /// Only resets HasBeenRecut; the list itself is left as it is.
        /// </summary>
        private void OnUserSetupWizard()
        {
            HasBeenRecut = false;
        }

        /// <summary>
        /// Mirror of ActiveItemInRecutList using SetRecutNeededAsFalse, with the same early stop on
        /// an unknown code.
        /// </summary>
        private void DeactiveItemInRecutList(List<string> list)
        {
            if (list == null)
            {
                return;
            }
            foreach (var it in list)
            {
                var find_in_recut = RecutList.Find(x => x.SetupInfo.PIMSCrudeCode.Equals(it));
                if (find_in_recut == null)
                {
                    return;
                }
                PimsRecutHelper.SetRecutNeededAsFalse(find_in_recut);
            }
        }

        /// <summary>
        /// Touches only entries whose setup is used in the PIMS table; the other entries keep their
        /// flags.
        /// </summary>
        private void NotUpdateAllPimsCrudesInRecutList()
        {
            if (RecutList == null)
            {
                return;
            }
            foreach (var recut_items in RecutList)
            {
                if (recut_items.SetupInfo.IsUsedInPIMSTable)
                {
                    PimsRecutHelper.SetRecutNeededAsFalse(recut_items);
                }
            }
        }

        /// <summary>
        /// Counterpart of NotUpdateAllPimsCrudesInRecutList, limited to the same entries used in
        /// the PIMS table.
        /// </summary>
        private void UpdateAllPimsCrudesInRecutList()
        {
            if (RecutList == null)
            {
                return;
            }
            foreach (var recut_items in RecutList)
            {
                if (recut_items.SetupInfo.IsUsedInPIMSTable)
                {
                    PimsRecutHelper.SetRecutNeededAsTrue(recut_items);
                }
            }
        }

        /// <summary>
        /// Handles recut-list edits aimed at all branches. It fills an empty list first, so edits
        /// that follow find entries to act on.
        /// </summary>
        private void HandleAllBranchRecutListEventHandler(VALVARIAPimsHandleAllBranchRecutListEventArgs e)
        {
            if (RecutList == null
                || RecutList.Count == 0)
            {
                InitializeRecutListFromScratch();
            }
            // These three types are left to the current-branch handler and are ignored here, after
            // the list has already been filled.
            if (e.HandleType == VALVARIAPimsRecutListEditType.ChangePropertyCode
                || e.HandleType == VALVARIAPimsRecutListEditType.UpdateAllPimsCrudes
                || e.HandleType == VALVARIAPimsRecutListEditType.NotUpdateAllPimsCrudes)
            {
                return;
            }
            switch (e.HandleType)
            {
                case VALVARIAPimsRecutListEditType.ChangeNeeded:
                    {
                        // Unlike the current-branch handler, which passes null, this forwards the
                        // event's property code.
                        ChangeRecutListNeeded(e.propertyCode);
                    }
                    break;
                case VALVARIAPimsRecutListEditType.ChangeUnneeded:
                    {
                        ChangeRecutListUnneeded();
                    }
                    break;
                case VALVARIAPimsRecutListEditType.AddItem:
                    {
                        AddItemToRecutList(e.RecutAssayList);
                    }
                    break;
                case VALVARIAPimsRecutListEditType.RemoveItem:
                    {
                        RemoveItemFromRecutList(e.RecutAssayList);
                    }
                    break;
                case VALVARIAPimsRecutListEditType.ActiveItem:
                    {
                        ActiveItemInRecutList(e.RecutAssayList);
                    }
                    break;
                case VALVARIAPimsRecutListEditType.DeactiveItem:
                    {
                        DeactiveItemInRecutList(e.RecutAssayList);
                    }
                    break;
                case VALVARIAPimsRecutListEditType.UserSetupWizard:
                    {
                        // The break inside the braces ends the case the same way the breaks after
                        // the other cases' braces do.
                        OnUserSetupWizard();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles recut-list edits aimed at one branch. A null parent, a null branch name or a
        /// different name makes the call a no-op, before the list is filled.
        /// </summary>
        private void HandleCurrentBranchRecutListEventHandler(VALVARIAPimsHandleCurrentBranchRecutListEventArgs e)
        {
            if (this.Parent == null)
            {
                return;
            }
            if (e.CurrentBranchName == null)
            {
                return;
            }
            if (e.CurrentBranchName != this.Parent.Name)
            {
                return;
            }
            // The list is filled only after the branch check, so events for other branches never
            // create entries here.
            if (RecutList == null
                || RecutList.Count == 0)
            {
                InitializeRecutListFromScratch();
            }
            // ChangePropertyCode and UserSetupWizard are ignored for a single branch;
            // UserSetupWizard is handled only by the all-branch handler.
            if (e.HandleType == VALVARIAPimsRecutListEditType.ChangePropertyCode
                                || e.HandleType == VALVARIAPimsRecutListEditType.UserSetupWizard)
            {
                return;
            }
            switch (e.HandleType)
            {
                case VALVARIAPimsRecutListEditType.ChangeNeeded:
                    {
                        // Passes null instead of a property code, unlike the all-branch path.
                        ChangeRecutListNeeded(null);
                    }
                    break;
                case VALVARIAPimsRecutListEditType.ChangeUnneeded:
                    {
                        ChangeRecutListUnneeded();
                    }
                    break;
                case VALVARIAPimsRecutListEditType.AddItem:
                    {
                        AddItemToRecutList(e.RecutAssayList);
                    }
                    break;
                case VALVARIAPimsRecutListEditType.RemoveItem:
                    {
                        RemoveItemFromRecutList(e.RecutAssayList);
                    }
                    break;
                case VALVARIAPimsRecutListEditType.ActiveItem:
                    {
                        ActiveItemInRecutList(e.RecutAssayList);
                    }
                    break;
                case VALVARIAPimsRecutListEditType.DeactiveItem:
                    {
                        DeactiveItemInRecutList(e.RecutAssayList);
                    }
                    break;
                // These two types are handled only here, because the all-branch handler returns
                // before its switch for them.
                case VALVARIAPimsRecutListEditType.NotUpdateAllPimsCrudes:
                    {
                        NotUpdateAllPimsCrudesInRecutList();
                    }
                    break;
                case VALVARIAPimsRecutListEditType.UpdateAllPimsCrudes:
                    {
                        UpdateAllPimsCrudesInRecutList();
                    }
                    break;
                case VALVARIAPimsRecutListEditType.PublishNextStep:
                    {
                        // The update of all branches has cut this branch: its update follows.
                        SendMessage(VALVARIAPimsWrapperResource.TextCuttingFinished, string.Empty, OperationType.UpdateBranchStatus);
                        UpdateAssaysForAMAndReinitializePscData();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only sets the flag on RecutOnDemandConfig; no results are rebuilt in this handler.
        /// </summary>
        private void RebuildResultsWithoutCalcEventHandler(VALVARIAPimsRebuildResultsWithoutCalcEventArgs e)
        {
            this.RecutOnDemandConfig.IsRebuildWithoutCalcNeeded = true;
        }

        /// <summary>
        /// Subscribes every handler in this view model to its aggregator event, then the setup,
        /// fractionation-model and crude-cutting-results groups. UnregisterEvents must list the
        /// same handlers so each subscription is removed.
        /// </summary>
        private void RegisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAPropertyCustomizationEvent>()
                .Subscribe(OnHandleFormulaPropertyChangedEvent);
            aggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>()
                .Subscribe(HandleAllBranchRecutListEventHandler);
            aggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>()
                .Subscribe(HandleCurrentBranchRecutListEventHandler);
            aggregator.GetEvent<VALVARIAPimsRebuildResultsWithoutCalcEvent>()
                .Subscribe(RebuildResultsWithoutCalcEventHandler);
            aggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>()
                .Subscribe(PimsCrudeMapUpdatedEventHandler);
            aggregator.GetEvent<VALVARIAPimsPropertyMapUpdatedEvent>()
                .Subscribe(PropertyMapUpdatedEventHandler);
            aggregator.GetEvent<VALVARIAPimsValidateRecutEvent>()
                .Subscribe(ValidateRecutEventHandler);
            aggregator.GetEvent<VALVARIAPimsGetRecutSetupInfosEvent>()
                .Subscribe(GetRecutSetupInfosEventHandler);

            RegisterSetupEvents(aggregator);
            RegisterFractionationModelEvents(aggregator);
            RegisterCrudeCuttingResultsEvent(aggregator);
        }

        /// <summary>
        /// Mirrors RegisterEvents event for event, with the same handler methods, so the handlers
        /// stop receiving events from this aggregator.
        /// </summary>
        private void UnregisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAPropertyCustomizationEvent>()
                .Unsubscribe(OnHandleFormulaPropertyChangedEvent);
            aggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>()
                .Unsubscribe(HandleAllBranchRecutListEventHandler);
            aggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>()
                .Unsubscribe(HandleCurrentBranchRecutListEventHandler);
            aggregator.GetEvent<VALVARIAPimsRebuildResultsWithoutCalcEvent>()
                .Unsubscribe(RebuildResultsWithoutCalcEventHandler);
            aggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>()
                .Unsubscribe(PimsCrudeMapUpdatedEventHandler);
            aggregator.GetEvent<VALVARIAPimsPropertyMapUpdatedEvent>()
                .Unsubscribe(PropertyMapUpdatedEventHandler);
            aggregator.GetEvent<VALVARIAPimsValidateRecutEvent>()
                .Unsubscribe(ValidateRecutEventHandler);
            aggregator.GetEvent<VALVARIAPimsGetRecutSetupInfosEvent>()
                .Unsubscribe(GetRecutSetupInfosEventHandler);


            UnregisterSetupEvents(aggregator);
            UnregisterFractionationModelEvents(aggregator);
            UnregisterCrudeCuttingResultsEvent(aggregator);
        }

        public VALVARIAReCutViewModel.VALVARIAScreenStatus RecutScreenStatus
        {
            get; set;
        }

        /// <summary>
        /// Exposes the _inputChangedAssays field directly; the setter replaces the list reference
        /// and does not copy it.
        /// </summary>
        public List<IValvariaAssay> InputChangedAssays { get { return _inputChangedAssays; } set { _inputChangedAssays = value; } }

        /// <summary>
        /// NameChanged and AddPropertyToFormula share one path; RemovePropertyFromFormula takes
        /// another, and all other change types are ignored.
        /// </summary>
        public void OnHandleFormulaPropertyChangedEvent(VALVARIAPropertyCustomizationEventArgs args)
        {
            switch (args.ChangeType)
            {
                case VALVARIAPropertyCustomerizationType.NameChanged:
                case VALVARIAPropertyCustomerizationType.AddPropertyToFormula:
                    {
                        OnFormulaPropertyUpdated(args);
                        break;
                    }
                case VALVARIAPropertyCustomerizationType.RemovePropertyFromFormula:
                    {
                        OnFormulaPropertyRemoved(args);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Finds the changed property by its ID, then the PIMS table rows linked by name to an
        /// assay-manager property with that name.
        /// </summary>
        private void OnFormulaPropertyUpdated(VALVARIAPropertyCustomizationEventArgs args)
        {
            var props = UnityContainer.Resolve<IValvariaPropertyList>();
            // A property ID that is not in the resolved property list ends the method with no
            // effect.
            var modifiedProp = props.Properties.FirstOrDefault(x => x.uuid == args.PropertyID);
            if (modifiedProp == null)
            {
                return;
            }
            // Rows with no linked instance, or an instance with no property, count as non-matching
            // instead of being dereferenced.
            var items = PimsTable.PropInfoList.Where(x =>
                x.AssayManagerPropInstance != null ?
                (x.AssayManagerPropInstance.Property != null ?
                string.Equals(x.AssayManagerPropInstance.Property.Name,
                modifiedProp.Name) : false) : false).ToList();
            if (items == null
                || items.Count == 0)
            {
                return;
            }
            // The event is published once for each matching row whose PIMS property code is
            // checked, so two such rows publish it twice.
            items.ForEach(x =>
            {
                if (CutCrudeObject.HasPropertyCodeChecked(x.PIMSPropertyCode))
                {
                    this.PublishHandleAllBranchRecutListActiveListEvent();
                }
            });
        }

        /// <summary>
        /// Unlinks every PIMS table row whose assay-manager property name equals the removed
        /// property's name. Matching is by name, not by ID as in OnFormulaPropertyUpdated.
        /// </summary>
        private void OnFormulaPropertyRemoved(VALVARIAPropertyCustomizationEventArgs args)
        {
            if (CutCrudeObject == null)
            {
                return;
            }
            if (PimsTable == null)
            {
                return;
            }
            if (PimsTable.PropInfoList == null)
            {
                return;
            }
            if (PimsTable.PropInfoList.Count == 0)
            {
                return;
            }
            bool hasBeenUpdated = false;
            foreach (var pitmesProp in PimsTable.PropInfoList)
            {
                if (pitmesProp.AssayManagerPropInstance != null)
                {
                    if (pitmesProp.AssayManagerPropInstance.Property != null)
                    {
                        // Each matching row loses both its instance and its stored name, so it
                        // reads as unmapped afterwards.
                        if (args.PropertyName == pitmesProp.AssayManagerPropInstance.Property.Name)
                        {
                            pitmesProp.AssayManagerPropInstance = null;
                            pitmesProp.AssayManagerPropName = string.Empty;
                            hasBeenUpdated = true;
                        }
                    }
                }
            }
            // The property-map rebuild event is published only when at least one row was unlinked,
            // and then only once, however many rows changed.
            if (hasBeenUpdated)
            {
                EventAggregator
                   .GetEvent<VALVARIAPimsBuildPropertyMapEvent>()
                   .Publish(new VALVARIAPimsBuildPropertyMapEventArgs());
                var reCutSetup = GetChildByType("VALVARIAReCutSetupViewModel");
            }
        }

        /// <summary>
        /// Concatenates the EST prefix and the assay code. Example: code "X1" gives EST followed by
        /// "X1".
        /// </summary>
        public string GetEstName(string assayCode)
        {
            return EST + assayCode;
        }

        /// <summary>
        /// Rebuilds the recut setup child's data when that child exists, then publishes the two
        /// table-build events in this order. The events are published even when there is no setup
        /// child.
        /// </summary>
        public void BuildAssayRelatedTable()
        {
            var find_setup = GetChildByType("VALVARIAReCutSetupViewModel");
            if (find_setup != null)
            {
                find_setup.BuildData();
            }
            PublishBuildBuyTableEvent();
            PublishBuildCrdDistlTableEvent();
        }
    }
}
