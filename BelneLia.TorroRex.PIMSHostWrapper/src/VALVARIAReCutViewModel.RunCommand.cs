/*
 * Turns string-named commands from the recut screen into actions on this view model, on child view
 * models found through GetChildByType, or into answers for the caller. Input arrives in one of
 * three forms: as a raw boxed bool or list in args, in the Parameter of a
 * VALVARIACommandGeneralResult, or in the Parameters of a VALVARIACommandComplexResult. Answers go
 * back through that same object's Result. The two private helpers at the end replace the PIMS
 * table update service held in _service and tell the preview child to switch as well, so both
 * sides run the same mode. The delinked-crudes command chains these steps: it switches to the
 * delink service, runs the update, and then returns to the one-table service by calling RunCommand
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;


namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IItemFilter, IValvariaRecutSaveFormat, IValvariaRecutGeneratePreviewResults, IValvariaPlotData, IValvariaPlotsForRecut, IValvariaPlotForTargetAssays, IValvariaSaveRecutMappingData
    {
        /// <summary>
        /// Dispatches a named command from the screen to this view model or one of its children.
        /// Unknown names are ignored. Most query commands write their answer into
        /// VALVARIACommandGeneralResult.Result and leave it untouched when args or a needed child
        /// is missing, so callers must check Result for null. The "GetSelectedAssayName" and
        /// "GetUIPureComponents" cases return instead of break, which has the same effect here
        /// because nothing follows the switch.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                // A new template replaces any existing one before BuildData runs. Anything still
                // holding the previous ValvariaTemplate is not updated.
                case "BuildDataForDemo":
                    ValvariaTemplate = new VALVARIATemplate(UnityContainer, _eventAggregator);
                    BuildData();
                    break;
                // This does the same thing as "ValidateRecutEventHandler" further down, using a
                // fresh, empty event-args object. Either name can be sent.
                case "ValidateRecut":
                    ValidateRecutEventHandler(new VALVARIAPimsValidateRecutEventArgs());
                    break;
                case "SetNeedRebuildPreviewData":
                    // The "is bool" test lets only a boxed bool through. Null or any other type
                    // leaves NeedRebuildPreviewData as it is.
                    if (args is bool)
                    {
                        NeedRebuildPreviewData = (bool)args;
                    }
                    break;
                case "SaveSeparationTypeToEngine":
                    if (args is bool)
                    {
                        SaveSeparationTypeToEngine((bool)args);
                    }
                    break;
                case "UpdateAllPimsCrudesInRecutList":
                    UpdateAllPimsCrudesInRecutList();
                    break;
                case "CalculatePreviewResults":
                    CalculatePreviewResults();
                    break;
                case "GetSelectedAssayName":
                    // If the result object is missing, this returns without ever calling
                    // GetSelectedAssayName.
                    VALVARIACommandGeneralResult assayTagResult = args as VALVARIACommandGeneralResult;
                    if (assayTagResult == null)
                    {
                        return;
                    }
                    List<string> assayTags = GetSelectedAssayName();
                    assayTagResult.Result = assayTags;
                    break;
                case "ClearDataTable":
                    ClearDataTable();
                    break;
                case "ValidateRecutEventHandler":
                    ValidateRecutEventHandler(new VALVARIAPimsValidateRecutEventArgs());
                    break;
                // The caller gets the CutCrudeObject reference as it is now, not a snapshot of it.
                case "GetCutCrudeObjectOfCurrentBranch":
                    VALVARIACommandGeneralResult cutCrudeResult = args as VALVARIACommandGeneralResult;
                    if (cutCrudeResult == null)
                    {
                        break;
                    }
                    cutCrudeResult.Result = CutCrudeObject;
                    break;
                case "UpdateAssayStructure":
                    VALVARIACommandGeneralResult structureResult = args as VALVARIACommandGeneralResult;
                    if (structureResult == null)
                    {
                        break;
                    }
                    structureResult.Result = RecutService.PIMSStructure;
                    break;
                // The value of the ActionAddCrudeTags property is handed out, so the caller and
                // this view model then share that object.
                case "ActionAddCrudeTags":
                    VALVARIACommandGeneralResult proAddedCrudeTags = args as VALVARIACommandGeneralResult;
                    if (proAddedCrudeTags == null)
                    {
                        break;
                    }
                    proAddedCrudeTags.Result = ActionAddCrudeTags;
                    break;
                case "ActionDeactiveCrudeTags":
                    VALVARIACommandGeneralResult proDeactivedCrudeTags = args as VALVARIACommandGeneralResult;
                    if (proDeactivedCrudeTags == null)
                    {
                        break;
                    }
                    proDeactivedCrudeTags.Result = ActionDeactiveCrudeTags;
                    break;
                // The flag is read from Parameter, not from Result. A Parameter holding anything
                // other than a boxed bool leaves the config unchanged.
                case "SetRecutOnDemandConfig":
                    var commandRebuildPreview = args as VALVARIACommandGeneralResult;
                    if (commandRebuildPreview == null)
                    {
                        break;
                    }
                    bool? isRebuildWithoutCalcNeeded = commandRebuildPreview.Parameter as bool?;
                    if (!isRebuildWithoutCalcNeeded.HasValue)
                    {
                        break;
                    }
                    RecutOnDemandConfig.IsRebuildWithoutCalcNeeded = isRebuildWithoutCalcNeeded.Value;
                    break;
                // A null Parameter, a Parameter that is not a List<string>, and an empty list all
                // skip publishing. For example, a list with zero tags raises no event.
                case "PublishHandleCurrentBranchRecutListEvent":
                    var commandPublish = args as VALVARIACommandGeneralResult;
                    if (commandPublish == null || commandPublish.Parameter == null)
                    {
                        break;
                    }
                    List<string> crudeTags = commandPublish.Parameter as List<string>;
                    if (crudeTags == null || crudeTags.Count == 0)
                    {
                        break;
                    }
                    this.PublishHandleCurrentBranchRecutListEvent(crudeTags);
                    break;
                // "args as bool?" yields a value only for a boxed bool. For example, a boxed int 1
                // gives null, and the flag is left unchanged.
                case "SetExportFileNameAvailable":
                    bool? boolFileExportAvailable = args as bool?;
                    if (!boolFileExportAvailable.HasValue)
                    {
                        break;
                    }
                    ExportFileNameAvailable = (bool)boolFileExportAvailable;
                    break;
                // The same boxed bool is passed on unchanged to the setup child, which does the
                // work. Nothing happens here if that child is not attached.
                case "ChangeAllAction":
                    bool? changeAllAction = args as bool?;
                    if (!changeAllAction.HasValue)
                    {
                        break;
                    }
                    IValvariaViewModel recutSetupViewModel = GetChildByType("VALVARIAReCutSetupViewModel");
                    if (recutSetupViewModel == null)
                    {
                        break;
                    }
                    recutSetupViewModel.RunCommand("ChangeAllAction", args);
                    break;

                // When RecutList is null, Result is left untouched. The caller then sees the same
                // null it would get from a bad args object.
                case "GetRecutList":
                    VALVARIACommandGeneralResult recutlistResult = args as VALVARIACommandGeneralResult;
                    if(recutlistResult == null || RecutList == null)
                    {
                        break;
                    }
                    recutlistResult.Result = RecutList;
                    break;
                // The bool is passed on as the avoid-toasting flag of the publish call. A missing
                // or non-bool args publishes nothing.
                case "PublishUpdateAssaysForSceEvent":
                    bool? bAvoidToasting = args as bool?;
                    if(!bAvoidToasting.HasValue)
                    {
                        break;
                    }       
                    PublishUpdateAssaysForSceEvent(bAvoidToasting.Value);
                    break;
                case "GetCutUnit":
                    VALVARIACommandGeneralResult unitResult = args as VALVARIACommandGeneralResult;
                    if (unitResult == null)
                    {
                        break;
                    }
                    unitResult.Result = this.CutUnit;
                    break;
                // Parameter must be a ComponentPropertyValueAndUnit. The object is stored by
                // reference, so later changes made through "SetUnitOfCutUnit" also change the
                // caller's object.
                case "SetCutUnit":
                    VALVARIACommandGeneralResult setunitResult = args as VALVARIACommandGeneralResult;
                    if (setunitResult == null || setunitResult.Parameter == null || !(setunitResult.Parameter is BelneLia.TorroRex.Utility.ComponentPropertyValueAndUnit))
                    {
                        break;
                    }
                    this.CutUnit = setunitResult.Parameter as BelneLia.TorroRex.Utility.ComponentPropertyValueAndUnit;
                    break;
                // Only the Unit string of the current CutUnit is replaced; its value stays the
                // same.
                case "SetUnitOfCutUnit":
                    VALVARIACommandGeneralResult setunitunitResult = args as VALVARIACommandGeneralResult;
                    if (setunitunitResult == null || setunitunitResult.Parameter == null || !(setunitunitResult.Parameter is string))
                    {
                        break;
                    }
                    this.CutUnit.Unit = setunitunitResult.Parameter as string;
                    break;
                // The cut-info child owns this setting. The boxed bool goes to it unchanged once
                // its type has been checked.
                case "SetAllowCutInfoChangeAllTemps":
                    bool? canbechanged = args as bool?;
                    if(!canbechanged.HasValue)
                    {
                        break;
                    }
                    IValvariaViewModel viewmodel = GetChildByType("VALVARIAReCutCutInfoViewModel");
                    if (viewmodel == null)
                    {
                        break;
                    }
                    viewmodel.RunCommand("SetAllowCutInfoChangeAllTemps", args);
                    break;
                // The child writes into a fresh result object, not the caller's one. Its answer is
                // copied back only if it is a bool, so the caller's Result is either still null or
                // holds a bool.
                case "GetAllowCutInfoChangeAllTemps":
                    VALVARIACommandGeneralResult canbechangeresult = args as VALVARIACommandGeneralResult;
                    IValvariaViewModel viewmodelResult = GetChildByType("VALVARIAReCutCutInfoViewModel");
                    if(canbechangeresult == null || viewmodelResult == null)
                    {
                        break;
                    }
                    BelneLia.TorroRex.UI.Infrastructure.VALVARIACommandGeneralResult getresult = new BelneLia.TorroRex.UI.Infrastructure.VALVARIACommandGeneralResult();
                    viewmodelResult.RunCommand("GetAllowCutInfoChangeAllTemps", getresult);
                    if(getresult.Result == null)
                    {
                        break;
                    }
                    bool? boolres = getresult.Result as bool?;
                    if(boolres == null)
                    {
                        break;
                    }
                    canbechangeresult.Result = getresult.Result;
                    break;
                // The element name must be a string in Parameter. Any other type skips the header
                // refresh.
                case "RefreshCutHeader":
                    var headerResult = args as VALVARIACommandGeneralResult;
                    if (headerResult == null||headerResult.Parameter==null||!(headerResult.Parameter is string))
                    {
                        break;
                    }
                    string element = headerResult.Parameter as string;
                    RefreshCutHeader(element);
                    break;
                case "SetCompositeControl":
                    var compositeControl = args as VALVARIACommandGeneralResult;
                    if (compositeControl == null || compositeControl.Parameter == null || !(compositeControl.Parameter is IValvariaCompositeControl))
                    {
                        break;
                    }
                    // The control must actually be a VALVARIAComponentControl. Any other
                    // IValvariaCompositeControl makes the "as" casts below null and they throw.
                    // The map, groups, components, case and filter are all set before the control
                    // is handed back in Result.
                    BelneLia.TorroRex.UI.Infrastructure.IValvariaCompositeControl compControl = compositeControl.Parameter as BelneLia.TorroRex.UI.Infrastructure.IValvariaCompositeControl;
                    (compControl as VALVARIAComponentControl).ComponentMap = new BelneLia.TorroRex.Utility.VALVARIAComponentMap(this.UnityContainer);
                    (compControl as VALVARIAComponentControl).GroupList = this.GetComponentGroup();
                    (compControl as VALVARIAComponentControl).ComponentList = this.ComponentList;
                    (compControl as VALVARIAComponentControl).CurrentCase = this.ValvariaCase;
                    (compControl as VALVARIAComponentControl).ItemFilter = this;
                    compositeControl.Result = compControl;
                    break;
                // The children are told to refresh even when args is not a bool and no flag
                // changed.
                case "SetValvariaTemplateIsSharpSeparation":
                    bool? boolIsSharpSeparation = args as bool?;
                    if (boolIsSharpSeparation.HasValue)
                    {
                        // Assumes ValvariaTemplate has been created, for example by
                        // "BuildDataForDemo". Otherwise this throws.
                        this.ValvariaTemplate.IsSharpSeparation = (bool)boolIsSharpSeparation;
                    }
                    // refresh Sharp/Sloppy status of all sub viewmodels
                    foreach (IValvariaViewModel child in this.Children)
                    {
                        child.RunCommand("RefreshSharpSloppyStatus", null);
                    }
                    break;
                // The value is read straight from the current template.
                case "GetValvariaTemplateIsSharpSeparation":
                    VALVARIACommandGeneralResult boolIsSharpSeparationResult = args as VALVARIACommandGeneralResult;
                    if (boolIsSharpSeparationResult == null)
                    {
                        break;
                    }
                    boolIsSharpSeparationResult.Result = this.ValvariaTemplate.IsSharpSeparation;
                    break;
                // The children are refreshed here just as in the sharp-separation case, so each
                // child recomputes its state after either flag changes.
                case "SetValvariaTemplateIsSloppySeparation":
                    bool? boolIsSloppySeparation = args as bool?;
                    if (boolIsSloppySeparation.HasValue)
                    {
                        this.ValvariaTemplate.IsSloppySeparation = (bool)boolIsSloppySeparation;
                    }
                    // refresh Sharp/Sloppy status of all sub viewmodels
                    foreach (IValvariaViewModel child in this.Children)
                    {
                        child.RunCommand("RefreshSharpSloppyStatus", null);
                    }
                    break;
                case "GetValvariaTemplateIsSloppySeparation":
                    VALVARIACommandGeneralResult boolIsSloppySeparationResult = args as VALVARIACommandGeneralResult;
                    if (boolIsSloppySeparationResult == null)
                    {
                        break;
                    }
                    boolIsSloppySeparationResult.Result = this.ValvariaTemplate.IsSloppySeparation;
                    break;
                case "PublishRecutResultUpdateNeeded":
                    this.PublishRecutResultUpdateNeeded();
                    break;
                // This returns the result of IsSharpSeparation(), which is a method call. It can
                // differ from the stored template flag that "GetValvariaTemplateIsSharpSeparation"
                // returns.
                case "GetIsSharpSeparationMethodResult":
                    VALVARIACommandGeneralResult boolIsSharpSeparationResultCmd = args as VALVARIACommandGeneralResult;
                    if (boolIsSharpSeparationResultCmd == null)
                    {
                        break;
                    }
                    boolIsSharpSeparationResultCmd.Result = this.IsSharpSeparation();
                    break;
                case "ClearPropertyChangedTags":
                    this.ClearPropertyChangedTags();
                    break;
                case "GetHasBeenRecut":
                    VALVARIACommandGeneralResult hasResult = args as VALVARIACommandGeneralResult;
                    if (hasResult == null)
                    {
                        break;
                    }
                    hasResult.Result = this.HasBeenRecut;
                    break;
                // Only a boxed bool changes HasBeenRecut. Null args leaves it as it was.
                case "SetHasBeenRecut":
                    bool? isRecut = args as bool?;
                    if (!isRecut.HasValue)
                    {
                        break;
                    }
                    this.HasBeenRecut = isRecut.Value;
                    break;
                case "GetIsDuringUpdateAssay":
                    VALVARIACommandGeneralResult isDuringUpdateAssayResult = args as VALVARIACommandGeneralResult;
                    if (isDuringUpdateAssayResult == null)
                    {
                        break;
                    }
                    isDuringUpdateAssayResult.Result = this.IsDuringUpdateAssay;
                    break;
                // The answer is a computed check, not a stored flag, so it shows the preview
                // table's state at the moment of the call.
                case "IsPreviewTableNull":
                    VALVARIACommandGeneralResult isPreviewTableNullResult = args as VALVARIACommandGeneralResult;
                    if (isPreviewTableNullResult == null)
                    {
                        break;
                    }
                    isPreviewTableNullResult.Result = this.IsPreviewTableNull();
                    break;
                // Exactly four parameters are needed, in this order: assay tag, assay name and cut
                // point as strings, then the new value as a boxed double. For example, { "A", "B",
                // "C", 32 } carries an int in the last slot, so "as double?" yields null and
                // nothing is updated.
                case "UpdatePropertiesValue":
                    VALVARIACommandComplexResult plotDataResult = args as VALVARIACommandComplexResult;
                    if (plotDataResult == null || plotDataResult.Parameters == null || plotDataResult.Parameters.Count != 4)
                    {
                        break;
                    }
                    string assayTagCalced = plotDataResult.Parameters[0] as string, assayNameCalced = plotDataResult.Parameters[1] as string, cutPointCalced = plotDataResult.Parameters[2] as string;
                    double? newValueCalced = plotDataResult.Parameters[3] as double?;
                    if (assayTagCalced == null || assayNameCalced == null || cutPointCalced == null || !newValueCalced.HasValue)
                    {
                        break;
                    }
                    this.UpdatePropertiesValue(assayTagCalced, assayNameCalced, cutPointCalced, (double)newValueCalced);
                    break;
                // The args object is passed through to the preview child as it is, so its form is
                // whatever that child expects.
                case "SCDCalculationOneAssayInWorkThread":
                    IValvariaViewModel recutPreviewViewModel = GetChildByType("VALVARIAReCutPreviewViewModel");
                    if (recutPreviewViewModel == null)
                    {
                        break;
                    }
                    recutPreviewViewModel.RunCommand("SCDCalculationOneAssayInWorkThread", args);
                    break;
                // The fractionation child writes straight into the caller's result object. If that
                // child is missing, Result stays as the caller set it. A non-bool answer from the
                // child is left in place, because the break happens before any reassignment.
                case "IsResultCreatedInResultList":
                    VALVARIACommandGeneralResult isResultCreatedResult = args as VALVARIACommandGeneralResult;
                    if (isResultCreatedResult == null)
                    {
                        break;
                    }
                    IValvariaViewModel recutFractionationViewModel = GetChildByType("VALVARIAReCutFractionationViewModel");
                    if (recutFractionationViewModel != null)
                    {
                        recutFractionationViewModel.RunCommand("IsResultCreatedInResultList", isResultCreatedResult);
                    }
                    if (isResultCreatedResult.Result == null)
                    {
                        break;
                    }
                    boolIsSharpSeparation = isResultCreatedResult.Result as bool?;
                    if (!boolIsSharpSeparation.HasValue)
                    {
                        break;
                    }
                    isResultCreatedResult.Result = (bool)boolIsSharpSeparation;
                    break;
                // The branch name is read into Result before the update runs, so the caller gets
                // the branch that was current when the command arrived.
                case "UpdateAllPIMSTables":
                    VALVARIACommandGeneralResult updateAllPIMSTablesResult = args as VALVARIACommandGeneralResult;
                    if (updateAllPIMSTablesResult == null)
                    {
                        break;
                    }
                    updateAllPIMSTablesResult.Result = ValvariaOptions.CurrentPimsBranch;
                    this.UpdateAllPIMSTables();
                    break;
                case "UpdateAssaysForAMAndReinitializePscData":
                    this.UpdateAssaysForAMAndReinitializePscData();
                    break;
                case "WaitForPimsDataRefreshed":
                    this.WaitForPimsDataRefreshed();
                    break;
                // This calls BuildData directly on the setup child rather than sending it a
                // command. Nothing happens if no setup child is attached.
                case "BuildDataForSetup":
                    IValvariaViewModel viewModelSetup = GetChildByType("VALVARIAReCutSetupViewModel");
                    if (viewModelSetup == null)
                    {
                        break;
                    }
                    viewModelSetup.BuildData();
                    break;
                case "GetIsUpdateAssaysEnabled":
                    // resultCommand is not null-checked, so this command must always be sent with
                    // a VALVARIACommandGeneralResult. The enabled state is revalidated first so
                    // the answer reflects current data, and it is also limited by whether the
                    // branch is enabled.
                    var resultCommand = args as VALVARIACommandGeneralResult;
                    this.ValidateIsUpdateAssaysEnabled();
                    resultCommand.Result = IsUpdateAssaysEnabled && this.CheckBranchIsEnabled();
                    break;
                // This replaces _service with a new all-tables service and switches the preview
                // child to match. See SetUpdateServiceToAllPIMSTableService.
                case "ChangeToUpdateAllPIMSTableService":
                    SetUpdateServiceToAllPIMSTableService(); 
                    break;
                case "ChangeToUpdateOnePIMSTableService":
                    SetUpdateServiceToOnePIMSTableService();
                    break;
                // Only the stop flag is set here. Nothing in this method clears it again.
                case "ChangeFlagForStopProgress":
                    this._flagForStopUpdateAllPIMSTables = true;
                    break;
                // The rebuild-without-calc flag is cleared even when no preview child exists, so a
                // pending rebuild request is dropped in that case too.
                case "BuildPreviewWithoutCalculating":
                    IValvariaViewModel previewChild = GetChildByType("VALVARIAReCutPreviewViewModel");
                    if (previewChild != null)
                    {
                        previewChild.RunCommand("BuildPreviewWithoutCalculating", null);
                    }
                    RecutOnDemandConfig.IsRebuildWithoutCalcNeeded = false;
                    break;
                // Null args is skipped. Non-null args that is not a List<string> reaches
                // ClearEngineDataForDelinkCrudes as null.
                case "ClearDataForDelink":
                    if (args == null)
                    {
                        break;
                    }
                    this.ClearEngineDataForDelinkCrudes(args as List<String>);
                    break;
                case "UpdatePIMSTablesForDelinkedCrudes":
                    VALVARIACommandGeneralResult updateByDelinkResult = args as VALVARIACommandGeneralResult;
                    // updateByDelinkResult is dereferenced with no null check, so args must be a
                    // VALVARIACommandGeneralResult.
                    if (updateByDelinkResult.Parameter == null)
                    {
                        break;
                    }
                    // A Parameter that is not a List<string>, or an empty list, adds no tags, but
                    // the delink update below still runs.
                    List<string> changedTags = updateByDelinkResult.Parameter as List<string>;
                    if (changedTags != null && changedTags.Count != 0)
                    {
                        foreach (string tag in changedTags)
                        {
                            _crudeTagList.Add(tag);
                        }
                    }
                    // The order matters: the delink service must be in place before the update
                    // runs. Afterwards the one-table service is restored by sending this view
                    // model its own command, which also switches the preview child.
                    this.ChangeToDelinkCrudesService();
                    this.UpdateAllPIMSTablesForDelinkedCrudes();
                    this.RunCommand("ChangeToUpdateOnePIMSTableService", null);
                    // Unlike "UpdateAllPIMSTables", the branch name is read only after the update
                    // has finished.
                    updateByDelinkResult.Result = ValvariaOptions.CurrentPimsBranch;
                    break;
                case "SaveSettingForDelinkedCrudes":
                    // Args goes to the save as a list, or as null if it is anything else, with no
                    // prior check.
                    this.SaveSettingForDelinkedCrudes(args as List<String>);
                    break;
                case "SetLinkedCrudesBack":
                    this.SetLinkedCrudesBackForEngine();
                    break;
                case "PublishBuildPropertyMapEvent":
                    this.PublishBuildPropertyMapEvent();
                    break;
                case "SetCurrentBranchName":
                    // The parent's Name is written into the shared ValvariaOptions, so anything
                    // that reads CurrentPimsBranch afterwards sees this view model's parent.
                    ValvariaOptions.CurrentPimsBranch = this.Parent.Name;
                    break;
                case "SwitchScreenToCrudeCuttingResultsTab":
                    // The flag is set and then reset at once, so it always ends false. Only
                    // something watching the change to true can react, and the next command can
                    // set it true again.
                    FocusPreviewTabItem = true;
                    FocusPreviewTabItem = false;
                    break;
                case "GetUIPureComponents":
                    // As with "GetSelectedAssayName", a missing result object ends the method
                    // through return. Since nothing follows the switch, this behaves the same as
                    // break.
                    VALVARIACommandGeneralResult getUIPureComponentsResult = args as VALVARIACommandGeneralResult;
                    if (getUIPureComponentsResult == null)
                    {
                        return;
                    }
                    getUIPureComponentsResult.Result = UIPureComponent;
                    break;
                // The command name matches the method name, and the call takes no arguments.
                case "SetupDefaultPropertyCutTableInfoDicForMicroCutTable":
                    this.SetupDefaultPropertyCutTableInfoDicForMicroCutTable();
                    break;
            }
        }

        /// <summary>
        /// This builds a fresh all-tables update service that replaces any previous _service. It is
        /// wired to this view model, the event aggregator and _container before the preview child
        /// is told to change modes, so both use the same mode.
        /// </summary>
        private void SetUpdateServiceToAllPIMSTableService()
        {
            _service = new VALVARIARecutUpdateAllPIMSTablesService();
            _service.ViewModel = this;
            _service.EventAggregator = _eventAggregator;
            _service.UnityContainer = _container;
            IValvariaViewModel previewChild = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (previewChild != null)
            {
                previewChild.RunCommand("ChangeToUpdateAllPIMSTableService", null);
            }
        }

        /// <summary>
        /// This mirrors SetUpdateServiceToAllPIMSTableService but creates the one-table service. It
        /// is the mode restored after a delinked-crudes update, and a new instance is built on
        /// every call.
        /// </summary>
        private void SetUpdateServiceToOnePIMSTableService()
        {
            _service = new VALVARIARecutUpdateOnePIMSTableService();
            _service.ViewModel = this;
            _service.EventAggregator = _eventAggregator;
            _service.UnityContainer = _container;
            IValvariaViewModel previewChild = GetChildByType("VALVARIAReCutPreviewViewModel");
            if (previewChild != null)
            {
                previewChild.RunCommand("ChangeToUpdateOnePIMSTableService", null);
            }
        }
    }
}
