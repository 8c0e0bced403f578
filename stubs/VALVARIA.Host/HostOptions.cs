// Stand-in for the host program's options service (IValvariaOptions): keeps the paths and
// settings it is given. Paths default to folders under the user's local application data.
using System;
using System.Collections.Generic;
using System.IO;
using BelneLia.TorroRex.UI.Infrastructure;

namespace VALVARIA.Host
{
    public class HostOptions : IValvariaOptions
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public HostOptions(string customerPath)
        {
            CustomerPath = customerPath;
            casePath = customerPath;
            ScdCalculationPath = Path.Combine(customerPath, "SCD");
            RunMode = VALVARIARunMode.StandAlone;
            ExistingAssaysPIMSCrudeCodeLst = new List<string>();
            ExistingOtherPIMSCrudeCodeLst = new List<string>();
            CurrrentPIMSCrudeCodeListInSetup = new List<string>();
        }

        public bool IsDebugEnvironment { get; set; }
        public bool IsAutoMation { get; set; }
        public string ASSAYXToValvariaXml { get; set; }
        public string ASSAYXFromValvariaXml { get; set; }
        public string BUYToValvariaXml { get; set; }
        public string BUYFromValvariaXml { get; set; }
        public string CRDDISTLToValvariaXml { get; set; }
        public string CRDDISTLFromValvariaXml { get; set; }
        public string PimsValvariaMappingDataXml { get; set; }
        public string PimsValvariaMessageDataXml { get; set; }
        public string PimsModelPath { get; set; }
        public string PimsModelName { get; set; }
        public string CurrentPimsBranch { get; set; }
        public VALVARIARunMode RunMode { get; set; }
        public List<string> ExistingAssaysPIMSCrudeCodeLst { get; set; }
        public List<string> ExistingOtherPIMSCrudeCodeLst { get; set; }
        public List<string> CurrrentPIMSCrudeCodeListInSetup { get; set; }

        public List<string> GetAllExistingPIMSCrudeCodes()
        {
            var codes = new List<string>(ExistingAssaysPIMSCrudeCodeLst);
            codes.AddRange(ExistingOtherPIMSCrudeCodeLst);
            return codes;
        }

        /// <summary>The PIMS model path and name are the folder and name of the mapping file.</summary>
        public void SetPimsModelPathAndName()
        {
            if (!string.IsNullOrEmpty(PimsValvariaMappingDataXml))
            {
                PimsModelPath = Path.GetDirectoryName(PimsValvariaMappingDataXml);
                PimsModelName = Path.GetFileNameWithoutExtension(PimsValvariaMappingDataXml);
            }
        }

        public string GetPimsModelSaveCaseName()
        {
            return PimsModelPath + "\\" + PimsModelName + ".valvaria";
        }

        public string PimsServiceAddress { get; set; }
        public int MaxRecentCasesNum { get; set; }
        public double PlotSymbolScale { get; set; }
        public bool CaseSavedByUpdateAssays { get; set; }

        private readonly List<string> _timeLog = new List<string>();

        public void RecordCurrentTime(string comment)
        {
            _timeLog.Add(DateTime.Now.ToString("o") + " " + comment);
        }

        public void WriteLogToFile(string filename)
        {
            File.WriteAllLines(filename, _timeLog);
        }

        public void ClearTimeLog()
        {
            _timeLog.Clear();
        }

        public void InsertTimeLogRecord(DateTime time, string record, int index)
        {
            _timeLog.Insert(index, time.ToString("o") + " " + record);
        }

        public string casePath { get; set; }
        public double evaluationSSR { get; set; }
        public double BasicSetupSSR { get; set; }
        public string DownloadWorkerStartArg { get; set; }

        public void AddMessageToProfileGenerateLogFile(string message)
        {
            _timeLog.Add(message);
        }

        public bool IsShowDialogOnTaskBar { get; set; }
        public bool IsShowChevronParser { get; set; }
        public string AppStartArg { get; set; }
        public int MolecularMethodNodeFlag { get { return 0; } }
        public string PIMSModelDisplayName { get; set; }
        public string CustomerPath { get; set; }
        public string LocalUserPath { get { return CustomerPath; } }
        public string TempPath { get { return Path.GetTempPath(); } }
        public string CurrentId { get; set; }
        public string ScdCalculationPath { get; set; }

        public void SetDataObject(string name, object data)
        {
            _data[name] = data;
        }

        public object GetDataObject(string name)
        {
            object data;
            return _data.TryGetValue(name, out data) ? data : null;
        }

        private string _backup;

        public void BackupSetting()
        {
            _backup = CustomerPath;
        }

        public void RestoreSetting()
        {
            if (_backup != null)
            {
                CustomerPath = _backup;
            }
        }
    }
}
