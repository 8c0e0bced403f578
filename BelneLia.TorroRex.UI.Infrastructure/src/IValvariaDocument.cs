namespace BelneLia.TorroRex.UI.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Infragistics.Windows.Ribbon;
    using BelneLia.TorroRex.Infrastructure;
    using Visualisation.CommonShell;
    using System.Data;
    using BelneLia.TorroRex.UI.Infrastructure.DataType;

    /// <summary>
    /// Business object representation of an TorroRex Case.
    /// </summary>
    public interface IValvariaDocument
    {
        /// <summary>
        /// Returns the case that is active now.
        /// </summary>
        IValvariaCase GetCurrentCase();

        /// <summary>
        /// Returns false when targetcase cannot be made current.
        /// </summary>
        bool SetCurrentCase(IValvariaCase targetcase);

        /// <summary>
        /// Rebuilds the views of the given case.
        /// </summary>
        void RefreshCase(IValvariaCase afamcase);

        /// <summary>
        /// Refreshes a case built for PIMS; pimsModelName is the model it belongs to.
        /// </summary>
        void RefreshCurrentCaseCreatedForPims(IValvariaCase afamcase, string pimsModelName);

        #region Models

        /// <summary>
        /// Every view model open in this document.
        /// </summary>
        IEnumerable<IValvariaViewModel> Models { get; }

        IValvariaViewModel GetCurrentCaseModel();
        IValvariaViewModel GetPimsTableModel();
        /// <summary>
        /// The option argument is optional; when it is null, default new-assay options are used.
        /// </summary>
        void AddEmptyAssay(string assayname, string type, VALVARIANewAssaysOptions option = null);
        /// <summary>
        /// Returns whether the characterized assays were written back.
        /// </summary>
        bool UpdateCharacterizedAssays(List<IValvariaAssay> assays);
        void BlendAssays();
        bool CreateNewCase(string casename);
        IValvariaViewModel AddNewCase(string casename);
        void ClearDocument();
        bool IsEmpty();
        /// <summary>
        /// Returns the Guid of the new copy.
        /// </summary>
        Guid CopyAssay(IValvariaAssay sourceAssay, string newAssayName, VALVARIANewAssaysOptions option = null);
        /// <summary>
        /// Copies the named assays from library libname into the current case.
        /// </summary>
        void SendLibraryAssaysToCase(List<string> AssayNameList, string libname);

        /// <summary>
        /// Refreshes state of commands within the application.
        /// </summary>
        void RefreshCommands();

        /// <summary>
        /// Saves the document.
        /// </summary>
        bool SaveDocument();

        /// <summary>
        /// Creates a new document.
        /// </summary>
        bool NewDocument();

        /// <summary>
        /// Opens the document from the specified file.
        /// </summary>
        /// <param name="filename">The file name.</param>
        IValvariaViewModel OpenDocument(string filename);

        /// <summary>
        /// Refreshes the execute status of commands.
        /// </summary>
        /// <param name="args">The args.</param>
        void RefreshCommandsExecuteStatus(EventArgs args);

        /// <summary>
        /// Gets the assay view model with specified assay id.
        /// </summary>
        /// <param name="assayID">The assay id.</param>
        IValvariaViewModel GetAssayViewModelByUUID(Guid assayID);

        /// <summary>
        /// Reads assays from an excel file of the default format.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="importSheetNameList">The sheets to import.</param>
        /// <param name="logFile">The download log.</param>
        List<Guid> ReadBelneLiaFormatExcelFile(string fileName, List<string> importSheetNameList, VALVARIADownloadLog logFile);

        /// <summary>
        /// Builds assays from data read out of an excel file of the default format.
        /// </summary>
        /// <param name="dsAssays">The assay data.</param>
        /// <param name="logFile">The download log.</param>
        List<Guid> ReadResultOfBelneLiaFormatExcelFile(Dictionary<int, List<DataTable>> dsAssays, VALVARIADownloadLog logFile);

        #endregion Models

        #region Core Application Members

        /// <summary>
        /// The title shown on the main window.
        /// </summary>
        string ApplicationTitle { get; set; }

        CommonShellApplication Application { get; set; }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        /// <value>
        /// The file name.
        /// </value>
        string FileName { get; set; }

        /// <summary>
        /// Gets or sets the main ribbon.
        /// </summary>
        /// <value>
        /// The main ribbon.
        /// </value>
        XamRibbon MainRibbon { get; set; }

        /// <summary>
        /// Gets or sets the property manage ribbon.
        /// </summary>
        /// <value>
        /// The property manage ribbon.
        /// </value>
        XamRibbon PropertyManageRibbon { get; set; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        ICommand SaveCommand { get; }

        /// <summary>
        /// Gets the save as command.
        /// </summary>
        /// <value>
        /// The save as command.
        /// </value>
        ICommand SaveAsCommand { get; }

        /// <summary>
        /// Gets the print preview command.
        /// </summary>
        /// <value>
        /// The print preview command.
        /// </value>
        ICommand PrintPreviewCommand { get; }

        /// <summary>
        /// Gets the print command.
        /// </summary>
        /// <value>
        /// The print command.
        /// </value>
        ICommand PrintCommand { get; }

        /// <summary>
        /// Gets the print setup command.
        /// </summary>
        /// <value>
        /// The print setup command.
        /// </value>
        ICommand PrintSetupCommand { get; }

        /// <summary>
        /// contextual group state
        /// </summary>
        bool DisplayContextRibbon { get; set; }

        /// <summary>
        /// in target case , save with case file format
        /// </summary>
        bool SaveAsCaseFile();

        #endregion Core Application Members

        /// <summary>
        /// Sends the unit-change event to subscribers.
        /// </summary>
        void PublishUpdateUnitEvent();

        /// <summary>
        /// Selects the navigator node with the given name.
        /// </summary>
        void NavigateToCurrentBranchNode(string nodeName);

        /// <summary>
        /// Sets up the unit set shared by all cases.
        /// </summary>
        void InitializeGlobalUnitSet();

        /// <summary>
        /// Get view model with specified uuid.
        /// </summary>
        /// <param name="uuid">The uuid.</param>
        IValvariaViewModel GetViewModelByUUID(Guid uuid);

        /// <summary>
        /// Create node.
        /// </summary>
        /// <param name="vm">The view model.</param>
        /// <returns></returns>
        SimpleNavigatorTreeNode CreateNodeByViewModel(IValvariaViewModel vm);

        /// <summary>
        /// Resets the command.
        /// </summary>
        /// <param name="commandname">The commandname.</param>
        /// <param name="cmd">The command.</param>
        /// <returns></returns>
        bool ResetCommand(string commandname, ICommand cmd);

        /// <summary>
        /// Runs the command.
        /// </summary>
        /// <param name="commandname">The commandname.</param>
        /// <param name="args">The args.</param>
        void RunCommand(string commandname, object args);

        /// <summary>
        /// Determines whether this instance [can run command] the specified commandname.
        /// </summary>
        /// <param name="commandname">The commandname.</param>
        /// <param name="args">The arguments.</param>
        /// <returns>
        ///   <c>true</c> if this instance can run command the specified commandname; otherwise, <c>false</c>.
        /// </returns>
        bool CanRunCommand(string commandname, object args);

        /// <summary>
        /// Add Pims table view model.
        /// </summary>
        void AddPimsTableModel();

        /// <summary>
        /// Add Assay library model.
        /// </summary>
        void AddLibraryModel();

        /// <summary>
        /// Remove node.
        /// </summary>
        /// <param name="node">The node.</param>
        void RemoveTreeNode(NavigatorTreeNode node);

        /// <summary>
        /// Writes caseobj to filename and returns whether the write succeeded.
        /// </summary>
        bool SaveCase(IValvariaCase caseobj, string filename);

        /// <summary>
        /// update node in navigator.
        /// </summary>
        void UpdateNodes(NavigatorTreeNode root);

        /// <summary>
        /// Gets the Ribbon group by name.
        /// </summary>
        /// <param name="groupname">The group name.</param>
        /// <returns></returns>
        RibbonGroup GetRibbonGroupByName(string groupname);

        /// <summary>
        /// Gets or sets the unit sets.
        /// </summary>
        /// <value>
        /// The unit sets.
        /// </value>
        List<string> UnitSets { get; }

        /// <summary>
        /// Gets or sets the selected unit set of the case.
        /// </summary>
        /// <value>
        /// The selected unit set case.
        /// </value>
        string SelectedUnitSetCase { get; set; }

        /// <summary>
        /// The old and new values are passed so listeners can compare them and refresh the view
        /// named by viewname.
        /// </summary>
        void UnitSetChanged(string newUnitSet, string viewname, string oldvalue, string newvalue);

        /// <summary>
        /// Open the case file and read the case
        /// </summary>
        /// <param name="filename">file name</param>
        /// <returns>read result</returns>
        IValvariaCase OpenCase(string filename);

        /// <summary>
        /// Closes the case and removes its views.
        /// </summary>
        void CloseCase(IValvariaCase caseobj);

        /// <summary>
        /// get viewmodel in application by id
        /// <param name="SID">target view model's SID</param>
        /// </summary>
        IValvariaViewModel GetViewModelBySID(string SID);

        /// <summary>
        /// get viewmodel in application by type
        /// <param name="vmtype">target view model's type</param>
        /// </summary>
        IValvariaViewModel GetViewModelByType(string vmtype);

        /// <summary>
        /// helpid picks the help topic.
        /// </summary>
        void PublishHelpEvent(string helpid);

        /// <summary>
        /// Subscribes to help events; call it before PublishHelpEvent.
        /// </summary>
        void SetupHelpEvent();

        /// <summary>
        /// get command in application by name
        /// <param name="cmdname">target command's name</param>
        /// </summary>
        ICommand GetCommand(string cmdname);
    }
}
