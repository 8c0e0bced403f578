// Stand-in for the host program's document service (IValvariaDocument): holds the current case,
// the top view models of the host's tree (HostTree.cs) and the shell's commands, and builds the
// navigator's nodes. What the plug-ins' jobs go through keeps and returns what it is given; the
// rest of the host's document work is not part of this stand-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.DataType;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Infragistics.Windows.Ribbon;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.Host
{
    public class HostDocument : IValvariaDocument
    {
        private readonly ObservableCollection<IValvariaViewModel> _models = new ObservableCollection<IValvariaViewModel>();
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();
        private readonly IUnityContainer _container;
        private readonly IValvariaCaseManager _caseManager;
        private IValvariaCase _case;
        private string _fileName;

        /// <summary>
        /// The host opens its case with the case's node (HostTree.cs). It shows the screen of the node
        /// a plug-in navigates to and refreshes its tree when asked.
        /// </summary>
        public HostDocument(IUnityContainer container, IValvariaCase currentCase, IValvariaCaseManager caseManager)
        {
            _container = container;
            _case = currentCase;
            _caseManager = caseManager;
            UnitSets = new List<string>();
            _models.Add(new VALVARIACaseViewModel(this));
            if (container.IsRegistered<IEventAggregator>())
            {
                IEventAggregator events = container.Resolve<IEventAggregator>();
                events.GetEvent<VALVARIANavigatorToEvent>().Subscribe(NavigateTo);
                events.GetEvent<VALVARIARefreshTreeEvent>().Subscribe(e => RefreshCase(_case));
            }
        }

        /// <summary>Shows the screen of the node the path ends in (a view model's id), unless asked not to; the navigators select the node.</summary>
        private void NavigateTo(VALVARIANavigatorToEventArgs e)
        {
            Guid id;
            IValvariaViewModel vm = e.Path.Count > 0 && Guid.TryParse(e.Path.Last(), out id) ? GetViewModelByUUID(id) : null;
            SimpleNavigatorTreeNode node = vm != null && e.ShowScreen ? CreateNodeByViewModel(vm) : null;
            if (node != null)
            {
                node.ExecuteShowScreen(null);
                (node as VALVARIANavigatorTreeNode)?.ClearViewModel();
            }
        }

        private static Exception NotInStandIn()
        {
            return new NotSupportedException("Not part of the host stand-in.");
        }

        public IValvariaCase GetCurrentCase() { return _case; }

        public bool SetCurrentCase(IValvariaCase targetcase)
        {
            _case = targetcase;
            return true;
        }

        public void RefreshCase(IValvariaCase afamcase) { GetCurrentCaseModel().UpdateChildren(); }
        public void RefreshCurrentCaseCreatedForPims(IValvariaCase afamcase, string pimsModelName) { _case = afamcase; }

        /// <summary>An observable collection: the host's navigator adds the nodes of models added later.</summary>
        public IEnumerable<IValvariaViewModel> Models { get { return _models; } }

        public IValvariaViewModel GetCurrentCaseModel() { return GetViewModelByType(VALVARIAViewModelTypes.VALVARIACaseViewModel); }
        public IValvariaViewModel GetPimsTableModel() { return GetViewModelByType("VALVARIAPimsTableViewModel"); }
        public void AddEmptyAssay(string assayname, string type, VALVARIANewAssaysOptions option = null) { throw NotInStandIn(); }
        public bool UpdateCharacterizedAssays(List<IValvariaAssay> assays)
        {
            RefreshCase(_case);
            foreach (IValvariaAssay assay in assays)
            {
                GetAssayViewModelByUUID(assay.uuid).RaiseStatusChanged();
            }
            return true;
        }

        public void BlendAssays() { throw NotInStandIn(); }
        public bool CreateNewCase(string casename) { throw NotInStandIn(); }
        public IValvariaViewModel AddNewCase(string casename) { throw NotInStandIn(); }
        public void ClearDocument() { _models.Clear(); }
        public bool IsEmpty() { return _models.Count == 0; }
        public Guid CopyAssay(IValvariaAssay sourceAssay, string newAssayName, VALVARIANewAssaysOptions option = null) { throw NotInStandIn(); }

        /// <summary>
        /// Copies the named assays of the library (by its engine name) into the current case, refreshes
        /// the case's nodes and tells the plug-ins the assays were added, as the host does whenever
        /// assays are added to the case.
        /// </summary>
        public void SendLibraryAssaysToCase(List<string> AssayNameList, string libname)
        {
            IValvariaAssayLibrary library = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(_container.Resolve<IValvariaAssayLibraryManager>(), libname);
            var added = new VALVARIAAddAssaysEventArgs();
            foreach (string assayName in AssayNameList)
            {
                IValvariaAssay assay = library.CopyAssayToCase(assayName, _case, assayName);
                added.Items.Add(new VALVARIAAddAssayItem { AssayCode = assay.Description.PIMSTag, AssayName = assay.Name });
            }
            RefreshCase(_case);
            _container.Resolve<IEventAggregator>().GetEvent<VALVARIAAddAssaysEvent>().Publish(added);
        }

        public void RefreshCommands() { }
        public bool SaveDocument() { return FileName != null && SaveCase(_case, FileName); }
        public bool NewDocument() { throw NotInStandIn(); }
        public IValvariaViewModel OpenDocument(string filename) { throw NotInStandIn(); }
        public void RefreshCommandsExecuteStatus(EventArgs args) { }
        public IValvariaViewModel GetAssayViewModelByUUID(Guid assayID) { return GetViewModelByUUID(assayID); }
        public List<Guid> ReadBelneLiaFormatExcelFile(string fileName, List<string> importSheetNameList, VALVARIADownloadLog logFile) { throw NotInStandIn(); }
        public List<Guid> ReadResultOfBelneLiaFormatExcelFile(Dictionary<int, List<DataTable>> dsAssays, VALVARIADownloadLog logFile) { throw NotInStandIn(); }

        public string ApplicationTitle { get; set; }
        public CommonShellApplication Application { get; set; }
        /// <summary>The document's file is its case's file: the case manager saves the case under a name set here.</summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                if (_case is InMemoryCase inMemoryCase)
                {
                    inMemoryCase.FileName = value;
                }
            }
        }

        public XamRibbon MainRibbon { get; set; }
        public XamRibbon PropertyManageRibbon { get; set; }
        public ICommand SaveCommand { get { return GetCommand("Save"); } }
        public ICommand SaveAsCommand { get { return GetCommand("SaveAs"); } }
        public ICommand PrintPreviewCommand { get { return GetCommand("PrintPreview"); } }
        public ICommand PrintCommand { get { return GetCommand("Print"); } }
        public ICommand PrintSetupCommand { get { return GetCommand("PrintSetup"); } }
        public bool DisplayContextRibbon { get; set; }

        public bool SaveAsCaseFile()
        {
            ICommand saveAs = SaveAsCommand;
            if (saveAs == null || !saveAs.CanExecute(null))
            {
                return false;
            }
            saveAs.Execute(null);
            return true;
        }

        public void PublishUpdateUnitEvent() { }
        public void NavigateToCurrentBranchNode(string nodeName) { }
        public void InitializeGlobalUnitSet() { }

        public IValvariaViewModel GetViewModelByUUID(Guid uuid)
        {
            return _models.Select(m => m.DataId == uuid ? m : m.GetChildByUUID(uuid)).FirstOrDefault(m => m != null);
        }

        /// <summary>
        /// The navigator node of a view model, from its node configuration: its text, and the screen
        /// key and subject it publishes when selected. A view model without configuration has no node, as in
        /// the tree node's own children, except a branch's recut view model: its node opens the existing
        /// recut of the branch on the recut screen, in a pane named as the plug-ins name it when they close it.
        /// </summary>
        public SimpleNavigatorTreeNode CreateNodeByViewModel(IValvariaViewModel vm)
        {
            IEventAggregator events = _container.Resolve<IEventAggregator>();
            VALVARIANodeConfig config = vm.NodeConfig;
            if (config != null)
            {
                return new VALVARIANavigatorTreeNode
                {
                    Text = config.NodeDisplayText,
                    Key = vm.DataId.ToString(),
                    EventAggregator = events,
                    ScreenFactoryKey = config.MainFactoryKey,
                    ScreenSubject = config.MainSubject as ScreenSubject,
                    ViewModel = vm,
                    IsVisible = vm.IsEnable
                };
            }
            if (vm.Type != "VALVARIAReCutViewModel")
            {
                return null;
            }
            return new VALVARIANavigatorTreeNode
            {
                Text = "Recut",
                Key = vm.DataId.ToString(),
                EventAggregator = events,
                ScreenFactoryKey = VALVARIAScreenFactoryKeys.ReCutScreenFactory,
                ScreenSubject = new ReCutScreenSubject { ViewModel = vm, StartupType = VALVARIAReCutStartupType.OpenExisting }
            };
        }

        public bool ResetCommand(string commandname, ICommand cmd)
        {
            _commands[commandname] = cmd;
            return true;
        }

        public void RunCommand(string commandname, object args)
        {
            ICommand cmd = GetCommand(commandname);
            if (cmd != null && cmd.CanExecute(args))
            {
                cmd.Execute(args);
            }
        }

        public bool CanRunCommand(string commandname, object args)
        {
            ICommand cmd = GetCommand(commandname);
            return cmd != null && cmd.CanExecute(args);
        }

        /// <summary>Adds the PIMS tables node the PIMS plug-in registered; a host without that plug-in has none.</summary>
        public void AddPimsTableModel()
        {
            if (_container.IsRegistered<IValvariaViewModel>("VALVARIAPimsTableViewModel"))
            {
                IValvariaViewModel pimsTable = _container.Resolve<IValvariaViewModel>("VALVARIAPimsTableViewModel");
                _models.Add(pimsTable);
                // As for any node it adds, the host tells the navigators.
                _container.Resolve<IEventAggregator>().GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs { SubModels = new List<IValvariaViewModel> { pimsTable } });
            }
        }

        /// <summary>Adds the library folder with a node per custom library of the library configuration.</summary>
        public void AddLibraryModel() { _models.Add(new VALVARIALibraryViewModel(_container.Resolve<IEventAggregator>())); }
        public void RemoveTreeNode(NavigatorTreeNode node) { }

        public bool SaveCase(IValvariaCase caseobj, string filename)
        {
            _caseManager.SaveCaseAs(caseobj, filename, null);
            return true;
        }

        public void UpdateNodes(NavigatorTreeNode root) { }
        public RibbonGroup GetRibbonGroupByName(string groupname) { return null; }
        public List<string> UnitSets { get; private set; }
        public string SelectedUnitSetCase { get; set; }
        public void UnitSetChanged(string newUnitSet, string viewname, string oldvalue, string newvalue) { SelectedUnitSetCase = newUnitSet; }

        public IValvariaCase OpenCase(string filename) { throw NotInStandIn(); }

        public void CloseCase(IValvariaCase caseobj) { }

        public IValvariaViewModel GetViewModelBySID(string SID)
        {
            return _models.FirstOrDefault(m => m.IsMatchSID(SID));
        }

        public IValvariaViewModel GetViewModelByType(string vmtype)
        {
            return _models.Select(m => m.Type == vmtype ? m : m.GetChildByType(vmtype)).FirstOrDefault(m => m != null);
        }

        public void PublishHelpEvent(string helpid) { }
        public void SetupHelpEvent() { }

        public ICommand GetCommand(string cmdname)
        {
            ICommand cmd;
            return _commands.TryGetValue(cmdname, out cmd) ? cmd : null;
        }
    }
}
