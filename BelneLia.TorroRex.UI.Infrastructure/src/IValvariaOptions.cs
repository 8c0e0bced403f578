using System;
using System.Collections.Generic;
using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Business object representation of an TorroRex Option.
    /// </summary>
    public interface IValvariaOptions
    {
        #region Define Path And File

        /// <summary>
        /// Options and paths shared by the whole application.
        /// </summary>
        bool IsDebugEnvironment { get; set; }

        bool IsAutoMation { get; set; }

        /// <summary>
        /// Paths of the XML files that carry data to and from PIMS.
        /// </summary>
        string ASSAYXToValvariaXml { get; set; }

        string ASSAYXFromValvariaXml { get; set; }

        string BUYToValvariaXml { get; set; }

        string BUYFromValvariaXml { get; set; }

        string CRDDISTLToValvariaXml { get; set; }

        string CRDDISTLFromValvariaXml { get; set; }

        /// <summary>
        /// Paths of the PIMS mapping and message XML files.
        /// </summary>
        string PimsValvariaMappingDataXml { get; set; }

        string PimsValvariaMessageDataXml { get; set; }

        /// <summary>
        /// Set by SetPimsModelPathAndName.
        /// </summary>
        string PimsModelPath { get; set; }

        string PimsModelName { get; set; }

        string CurrentPimsBranch { get; set; }

        /// <summary>
        /// Gets or sets the run mode.
        /// </summary>
        /// <value>
        /// The run mode.
        /// </value>
        VALVARIARunMode RunMode { get; set;}

        /// <summary>
        /// Get PIMS crude codes set of existing AMTagMap items in the merged Assay Management case, whose assay status is Active or No Tag.
        /// </summary>
        List<string> ExistingAssaysPIMSCrudeCodeLst { get; set; }

        /// <summary>
        /// Get PIMS crude codes set of existing AMTagMap items in the merged Assay Management case, whose assay status is NOT Active, Deactive, Disabled.
        /// </summary>
        List<string> ExistingOtherPIMSCrudeCodeLst { get; set; }

        /// <summary>
        /// The PIMS crude codes of the setup that is now in progress.
        /// </summary>
        List<string> CurrrentPIMSCrudeCodeListInSetup { get; set; }

        /// <summary>
        /// Get all PIMS crude codes of existing AMTagMap items in the merged Assay Management case.
        /// </summary>
        List<string> GetAllExistingPIMSCrudeCodes();

        /// <summary>
        /// Fills in PimsModelPath and PimsModelName.
        /// </summary>
        void SetPimsModelPathAndName();

        /// <summary>
        /// Gives the name the case is saved under for the current PIMS model.
        /// </summary>
        string GetPimsModelSaveCaseName();

        /// <summary>
        /// The address of the PIMS service.
        /// </summary>
        string PimsServiceAddress { get; set; }


        /// <summary>
        /// Max recent cases number.
        /// </summary>
        int MaxRecentCasesNum { get; set; }

        /// <summary>
        /// Scale for plot symbol.
        /// </summary>
        double PlotSymbolScale { get; set; }

        /// <summary>
        /// Whether save case after update the assays.
        /// </summary>
        bool CaseSavedByUpdateAssays { get; set; }

        /// <summary>
        /// recorde current time
        /// </summary>
        /// <param name="comment">comment</param>
        void RecordCurrentTime(string comment);

        /// <summary>
        /// 将Alternative Cut的估算时间、标准误差与最大偏离值总结后，写入文件
        /// </summary>
        /// <param name="filename">文件名</param>
        void WriteLogToFile(string filename);

        /// <summary>
        /// clear timelist for new profile record
        /// </summary>
        void ClearTimeLog();

        /// <summary>
        /// insert new timelist for new profile record
        /// </summary>
        void InsertTimeLogRecord(DateTime time, string record, int index);

        /// <summary>
        /// Gets or sets the case path.
        /// </summary>
        /// <value>
        /// The case path.
        /// </value>
        string casePath { get; set; }

        /// <summary>
        /// Sum-of-squares residual values kept for the evaluation and for the basic setup.
        /// </summary>
        double evaluationSSR { get; set; }

        double BasicSetupSSR { get; set; }

        /// <summary>
        /// The start argument handed to the download worker.
        /// </summary>
        string DownloadWorkerStartArg { get; set; }

        /// <summary>
        /// Adds a line to the profile generation log.
        /// </summary>
        void AddMessageToProfileGenerateLogFile(string message);

        /// <summary>
        /// Gets or sets a value indicating whether this instance is show dialog on task bar.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is show dialog on task bar; otherwise, <c>false</c>.
        /// </value>
        bool IsShowDialogOnTaskBar { get; set; }

        /// <summary>
        /// Whether the Chevron parser is shown.
        /// </summary>
        bool IsShowChevronParser { get; set; }

        /// <summary>
        /// Gets or sets the start up argument of application.
        /// </summary>
        /// <value>
        /// The start up argument of application.
        /// </value>
        string AppStartArg { get; set; }
        

        /// <summary>
        /// Get flag for deciding whether we should add a NV or OI node in validation tree.
        /// </summary>
        int MolecularMethodNodeFlag { get; }

        /// <summary>
        /// The PIMS model name shown to the user.
        /// </summary>
        string PIMSModelDisplayName { get; set; }

        /// <summary>
        /// User Defined file path
        /// </summary>
        string CustomerPath { get; set; }

        /// <summary>
        ///  Allude user files path
        /// </summary>
        string LocalUserPath { get; }

        /// <summary>
        /// Allude temp files path
        /// </summary>
        string TempPath { get; }

        /// <summary>
        /// current id for open the hysys case
        /// </summary>
        string CurrentId { get; set; }

        /// <summary>
        /// The working path for SCD calculation.
        /// </summary>
        string ScdCalculationPath { get; set; }

        /// <summary>
        /// Stores a named object shared between modules; GetDataObject reads it back by the same
        /// name.
        /// </summary>
        void SetDataObject(string name, object data);

        object GetDataObject(string name);
        #endregion

        #region Restore Setting

        /// <summary>
        /// When app started, back up all setting value
        /// </summary>
        void BackupSetting();

        /// <summary>
        /// Restore the settings
        /// </summary>
        void RestoreSetting();
        #endregion
    }
}
