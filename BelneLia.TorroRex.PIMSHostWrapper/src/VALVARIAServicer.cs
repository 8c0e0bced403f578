/*
 * Loads PIMS data into AFAMPIMSServiceProxy, builds a case's PIMS tables from mapping objects,
 * runs recuts that fill a branch's result list, and reads those results back, all driven by named
 * commands. RunCommand compares the command name with fixed strings and calls one private handler.
 * Each handler reads positional arguments from command.Input.Parameters and returns quietly if the
 * count or the types do not match. The mapping handlers run a fixed chain of Update steps, and
 * each step finds its branch's cut-crudes object by name through GetBranchCutCrudes. Data stored
 * through the proxy's static setters is read back later by branch, tag and property queries on the
 * same proxy. Recut writes values into the branch's ResultList, and GetRecutResult later converts
 * that list for the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.Localization;

using PSCAssayContract;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Keeps no state of its own apart from the Unity container. The document, event aggregator,
    /// unit table, component list and view-model services are resolved from it at the moment they
    /// are needed, so every command works on the container's current registrations.
    /// </summary>
    public class VALVARIAServicer : IValvariaServicer
    {
        /// <summary>
        /// Set once by the constructor. AddPimsTablesNodeIfNotExist, UpdatePropertyMap and
        /// PureComponentList check it for null and skip their work when it is missing. Other
        /// methods resolve from it without a check.
        /// </summary>
        public IUnityContainer Container { get; private set; }

        public VALVARIAServicer(IUnityContainer container)
        {
            this.Container = container;
        }

        /// <summary>
        /// A null command is ignored. Names are matched with ==, so the match is ordinal and
        /// case-sensitive, and an unknown name does nothing and reports nothing. Callers must send
        /// the spellings exactly as written here, for example "IntializePimsData". Only
        /// GetDefaultAssayBranchName and GetRecutResult add anything to command.Output.
        /// </summary>
        public void RunCommand(VALVARIAServicerCommand command)
        {
            if (command == null)
            {
                return;
            }

            // Each branch returns right after its handler, so at most one handler runs for a
            // command.
            if (command.Name == "GetDefaultAssayBranchName")
            {
                GetDefaultAssayBranchName(command);
                return;
            }
            
            if (command.Name == "IntializePimsData")
            {
                IntializePimsData(command);
                return;
            }

            if (command.Name == "UpdateMappingData")
            {
                UpdateMappingData(command);
                return;
            }
            
            if (command.Name == "Recut")
            {
                Recut(command);
                return;
            }
            
            if (command.Name == "GetRecutResult")
            {
                GetRecutResult(command);
                return;
            }
            
            if (command.Name == "SetupPimsDataMapping")
            {
                SetupPimsDataMapping(command);
                return;
            }
            
            if (command.Name == "ResetPimsData")
            {
                ResetPimsData(command);
                return;
            }
            
            if (command.Name == "BuildPimsTablesNode")
            {
                BuildPimsTablesNode(command);
                return;
            }

            if (command.Name == "CreatePimsDataMapping")
            {
                CreatePimsDataMapping(command);
                return;
            }

            // The command's parameters are not passed on. The wizard always opens with the default
            // startup type.
            if (command.Name == "ShowSetupWizard")
            {
                ShowSetupWizard();
                return;
            }

            if (command.Name == "IntializePimsDataByFile")
            {
                IntializePimsDataByFile(command);
                return;
            }

            if (command.Name == "UpdateAllPimsCrudesInRecutList")
            {
                UpdateAllPimsCrudesInRecutList(command);
                return;
            }
        }

        /// <summary>
        /// Puts the name of the case's first PIMS table assay (its branch) into command.Output.
        /// Whenever the case, its tables or its branch list is missing or empty, Output is left
        /// untouched, so the caller receives no parameter rather than a null one.
        /// </summary>
        private void GetDefaultAssayBranchName(VALVARIAServicerCommand command)
        {
            if (command == null)
            {
                return;
            }
            // Exactly one parameter is required. Zero or two parameters give no output, even when
            // the first one is a valid case.
            if (command.Input == null || command.Input.ParameterLength != 1)
            {
                return;
            }

            IValvariaCase curCase = command.Input.Parameters.FirstOrDefault() as IValvariaCase;
            if (curCase == null)
            {
                return;
            }
            if (curCase.PIMSTables == null || curCase.PIMSTables.PIMSTableAssays == null)
            {
                return;
            }
            if (curCase.PIMSTables.PIMSTableAssays.Count == 0)
            {
                return;
            }

            // FirstOrDefault can still return null on a non-empty collection if the first entry
            // itself is null. The check below covers that case.
            IValvariaPIMSTableAssays selectedBranch = curCase.PIMSTables.PIMSTableAssays.FirstOrDefault();
            if (selectedBranch == null)
            {
                return;
            }
            string branchName = selectedBranch.PIMSTableAssayName;
            command.Output.AddParameter(branchName);
        }

        /// <summary>
        /// Needs at least nine parameters and reads index 0 (container), 3 (Excel files), 4
        /// (library info), 5 (assays), 6 (supplies) and 7 (distillation units). Indexes 1, 2 and 8
        /// are not read here, but the count check still requires them. After the data is stored
        /// through the proxy, the PIMS servicer is marked as having data, and the PIMS table node
        /// is added if it is missing.
        /// </summary>
        private void IntializePimsData(VALVARIAServicerCommand command)
        {
            if (command.Input.ParameterLength < 9)
            {
                return;
            }
            
            // The container used to resolve the PIMS servicer comes from parameter 0, not from the
            // Container property. Each `as` cast yields null for a value of the wrong type.
            IUnityContainer container = command.Input.Parameters.ElementAt(0) as IUnityContainer;
            AssayExcelFiles assayExcelFiles = command.Input.Parameters.ElementAt(3) as AssayExcelFiles;
            IEnumerable<EntityBase> assayLibraryInfoList = command.Input.Parameters.ElementAt(4) as IEnumerable<EntityBase>;
            Assays pimsAssays = command.Input.Parameters.ElementAt(5) as Assays;
            Supplies pimsSupplies = command.Input.Parameters.ElementAt(6) as Supplies;
            DistillationUnits pimsDistillationUnits = command.Input.Parameters.ElementAt(7) as DistillationUnits;
            
            // A null from any of the casts above is passed straight to the proxy setter. The
            // stored value is whatever the caller supplied.
            AFAMPIMSServiceProxy.SetAssayExcelFiles(assayExcelFiles);
            AFAMPIMSServiceProxy.SetAssayLibraryInfoList(assayLibraryInfoList);
            AFAMPIMSServiceProxy.SetSuppies(pimsSupplies);
            AFAMPIMSServiceProxy.SetPimsAssays(pimsAssays);
            AFAMPIMSServiceProxy.SetDistillationUnits(pimsDistillationUnits);

            // The named registration "VALVARIAPimsServicer" must exist in the container.
            // IsDataRetrieved is set only after all five setters have run.
            IValvariaPimsServicer servicer = container.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
            servicer.IsDataRetrieved = true;
            // This step uses this.Container, not the container from parameter 0, to find the
            // document.
            AddPimsTablesNodeIfNotExist();
        }

        /// <summary>
        /// Uses the same nine-slot layout as IntializePimsData, and also reads the document at
        /// index 1, the case at index 2 and index 8 as text. It replaces the proxy data, clears the
        /// case's PIMS tables and its PIMS-table assays, and then recreates one PIMS table assay
        /// for each model branch the proxy now reports.
        /// </summary>
        private void ResetPimsData(VALVARIAServicerCommand command)
        {
            if (command.Input.ParameterLength < 9)
            {
                return;
            }

            IUnityContainer container = command.Input.Parameters.ElementAt(0) as IUnityContainer;
            IValvariaDocument document = command.Input.Parameters.ElementAt(1) as IValvariaDocument;
            IValvariaCase curCase = command.Input.Parameters.ElementAt(2) as IValvariaCase;
            AssayExcelFiles assayExcelFiles = command.Input.Parameters.ElementAt(3) as AssayExcelFiles;
            IEnumerable<PSCAssayContract.EntityBase> assayLibraryInfoList =
                command.Input.Parameters.ElementAt(4) as IEnumerable<PSCAssayContract.EntityBase>;
            Assays pimsAssays = command.Input.Parameters.ElementAt(5) as Assays;
            Supplies pimsSupplies = command.Input.Parameters.ElementAt(6) as Supplies;
            DistillationUnits pimsDistillationUnits = command.Input.Parameters.ElementAt(7) as DistillationUnits;
            // ToString is called on the raw object, so a null at index 8 throws here, before any
            // proxy data is replaced.
            string extractRatio = command.Input.Parameters.ElementAt(8).ToString();

            AFAMPIMSServiceProxy.SetAssayExcelFiles(assayExcelFiles);
            AFAMPIMSServiceProxy.SetAssayLibraryInfoList(assayLibraryInfoList);
            AFAMPIMSServiceProxy.SetSuppies(pimsSupplies);
            AFAMPIMSServiceProxy.SetPimsAssays(pimsAssays);
            AFAMPIMSServiceProxy.SetDistillationUnits(pimsDistillationUnits);

            // When the document has a PIMS table view model, clearing goes through its
            // ClearPimsTable and RemoveAllAssays commands. Otherwise the private methods of the
            // same names act on the case directly. In both paths the table is cleared before the
            // assays are removed.
            IValvariaViewModel viewModel = document.GetViewModelByType("VALVARIAPimsTableViewModel");
            if (viewModel != null)
            {
                viewModel.RunCommand("ClearPimsTable", null);
                viewModel.RunCommand("RemoveAllAssays", null);
            }
            else
            {
                ClearPimsTable(curCase);
                RemoveAllAssays(curCase);
            }
            
            // GetModelBranchs reads from the data stored just above. A branch is created only if
            // no PIMS table assay of that name exists yet, so repeated names collapse to one:
            // names "A", "B", "A" create A and B.
            foreach (PIMSModelAssayBranchData md in AFAMPIMSServiceProxy.GetModelBranchs(string.Empty))
            {
                // string.Equals with two strings is ordinal and case-sensitive, so "Base" and
                // "base" count as two different branches.
                if (curCase.PIMSTables.PIMSTableAssays.FirstOrDefault(p => string.Equals(p.PIMSTableAssayName, md.BranchName)) ==
                    null)
                {
                    curCase.PIMSTables.CreatePIMSTableAssay(md.BranchName);
                }
            }
            // As in IntializePimsData, the servicer is resolved from the container passed in
            // parameter 0.
            IValvariaPimsServicer servicer = container.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
            servicer.IsDataRetrieved = true;
        }
        
        /// <summary>
        /// Removes every assay whose Description.FromSource equals the PIMS-table source text, and
        /// publishes one REMOVED event that carries their uuids, their names and the case uuid. The
        /// uuid list and the name list come from the same filter, so both describe the same assays.
        /// </summary>
        private void RemoveAllAssays(IValvariaCase curcase)
        {
            // The uuids are collected before any removal, because the removal below takes the
            // assays out of curcase.Assays.
            List<Guid> removedAssayUuids = curcase.Assays
                .Where(x => x.Description.FromSource == VALVARIABasicScreensResource.Text_AssaySource_PIMSTable)
                .Select(x => x.uuid).ToList();
            VALVARIAAssayChangeEventArgs delArgs = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.REMOVED, removedAssayUuids, curcase.uuid);
            
            // This pass works on a ToList copy of the assays and only fills the event's name list.
            // No assay is touched yet.
            curcase.Assays.ToList().ForEach(selAssay =>
            {
                if (selAssay.Description.FromSource == VALVARIABasicScreensResource.Text_AssaySource_PIMSTable)
                {
                    delArgs.NameItemList.AddItem(selAssay.uuid, selAssay.Name, null);
                }
            });
            
            // Iterating a ToList copy lets RemoveAssay change curcase.Assays without breaking the
            // enumeration.
            curcase.Assays.ToList().ForEach(assay =>
            {
                if (assay.Description.FromSource == VALVARIABasicScreensResource.Text_AssaySource_PIMSTable)
                {
                    curcase.RemoveAssay(assay);
                }
            });

            // Listeners are told after the removal, so they see the case without the assays.
            Container.Resolve<IEventAggregator>().GetEvent<VALVARIAAssayChangeEvent>().Publish(delArgs);
        }

        /// <summary>
        /// Empties a case's PIMS tables. It removes every branch by name, then clears the setup
        /// list, the property info list, the buy table and the crude distillation table. Any branch
        /// still listed after the removals has its cut-crudes data cleared too.
        /// </summary>
        private void ClearPimsTable(IValvariaCase curcase)
        {
            // The names are copied first because RemovePIMSTableAssay changes the collection that
            // would otherwise be enumerated.
            List<string> branchNames = new List<string>();
            foreach (IValvariaPIMSTableAssays assayTable in curcase.PIMSTables.PIMSTableAssays)
            {
                branchNames.Add(assayTable.PIMSTableAssayName);
            }
            foreach (string branchName in branchNames)
            {
                curcase.PIMSTables.RemovePIMSTableAssay(branchName);
            }
            curcase.PIMSTables.SetupList.Clear();
            curcase.PIMSTables.PropInfoList.Clear();
            // This loop runs over the branches still present after the removal loop, so it only
            // has work to do if some branch was not removed.
            foreach (IValvariaPIMSTableAssays assayTable in curcase.PIMSTables.PIMSTableAssays)
            {
                VALVARIAPimsCutCrudesExtensions.Clear(assayTable.CutCrudes);
            }
            curcase.PIMSTables.BuyTable.Clear();
            curcase.PIMSTables.CrdDistTable.Clear();
        }
        
        /// <summary>
        /// Makes the first PIMS assay match the case's first branch name when no PIMS assay already
        /// has that name. The first library entry and the first Excel file then get the same name.
        /// Each later rename happens only if the collection before it was non-empty, so an empty
        /// library list also leaves the Excel files unchanged.
        /// </summary>
        private void ChangeBranchNameIfNeeded(IValvariaCase valvariaCase, 
            AssayExcelFiles assayExcelFiles, 
            IEnumerable<PSCAssayContract.EntityBase> assayLibraryInfoList,
            Assays pimsAssays)
        {
            if (valvariaCase == null || valvariaCase.PIMSTables == null)
            {
                return;
            }
            if (valvariaCase.PIMSTables.PIMSTableAssays == null 
                || valvariaCase.PIMSTables.PIMSTableAssays.Count == 0)
            {
                return;
            }

            // The first branch of the case is the reference name for all renames below.
            string valvariaBranchName = valvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault().PIMSTableAssayName;

            if (pimsAssays == null || pimsAssays.Count == 0)
            {
                return;
            }
            
            // With branch "Main": if the assays are ["X","Y"], X is renamed to Main; if they are
            // ["Main","Y"], nothing changes.
            if (pimsAssays.Select(x => x.Name).ToList().Contains(valvariaBranchName))
            {
                return;
            }
            
            pimsAssays.FirstOrDefault().Name = valvariaBranchName;
            
            // Count() enumerates the sequence, because IEnumerable has no stored count.
            if (assayLibraryInfoList == null || assayLibraryInfoList.Count() == 0)
            {
                return;
            }
            assayLibraryInfoList.FirstOrDefault().Name = valvariaBranchName;

            if (assayExcelFiles == null || assayExcelFiles.Count == 0)
            {
                return;
            }
            assayExcelFiles.FirstOrDefault().AssayName = valvariaBranchName;
        }

        /// <summary>
        /// For each case-level setup, asks the engine service for the UI assay source and runs a
        /// PIMS assay finder. It then makes sure the PIMS table node exists and refreshes the case
        /// view model's children. Finally it selects the Blended and New assays in the assays view
        /// model, runs CharacterMatchCut on them, and sends an empty selection.
        /// </summary>
        private void BuildPimsTablesNode(VALVARIAServicerCommand command)
        {
            IValvariaDocument document = this.Container.Resolve<IValvariaDocument>();
            IValvariaCase currentCase = document.GetCurrentCase();
            
            foreach (IValvariaCutCrudesSetUp setupInfo in currentCase.PIMSTables.SetupList)
            {
                VALVARIARecutUIEngineService.Setup
                    .GetUIAssaySourceFromEngine(setupInfo.Source);
                // A new finder is created for each setup. It searches by crude code, crude name,
                // the PIMS source constant and the setup's selected branch or library name.
                VALVARIAPimsAssayFinder finder = new VALVARIAPimsAssayFinder();
                finder.FindAssay(setupInfo.PIMSCrudeCode, setupInfo.PIMSCrudeName,
                    VALVARIAPimsAssayFinder.FromPIMSSource,
                    setupInfo.SelectedBranchLibName);
            }
            
            AddPimsTablesNodeIfNotExist();
            
            // UpdateChildren runs before the child lookup below and after the PIMS node may have
            // been added. The view model is then used without a null check.
            IValvariaViewModel viewModel = document.GetViewModelByType("VALVARIACaseViewModel");
            viewModel.UpdateChildren();
            
            List<IValvariaViewModel> avols = new List<IValvariaViewModel>();
            
            // Only assays with Blended or New status take part in the character match. Assays with
            // other statuses are never selected.
            foreach (IValvariaAssay assay in currentCase.Assays)
            {
                if (assay.Description.Status == ValvariaAssayStatus.Blended || assay.Description.Status == ValvariaAssayStatus.New)
                {
                    IValvariaViewModel avol = document.GetAssayViewModelByUUID(assay.uuid);
                    avols.Add(avol);
                }
            }
            IValvariaViewModel vm = viewModel.GetChildByType("VALVARIAAssaysViewModel");
            // The order matters: select the assays, run CharacterMatchCut on that selection, then
            // clear the same list instance and select it again, which passes an empty selection.
            vm.RunCommand("SelectAssay", avols);
            vm.RunCommand("CharacterMatchCut", null);
            avols.Clear();
            vm.RunCommand("SelectAssay", avols);
        }

        /// <summary>
        /// Adds the PIMS table view model to the document only when none of document.Models is a
        /// VALVARIAPimsTableViewModel, so repeated calls add at most one. If Container or Models is
        /// null, nothing happens.
        /// </summary>
        private void AddPimsTablesNodeIfNotExist()
        {
            if (Container != null)
            {
                var document = Container.Resolve<IValvariaDocument>();
                if (document.Models != null)
                {
                    IValvariaViewModel pimsTableModel = document.Models.FirstOrDefault(x => x is VALVARIAPimsTableViewModel);
                    if (pimsTableModel == null)
                    {
                        document.AddPimsTableModel();
                    }
                }
            }
        }

        /// <summary>
        /// The Deserialize method instantiates an object as the correct type from the serialized json string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <returns></returns>
        private T DeserializeFromString<T>(string s)
        {
            // The text is turned into UTF-16 bytes with Encoding.Unicode, and the serializer reads
            // those bytes from a memory stream.
            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
            MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(s));
            return (T) json.ReadObject(stream);
        }

        /// <summary>
        /// Expects a case and a VALVARIAServiceMapping. It registers the mapping's mode with the
        /// proxy and creates the branch if the case lacks it, then runs the same Update chain as
        /// UpdateMappingData. It differs from UpdateMappingData by adding a new branch instead of
        /// renaming the first one.
        /// </summary>
        private void CreatePimsDataMapping(VALVARIAServicerCommand command)
        {
            if (command.Input.ParameterLength < 2)
            {
                return;
            }

            object curCase = command.Input.Parameters.ElementAt(0);
            object assay = command.Input.Parameters.ElementAt(1);

            if (!(curCase is IValvariaCase) || !(assay is VALVARIAServiceMapping))
            {
                return;
            }
            
            IValvariaCase afacase = curCase as IValvariaCase;
            VALVARIAServiceMapping mapping = assay as VALVARIAServiceMapping;
            string branchName = mapping.BranchName;
            AFAMPIMSServiceProxy.AddNewModeByMapping(mapping);
            // Every Update step below finds its branch through GetBranchCutCrudes and returns
            // early when the branch is missing. Creating the branch here gives those steps
            // something to fill.
            if (afacase.PIMSTables.GetCutCrudes(branchName) == null)
            {
                var bcc = afacase.PIMSTables.CreatePIMSTableAssay(branchName).CutCrudes;
            }
            // The order is needed. UpdateCutMap fills CutInfoList and UpdatePropertyMap fills
            // PropInfoList, and UpdatePropertyCutMap builds its table from both, so it must run
            // after them.
            UpdateSeparationType(afacase, mapping);
            UpdateCrudeMap(afacase, mapping);
            UpdateCutMap(afacase, mapping);
            UpdatePropertyMap(afacase, mapping);
            UpdateFractionationMode(afacase, mapping);
            UpdatePropertyCutMap(afacase, mapping);
            // Towers are rebuilt only for non-sharp separation. With sharp separation, the
            // branch's existing towers stay as they were.
            if (!mapping.IsSharpSeparation)
            {
                UpdateTowerMap(afacase, mapping);
            }
        }

        /// <summary>
        /// Fills a branch from a VALVARIAPimsDataMapping by merging into it rather than rebuilding
        /// it. Setups, cut infos and property infos are matched by tag, reused when found and
        /// created when missing. It then rebuilds the branch's property-cut table, with each cell
        /// checked according to whether the proxy knows that cut and property.
        /// </summary>
        private void SetupPimsDataMapping(VALVARIAServicerCommand command)
        {
            if (command.Input.ParameterLength < 2)
            {
                return;
            }
            
            object curCase = command.Input.Parameters.ElementAt(0);
            object pimsDataMapping = command.Input.Parameters.ElementAt(1);

            if (!(curCase is IValvariaCase) || !(pimsDataMapping is VALVARIAPimsDataMapping))
            {
                return;
            }
            IValvariaCase afacase = curCase as IValvariaCase;
            VALVARIAPimsDataMapping afaMap = pimsDataMapping as VALVARIAPimsDataMapping;
            var branchName = afaMap.BranchName;
            // The branch must already exist. Nothing here creates it, and a missing branch ends
            // the method before any change.
            IValvariaCutCrudes branchCutCrude = afacase.PIMSTables.GetCutCrudes(branchName);
            if (branchCutCrude == null)
            {
                return;
            }

            // The crude tags the proxy holds for this branch decide which setups are also added to
            // the branch's own SetupList. The other setups exist only in the case-level list.
            List<string> crudeTagsInPimsTableAssay = AFAMPIMSServiceProxy.GetCrudeTagsByBranchName(branchName);

            foreach (MappingAssay assay in afaMap.Assays)
            {
                // A setup is looked up in the case-level SetupList by crude code. An existing one
                // has all of the fields below overwritten.
                IValvariaCutCrudesSetUp crudesSetup = afacase.PIMSTables.SetupList.FirstOrDefault(p => p.PIMSCrudeCode == assay.Tag);
                if (crudesSetup == null)
                {
                    crudesSetup = afacase.PIMSTables.CreateSetup(assay.Tag);
                }
                crudesSetup.PIMSCrudeName = assay.AssayName;
                // Each UI string from the mapping is converted to its engine value through the
                // recut engine service's Setup helpers.
                crudesSetup.Source = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(assay.AssaySource);
                crudesSetup.IsUsedInPIMSTable = VALVARIARecutUIEngineService.Setup.GetEngineCurrentlyUsedInPimsFromUI(assay.CurrentlyUsedInPims);
                crudesSetup.Action = VALVARIARecutUIEngineService.Setup.GetEngineActionFromUI(assay.Action);
                crudesSetup.AssayStatus = VALVARIARecutUIEngineService.Setup.GetEngineAssayStatusFromUI(assay.AssayStatus);
                crudesSetup.SelectedBranchLibName = assay.BranchOrLibName;
                // AssayName becomes a one-element list of the crude name. With an empty name, it
                // keeps whatever it held before.
                if (!string.IsNullOrEmpty(crudesSetup.PIMSCrudeName))
                {
                    crudesSetup.AssayName = new List<string>() { crudesSetup.PIMSCrudeName };
                }
                if (crudeTagsInPimsTableAssay.Contains(assay.Tag))
                {
                    branchCutCrude.SetupList.Add(crudesSetup);
                }
            }
            
            IValvariaPropertyList propList = Container.Resolve<IValvariaPropertyList>();
            propList.Find("Temperature");

            foreach (MappingCut cut in afaMap.Cuts)
            {
                // Cut infos are matched by PIMS cut code inside the branch, so a cut already
                // present keeps its identity and only its fields change.
                IValvariaCutCrudesCutInfo cutInfo = branchCutCrude.CutInfoList.FirstOrDefault(p => p.PIMSCutCode == cut.Tag);
                if (cutInfo == null)
                {
                    cutInfo = branchCutCrude.CreateCutInfo(cut.Tag);
                }
                cutInfo.PIMSCutDescription = cut.Desc;
                cutInfo.TemperatureUnit = cut.Unit;
                cutInfo.OldIBP = VALVARIAPimsHostWrapperUtility.ParseCutBp(cut.OldIBP); 
                cutInfo.OldFBP = VALVARIAPimsHostWrapperUtility.ParseCutBp(cut.OldFBP);
                // A loss stream keeps its loss fraction, copied into OldLossFraction as the
                // baseline, and gets NaN for the new boundary points. Any other cut starts with
                // new points equal to its old ones.
                if (cut.IsLossStream)
                {
                    cutInfo.LossFraction = cut.LossFraction;
                    cutInfo.OldLossFraction = cutInfo.LossFraction;
                    cutInfo.NewIBP = double.NaN;
                    cutInfo.NewFBP = double.NaN;
                }
                else
                {
                    cutInfo.NewIBP = cutInfo.OldIBP;
                    cutInfo.NewFBP = cutInfo.OldFBP;
                }
                cutInfo.IsPureComponent = cut.IsPureComponent;
                cutInfo.IsNonDistillationCut = cut.IsNonDistCut;
                cutInfo.IsLossStream = cut.IsLossStream;
            }

            // Collects the distinct converted property tags used by any property of any cut of any
            // crude in the proxy's assays. Null crude, cut or property lists are skipped rather
            // than treated as errors.
            Assays pimsAssay = AFAMPIMSServiceProxy.GetPscAssays();
            var tagsInExcelFile = new List<string>();
            foreach (Mode crudeMode in pimsAssay)
            {
                if (crudeMode.Crudes == null)
                {
                    continue;
                }

                foreach (Crude crude in crudeMode.Crudes)
                {
                    if (crude.Cuts == null)
                    {
                        continue;
                    }
                    
                    foreach (Cut cut in crude.Cuts)
                    {
                        if (cut.Properties == null)
                        {
                            continue;
                        }

                        foreach (Property prop in cut.Properties)
                        {
                            // The PIMS property name is converted by ReCutUtilities, and the
                            // Contains check keeps only one copy of each converted tag.
                            string valvariaTag = ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(prop.Name);
                            if (!tagsInExcelFile.Contains(valvariaTag))
                            {
                                tagsInExcelFile.Add(valvariaTag);
                            }
                        }
                    }
                }
            }
            
            foreach (MappingProperty prop in afaMap.Properties)
            {
                // Property infos live in the case-level PropInfoList and are matched by PIMS
                // property code, shared by all branches of the case.
                IValvariaCutCrudesPropertyInfo propInfo = afacase.PIMSTables.PropInfoList.FirstOrDefault(p => p.PIMSPropertyCode == prop.Tag);
                if (propInfo == null)
                {
                    propInfo = afacase.PIMSTables.CreatePropertyInfo(prop.Tag, afacase);
                }
                var propertyInsConfig = new VALVARIAPropertyInstanceInfo()
                {
                    PIMSTag = prop.Tag,

                    PropertyName = prop.PropertyInformation.PropertyName,
                    PropertyUnit = prop.PropertyInformation.PropertyUnit,

                    ParameterValue = prop.PropertyInformation.ParameterValue,
                    ParameterUnit = prop.PropertyInformation.ParameterUnit,
                    Method = prop.PropertyInformation.Method
                };

                // The unit table is resolved inside the loop, once for each property.
                IValvariaUnitTable unitTable = Container.Resolve<IValvariaUnitTable>();
                propInfo.PIMSPropertyDesc = prop.Desc;
                propInfo.AssayManagerPropName = prop.PropertyInformation.PropertyName;
                // The property instance is built from the mapping's name, unit, parameter value,
                // parameter unit and method, through the same helper UpdatePropertyMap uses.
                propInfo.AssayManagerPropInstance = VALVARIAUtility.CreatePropertyInstanceByInfo(afacase, unitTable, propertyInsConfig);
                propInfo.ExcelFormulaUseType = VALVARIACutCrudesPropertyExcelFormulaUseType.NewPhysicalProperty;
                propInfo.IsFormulaPreserved = false;
                propInfo.FirstCutData = "0";
                // IsFromPIMS is true only when the mapping tag appears among the converted tags
                // collected above from the proxy's assays.
                propInfo.IsFromPIMS = tagsInExcelFile.Contains(prop.Tag);
            }

            // The row keys are "All cuts" first, then the branch's distinct distillation cut tags.
            // This is the same list GetAllCuts builds.
            var allCutTags = new List<string>();
            allCutTags.Add("All cuts");
            var cutTags = GetCutTags(branchCutCrude);
            cutTags.ToList().ForEach(x =>
            {
                if (!allCutTags.Contains(x))
                {
                    allCutTags.Add(x);
                }
            });

            // Only property infos that received a property instance become columns of the table.
            var propertyTags = GetMappedPropertyTags(afacase.PIMSTables);
            
            // The dictionary is replaced, so earlier checked states are lost. The loop below walks
            // cutTags only, so the "All cuts" row keeps whatever the factory gives it.
            branchCutCrude.PropertyCutTableInfoDic = branchCutCrude.CreatePropertyCutTableInfoDic(allCutTags, propertyTags.ToList());
            foreach (string cutTag in cutTags)
            {
                foreach (string propTag in propertyTags)
                {
                    // The proxy is asked about every cut and property pair, even when the table
                    // has no cell for it. Only existing cells receive the answer.
                    var isCutPropertyExisting= AFAMPIMSServiceProxy.IsCutPropertyExisting(branchName, cutTag, propTag);
                    if (branchCutCrude.PropertyCutTableInfoDic.ContainsKey(cutTag) 
                        && branchCutCrude.PropertyCutTableInfoDic[cutTag].ContainsKey(propTag))
                    {
                        branchCutCrude.PropertyCutTableInfoDic[cutTag][propTag].IsChecked = isCutPropertyExisting;
                    }
                }
            }
        }

        /// <summary>
        /// Exactly two parameters are required: a case and a VALVARIAServiceMapping. Anything else
        /// does nothing.
        /// </summary>
        private void UpdateMappingData(VALVARIAServicerCommand command)
        {
            if (command.Input.ParameterLength != 2)
            {
                return;
            }

            object curCase = command.Input.Parameters.ElementAt(0);
            object mapping = command.Input.Parameters.ElementAt(1);

            if (!(curCase is IValvariaCase) || !(mapping is VALVARIAServiceMapping))
            {
                return;
            }

            IValvariaCase valvariaCase = curCase as IValvariaCase;
            VALVARIAServiceMapping afaMap = mapping as VALVARIAServiceMapping;
            UpdateMappingData(valvariaCase, afaMap);
        }

        /// <summary>
        /// Registers the mapping's mode with the proxy, then needs at least one branch. If no
        /// branch has the mapping's name, the first branch is renamed so that the Update steps find
        /// it. Branches ["Old"] with mapping "New" become ["New"]; branches ["A","B"] with mapping
        /// "C" become ["C","B"].
        /// </summary>
        private void UpdateMappingData(IValvariaCase valvariaCase, VALVARIAServiceMapping mapping)
        {
            if (valvariaCase == null || mapping == null)
            {
                return;
            }
            // The mode is registered even when the case has no branches and the method stops just
            // below.
            AFAMPIMSServiceProxy.AddNewModeByMapping(mapping);
            if (valvariaCase.PIMSTables.PIMSTableAssays == null ||
                valvariaCase.PIMSTables.PIMSTableAssays.Count == 0)
            {
                return;
            }

            if (valvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault(x =>
                    x.PIMSTableAssayName == mapping.BranchName) == null)
            {
                valvariaCase.PIMSTables.PIMSTableAssays.First().PIMSTableAssayName = mapping.BranchName;
            }

            // The same order as in CreatePimsDataMapping: cut and property maps before the
            // property-cut map that reads them.
            UpdateSeparationType(valvariaCase, mapping);
            UpdateCrudeMap(valvariaCase, mapping);
            UpdateCutMap(valvariaCase, mapping);
            UpdatePropertyMap(valvariaCase, mapping);
            UpdateFractionationMode(valvariaCase, mapping);
            UpdatePropertyCutMap(valvariaCase, mapping);
            if (!mapping.IsSharpSeparation)
            {
                UpdateTowerMap(valvariaCase, mapping);
            }
        }

        /// <summary>
        /// Rebuilds the branch's towers from the tower map. All existing towers are removed, then a
        /// tower is created for each map item, with its cuts typed from the map.
        /// </summary>
        private void UpdateTowerMap(IValvariaCase valvariaCase, VALVARIAServiceMapping mapping)
        {
            if (mapping.TowerMap == null || mapping.TowerMap.Items == null)
            {
                return;
            }
            if (valvariaCase == null)
            {
                return;
            }

            IValvariaPIMSTables pimsTables = valvariaCase.PIMSTables;
            if (pimsTables == null)
            {
                return;
            }
            IValvariaCutCrudes branchCutCrudes = GetBranchCutCrudes(pimsTables, mapping.BranchName);
            if (branchCutCrudes == null)
            {
                return;
            }

            // A ToList copy is enumerated so that Remove can change TowerList.Towers during the
            // loop.
            foreach (var tower in branchCutCrudes.TowerList.Towers.ToList())
            {
                // delete existing tower
                branchCutCrudes.TowerList.Remove(tower);
            }
            foreach (VALVARIAServiceTowerMapItem mapTower in mapping.TowerMap.Items)
            {
                // Since every tower was removed above, Find can only return a tower created
                // earlier in this loop. Map items that share a tower name therefore merge into one
                // tower.
                IValvariaCutCrudesTower tower = branchCutCrudes.TowerList.Find(mapTower.TowerName);
                if (tower == null)
                {
                    tower = branchCutCrudes.TowerList.Create(mapTower.TowerName);
                }
                if (mapTower.Cuts != null)
                {
                    // Each entry pairs a cut tag (Key) with a service cut type (Value). A cut
                    // already in the tower is reused and only its type may change.
                    foreach (var cut in mapTower.Cuts)
                    {
                        IValvariaCutCrudesTowerCut towerCut = tower.CutList.Find(cut.Key);
                        if (towerCut == null)
                        {
                            towerCut = tower.CutList.Create(cut.Key);
                        }
                        // Cut types not listed here (a loss cut, which the tower loss-cut step also
                        // adds untyped) leave a newly created cut with its default type, and a
                        // reused cut with the type it already had.
                        switch (cut.Value)
                        {
                            case VALVARIAServiceTowerCutType.Feed:
                                towerCut.Type = VALVARIACutCrudesTowerCutType.Feed;
                                break;
                            case VALVARIAServiceTowerCutType.Product:
                                towerCut.Type = VALVARIACutCrudesTowerCutType.Product;
                                break;
                            // The service value Ignore maps to the engine value Ignored. Every
                            // other listed value has a same-named engine value.
                            case VALVARIAServiceTowerCutType.Ignore:
                                towerCut.Type = VALVARIACutCrudesTowerCutType.Ignored;
                                break;
                            case VALVARIAServiceTowerCutType.LSR:
                                towerCut.Type = VALVARIACutCrudesTowerCutType.LSR;
                                break;
                            case VALVARIAServiceTowerCutType.A_Ave:
                                towerCut.Type = VALVARIACutCrudesTowerCutType.A_Ave;
                                break;
                            case VALVARIAServiceTowerCutType.A_Real:
                                towerCut.Type = VALVARIACutCrudesTowerCutType.A_Real;
                                break;
                            case VALVARIAServiceTowerCutType.HSR:
                                towerCut.Type = VALVARIACutCrudesTowerCutType.HSR;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the case-level property info list from the property map. Each item gets a new
        /// property info whose property instance is built from the item's name, unit, parameter
        /// value, parameter unit and method. Nothing happens without a container, because the unit
        /// table comes from it.
        /// </summary>
        private void UpdatePropertyMap(IValvariaCase valvariaCase, VALVARIAServiceMapping mapping)
        {
            if (mapping.PropertyMap == null || mapping.PropertyMap.Items == null)
            {
                return;
            }

            IValvariaPIMSTables pimsTables = valvariaCase.PIMSTables;
            if (pimsTables == null)
            {
                return;
            }
            if (Container == null)
            {
                return;
            }
            // Clearing first means any property not in the map disappears. This differs from
            // SetupPimsDataMapping, which reuses entries by tag.
            pimsTables.PropInfoList.Clear();
            foreach (VALVARIAServicePropertyMapItem prop in mapping.PropertyMap.Items)
            {
                IValvariaCutCrudesPropertyInfo propInfo = pimsTables.CreatePropertyInfo(prop.Tag, valvariaCase);
                var propertyInsConfig = new VALVARIAPropertyInstanceInfo()
                {
                    PIMSTag = prop.Tag,

                    PropertyName = prop.Name,
                    PropertyUnit = prop.Unit,

                    ParameterValue = prop.ParaValue,
                    ParameterUnit = prop.ParaUnit,
                    Method = prop.Method
                };

                IValvariaUnitTable unitTable = Container.Resolve<IValvariaUnitTable>();
                // If no instance is created, the property info still exists, but
                // GetMappedPropertyTags leaves it out of the property-cut table.
                var propertyInstance = VALVARIAUtility.CreatePropertyInstanceByInfo(valvariaCase, unitTable, propertyInsConfig);
                propInfo.AssayManagerPropInstance = propertyInstance;
                propInfo.AssayManagerPropName = prop.Name;
            }
        }

        /// <summary>
        /// Copies the mapping's sharp-separation flag onto the branch. Recut later reads IsSharpSep
        /// to choose between reading cut values directly and ExecuteScd.
        /// </summary>
        private void UpdateSeparationType(IValvariaCase valvariaCase, VALVARIAServiceMapping mapping)
        {
            if (valvariaCase == null)
            {
                return;
            }
            IValvariaPIMSTables pimsTables = valvariaCase.PIMSTables;
            if (pimsTables == null)
            {
                return;
            }
            IValvariaCutCrudes branchCutCrudes = GetBranchCutCrudes(pimsTables, mapping.BranchName);
            if (branchCutCrudes == null)
            {
                return;
            }
            branchCutCrudes.IsSharpSep = mapping.IsSharpSeparation;
        }
        
        /// <summary>
        /// Rebuilds the case-level setup list from the crude map and copies it into the branch's
        /// setup list. Each crude gets fixed defaults: current-model source, used in PIMS, Update
        /// action, a default status that depends on the case and the crude name, and the mapping's
        /// branch name.
        /// </summary>
        private void UpdateCrudeMap(IValvariaCase valvariaCase, VALVARIAServiceMapping mapping)
        {
            if (mapping.CrudeMap == null)
            {
                return;
            }
            
            IValvariaPIMSTables pimsTables = valvariaCase.PIMSTables;
            if (pimsTables == null)
            {
                return;
            }
            pimsTables.SetupList.Clear();
            foreach (VALVARIAServiceCrudeMapItem mapItem in mapping.CrudeMap.Items)
            {
                IValvariaCutCrudesSetUp setupInfo = pimsTables.CreateSetup(mapItem.Tag);
                setupInfo.PIMSCrudeName = mapItem.Name;
                string crudeSource = VALVARIABasicScreensResource.TextCurrentModelSource;
                setupInfo.Source = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(crudeSource);
                string currentlyUsedInPims = VALVARIAPimsRecutSetupSupport.CurrentlyUsedInPims.Yes;
                setupInfo.IsUsedInPIMSTable = VALVARIARecutUIEngineService.Setup
                    .GetEngineCurrentlyUsedInPimsFromUI(currentlyUsedInPims);
                string action = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update;
                setupInfo.Action = VALVARIARecutUIEngineService.Setup.GetEngineActionFromUI(action);
                // GetDefaultAssayStatus takes the case and the crude name, so the same crude can
                // get a different status in another case.
                string assayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(valvariaCase, mapItem.Name);
                setupInfo.AssayStatus = VALVARIARecutUIEngineService.Setup.GetEngineAssayStatusFromUI(assayStatus);
                setupInfo.SelectedBranchLibName = mapping.BranchName;

                if (!string.IsNullOrEmpty(setupInfo.PIMSCrudeName))
                {
                    setupInfo.AssayName = new List<string>() {setupInfo.PIMSCrudeName};
                }

                // The one-element Sources and BranchLibNames lists repeat Source and
                // SelectedBranchLibName.
                setupInfo.Sources = new List<int>() {setupInfo.Source};
                setupInfo.BranchLibNames = new List<string>() {setupInfo.SelectedBranchLibName};
                
                // This runs inside the loop, so each pass clears the branch list and copies every
                // setup made so far. With three crudes the branch list is rebuilt with 1, then 2,
                // then 3 entries. An empty map never reaches this point, so the branch list is not
                // cleared.
                var branchCutCrudes = GetBranchCutCrudes(pimsTables, mapping.BranchName);
                if (branchCutCrudes != null)
                {
                    // delete existing setup information
                    branchCutCrudes.SetupList.Clear();
                    pimsTables.SetupList.ToList().ForEach(sourceSetupInfo =>
                    {
                        var newSetupInfo = branchCutCrudes.CreateSetup(sourceSetupInfo.PIMSCrudeCode);
                        sourceSetupInfo.Copy(newSetupInfo);
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilds the branch's cut infos from the cut map. New boundary points start equal to the
        /// old ones, and no cut is marked non-distillation. The pure-component flag survives only
        /// if a component list can be resolved and finds a component by the cut's description.
        /// </summary>
        private void UpdateCutMap(IValvariaCase valvariaCase, VALVARIAServiceMapping mapping)
        {
            if (mapping == null || mapping.CutMap == null)
            {
                return;
            }
            IValvariaPIMSTables pimsTables = valvariaCase.PIMSTables;
            if (pimsTables == null)
            {
                return;
            }
            if (mapping == null || string.IsNullOrEmpty(mapping.BranchName))
            {
                return;
            }
            if (mapping.CutMap == null || mapping.CutMap.Items == null)
            {
                return;
            }
            IValvariaCutCrudes branchCutCrudes = GetBranchCutCrudes(pimsTables, mapping.BranchName);
            if (branchCutCrudes == null || branchCutCrudes.CutInfoList == null)
            {
                return;
            }
            branchCutCrudes.CutInfoList.Clear();
            foreach (VALVARIAServiceCutMapItem item in mapping.CutMap.Items)
            {
                IValvariaCutCrudesCutInfo cutInfo = branchCutCrudes.CreateCutInfo(item.Tag);
                
                cutInfo.PIMSCutDescription = item.Description;
                cutInfo.TemperatureUnit = item.Unit;
                cutInfo.OldIBP = VALVARIAPimsHostWrapperUtility.ParseCutBp(item.IBP); 
                cutInfo.OldFBP = VALVARIAPimsHostWrapperUtility.ParseCutBp(item.FBP);
                cutInfo.NewIBP = cutInfo.OldIBP;
                cutInfo.NewFBP = cutInfo.OldFBP;
                cutInfo.IsNonDistillationCut = false;
                cutInfo.IsPureComponent = item.IsPureComponent;
                // A cut flagged pure whose description is found in the component list stays pure;
                // if the description is not found, the flag becomes false. If PureComponentList is
                // null, the map's flag is kept as given.
                if (cutInfo.IsPureComponent && PureComponentList != null)
                {
                    // PureComponentList resolves the list from the container on every read, once
                    // per pure cut here.
                    IValvariaComponent component = PureComponentList.FindComponent(item.Description);
                    cutInfo.IsPureComponent = component != null;
                }
            }
        }

        /// <summary>
        /// Builds a new five-tag list on every read, so a caller that changes it does not affect
        /// later reads.
        /// </summary>
        private List<string> PureComponentTags
        {
            get { return new List<string>() {"NC1", "NC2", "NC3", "IC4", "NC4"}; }
        }

        /// <summary>
        /// Returns null when there is no container. Otherwise it resolves the component list anew
        /// each time.
        /// </summary>
        private IValvariaComponentList PureComponentList
        {
            get
            {
                if (Container == null)
                {
                    return null;
                }
                
                return Container.Resolve<IValvariaComponentList>();
            }
        }

        /// <summary>
        /// Returns the cut-crudes of the first branch whose name equals branchName under ordinal
        /// ==. It returns null if the tables, the branch list or a match is missing. Every Update
        /// step and Recut rely on it, so a name that does not match makes them skip their work
        /// without any message.
        /// </summary>
        private IValvariaCutCrudes GetBranchCutCrudes(IValvariaPIMSTables pimsTables, string branchName)
        {
            if (pimsTables == null || pimsTables.PIMSTableAssays == null)
            {
                return null;
            }
            IValvariaPIMSTableAssays branch = pimsTables.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == branchName);
            if (branch == null)
            {
                return null;
            }
            return branch.CutCrudes;
        }

        /// <summary>
        /// Rebuilds the branch's fractionation list with one model per cut in the cut map. The
        /// effective cut point is the parsed IBP, and the top and bottom SI default to 10 when not
        /// given. A cut with parsed IBP 350, no SITop and SIBottom 5 gives point 350, top 10,
        /// bottom 5.
        /// </summary>
        private void UpdateFractionationMode(IValvariaCase valvariaCase, VALVARIAServiceMapping mapping)
        {
            if (mapping == null || mapping.CutMap == null)
            {
                return;
            }
            IValvariaPIMSTables pimsTables = valvariaCase.PIMSTables;
            if (pimsTables == null)
            {
                return;
            }
            
            if (mapping == null || string.IsNullOrEmpty(mapping.BranchName))
            {
                return;
            }
            if (mapping.CutMap == null || mapping.CutMap.Items == null)
            {
                return;
            }
            IValvariaCutCrudes branchCutCrudes = GetBranchCutCrudes(pimsTables, mapping.BranchName);
            if (branchCutCrudes == null || branchCutCrudes.CrdFractionationList == null)
            {
                return;
            }
            branchCutCrudes.CrdFractionationList.Clear();
            foreach (var cut in mapping.CutMap.Items)
            {
                var cutTag = cut.Tag;
                var cutDesc = cut.Description;
                // Only IBP sets the effective cut point. The cut's FBP plays no part in the
                // fractionation model.
                double bp = VALVARIAPimsHostWrapperUtility.ParseCutBp(cut.IBP);

                double siTop = 10d;
                if (cut.SITop.HasValue)
                {
                    siTop = cut.SITop.Value;
                }
                double siBottom = 10d;
                if (cut.SIBottom.HasValue)
                {
                    siBottom = cut.SIBottom.Value;
                }

                IValvariaCutCrudesFracModelInfo info = branchCutCrudes.CreateFracModel(cutTag);
                info.PIMSCutDescription = cutDesc;
                info.EffectiveCutPoint = bp;
                info.SITop = siTop;
                info.SIBottom = siBottom;
                // Every model built here is marked as coming from PIMS.
                info.IsFromPIMS = true;
            }
        }

        /// <summary>
        /// Sets the branch's map mode, then rebuilds the property-cut table with rows for "All
        /// cuts" and the distillation cuts, and columns for the mapped property tags. For each cell
        /// that has a map item, it copies the checked state. In Adjust mode it also copies either a
        /// fixed adjustment value or a formula with its independent-property dictionary.
        /// </summary>
        private void UpdatePropertyCutMap(IValvariaCase valvariaCase, VALVARIAServiceMapping mapping)
        {
            if (mapping == null || string.IsNullOrEmpty(mapping.BranchName))
            {
                return;
            }
            if (mapping.PropCutMap == null || mapping.PropCutMap.Items == null)
            {
                return;
            }
            IValvariaPIMSTables pimsTables = valvariaCase.PIMSTables;
            if (pimsTables == null)
            {
                return;
            }
            IValvariaCutCrudes branchCutCrudes = GetBranchCutCrudes(pimsTables, mapping.BranchName);
            if (branchCutCrudes == null)
            {
                return;
            }
            SetPropertyCutMapMode(mapping, branchCutCrudes);
            // The rows come from CutInfoList, filled by UpdateCutMap, and the columns from
            // PropInfoList, filled by UpdatePropertyMap, so both must run first.
            var allCutTags = GetAllCuts(branchCutCrudes);
            var propertyTags = GetMappedPropertyTags(pimsTables);

            branchCutCrudes.PropertyCutTableInfoDic =
                branchCutCrudes.CreatePropertyCutTableInfoDic(allCutTags, propertyTags.ToList());
            foreach (string cutTag in allCutTags)
            {
                foreach (string propTag in propertyTags)
                {
                    // Unlike SetupPimsDataMapping, the "All cuts" row is included here and can be
                    // checked from the map. A cell without a map item keeps the factory default.
                    VALVARIAServicePropCutMapItem mapItem = mapping.PropCutMap.Find(cutTag, propTag);

                    if (mapItem != null &&
                        branchCutCrudes.PropertyCutTableInfoDic.ContainsKey(cutTag) &&
                        branchCutCrudes.PropertyCutTableInfoDic[cutTag].ContainsKey(propTag))
                    {
                        IValvariaPropertyCutTableInfo cellInfo = branchCutCrudes.PropertyCutTableInfoDic[cutTag][propTag];
                        cellInfo.IsChecked = mapItem.IsChecked;

                        if (mapping.PropCutMap.Type == VALVARIAServicePropCutMapType.Adjust)
                        {
                            // A non-null Value sets only AdjustmentValue and leaves the formula
                            // alone. Otherwise the formula and its dependency dictionary are set.
                            if (mapItem.PropAdjustment.Value != null)
                            {
                                cellInfo.AdjustmentValue = mapItem.PropAdjustment.Value;
                            }
                            else
                            {
                                cellInfo.AdjustmentFormula = mapItem.PropAdjustment.Formula;
                                Dictionary<string, string> dependentPropertyInstanceDic = 
                                    new Dictionary<string, string>();
                                foreach (VALVARIAIndepProp key in mapItem.PropAdjustment.IndepPropList)
                                {
                                    string engineKey = key.ConvertToEngineKey();
                                    string engineValue = key.ConvertToEngineValue();
                                    // Dictionary.Add throws ArgumentException on a duplicate key.
                                    // Two independent properties that convert to the same engine
                                    // key stop the update partway, with earlier cells already
                                    // changed.
                                    dependentPropertyInstanceDic.Add(engineKey, engineValue);
                                }
                                cellInfo.IndependentPropertyInstanceDic = dependentPropertyInstanceDic;
                            }    
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Maps the service map type to the branch's mode. Any type other than Normal or Adjust
        /// leaves the existing mode unchanged.
        /// </summary>
        private static void SetPropertyCutMapMode(VALVARIAServiceMapping mapping, IValvariaCutCrudes branchCutCrudes)
        {
            if (mapping.PropCutMap.Type == VALVARIAServicePropCutMapType.Normal)
            {
                branchCutCrudes.PropertyCutMapMode = VALVARIACutCrudesPropertyCutMapMode.Normal;
            }
            else if (mapping.PropCutMap.Type == VALVARIAServicePropCutMapType.Adjust)
            {
                branchCutCrudes.PropertyCutMapMode = VALVARIACutCrudesPropertyCutMapMode.Adjust;
            }
        }

        /// <summary>
        /// Cut info codes "LPG", "NAP", "NAP", "RES", with RES marked non-distillation, give ["All
        /// cuts", "LPG", "NAP"]. A cut literally coded "All cuts" is dropped by the Contains check.
        /// </summary>
        private List<string> GetAllCuts(IValvariaCutCrudes branchCutCrudes)
        {
            var allCutTags = new List<string>();
            allCutTags.Add("All cuts");
            var cutTags = GetCutTags(branchCutCrudes);
            cutTags.ToList().ForEach(x =>
            {
                if (!allCutTags.Contains(x))
                {
                    allCutTags.Add(x);
                }
            });

            return allCutTags;
        }

        /// <summary>
        /// Returns the distinct codes of the distillation cuts in CutInfoList order, or an empty
        /// list when there are no cut-crudes or no cut list.
        /// </summary>
        private IEnumerable<string> GetCutTags(IValvariaCutCrudes branchCutCrudes)
        {
            var normalCutTags = new List<string>();
            if (branchCutCrudes != null && branchCutCrudes.CutInfoList != null)
            {
                branchCutCrudes.CutInfoList.Where(x => !x.IsNonDistillationCut).Select(x => x.PIMSCutCode).ToList().ForEach(tag =>
                {
                    if (!normalCutTags.Contains(tag))
                    {
                        normalCutTags.Add(tag);
                    }
                }); 
            }

            return normalCutTags;
        }
        
        /// <summary>
        /// Returns the distinct codes of property infos that hold a property instance, in list
        /// order. It returns null, not an empty list, when the tables or their PropInfoList are
        /// null.
        /// </summary>
        private IEnumerable<string> GetMappedPropertyTags(IValvariaPIMSTables pimsTables)
        {
            var propertyTags = new List<string>();
            if (pimsTables == null || pimsTables.PropInfoList == null)
            {
                return null;
            }

            pimsTables.PropInfoList.Where(x => x.AssayManagerPropInstance != null).Select(x => x.PIMSPropertyCode).ToList().ForEach(tag =>
            {
                if (!propertyTags.Contains(tag))
                {
                    propertyTags.Add(tag);
                }
            });

            return propertyTags;
        }


        /// <summary>
        /// Expects a case and a branch name given as a string. Anything else does nothing.
        /// </summary>
        private void Recut(VALVARIAServicerCommand command)
        {
            if (command.Input.ParameterLength != 2)
            {
                return;
            }

            object curCase = command.Input.Parameters.ElementAt(0);
            object assay = command.Input.Parameters.ElementAt(1);

            if (!(curCase is IValvariaCase) || !(assay is string))
            {
                return;
            }
            
            IValvariaCase valvariaCase = curCase as IValvariaCase;
            string assayBranchName = assay as string;
            Recut(valvariaCase, assayBranchName);
        }

        /// <summary>
        /// Wraps the case, branch name and branch cut-crudes in one info object and runs the recut
        /// on the calling thread. A missing case, an empty name or an unknown branch ends it early.
        /// </summary>
        private void Recut(IValvariaCase valvariaCase, string assayBranchName)
        {
            if (valvariaCase == null || string.IsNullOrEmpty(assayBranchName))
            {
                return;
            }
            IValvariaCutCrudes cutCrudes = GetBranchCutCrudes(valvariaCase.PIMSTables, assayBranchName);
            if (cutCrudes == null)
            {
                return;
            }
            VALVARIAServicerRecutInfo recutInfo = new VALVARIAServicerRecutInfo()
            {
                ValvariaCase = valvariaCase,
                AssayBranchName = assayBranchName,
                CutCrudes = cutCrudes
            };
            // Overload resolution picks the VALVARIAServicerRecutInfo overload here. The object
            // overload serves callers that hold only an object.
            RecutInWorkThread(recutInfo);
        }

        /// <summary>
        /// Checks the type of the argument and forwards it to the typed overload. A null or a wrong
        /// type does nothing.
        /// </summary>
        private void RecutInWorkThread(object args)
        {
            if (args == null)
            {
                return;
            }
            if (!(args is VALVARIAServicerRecutInfo))
            {
                return;
            }
            VALVARIAServicerRecutInfo recutInfo = args as VALVARIAServicerRecutInfo;
            if (recutInfo == null)
            {
                return;
            }
            RecutInWorkThread(recutInfo);
        }

        private void RecutInWorkThread(VALVARIAServicerRecutInfo recutInfo)
        {
            if (recutInfo == null)
            {
                return;
            }
            IValvariaCase valvariaCase = recutInfo.ValvariaCase;
            string assayBranchName = recutInfo.AssayBranchName;
            IValvariaCutCrudes cutCrudes = recutInfo.CutCrudes;
            RecutInWorkThread(valvariaCase, assayBranchName, cutCrudes);
        }

        /// <summary>
        /// After the recut, the calling thread sleeps for two seconds, so each Recut command blocks
        /// its caller for at least that long beyond the work itself.
        /// </summary>
        private void RecutInWorkThread(IValvariaCase valvariaCase, string assayBranchName, IValvariaCutCrudes cutCrudes)
        {
            RecutWithSingleThreadInWorkThread(valvariaCase, assayBranchName, cutCrudes);
            System.Threading.Thread.Sleep(System.TimeSpan.FromSeconds(2));
        }
        
        /// <summary>
        /// Non-sharp branches are handed to ExecuteScdIfNeeded and nothing else happens. For sharp
        /// branches, the helper supplies the crude, property and cut tags, and the result list is
        /// prepared. Then, for each crude with a setup and a matching assay, the value of every
        /// checked cut and property pair is written to that crude's NewValue.
        /// </summary>
        private void RecutWithSingleThreadInWorkThread(IValvariaCase valvariaCase, string assayBranchName, IValvariaCutCrudes cutCrudes)
        {
            if (!cutCrudes.IsSharpSep)
            {
                ExecuteScdIfNeeded(valvariaCase, assayBranchName, cutCrudes);
                return;
            }
            
            VALVARIAServicerHelper helper = new VALVARIAServicerHelper(Container, valvariaCase, assayBranchName);
            var crudeTags = helper.GetCrudeTags();
            var propTags = helper.GetPropTags();
            var cutTags = helper.GetCutTags();
            // The result list must be prepared before the loop so that Find below locates entries.
            // Unchecked pairs are removed there, so Find returns null for them.
            InitializeResultList(cutCrudes, crudeTags, propTags, cutTags);

            foreach (string crudeTag in crudeTags)
            {
                // A crude tag without a setup, or whose crude name finds no assay, is skipped, and
                // its result values keep their initial state.
                IValvariaCutCrudesSetUp setupInfo = cutCrudes.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == crudeTag);
                if (setupInfo == null)
                {
                    continue;
                }
                IValvariaAssay assay = valvariaCase.FindAssay(setupInfo.PIMSCrudeName);
                if (assay == null)
                {
                    continue;
                }
                // IndexOf gives the first position, so with tags ["C1","C2","C3","C4"] at C3 the
                // value is 2*100/4 = 50. Integer division truncates, so 1*100/3 = 33.
                int i = crudeTags.IndexOf(crudeTag);
                int percent = i * 100 / crudeTags.Count;
                foreach (string propTag in propTags)
                {
                    foreach (string cutTag in cutTags)
                    {
                        if (GetCutPropertyIsChecked(cutCrudes, cutTag, propTag))
                        {
                            // The helper may return null, and that null is stored as the new
                            // value.
                            double? crudePropCutValue = helper.GetCutPropertyValue(assay, cutTag, propTag);
                            IValvariaCutCrudesResult result = cutCrudes.ResultList.Find(propTag, cutTag);
                            if (result == null)
                            {
                                continue;
                            }
                            IValvariaCutCrudesResultValue resultValue = result.ValueList.Find(crudeTag);
                            if (resultValue == null)
                            {
                                continue;
                            }
                            resultValue.NewValue = crudePropCutValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the case assays named by the branch setups, in setup order, skipping names that
        /// find no assay. It passes them with the branch name to the property value getter's
        /// ExecuteScd.
        /// </summary>
        private void ExecuteScdIfNeeded(IValvariaCase valvariaCase, string assayBranchName, IValvariaCutCrudes cutCrudes)
        {
            VALVARIAReCutPropertyValueGetter propertyValueGetter = new VALVARIAReCutPropertyValueGetter(Container, valvariaCase, cutCrudes);
            List<IValvariaAssay> listOfAssay = new List<IValvariaAssay>();
            foreach (IValvariaCutCrudesSetUp setupInfo in cutCrudes.SetupList)
            {
                IValvariaAssay assay = valvariaCase.FindAssay(setupInfo.PIMSCrudeName);
                if (assay != null)
                {
                    listOfAssay.Add(assay);
                }
            }
            propertyValueGetter.ExecuteScd(assayBranchName, listOfAssay);
        }

        /// <summary>
        /// Does the same work as the sharp path of the single-thread method, but processes crudes
        /// in parallel through Parallel.ForEach. It does not look at IsSharpSep. Each parallel body
        /// writes only the result values found for its own crude tag.
        /// </summary>
        private void RecutWithMultiThreadsInWorkThread(IValvariaCase valvariaCase, string assayBranchName, IValvariaCutCrudes cutCrudes)
        {
            VALVARIAServicerHelper helper = new VALVARIAServicerHelper(Container, valvariaCase, assayBranchName);
            var crudeTags = helper.GetCrudeTags();
            var propTags = helper.GetPropTags();
            var cutTags = helper.GetCutTags();
            InitializeResultList(cutCrudes, crudeTags, propTags, cutTags);
            
            // The parallel helper takes its case and cut-crudes from the servicer helper and asks
            // that helper again for the three tag lists.
            VALVARIAServicerRecutParallelHelper parallelHelper = new VALVARIAServicerRecutParallelHelper(helper);
            Parallel.ForEach(crudeTags, (crudeTag) => parallelHelper.Recut(crudeTag));
        }
        
        /// <summary>
        /// Creates result entries for every property, cut and crude, then removes each property and
        /// cut pair whose cell is not checked. With properties P1 and P2, cuts K1 to K3, and only
        /// (P1,K2) checked, just the P1/K2 entry is left, holding a value per crude.
        /// </summary>
        private void InitializeResultList(IValvariaCutCrudes cutCrudes, 
            List<string> crudeTags, List<string> propTags, List<string> cutTags)
        {
            // initialize resultList
            cutCrudes.ResultList.Intialize(propTags, cutTags, crudeTags);
            foreach (var propTag in propTags)
            {
                foreach (var cutTag in cutTags)
                {
                    if (!GetCutPropertyIsChecked(cutCrudes, cutTag, propTag))
                    {
                        cutCrudes.ResultList.Remove(propTag, cutTag);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the table is missing, the cut row is missing or the property column
        /// is missing. Only an existing cell can report true.
        /// </summary>
        private bool GetCutPropertyIsChecked(IValvariaCutCrudes cutCrudes, string cutTag, string propTag)
        {
            bool isChecked = false;
            if (cutCrudes != null &&
                cutCrudes.PropertyCutTableInfoDic != null && cutCrudes.PropertyCutTableInfoDic.ContainsKey(cutTag))
            {
                Dictionary<string, IValvariaPropertyCutTableInfo> dic = cutCrudes.PropertyCutTableInfoDic[cutTag];
                if (dic.ContainsKey(propTag))
                {
                    isChecked = dic[propTag].IsChecked;    
                }
            }

            return isChecked;
        }

        /// <summary>
        /// Expects a case and a branch name. The result list is added to Output even when it is
        /// null, which happens for an unknown branch or a branch with no results, so the caller
        /// then gets a null parameter.
        /// </summary>
        private void GetRecutResult(VALVARIAServicerCommand command)
        {
            if (command.Input.ParameterLength != 2)
            {
                return;
            }

            object curCase = command.Input.Parameters.ElementAt(0);
            object assay = command.Input.Parameters.ElementAt(1);

            if (!(curCase is IValvariaCase) || !(assay is string))
            {
                return;
            }
            
            IValvariaCase valvariaCase = curCase as IValvariaCase;
            string assayBranchName = assay as string;
            VALVARIARecuttingResultList resultList = GetRecutResult(valvariaCase, assayBranchName);
            command.Output.AddParameter(resultList);
        }
        
        /// <summary>
        /// The case and the branch name are only checked. Each recut view model then receives
        /// UpdateAllPimsCrudesInRecutList with null arguments.
        /// </summary>
        private void UpdateAllPimsCrudesInRecutList(VALVARIAServicerCommand command)
        {
            if (command.Input.ParameterLength != 2)
            {
                return;
            }

            object curCase = command.Input.Parameters.ElementAt(0);
            object assay = command.Input.Parameters.ElementAt(1);

            if (!(curCase is IValvariaCase) || !(assay is string))
            {
                return;
            }
            
            IValvariaCase valvariaCase = curCase as IValvariaCase;
            string assayBranchName = assay as string;
            if (valvariaCase == null || string.IsNullOrEmpty(assayBranchName))
            {
                return;
            }

            var recutViews = VALVARIAUtility.FindAllRecutViewModels(Container);
            if (recutViews != null)
            {
                recutViews.ForEach(x =>
                {
                    x.RunCommand("UpdateAllPimsCrudesInRecutList", null);
                });
            }
        }

        /// <summary>
        /// Converts the branch's ResultList with the result-list extension. It returns null for a
        /// missing case, an empty name, an unknown branch or a missing list.
        /// </summary>
        private VALVARIARecuttingResultList GetRecutResult(IValvariaCase valvariaCase, string assayBranchName)
        {
            if (valvariaCase == null || string.IsNullOrEmpty(assayBranchName))
            {
                return null;
            }
            IValvariaCutCrudes branchCutCrudes = GetBranchCutCrudes(valvariaCase.PIMSTables, assayBranchName);
            if (branchCutCrudes == null)
            {
                return null;
            }
            if (branchCutCrudes.ResultList == null)
            {
                return null;
            }
            
            return VALVARIACutCrudesResultListExtensions.CovertToRecuttingResultList(branchCutCrudes.ResultList);
        }

        /// <summary>
        /// Resolves the named entrance "VALVARIAPimsCutCrudesEntrance" and, if one is returned,
        /// opens its wizard with the default startup type.
        /// </summary>
        private void ShowSetupWizard()
        {
            IValvariaCutCrudesEntrance entrance = Container.Resolve<IValvariaCutCrudesEntrance>("VALVARIAPimsCutCrudesEntrance");
            if (entrance != null)
            {
                entrance.ShowWizard(VALVARIAReCutStartupType.Default);
            }
        }

        /// <summary>
        /// Needs exactly seven parameters and reads file names at indexes 2 to 6; indexes 0 and 1
        /// are not read. Any empty name stops the method before any file is opened. After loading,
        /// the data is stored through the proxy, the recut view models rebuild their UI data, and
        /// the servicer is marked as having data.
        /// </summary>
        private void IntializePimsDataByFile(VALVARIAServicerCommand command)
        {
            if (command.Input.ParameterLength != 7)
            {
                return;
            }

            var fileName1 = command.Input.Parameters.ElementAt(2) as string;
            var fileName2 = command.Input.Parameters.ElementAt(3) as string;
            var fileName3 = command.Input.Parameters.ElementAt(4) as string;
            var fileName4 = command.Input.Parameters.ElementAt(5) as string;
            var fileName5 = command.Input.Parameters.ElementAt(6) as string;
            if (string.IsNullOrEmpty(fileName1))
            {
                return;
            }
            if (string.IsNullOrEmpty(fileName2))
            {
                return;
            }
            if (string.IsNullOrEmpty(fileName3))
            {
                return;
            }
            if (string.IsNullOrEmpty(fileName4))
            {
                return;
            }
            if (string.IsNullOrEmpty(fileName5))
            {
                return;
            }

            // All five files are read before any proxy setter runs. A missing file or bad JSON
            // throws here and leaves the proxy's earlier data in place.
            var assayExcelFiles = DeserializeFromFile<AssayExcelFiles>(fileName1);
            var assayLibraryInfoList = DeserializeFromFile<IEnumerable<EntityBase>>(fileName2);
            var pimsAssays = DeserializeFromFile<Assays>(fileName3);
            var pimsSupplies = DeserializeFromFile<Supplies>(fileName4);
            var pimsDistillationUnits = DeserializeFromFile<DistillationUnits>(fileName5);
            
            AFAMPIMSServiceProxy.SetAssayExcelFiles(assayExcelFiles);
            AFAMPIMSServiceProxy.SetAssayLibraryInfoList(assayLibraryInfoList);
            AFAMPIMSServiceProxy.SetSuppies(pimsSupplies);
            AFAMPIMSServiceProxy.SetPimsAssays(pimsAssays);
            AFAMPIMSServiceProxy.SetDistillationUnits(pimsDistillationUnits);

            var viewModels = VALVARIAUtility.FindAllRecutViewModels(Container);
            if (viewModels != null)
            {
                // Only view models that are VALVARIAReCutViewModel are refreshed. The return
                // inside the lambda skips just that one item.
                viewModels.ToList().ForEach(x =>
                {
                    var recutViewModel = x as VALVARIAReCutViewModel;
                    if (recutViewModel == null)
                    {
                        return;
                    }
                    recutViewModel.CleanOldUIData();
                    // Old UI data is cleaned before the assay, buy and crude distillation
                    // structure is rebuilt from the new proxy data.
                    recutViewModel.UpdateAssayBuyCrdDistlStructure();
                });
            }
            // The servicer is resolved through this.Container, unlike IntializePimsData, which
            // uses the container passed as parameter 0.
            IValvariaPimsServicer servicer = Container.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
            servicer.IsDataRetrieved = true;
        }

        /// <summary>
        /// The file name is combined with the folder of the executing assembly. Path.Combine
        /// returns the second path alone when it is rooted, so absolute names are used as given.
        /// </summary>
        private T DeserializeFromFile<T>(string fileName)
        {
            FileStream fs = new FileStream(
                Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), 
                    fileName), FileMode.Open, FileAccess.Read);
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            return (T)ser.ReadObject(fs);
        }

        /// <summary>
        /// Runs one crude's recut for Parallel.ForEach. The case, the cut-crudes and the tag lists
        /// are captured once when the helper is constructed. _index counts finished crudes across
        /// all threads.
        /// </summary>
        public class VALVARIAServicerRecutParallelHelper
        {
            private VALVARIAServicerHelper _serviceHelper;
            private IValvariaCase _valvariaCase;
            private IValvariaCutCrudes _cutCrudes;

            private List<string> _crudeTags;
            private List<string> _propTags;
            private List<string> _cutTags;

            /// <summary>
            /// Shared by every parallel call and changed only through Interlocked, so concurrent
            /// increments are never lost.
            /// </summary>
            private int _index;

            public VALVARIAServicerRecutParallelHelper(VALVARIAServicerHelper serviceHelper)
            {
                this._serviceHelper = serviceHelper;
                this._valvariaCase = _serviceHelper.ValvariaCase;
                this._cutCrudes = _serviceHelper.CutCrudes;
                this._crudeTags = _serviceHelper.GetCrudeTags();
                this._propTags = _serviceHelper.GetPropTags();
                this._cutTags = _serviceHelper.GetCutTags();
            }

            public void Recut(string crudeTag)
            {
                RecutInOneParallel(_valvariaCase, _cutCrudes, _serviceHelper, _crudeTags, _propTags, _cutTags, crudeTag);
            }

            private void RecutInOneParallel(IValvariaCase valvariaCase, IValvariaCutCrudes cutCrudes,
                VALVARIAServicerHelper helper,
                List<string> crudeTags,
                List<string> propTags,
                List<string> cutTags,
                string crudeTag)
            {
                // Uses the same skip rules as the single-thread loop. A crude without a setup, or
                // without an assay found by its crude name, returns before being counted.
                IValvariaCutCrudesSetUp setupInfo = cutCrudes.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == crudeTag);
                if (setupInfo == null)
                {
                    return;
                }
                IValvariaAssay assay = valvariaCase.FindAssay(setupInfo.PIMSCrudeName);
                if (assay == null)
                {
                    return;
                }
                foreach (string propTag in propTags)
                {
                    foreach (string cutTag in cutTags)
                    {
                        if (GetCutPropertyIsChecked(cutCrudes, cutTag, propTag))
                        {
                            double? value = helper.GetCutPropertyValue(assay, cutTag, propTag);
                            IValvariaCutCrudesResult result = cutCrudes.ResultList.Find(propTag, cutTag);
                            if (result != null)
                            {
                                IValvariaCutCrudesResultValue resultValue = result.ValueList.Find(crudeTag);
                                if (resultValue != null)
                                {
                                    resultValue.NewValue = value;
                                }
                            }
                        }
                    }
                }
                // Skipped crudes are not counted. With four tags and one skipped, the count ends
                // at 3, and the last percent is 3*100/4 = 75.
                Interlocked.Increment(ref _index);
                int percent = _index * 100 / crudeTags.Count;
            }

            /// <summary>
            /// Repeats the outer class's lookup. The nested helper holds no reference to the outer
            /// servicer, so it cannot call the outer instance method.
            /// </summary>
            private bool GetCutPropertyIsChecked(IValvariaCutCrudes cutCrudes, string cutTag, string propTag)
            {
                bool isChecked = false;
                if (cutCrudes != null &&
                    cutCrudes.PropertyCutTableInfoDic != null && cutCrudes.PropertyCutTableInfoDic.ContainsKey(cutTag))
                {
                    Dictionary<string, IValvariaPropertyCutTableInfo> dic = cutCrudes.PropertyCutTableInfoDic[cutTag];
                    if (dic.ContainsKey(propTag))
                    {
                        isChecked = dic[propTag].IsChecked;
                    }
                }

                return isChecked;
            }
        }
    }
}
