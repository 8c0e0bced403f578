/*
 * Gathers the change messages produced when a recut is saved and passes them to the PIMS service
 * proxy. It also updates Setup rows when assays are added or deactivated. SaveMessage queues crude
 * additions and removals from ActionAddCrudeTags and ActionDeactiveCrudeTags, and cut-property
 * changes from _addedCutProps and _removedCutProps, into MessageItemList. It then generates the
 * messages and sends them through AFAMPIMSServiceProxy. A separate path, the overloads that take a
 * VALVARIAMessageXmlStructure, builds messages by comparing checked cells against the first mode
 * of PimsStructure. CopyValvariaMessageToPscMessage and SaveToXml then convert and persist them.
 * The assay-update methods delegate to _service.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using PSCMessageContract;
    using static PSCMessageContract.Severity;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Composite.Presentation.Events;

    public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IItemFilter, IValvariaRecutSaveFormat,
        IValvariaRecutGeneratePreviewResults,
        IValvariaPlotData, IValvariaPlotsForRecut, IValvariaPlotForTargetAssays, IValvariaSaveRecutMappingData
    {
        /// <summary>
        /// Status When the view last reload
        /// </summary>
        public enum VALVARIAScreenStatus
        {
            Load,
            Unload
        }
        
        /// <summary>
        /// Enum for the InvalidityType of ReCutTag
        /// </summary>
        public enum ReCutTagInvalidType
        {
            NotInvalid,
            Empty,
            NotMatched,
            Repeated
        }
        /// <summary>
        /// Enum for the RecutEnvironment before the operation for the validation of ReCut Tag
        /// </summary>
        public enum RecutEnvironmentType
        {
            PimsMappingDialog,
            CutCrudesScreen
        }
        /// <summary>
        /// Enum for the RecutTable type
        /// </summary>
        public enum RecutTableType
        {
            Setup,
            PureComponent,
            HeartCut,
            FractionationModel,
            PropertyMap,
            PropertyCutMap,
            Buy,
            CrdDistl,
            Preview
        }

        /// <summary>
        /// A private record for one Setup row's action, PIMS code and two separation flags.
        /// </summary>
        private class SetupSetting
        {
            public int Action { get; set; }
            public string PIMSCode { get; set; }
            public bool IsSharpseperationRecutNeeded { get; set; }
            public bool IsDistillationSeperation { get; set; }
        }

        /// <summary>
        /// Adds the msg on removing cut props.
        /// </summary>
        /// <param name="structure">The structure.</param>
        private void AddMsgOnRemovingCutProps(VALVARIAMessageXmlStructure structure)
        {
            // Nothing is added when CutCrudeObject or its property-cut dictionary is null.
            if (CutCrudeObject == null || CutCrudeObject.PropertyCutTableInfoDic == null)
                return;

            // The outer key is passed as the cut tag to FindOneCutPropExistence, and the inner key
            // as the property tag, whatever the local variable names suggest.
            foreach (var eachPropKvp in CutCrudeObject.PropertyCutTableInfoDic)
            {
                var propName = eachPropKvp.Key;

                foreach (var eachCutKvp in eachPropKvp.Value)
                {
                    var cutName = eachCutKvp.Key;

                    // A Warning is added for each unchecked cell whose pair still exists in at
                    // least one crude of the first mode, which marks it as being removed.
                    if (!eachCutKvp.Value.IsChecked && FindOneCutPropExistence(propName, cutName))
                    {
                        var eachMessage = new VALVARIAMessageMessage();

                        // The inner key is converted to its PIMS tag for the message text. The
                        // template gets that tag first, then the outer key.
                        var pimsPropTag = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(cutName);


                        eachMessage.MessageText = string.Format(VALVARIABasicScreensResource.TextMessage_RowSuppressed,
                            pimsPropTag,
                            propName);
                        // Removals use MsgRef 1 with Warning and additions use MsgRef 0 with
                        // Informational, the same values as the parameterless overloads further
                        // down.
                        eachMessage.MsgRef = 1;
                        eachMessage.Severity = VALVARIAMessageSeverityEnum.Warning;
                        structure.MessageList.Add(eachMessage);
                    }
                }

            }
        }

        /// <summary>
        /// Adds the msg on adding cut props.
        /// </summary>
        /// <param name="structure">The structure.</param>
        private void AddMsgOnAddingCutProps(VALVARIAMessageXmlStructure structure)
        {
            if (CutCrudeObject == null || CutCrudeObject.PropertyCutTableInfoDic == null)
                return;

            foreach (var eachPropKvp in CutCrudeObject.PropertyCutTableInfoDic)
            {
                var propName = eachPropKvp.Key;

                foreach (var eachCutKvp in eachPropKvp.Value)
                {
                    var cutName = eachCutKvp.Key;

                    // A message is added when a cell is checked but its pair is missing from at
                    // least one crude. A pair present in only some crudes therefore still produces
                    // an "added" message.
                    if (eachCutKvp.Value.IsChecked && !FindAllCutPropExistence(propName, cutName))
                    {
                        var eachMessage = new VALVARIAMessageMessage();

                        var pimsPropTag = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(cutName);


                        eachMessage.MessageText = string.Format(VALVARIABasicScreensResource.TextMessage_RowAdded,
                            pimsPropTag, 
                            propName);
                        eachMessage.MsgRef = 0;
                        eachMessage.Severity = VALVARIAMessageSeverityEnum.Informational;
                        structure.MessageList.Add(eachMessage);
                    }
                }

            }
        }

        /// <summary>
        /// Finds the one cut property existance.
        /// </summary>
        /// <param name="cutTag">The cut tag.</param>
        /// <param name="propTag">The property tag.</param>
        /// <returns></returns>
        private bool FindOneCutPropExistence(string cutTag, string propTag)
        {
            var isFound = false;

            // The VALVARIA tag is mapped to its PIMS tag before comparing, because the cut properties
            // are stored under PIMS names.
            var pimsPropTag = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(propTag);

            // Returns false when there is no PimsStructure, no mode, or the first mode has null
            // Crudes. Only the first mode is ever examined.
            if (PimsStructure != null)
            {
                if (PimsStructure.Modes.Count != 0)
                {
                    var modes = PimsStructure.Modes.First();

                    // Crudes with null Cuts, a missing cut or a missing property are filtered out.
                    // Names are compared with case-sensitive ordinal string.Equals, and only the
                    // first cut with a matching name in each crude is checked.
                    if (modes.Crudes != null &&
                        (from crude in modes.Crudes
                        where crude.Cuts != null
                        let cut = crude.Cuts.FirstOrDefault(c => string.Equals(c.Name, cutTag))
                        where cut != null
                        where cut.Properties != null
                        let prop = cut.Properties.FirstOrDefault(p => string.Equals(p.Name, pimsPropTag))
                        where prop != null
                        select prop).Count() != 0)
                    {
                        isFound = true;
                    }
                }
            }

            return isFound;
        }

        /// <summary>
        /// Finds whether the cut property exists in all crudes.
        /// </summary>
        /// <param name="cutTag">The cut tag.</param>
        /// <param name="propTag">The property tag.</param>
        /// <returns></returns>
        private bool FindAllCutPropExistence(string cutTag, string propTag)
        {
            var isFound = false;

            var pimsPropTag = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(propTag);

            if (PimsStructure != null)
            {
                if (PimsStructure.Modes.Count != 0)
                {
                    var modes = PimsStructure.Modes.First();

                    // The pair must exist in every crude. For example, with 3 crudes and the pair
                    // in 2, the count is 2 and the result is false. With an empty Crudes list, 0
                    // equals 0 and the result is true.
                    if (modes.Crudes != null &&
                        (from crude in modes.Crudes
                        where crude.Cuts != null
                        let cut = crude.Cuts.FirstOrDefault(c => string.Equals(c.Name, cutTag))
                        where cut != null
                        where cut.Properties != null
                        let prop = cut.Properties.FirstOrDefault(p => string.Equals(p.Name, pimsPropTag))
                        where prop != null
                        select prop).Count() == modes.Crudes.Count)
                    {
                        isFound = true;
                    }
                }
            }

            return isFound;
        }


        /// <summary>
        /// Copies the structure.
        /// </summary>
        /// <param name="structure">The structure.</param>
        /// <param name="messages">The messages.</param>
        private void CopyValvariaMessageToPscMessage(VALVARIAMessageXmlStructure structure, Messages messages)
        {
            // Sender and DateCreated are copied as they are. MessageList is replaced with a new
            // list, so any entries already in messages are dropped.
            messages.Sender = structure.Sender;
            messages.DateCreated = structure.DateCreated;

            messages.MessageList = new List<Message>();

            foreach (var eachValvariaMessageMessage in structure.MessageList)
            {
                var message = new Message();

                message.MsgRef = eachValvariaMessageMessage.MsgRef;

                // A severity other than these three leaves SeverityEnum at the default of Message.
                if (eachValvariaMessageMessage.Severity == VALVARIAMessageSeverityEnum.Error)
                {
                    message.SeverityEnum = Error;
                }
                else if (eachValvariaMessageMessage.Severity == VALVARIAMessageSeverityEnum.Warning)
                {
                    message.SeverityEnum = Warning;
                }
                else if (eachValvariaMessageMessage.Severity == VALVARIAMessageSeverityEnum.Informational)
                {
                    message.SeverityEnum = Informational;
                }

                message.MessageText = eachValvariaMessageMessage.MessageText;

                messages.MessageList.Add(message);
            }
        }

        /// <summary>
        /// Saves to XML.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="Filename">The filename.</param>
        public void SaveToXml(Messages messages, string Filename)
        {
            // FileMode.Create overwrites an existing file, and the using block disposes the stream
            // even if WriteObject throws.
            using (var fs = new FileStream(Filename, FileMode.Create))
            {
                // The XML is written according to the data contract of Messages.
                var serializer = new DataContractSerializer(typeof(Messages));
                serializer.WriteObject(fs, messages);
                fs.Flush();
                fs.Close();
            }
        }

        /// <summary>
        /// Saves the message.
        /// </summary>
        public void SaveMessage()
        {
            // Items are queued in this order: crude removals, crude additions, cut-property
            // removals, then cut-property additions. These are the parameterless overloads that
            // read the stored tag collections.
            AddMessageOnRemovingCrudes();
            AddMessageOnAddingCrudes();

            AddMsgOnRemovingCutProps();
            AddMsgOnAddingCutProps();

            var messages = MessageItemList.GenerateMessages();

            // Nothing is sent when the proxy is null or GenerateMessages returns null. The items
            // queued above stay in MessageItemList either way.
            if (AFAMPIMSServiceProxy.Proxy != null && messages != null)
            {
                AFAMPIMSServiceProxy.Proxy.SetMessages(messages);
            }
        }


        /// <summary>
        /// Adds the message on removing crudes.
        /// </summary>
        private void AddMessageOnRemovingCrudes()
        {
            // Each deactivated crude tag becomes a CrudeRemoved item with MsgRef 0 and
            // Informational severity.
            foreach (var eachCrudeTag in ActionDeactiveCrudeTags)
            {
                MessageItemList.Add(eachCrudeTag,
                    VALVARIAPimsRecutMessageType.CrudeRemoved,
                    0,
                    Informational);
            }
        }

        /// <summary>
        /// Adds the message on Adding crudes.
        /// </summary>
        private void AddMessageOnAddingCrudes()
        {
            // Each added crude tag becomes a CrudeAdded item with MsgRef 0 and Informational
            // severity.
            foreach (var eachCrudeTag in ActionAddCrudeTags)
            {
                MessageItemList.Add(eachCrudeTag,
                    VALVARIAPimsRecutMessageType.CrudeAdded,
                    0,
                    Informational);
            }
        }

        /// <summary>
        /// Adds the msg on removing cut props.
        /// </summary>
        private void AddMsgOnRemovingCutProps()
        {
            // The key is a cut tag and the value holds property tags. Each pair becomes one
            // CutPropertyRemoved item with MsgRef 1 and Warning severity, and a null or empty
            // collection queues nothing.
            var removedCutProps = _removedCutProps;

            if (removedCutProps == null)
                return;

            if (removedCutProps.Count == 0)
                return;

            foreach (var eachCutTagPropsKvp in removedCutProps)
            {
                var cutTag = eachCutTagPropsKvp.Key;

                foreach (var eachPropTag in eachCutTagPropsKvp.Value)
                {
                    MessageItemList.Add(cutTag, eachPropTag,
                        VALVARIAPimsRecutMessageType.CutPropertyRemoved,
                        1,
                        Warning);
                }

            }
        }

        /// <summary>
        /// Adds the msg on adding cut props.
        /// </summary>
        private void AddMsgOnAddingCutProps()
        {
            // Mirrors the removal case. Each cut and property pair becomes a CutPropertyAdded item
            // with MsgRef 0 and Informational severity.
            var addedCutProps = _addedCutProps;

            if (addedCutProps == null)
                return;

            if (addedCutProps.Count == 0)
                return;

            foreach (var eachCutTagPropsKvp in addedCutProps)
            {
                var cutTag = eachCutTagPropsKvp.Key;

                foreach (var eachPropTag in eachCutTagPropsKvp.Value)
                {
                    MessageItemList.Add(cutTag, eachPropTag,
                        VALVARIAPimsRecutMessageType.CutPropertyAdded,
                        0,
                        Informational);
                }

            }
        }

        /// <summary>
        /// Updates the assays.
        /// </summary>
        public void UpdateAssays()
        {
            // This method and the next three only forward to _service, which does the assay work.
            _service.UpdateAssays();
        }

        /// <summary>
        /// Updates the assays only.
        /// </summary>
        public void UpdateAssaysOnly()
        {
            _service.UpdateAssaysOnly();
        }

        /// <summary>
        /// Updates the assays only in work thread.
        /// </summary>
        public void UpdateAssaysOnlyInWorkThread()
        {
            _service.UpdateAssaysOnlyInWorkThread();
        }

        /// <summary>
        /// Updates the action on assays updated.
        /// </summary>
        public void UpdateActionOnAssaysUpdated()
        {
            _service.UpdateActionOnAssaysUpdated();
        }

        /// <summary>
        /// Updates the action for deactive.
        /// </summary>
        public void UpdateActionForDeactive()
        {
            if (CutCrudeObject != null &&
                CutCrudeObject.SetupList != null)
            {
                // Iterates over a ToList() copy of SetupList.
                CutCrudeObject.SetupList.ToList().ForEach(setupInfo =>
                {
                    var existFlag = setupInfo.IsUsedInPIMSTable;

                    var uiAction = VALVARIARecutUIEngineService.Setup.GetUIActionFromEngine(setupInfo.Action);

                    // A row is deactivated only when it is currently used in the PIMS table and
                    // its engine action maps to the Deactive UI action. It is then marked unused,
                    // its action is set to the engine value for "Do not use", and its crude code
                    // is removed from ExistingAssaysPIMSCrudeCodeLst. Because IsUsedInPIMSTable
                    // becomes false, a repeat call skips the row.
                    if (existFlag && uiAction == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Deactive)
                    {
                        setupInfo.IsUsedInPIMSTable = false;
                        setupInfo.Action =
                            VALVARIARecutUIEngineService.Setup.GetEngineActionFromUI(
                                "Do not use");
                        ValvariaOptions.ExistingAssaysPIMSCrudeCodeLst.Remove(setupInfo.PIMSCrudeCode);
                    }
                });
            }
        }

        /// <summary>
        /// Updates the action for add.
        /// </summary>
        public void UpdateActionForAdd()
        {
            if (CutCrudeObject != null &&
                CutCrudeObject.SetupList != null)
            {
                CutCrudeObject.SetupList.ToList().ForEach(setupInfo =>
                {
                    var existFlag = setupInfo.IsUsedInPIMSTable;

                    var uiAction = VALVARIARecutUIEngineService.Setup.GetUIActionFromEngine(setupInfo.Action);

                    // The reverse case applies to a row that is not used in the PIMS table and
                    // whose UI action is "Add".
                    if (!existFlag && uiAction == "Add")
                    {
                        setupInfo.IsUsedInPIMSTable = true;

                        // The CrdDist row is found by EST followed by the upper-cased crude code,
                        // compared exactly with CrdDistName. The Buy and PIMS Setup lookups below
                        // upper-case both sides instead. Each matched row is flagged only if it is
                        // found.
                        var pimsCrdDistlTable = PimsTable.CrdDistTable.FirstOrDefault(
                            x => string.Equals(EST + setupInfo.PIMSCrudeCode.ToUpperInvariant(), x.CrdDistName));
                        if (pimsCrdDistlTable != null)
                        {
                            pimsCrdDistlTable.IsFromPIMS = true;
                        }

                        var buy = PimsTable.BuyTable.FirstOrDefault(
                            x => string.Equals(x.PIMSAssayCode.ToUpperInvariant(), setupInfo.PIMSCrudeCode.ToUpperInvariant()));
                        if (buy != null)
                        {
                            buy.IsFromPIMS = true;
                        }

                        var pimsSetup = PimsTable.SetupList.FirstOrDefault(
                            x => string.Equals(x.PIMSCrudeCode.ToUpperInvariant(), setupInfo.PIMSCrudeCode.ToUpperInvariant()));
                        if (pimsSetup != null)
                        {
                            pimsSetup.IsUsedInPIMSTable = true;
                        }

                        // The action becomes Update and the code is added to
                        // ExistingAssaysPIMSCrudeCodeLst. Because IsUsedInPIMSTable is now true, a
                        // repeat call skips this row.
                        setupInfo.Action =
                            VALVARIARecutUIEngineService.Setup.GetEngineActionFromUI(
                                VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update);
                        ValvariaOptions.ExistingAssaysPIMSCrudeCodeLst.Add(setupInfo.PIMSCrudeCode);
                    }

                });
            }
        }

        /// <summary>
        /// Publishes the build property map event.
        /// </summary>
        public void PublishBuildPropertyMapEvent()
        {
            // Each publish sends a new, empty args object. Nothing is published when
            // EventAggregator is null.
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<VALVARIAPimsBuildPropertyMapEvent>().Publish(
                    new VALVARIAPimsBuildPropertyMapEventArgs());
            }
        }
    }
}
