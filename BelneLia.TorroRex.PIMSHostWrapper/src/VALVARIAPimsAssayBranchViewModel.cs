using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// One PIMS model branch: its data object is the branch's PIMSModelAssayBranchData, its
    /// children are one node per workbook sheet followed by the branch's recut view model.
    /// The case keeps, per branch, the sheets under "workbook path[sheet]" (0 = enabled,
    /// 1 = suppressed) and the workbooks' last write times under the workbook path.
    /// </summary>
    public class VALVARIAPimsAssayBranchViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        private PIMSModelAssayBranchData _data;
        private bool _isDataConsistent = true;

        public VALVARIAPimsAssayBranchViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "VALVARIAPimsAssayBranchViewModel";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with this branch when IsDataConsistent changes.
        /// </summary>
        public event Action<VALVARIAPimsAssayBranchViewModel> IsDataConsistentChanged;

        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// False while the branch's workbooks changed since their times were saved in the case.
        /// </summary>
        public bool IsDataConsistent
        {
            get
            {
                return _isDataConsistent;
            }
            set
            {
                if (_isDataConsistent != value)
                {
                    _isDataConsistent = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsDataConsistent"));
                    }
                    if (IsDataConsistentChanged != null)
                    {
                        IsDataConsistentChanged(this);
                    }
                }
            }
        }

        public override void SetDataObject(object data)
        {
            _data = data as PIMSModelAssayBranchData;
        }

        public override object GetDataObject()
        {
            return _data;
        }

        /// <summary>
        /// The case's table entry of this branch, found by the branch name.
        /// </summary>
        public IValvariaPIMSTableAssays AssayBranch
        {
            get
            {
                IValvariaCase valvariaCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
                if (valvariaCase == null || valvariaCase.PIMSTables == null || valvariaCase.PIMSTables.PIMSTableAssays == null)
                {
                    return null;
                }
                return valvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault(x => string.Equals(x.PIMSTableAssayName, Name));
            }
        }

        /// <summary>
        /// The ids of the nodes from the root down to this branch, as the navigator finds them.
        /// </summary>
        public List<string> ActiveNodePath
        {
            get
            {
                List<string> path = new List<string>();
                for (IValvariaViewModel vm = this; vm != null; vm = vm.Parent)
                {
                    path.Insert(0, vm.DataId.ToString());
                }
                return path;
            }
        }

        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig
                {
                    MainFactoryKey = VALVARIAPimsAssayBranchScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject { ViewModel = this },
                    NodeDisplayText = Name
                };
            }
            set
            {
            }
        }

        private string PimsModelPath
        {
            get { return UnityContainer.Resolve<IValvariaOptions>().PimsModelPath; }
        }

        private List<VALVARIAPimsAssayBranchExcelViewModel> ExcelViewModels
        {
            get { return Children.OfType<VALVARIAPimsAssayBranchExcelViewModel>().ToList(); }
        }

        /// <summary>
        /// Adds a node per workbook sheet of the branch data, starting at the given child index;
        /// with publishChange each new node is announced to the branch grid.
        /// </summary>
        public void CreateExcelSheetSubNode(bool publishChange, int index)
        {
            if (_data == null || _data.ExcelFileList == null)
            {
                return;
            }
            foreach (PIMSAssayExcelFileData excelData in _data.ExcelFileList)
            {
                IValvariaViewModel excelVm = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPimsAssayBranchExcelViewModel");
                excelVm.SetDataObject(excelData);
                excelVm.Parent = this;
                Children.Insert(index++, excelVm);
                if (publishChange)
                {
                    PublishExcelChanged(excelVm as VALVARIAPimsAssayBranchExcelViewModel, ExcelChangedType.Add);
                }
            }
        }

        /// <summary>
        /// Saves in the case the state of the branch's sheets and the current last write time of
        /// each workbook, which later tell whether the workbooks changed; only the sheets and
        /// workbooks the branch holds now are kept.
        /// </summary>
        public void SaveSericeCheckData()
        {
            IValvariaPIMSTableAssays assayBranch = AssayBranch;
            if (assayBranch == null || _data == null || _data.ExcelFileList == null)
            {
                return;
            }
            assayBranch.PIMSTableExcelSheets = new Dictionary<string, int>();
            assayBranch.PIMSTableExcelTime = new Dictionary<string, DateTime>();
            foreach (PIMSAssayExcelFileData excelData in _data.ExcelFileList)
            {
                string path = excelData.GerExcelFilePath(PimsModelPath);
                assayBranch.PIMSTableExcelSheets[path + "[" + excelData.WorksheetName + "]"] = excelData.IsEnabled ? 0 : 1;
                assayBranch.PIMSTableExcelTime[path] = File.Exists(path) ? new FileInfo(path).LastWriteTime : DateTime.MinValue;
            }
        }

        public bool AllSheetsExist()
        {
            return ExcelViewModels.All(x => x.IsExcelFileAndSheetExisted);
        }

        /// <summary>
        /// False, with a message naming the workbook, when an enabled workbook of the branch is
        /// open in another program and so cannot be written.
        /// </summary>
        public bool CanUpdateExcelFile(ref string message)
        {
            message = string.Empty;
            foreach (string path in ExcelViewModels.Where(x => !x.IsSuppressed).Select(x => x.Data.GerExcelFilePath(PimsModelPath)).Distinct())
            {
                if (!File.Exists(path))
                {
                    continue;
                }
                try
                {
                    using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                    }
                }
                catch (IOException)
                {
                    message = string.Format(VALVARIAPimsWrapperResource.MessageExcelFileIsOpen, path);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// As above; showMessage shows the message to the user.
        /// </summary>
        public bool CanUpdateExcelFile(bool showMessage)
        {
            string message = string.Empty;
            bool canUpdate = CanUpdateExcelFile(ref message);
            if (!canUpdate && showMessage)
            {
                MessageBox.Show(message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return canUpdate;
        }

        /// <summary>
        /// The branch can update its PIMS tables when all its sheets exist and PIMS can be
        /// reached.
        /// </summary>
        public bool CanExecuteReCutPIMSCommand(object args)
        {
            return AllSheetsExist() && AFAMPIMSServiceProxy.canExecutePIMSCommunication();
        }

        public override void RunCommand(string commandname, object args)
        {
            if (commandname == "UpdateExcelUI")
            {
                UpdateExcelUI();
            }
        }

        /// <summary>
        /// After PIMS wrote the workbooks: the sheet nodes are rebuilt from the refreshed branch
        /// data, the workbook times are saved again, and the navigator node refreshes.
        /// </summary>
        private void UpdateExcelUI()
        {
            List<PIMSModelAssayBranchData> branches = AFAMPIMSServiceProxy.GetModelBranchs(PimsModelPath);
            PIMSModelAssayBranchData branchData = branches == null ? null : branches.FirstOrDefault(x => string.Equals(x.BranchName, Name));
            if (branchData == null)
            {
                return;
            }
            foreach (VALVARIAPimsAssayBranchExcelViewModel excelVm in ExcelViewModels)
            {
                Children.Remove(excelVm);
                PublishExcelChanged(excelVm, ExcelChangedType.Remove);
            }
            SetDataObject(branchData);
            CreateExcelSheetSubNode(true, 0);
            SaveSericeCheckData();
            IsDataConsistent = true;
            UpdateChildren();
            RaiseStatusChanged();
        }

        private void PublishExcelChanged(VALVARIAPimsAssayBranchExcelViewModel excelVm, ExcelChangedType option)
        {
            if (EventAggregator == null || excelVm == null)
            {
                return;
            }
            EventAggregator.GetEvent<VALVARIAPimsExcelChangedEvent>().Publish(new VALVARIAPimsExcelChangedEventArgs
            {
                BranchName = Name,
                excelVm = excelVm,
                option = option
            });
        }
    }
}
