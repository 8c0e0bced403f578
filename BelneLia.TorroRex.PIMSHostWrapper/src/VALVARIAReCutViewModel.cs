using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using FlexCel.Core;
using Infragistics.Documents.Excel;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler;
using System.ServiceModel;
using PSCCase;
using PSCAssayContract;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// ViewModel class of ReCut screen
    /// </summary>
    public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IItemFilter, IValvariaRecutSaveFormat, IValvariaRecutGeneratePreviewResults, IValvariaPlotData, IValvariaPlotsForRecut, IValvariaPlotForTargetAssays, IValvariaSaveRecutMappingData
    {
        #region constant definition
        /// <summary>
        /// 1e30 marks an empty value. Treat it as "no data", not as a number.
        /// </summary>
        public const double EmptyValue = 1e30;
        public const string EST = "EST";
        public const string BuiltInLibrary = "BuiltInLibrary";
        public const string UserLibrary = "UserLibrary";
        #endregion

        #region private attribute definition

        /// <summary>
        /// if the data has been recut successfully
        /// </summary>
        private bool HasBeenRecut = false;

        /// <summary>
        /// Indicate if export file name is available
        /// </summary>
        private bool _exportFileNameAvailable;

        /// <summary>
        /// Indiacte the default cut unit
        /// </summary>
        private ComponentPropertyValueAndUnit _cutUnit;

        /// <summary>
        /// a list to record processed crude
        /// </summary>
        private List<VALVARIAPimsCutCrudesSetupInfo> _recutList;

        /// <summary>
        /// flag to indicate enable  
        /// </summary>
        private bool _isUpdateAssaysEnabled;

        /// <summary>
        /// flag to indicate enable  
        /// </summary>
        private bool _isGenerateCuttingResultsEnabled;

        /// <summary>
        /// Event aggregator
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// The VALVARIACase object
        /// </summary>
        private IValvariaCase _valvariaCase;

        /// <summary>
        /// the VALVARIA unit table object
        /// </summary>
        private IValvariaUnitTable _valvariaUnitTable;

        /// <summary>
        /// the optional component list
        /// </summary>
        private IValvariaComponentList _pureComponentList;

        /// <summary>
        /// The cut crude object
        /// </summary>
        private IValvariaCutCrudes _cutCrudeObject;

        /// <summary>
        /// Record if cut map has been changed in mapping dialog.
        /// It is a special case that user drags cut to other cut in mapping dialog
        /// That will lead to assay name was been changed when the assays will be added.
        /// So add a flag to record if it is true and back up CutCrudeObject
        /// </summary>
        private bool _CutMapChangedInMappingDialog;

        /// <summary>
        /// The IValvariaPropertyList
        /// </summary>
        private IValvariaPropertyList _valvariaPropertyList;

        /// <summary>
        /// The buy structure
        /// </summary>
        private VALVARIABuyXmlStructure<VALVARIABuySupply> _buyStructure;

        /// <summary>
        /// The value used for empty data
        /// </summary>
        private const double d1E30 = 1e30;

        /// <summary>
        /// The distillation structure
        /// </summary>
        private VALVARIACrdDistlXmlStructure _crdDistlStructure;

        /// <summary>
        /// The pims structure
        /// </summary>
        private AFAMPIMSXmlStructure _pimsStructure;

        /// <summary>
        /// The recut serivce
        /// </summary>
        private RecutService _recutService;

        /// <summary>
        /// The UI assay object list
        /// </summary>
        private List<AFAMUIAssay> _UIAssays;

        /// <summary>
        /// The UI pure component object list
        /// </summary>
        private List<AFAMUIPureComponent> _UIPureComponent;

        /// <summary>
        /// The UI cut object list
        /// </summary>
        private List<AFAMUICut> _UICuts;

        /// <summary>
        /// The UI prioperty list
        /// </summary>
        private List<AFAMUIProperty> _UIProperties;

        /// <summary>
        /// The template
        /// </summary>
        private VALVARIATemplate _valvariaTemplate;

        /// <summary>
        /// Indicate if it is in automation mode or not
        /// </summary>
        private bool _isAutomation;

        /// <summary>
        /// Indicate if toggle button should be visible
        /// </summary>
        private bool _isToggleVisible;

        /// <summary>
        /// The startup type
        /// </summary>
        private VALVARIAReCutStartupType _startupType;

        /// <summary>
        /// The service to update pims table
        /// </summary>
        private IValvariaRecutUpdatePIMSTableService _service;

        /// <summary>
        /// The default format has been changed
        /// </summary>
        private bool _isDefaultFormatChanged;

        #region commands
        /// <summary>
        /// The GeneratePreview command
        /// </summary>
        private VALVARIASplitButtonCommand _generatePreviewButtonCommand;
        /// <summary>
        /// When it is true, it will set BusyIndicator Content focus to preview tab item
        /// </summary>
        private bool _focusPreviewTabItem;


        /// <summary>
        /// The recut only modified crudes which is used in menubutton
        /// </summary>
        private ICommand _recutModifiedCrudesOnlyCommand;

        /// <summary>
        /// The recut all crudes which is used in menubutton;
        /// </summary>
        private ICommand _recutAllCrudesCommand;
        #endregion

        /// <summary>
        /// flag to stop updating all PIMS tables
        /// </summary>
        private bool _flagForStopUpdateAllPIMSTables = false;

        /// <summary>
        /// Assays objects from PIMS, we need to made sure it is part of BuiltIn or UserLibrary and its name is same with 
        /// Assay ID
        /// </summary>
        private Assays _pimsAssays;

        /// <summary>
        /// Current case mode
        /// </summary>
        private Mode _currentMode;

        /// <summary>
        /// Removed property for cut used for sce template
        /// </summary>
        private Dictionary<string, List<string>> _removedCutProps;

        /// <summary>
        /// Added property for cut used for sce tempplate
        /// </summary>
        private Dictionary<string, List<string>> _addedCutProps;
        #endregion

        #region public methods
        /// <summary>
        /// Returns the to pims.
        /// </summary>
        public void ReturnToPims()
        {
            string message = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.MessageReturnToPims;
            string caption = BelneLia.TorroRex.Localization.VALVARIAShellResource.Shell_ProductName;
            if (MessageBox.Show(message, caption, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // The mapping is saved before VALVARIA exits. If the user chooses Cancel, nothing is
                // saved and the screen stays open.
                SaveRecutMapping(ValvariaOptions.PimsValvariaMappingDataXml);
                ExitVALVARIA();
            }
        }
        #endregion
        #region public property definition
        /// <summary>
        /// Set value to indicate export file name is available
        /// </summary>
        public bool ExportFileNameAvailable
        {
            get
            {
                return _exportFileNameAvailable;
            }
            set
            {
                // Validation runs only when the value actually changes, so setting the same value
                // again does not trigger a new validation.
                if (_exportFileNameAvailable != value)
                {
                    _exportFileNameAvailable = value;
                    ValidateRecutEventHandler(new VALVARIAPimsValidateRecutEventArgs());
                }
            }
        }

        /// <summary>
        /// Gets the name of the assay branch.
        /// </summary>
        /// <value>The name of the assay branch.</value>
        private string AssayBranchName
        {
            get
            {
                string branchName = string.Empty;
                if (Parent != null)
                    branchName = Parent.Name;
                return branchName;
            }
        }
        /// <summary>
        /// Gets the process update crude tags.
        /// </summary>
        /// <value>The process update crude tags.</value>
        public IList<string> ProcessUpdateCrudeTags
        {
            get
            {
                List<string> tags = new List<string>();
                VALVARIACommandGeneralResult info = new VALVARIACommandGeneralResult();
                IValvariaViewModel childVm = GetChildByType(typeof(VALVARIAReCutSetupViewModel).Name);
                // Without a setup child, info.Result stays unset and an empty list is returned.
                if (childVm != null)
                    childVm.RunCommand("GetUpdateCrudeTags", info);
                // If the child returns a non-List result, 'as' yields null and the property
                // returns null instead of an empty list.
                if (info.Result != null)
                    tags = info.Result as List<string>;
                return tags;
            }
        }
        #endregion

        #region private methods

        private List<string> GetSelectedAssayName()
        {
            List<string> selectName = new List<string>();
            foreach (IValvariaAssay p in SelectedPlotAssays)
            {
                selectName.Add(p.Name);
            }

            return selectName;
        }

        private void UpdateAssayNameInBuyAndDistlTable(string pimsCode, string assayName)
        {
            // Seek items from buy and crddist tables to replace assay name
            // ddename had an "EST" prefix, it is a special rule. Set if to new assay name
            IValvariaCutCrudesBuyTable buyItem = (from IValvariaCutCrudesBuyTable b in CutCrudeObject.BuyTable where b.PIMSAssayCode == pimsCode select b).FirstOrDefault();
            if (buyItem != null)
                buyItem.BuyTableText = assayName;

            // Distillation rows are named with the "EST" prefix followed by the PIMS code, for
            // example a code "ABC" matches CrdDistName "ESTABC".
            IValvariaCutCrudesCrdDistTable crdItem = (from IValvariaCutCrudesCrdDistTable b in CutCrudeObject.CrdDistTable where b.CrdDistName == (EST + pimsCode) select b).FirstOrDefault();
            if (crdItem != null)
                crdItem.CrdDistText = assayName;
        }

        #region handle PIMS event to add asssay
        /// <summary>
        /// Pimses the crude map updated event handler.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsCrudeMapUpdatedEventArgs"/> instance containing the event data.</param>
        private void PimsCrudeMapUpdatedEventHandler(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            if (e == null || e.Items == null)
                return;

            if (CutCrudeObject == null || CutCrudeObject.SetupList == null)
                return;

            //pims has assay in, so needn't update pims table
            switch (e.UpdateType)
            {
                case VALVARIAPimsCrudeMapUpdateType.AssayNameAndAssayStatusChange:
                    OnAssayNameAndAssayStatusChanged(e);
                    break;
                case VALVARIAPimsCrudeMapUpdateType.AssayStatusChangedOnly:
                    OnAssayStatusChangedOnly(e);
                    break;
                case VALVARIAPimsCrudeMapUpdateType.ResetMap:
                    break;
                case VALVARIAPimsCrudeMapUpdateType.PimsAssaysExisting:
                    break;
                case VALVARIAPimsCrudeMapUpdateType.AddNewMap:
                    break;
            }

            // The rebuild runs after the switch, so the view reflects the names and statuses that
            // were just written onto the setup rows.
            BuildData();
        }

        /// <summary>
        /// Ons the name of the assay name and assay status changed.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsCrudeMapUpdatedEventArgs"/> instance containing the event data.</param>
        private void OnAssayNameAndAssayStatusChanged(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            // The name is written before the status is worked out. This order is not required,
            // because the status lookup uses item.AssayName from the event and not the setup row.
            UpdateAssayNameOnCrudeMapUpdated(e);

            UpdateAssayStatusOnCrudeMapUpdated(e);
        }

        /// <summary>
        /// Updates the name of the assay name on crude map updated.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsCrudeMapUpdatedEventArgs"/> instance containing the event data.</param>
        private void UpdateAssayNameOnCrudeMapUpdated(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            e.Items.ToList().ForEach(
                item =>
                {
                    // Rows are matched by PIMSCrudeCode. Items whose code has no setup row are
                    // skipped without a message.
                    IValvariaCutCrudesSetUp itemSetup = CutCrudeObject.SetupList.FirstOrDefault<IValvariaCutCrudesSetUp>(x => x.PIMSCrudeCode == item.CrudeCode);
                    if (itemSetup == null)
                        return;
                    itemSetup.PIMSCrudeName = item.AssayName;
                });
        }

        /// <summary>
        /// Ons the assay status changed only.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsCrudeMapUpdatedEventArgs"/> instance containing the event data.</param>
        private void OnAssayStatusChangedOnly(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            UpdateAssayStatusOnCrudeMapUpdated(e);
        }
        /// <summary>
        /// Updates the assay status on crude map updated.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsCrudeMapUpdatedEventArgs"/> instance containing the event data.</param>
        private void UpdateAssayStatusOnCrudeMapUpdated(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            e.Items.ToList().ForEach(
                item =>
                {
                    IValvariaCutCrudesSetUp itemSetup = CutCrudeObject.SetupList.FirstOrDefault<IValvariaCutCrudesSetUp>(x => x.PIMSCrudeCode == item.CrudeCode);
                    if (itemSetup == null)
                        return;

                    // if added crude on pims setup, so should update the assay status
                    if (ValvariaCase == null)
                        return;
                    // The status is worked out from the assay found by name. The default UI status
                    // is then mapped to the engine value, and that engine value is what the setup
                    // row stores.
                    string defaultStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(ValvariaCase.FindAssay(item.AssayName));
                    itemSetup.AssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetEngineAssayStatusFromUI(defaultStatus);
                });
        }

        /// <summary>
        /// Handler the event to get recut setup infos
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsGetRecutSetupInfosEventArgs"/> instance containing the event data.</param>
        private void GetRecutSetupInfosEventHandler(VALVARIAPimsGetRecutSetupInfosEventArgs e)
        {
            if (CutCrudeObject == null || CutCrudeObject.SetupList == null)
                return;
            // Hands out a copy of the list, so callers can reorder it without changing the setup
            // list itself. The rows are still the same objects.
            e.SetupInfos = CutCrudeObject.SetupList.ToList();
        }

        /// <summary>
        /// register setup events
        /// </summary>
        /// <param name="aggregator"></param>
        private void RegisterSetupEvents(IEventAggregator aggregator)
        {
            // These must stay paired with UnregisterSetupEvents. Every handler subscribed here
            // needs the same delegate unsubscribed there, or the view model keeps receiving events
            // after teardown.
            aggregator.GetEvent<VALVARIAPimsAddAssayToBranchEvent>().Subscribe(AddAssayToBranch);
            aggregator.GetEvent<VALVARIAPimsSceFinishedEvent>().Subscribe(PimsSceFinishedEventHandler);
            aggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>().Subscribe(CrudeMapUpdatedEventHandler);
            aggregator.GetEvent<VALVARIABuildSetupEvent>().Subscribe(BuildSetupEventHandler);
        }

        /// <summary>
        /// unregister setup events
        /// </summary>
        /// <param name="aggregator"></param>
        private void UnregisterSetupEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAPimsAddAssayToBranchEvent>().Unsubscribe(AddAssayToBranch);
            aggregator.GetEvent<VALVARIAPimsSceFinishedEvent>().Unsubscribe(PimsSceFinishedEventHandler);
            aggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>().Unsubscribe(CrudeMapUpdatedEventHandler);
            aggregator.GetEvent<VALVARIABuildSetupEvent>().Unsubscribe(BuildSetupEventHandler);
        }
        /// <summary>
        /// handler for add assay event,published by pimshostui
        /// </summary>
        /// <param name="e"></param>
        private void AddAssayToBranch(VALVARIAPimsAddAssayToBranchEventArgs e)
        {
            AddAssayMapToSetup(e.AssayName);
        }

        /// <summary>
        /// Add assay map to setup
        /// </summary>
        /// <param name="assayName"></param>
        private void AddAssayMapToSetup(string assayName)
        {
            if (ValvariaCase == null)
                return;
            IValvariaAssay assay = ValvariaCase.FindAssay(assayName);
            if (assay == null)
                return;

            // Setup rows are keyed by PIMS code, so an assay without one cannot be added. The user
            // is warned and nothing changes.
            if (string.IsNullOrEmpty(assay.Description.PIMSTag))
            {
                MessageBox.Show(string.Format(MessageNoAssayPimsCode, assay.Name), BelneLia.TorroRex.Localization.VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            //Check if the assay exist
            IValvariaCutCrudesSetUp newItem = CutCrudeObject.SetupList.FirstOrDefault<IValvariaCutCrudesSetUp>
                                           (x => x.PIMSCrudeCode == assay.Description.PIMSTag);

            if (newItem != null)
            {
                MessageBox.Show(string.Format(MessageCrudeCodeExistingOnSetup, assay.Description.PIMSTag, assayName),
                                BelneLia.TorroRex.Localization.VALVARIAShellResource.Shell_ProductName,
                                MessageBoxButton.OK);
                return;
            }
            //An new recut setup object should be add to the setups
            IValvariaCutCrudesSetUp setup = CutCrudeObject.CreateSetup(assay.Description.PIMSTag);
            //And assign assay name...
            setup.PIMSCrudeName = assay.Name;
            setup.IsUsedInPIMSTable = false;
            // Set the Action column value to Add
            string action = "Add";
            setup.Action = VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(action);
            //the assay status
            string defaultAssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(assay);
            setup.AssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetEngineAssayStatusFromUI(defaultAssayStatus);

            //point the recut setup view model to re-build data
            IValvariaViewModel childVm = GetChildByType(typeof(VALVARIAReCutSetupViewModel).Name);
            if (childVm != null)
                childVm.BuildData();

            //publish "pims cruderecut setup update" event to crude crude mapping view model to build data 
            PublishRecutSetupAssayMapUpdatedEvent(assay);

            //publish "assay add/removed" event to all branche views and model to add/removed a assay
            PublishSetupAddRemoveAssayEvent(assay);
        }

        /// <summary>
        /// Publishes the recut setup assay map updated event.
        /// </summary>
        /// <param name="assay">The assay.</param>
        private void PublishRecutSetupAssayMapUpdatedEvent(IValvariaAssay assay)
        {
            VALVARIAPimsRecutSetupAssayMapUpdatedEventArgs e = new VALVARIAPimsRecutSetupAssayMapUpdatedEventArgs();
            // ItemList maps PIMS code to assay name for the single assay just added.
            e.ItemList.Add(assay.Description.PIMSTag, assay.Name);
            e.UpdatedType = VALVARIAPimsRecutSetupAssayMapUpdatedType.AddAssay;
            EventAggregator.GetEvent<VALVARIAPimsRecutSetupAssayMapUpdatedEvent>().Publish(e);
        }

        /// <summary>
        /// Publishes the setup add remove assay event.
        /// </summary>
        /// <param name="assay">The assay.</param>
        private void PublishSetupAddRemoveAssayEvent(IValvariaAssay assay)
        {
            VALVARIASetupAddRemoveAssayEventArgs e = new VALVARIASetupAddRemoveAssayEventArgs(VALVARIASetupAddRemoveAssayType.Add);
            e.AddAssayBranchName(AssayBranchName);
            e.AddAssayCode(assay.Description.PIMSTag);
            // This publish checks EventAggregator for null, but
            // PublishRecutSetupAssayMapUpdatedEvent, which runs just before it, does not.
            if (EventAggregator != null)
                EventAggregator.GetEvent<VALVARIASetupAddRemoveAssayEvent>().Publish(e);
        }

        /// <summary>
        /// Gets the message no assay pims code.
        /// </summary>
        /// <value>The message no assay pims code.</value>
        private string MessageNoAssayPimsCode
        {
            get
            {
                // This message is a fixed string and, unlike the duplicate-code message, does not
                // come from the localized resources. {0} is the assay name.
                return "{0} doesn't have PIMS code. Please input PIMS code for it in Model Assays environment first.";
            }
        }

        /// <summary>
        /// Gets the message crude code existing on setup.
        /// </summary>
        /// <value>The message crude code existing on setup.</value>
        private string MessageCrudeCodeExistingOnSetup
        {
            get
            {
                return BelneLia.TorroRex.Localization.VALVARIAPimsWrapperResource.MessageCrudeCodeExistingOnSetup;
            }
        }
        /// <summary>
        /// Pimses the sce finished event handler.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsSceFinishedEventArgs"/> instance containing the event data.</param>
        private void PimsSceFinishedEventHandler(VALVARIAPimsSceFinishedEventArgs e)
        {
            if (e == null)
                return;
            // SCE finished events go to every branch. Only the branch whose name matches handles
            // the event. With no Parent, the branch name is empty and only an event with an empty
            // branch name matches.
            if (e.AssayBranchName != AssayBranchName)
                return;

            HandlerSceFinishedEvent(e);
        }

        /// <summary>
        /// Handlers the sce finished event.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsSceFinishedEventArgs"/> instance containing the event data.</param>
        private void HandlerSceFinishedEvent(VALVARIAPimsSceFinishedEventArgs e)
        {
            List<VALVARIAPimsSetupAddAssayItem> items = new List<VALVARIAPimsSetupAddAssayItem>();
            VALVARIAPimsSetupAddAssayItem item = new VALVARIAPimsSetupAddAssayItem();
            item.AssayName = e.AssayName;
            // The assay is added to this branch only, with the quality, price and CD values that
            // SCE produced.
            item.IsAdded = true;
            item.IsAddedToAllBranches = false;
            // CDs is copied into a new list, so later changes to the event's collection do not
            // reach the item.
            item.Sce = new VALVARIAAddAssayItemSce { Quality = e.Quality, Price = e.Price, Cds = e.CDs.ToList() };
            items.Add(item);

            VALVARIACommandGeneralResult parameter = new VALVARIACommandGeneralResult();
            parameter.Parameter = items;
            IValvariaViewModel childVm = GetChildByType(typeof(VALVARIAReCutSetupViewModel).Name);
            if (childVm != null)
                childVm.RunCommand("PublishAddAssayEvent", parameter);
        }
        /// <summary>
        /// Crude row selection changed event from viewmodel of ReCutSetup,publish an event with new argument to update preview.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsCrudeMapUpdatedEventArgs"/> instance containing the event data.</param>
        private void CrudeMapUpdatedEventHandler(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            if (CutCrudeObject == null || CutCrudeObject.SetupList == null)
                return;
            if (e == null || e.Items == null)
                return;

            switch (e.UpdateType)
            {
                // if pims has no assays exist, so update action according to assay property
                case VALVARIAPimsCrudeMapUpdateType.ResetMap:
                case VALVARIAPimsCrudeMapUpdateType.AssayNameAndAssayStatusChange:
                    if (e.Items != null && e.Items.Count() > 0)
                    {
                        foreach (VALVARIAPimsCrudeMapUpdateItem item in e.Items)
                        {
                            IValvariaCutCrudesSetUp itemSetup = CutCrudeObject.SetupList.FirstOrDefault<IValvariaCutCrudesSetUp>(x => x.PIMSCrudeCode == item.CrudeCode);
                            if (itemSetup == null)
                                continue;

                            // if added crude on pims setup, so should update the action
                            IValvariaAssay assay = ValvariaCase.FindAssay(item.AssayName);
                            // Only rows whose Action is still unset (negative) get an action
                            // worked out from the assay. An action already given, for example
                            // "Add" from AddAssayMapToSetup, is kept as it is.
                            if (itemSetup.Action < 0)
                            {
                                string action = VALVARIAPimsRecutSetupSupport.Action.GetAction(assay, itemSetup.IsUsedInPIMSTable);
                                itemSetup.SetAction(action);
                            }
                        }
                    }

                    IValvariaViewModel childVm = GetChildByType(typeof(VALVARIAReCutSetupViewModel).Name);
                    if (childVm != null)
                        childVm.BuildData();
                    break;
                case VALVARIAPimsCrudeMapUpdateType.AssayStatusChangedOnly:
                case VALVARIAPimsCrudeMapUpdateType.PimsAssaysExisting:
                case VALVARIAPimsCrudeMapUpdateType.AddNewMap:
                    break;
                case VALVARIAPimsCrudeMapUpdateType.AssayPIMSTagChanged:// update the pims tag
                    OnAssayPIMSTagChanged(e);
                    break;
            }
        }

        /// <summary>
        /// Ons the name of the assay anme and assay status or pims tag changed.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsCrudeMapUpdatedEventArgs"/> instance containing the event data.</param>
        private void OnAssayPIMSTagChanged(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            if (CutCrudeObject == null || CutCrudeObject.SetupList == null)
                return;

            e.Items.ToList().ForEach(
                item =>
                {
                    // Looks the setup row up by assay name, not by crude code, because the crude
                    // code is the value being replaced. If two rows share the same PIMSCrudeName,
                    // only the first one gets the new code.
                    IValvariaCutCrudesSetUp itemSetup = CutCrudeObject.SetupList.FirstOrDefault<IValvariaCutCrudesSetUp>(x => x.PIMSCrudeName == item.AssayName);
                    if (itemSetup == null)
                        return;

                    // if added crude on pims setup, so should update the pims tag
                    string oldCrudeTag = itemSetup.PIMSCrudeCode;
                    itemSetup.PIMSCrudeCode = item.CrudeCode;

                    IValvariaViewModel childVm = GetChildByType(typeof(VALVARIAReCutPreviewViewModel).Name);
                    if (childVm != null)
                    {
                        VALVARIACommandGeneralResult parameter = new VALVARIACommandGeneralResult();
                        // The order is fixed: element 0 is the old tag and element 1 is the new
                        // tag. Swapping them would make the preview look for the new code and
                        // match nothing.
                        parameter.Parameter = new List<string> { oldCrudeTag, itemSetup.PIMSCrudeCode };
                        childVm.RunCommand("UpdatePIMSTag_Preview", parameter);
                    }
                });
        }

        /// <summary>
        /// Builds the setup event handler.
        /// </summary>
        /// <param name="e">The <see cref="VALVARIABuildSetupEventArgs"/> instance containing the event data.</param>
        private void BuildSetupEventHandler(VALVARIABuildSetupEventArgs e)
        {
            // Only branches named in the event rebuild their setup. AssayBranchName is empty when
            // there is no Parent.
            if (!e.AssayBranchNames.Contains(AssayBranchName))
                return;

            IValvariaViewModel childVm = GetChildByType(typeof(VALVARIAReCutSetupViewModel).Name);
            if (childVm != null)
                childVm.BuildData();
        }

        /// <summary>
        /// Gets the recut setup is valid event handler,this event will check if
        /// the parameters in the recut setup table is valid
        /// </summary>
        /// <param name="e">The <see cref="VALVARIAPimsGetRecutSetupIsValidEventArgs"/> instance containing the event data.</param>
        private void GetRecutSetupIsValidEventHandler(VALVARIAPimsGetRecutSetupIsValidEventArgs e)
        {
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            IValvariaViewModel childVm = GetChildByType(typeof(VALVARIAReCutSetupViewModel).Name);
            if (childVm != null)
            {
                childVm.RunCommand("GetIsValidSetup", result);
                // The child's result is read as a nullable bool. If it is missing or of another
                // type, e.IsValid keeps the value it already had.
                bool? isValidSetup = result.Result as bool?;
                if (isValidSetup != null)
                    e.IsValid = isValidSetup.Value;
            }
        }
        #endregion

        #region cut temperature

        /// <summary>
        /// Gets the cut unit.
        /// </summary>
        /// <value>The cut unit.</value>
        public ComponentPropertyValueAndUnit CutUnit
        {
            get
            {
                // Created lazily with "F" as the default unit. Setting null makes the next read
                // create a fresh "F" unit again.
                if (_cutUnit == null)
                {
                    _cutUnit = new ComponentPropertyValueAndUnit();
                    _cutUnit.Unit = "F";
                }
                return _cutUnit;
            }
            set
            {
                _cutUnit = value;
            }
        }
        #endregion
        #endregion
    }
}
