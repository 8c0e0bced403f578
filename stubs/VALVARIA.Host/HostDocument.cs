// Stand-in for the host program's document service (IValvariaDocument): holds the current case,
// the top view models and the shell's commands. What the plug-ins' jobs go through keeps and
// returns what it is given; the rest of the host's document work is not part of this stand-in.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Input;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.DataType;
using BelneLia.Visualisation.CommonShell;
using Infragistics.Windows.Ribbon;

namespace VALVARIA.Host
{
    public class HostDocument : IValvariaDocument
    {
        private readonly List<IValvariaViewModel> _models = new List<IValvariaViewModel>();
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();
        private readonly Dictionary<string, IValvariaCase> _openCases = new Dictionary<string, IValvariaCase>();
        private readonly IValvariaCaseManager _caseManager;
        private IValvariaCase _case;

        public HostDocument(IValvariaCase currentCase, IValvariaCaseManager caseManager)
        {
            _case = currentCase;
            _caseManager = caseManager;
            UnitSets = new List<string>();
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

        public void RefreshCase(IValvariaCase afamcase) { }
        public void RefreshCurrentCaseCreatedForPims(IValvariaCase afamcase, string pimsModelName) { _case = afamcase; }

        public IEnumerable<IValvariaViewModel> Models { get { return _models; } }

        /// <summary>Adds a top view model, as the host does when it builds its navigator tree.</summary>
        public void AddModel(IValvariaViewModel model) { _models.Add(model); }

        public IValvariaViewModel GetCurrentCaseModel() { return GetViewModelByType(VALVARIAViewModelTypes.VALVARIACaseViewModel); }
        public IValvariaViewModel GetPimsTableModel() { return GetViewModelByType("VALVARIAPimsTableViewModel"); }
        public void AddEmptyAssay(string assayname, string type, VALVARIANewAssaysOptions option = null) { throw NotInStandIn(); }
        public bool UpdateCharacterizedAssays(List<IValvariaAssay> assays) { return true; }
        public void BlendAssays() { throw NotInStandIn(); }
        public bool CreateNewCase(string casename) { throw NotInStandIn(); }
        public IValvariaViewModel AddNewCase(string casename) { throw NotInStandIn(); }
        public void ClearDocument() { _models.Clear(); }
        public bool IsEmpty() { return _models.Count == 0; }
        public Guid CopyAssay(IValvariaAssay sourceAssay, string newAssayName, VALVARIANewAssaysOptions option = null) { throw NotInStandIn(); }
        public void SendLibraryAssaysToCase(List<string> AssayNameList, string libname) { throw NotInStandIn(); }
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
        public string FileName { get; set; }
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

        public SimpleNavigatorTreeNode CreateNodeByViewModel(IValvariaViewModel vm) { return new SimpleNavigatorTreeNode { Text = vm.Name, Key = vm.SID }; }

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

        public void AddPimsTableModel() { }
        public void AddLibraryModel() { }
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

        public IValvariaCase OpenCase(string filename)
        {
            IValvariaCase opened;
            return _openCases.TryGetValue(filename, out opened) ? opened : null;
        }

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
