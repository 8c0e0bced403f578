/*
 * Shows a one-row, read-only grid for one Excel child of a PIMS assay branch. The row holds the
 * Excel file path, the time the owning branch has stored for that path, and the file's last write
 * time on disk. Setting DataViewModel first points the FileSystemWatcher at the file's folder
 * through OnViewModelChanged, then BuildData rebuilds Table through BuildBindingData, which
 * refills RawData. BuildBindingData and UpdateLastWriteTime share RawData: the builder creates the
 * single record, and UpdateLastWriteTime fills its third column both during the build and whenever
 * the watcher raises Changed.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Data;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
	internal class VALVARIAPimsAssayBranchExcelGridControlViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
	{
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string property)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		#endregion
		#region Variables and Properties
		DataTable _table;
		VALVARIAPimsAssayBranchExcelViewModel _DataViewModel;

		/// <summary>
		/// Records bound to the grid; BuildBindingData clears it and adds exactly one record.
		/// </summary>
		VALVARIADataCollection _rawData = new VALVARIADataCollection();
		/// <summary>
		/// A single watcher is reused across view model changes; its Path, Filter and handler are
		/// set again for each new Excel file.
		/// </summary>
		FileSystemWatcher watcher = new FileSystemWatcher();
		private VALVARIADataCollection RawData
		{
			get
			{
				return _rawData;
			}
		}


		#endregion

		#region Constructor and Distructor and Initialization
		public VALVARIAPimsAssayBranchExcelGridControlViewModel()
			: base()
		{
		}



		#endregion
		#region Public Methods
		public DataTable Table
		{
			get
			{
				return _table;
			}
			private set
			{
				_table = value;
				OnPropertyChanged("Table");
			}
		}

		public VALVARIAPimsAssayBranchExcelViewModel DataViewModel
		{
			get
			{
				return _DataViewModel;
			}
			set
			{
				// Runs before the field is replaced so the old model can be compared; BuildData
				// must run after, because it reads DataViewModel.
				OnViewModelChanged(_DataViewModel, value);
				_DataViewModel = value;
				BuildData();
			}
		}

		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		private void OnViewModelChanged(VALVARIAPimsAssayBranchExcelViewModel oldVm, VALVARIAPimsAssayBranchExcelViewModel newVm)
		{
			// When a different model replaces a non-null one, the handler is detached before being
			// attached for the new file; otherwise it is only attached. A null new model or a
			// missing file leaves nothing watched.
			if (oldVm != null && oldVm != newVm)
			{
				watcher.Changed -= new FileSystemEventHandler(watcher_Changed);
				if (newVm == null)
				{
					return;
				}
				IValvariaOptions option = newVm.UnityContainer.Resolve<IValvariaOptions>();
				string path = newVm.Data.GerExcelFilePath(option.PimsModelPath);
				if (System.IO.File.Exists(path))
				{
					System.IO.FileInfo fileinfo = new System.IO.FileInfo(path);
					watcher.Path = fileinfo.DirectoryName;
					// Only size and attribute changes raise Changed.
					watcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.Size;
					// The filter uses the extension only, e.g. a path ending ".xlsx" gives
					// "*.xlsx", so a change to any such file in the folder refreshes the watched
					// file's time.
					watcher.Filter = "*" + fileinfo.Extension;
					watcher.Changed += new FileSystemEventHandler(watcher_Changed);
					watcher.EnableRaisingEvents = true;
				}
			}
			else
			{
				if (newVm == null)
				{
					return;
				}
				IValvariaOptions option = newVm.UnityContainer.Resolve<IValvariaOptions>();
				string path = newVm.Data.GerExcelFilePath(option.PimsModelPath);

				if (System.IO.File.Exists(path))
				{
					FileInfo fileinfo = new FileInfo(path);
					watcher.Path = fileinfo.DirectoryName;
					watcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.Size;
					watcher.Filter = "*" + fileinfo.Extension;
					watcher.Changed += new FileSystemEventHandler(watcher_Changed);
					watcher.EnableRaisingEvents = true;
				}
			}
		}

		private void watcher_Changed(object sender, FileSystemEventArgs e)
		{
			UpdateLastWriteTime();
		}

		private void UpdateLastWriteTime()
		{
			// Acts only when RawData holds exactly one record, the one BuildBindingData creates;
			// if the file no longer exists, the previous value is kept.
			if (RawData != null && RawData.DataRecords != null && RawData.DataRecords.Count == 1)
			{
				IValvariaOptions option = DataViewModel.UnityContainer.Resolve<IValvariaOptions>();
				string path = DataViewModel.Data.GerExcelFilePath(option.PimsModelPath);
				if (!File.Exists(path))
				{
					return;
				}
				FileInfo fileinfo = new FileInfo(path);
				VALVARIADataRecord dr = RawData.DataRecords.FirstOrDefault();
				// Index 2 is the column bound to "[2]", written with the "yyyy-MM-dd HH:mm:ss"
				// pattern.
				dr.DataColumns[2] = fileinfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
			}
		}

		public override void BuildData()
		{
			if (DataViewModel == null)
			{
				// With no view model the grid is cleared rather than left showing the previous
				// file.
				Table = null;
				return;
			}
			Table = BuildBindingData();
		}

		DataTable BuildBindingData()
		{
			BindingDataTable bdt = new BindingDataTable(CreateBindingFields());
			// Cleared first so the new record ends up as the only one, which UpdateLastWriteTime
			// depends on.
			RawData.Clear();
			VALVARIAPimsAssayBranchViewModel parentVm = getProperParentVM(DataViewModel);
			VALVARIADataRecord dr = new VALVARIADataRecord();
			RawData.DataRecords.Add(dr);
			// Tag links the row back to the Excel view model it describes.
			dr.Tag = DataViewModel;
			IValvariaOptions option = DataViewModel.UnityContainer.Resolve<IValvariaOptions>();
			string path = DataViewModel.Data.GerExcelFilePath(option.PimsModelPath);
			dr.DataColumns.Add(path);
			if (parentVm != null)
			{
				string s = null;
				// Column [1] gets the branch's stored time for this exact path, or null when there
				// is no parent branch, no time map or no entry for the path.
				if (parentVm.AssayBranch != null && parentVm.AssayBranch.PIMSTableExcelTime != null && parentVm.AssayBranch.PIMSTableExcelTime.ContainsKey(path))
				{
					s = parentVm.AssayBranch.PIMSTableExcelTime[path].ToString("yyyy-MM-dd HH:mm:ss");
				}
				dr.DataColumns.Add(s);
			}
			else
			{
				string s = null;
				dr.DataColumns.Add(s);
			}
			string status = null;
			// Adds a null at index 2 so UpdateLastWriteTime has a slot to overwrite.
			dr.DataColumns.Add(status);

			// Called after the record is added, so the count-of-one check passes and column [2] is
			// filled before the grid binds.
			UpdateLastWriteTime();

			bdt.ItemsSource = RawData.DataRecords;
			return bdt;
		}
		/// <summary>
		/// Column order must match the order values are added to each record: path, branch time,
		/// last write time.
		/// </summary>
		IEnumerable<BindingDataColumn> CreateBindingFields()
		{
			List<BindingDataColumn> dataColumns = new List<BindingDataColumn>();
			dataColumns.Add(createNewDataColumn(VALVARIABasicScreensResource.TextExcelfile, "[0]"));
			dataColumns.Add(createNewDataColumn(VALVARIABasicScreensResource.TextTimeInCurrentCase, "[1]"));
			dataColumns.Add(createNewDataColumn(VALVARIABasicScreensResource.TextLastEditTime, "[2]"));
			return dataColumns;
		}

		private BindingDataColumn createNewDataColumn(string HeaderStr, string BindingPathStr)
		{
			VALVARIADataTag dataTag = new VALVARIADataTag();
			dataTag.DataType = VALVARIADataColumnType.Textbox;
			BindingDataColumn dataColumn = new BindingDataColumn(BindingPathStr);
			dataColumn.Header = HeaderStr;
			dataColumn.DefaultDataType = DataRow.StringType;
			// The Excel file column is 350 wide and all others 180; the choice is made by
			// comparing header text.
			dataColumn.Width = string.Equals(HeaderStr, VALVARIABasicScreensResource.TextExcelfile) ? 350 : 180;
			dataColumn.Tag = dataTag;
			dataColumn.IsColumnSelected = true;
			dataColumn.BindingMode = System.Windows.Data.BindingMode.OneWay;
			dataColumn.CanSorting = false;
			dataColumn.IsReadOnly = true;
			return dataColumn;

		}

		private List<VALVARIAPimsAssayBranchExcelViewModel> GetChildVMs(VALVARIAPimsAssayBranchViewModel DataVM)
		{
			List<VALVARIAPimsAssayBranchExcelViewModel> childModels = new List<VALVARIAPimsAssayBranchExcelViewModel>();
			if (DataVM == null || DataVM.Children == null)
			{
				return childModels;
			}
			for (int i = 0; i < DataVM.Children.Count; i++)
			{
				if (DataVM.Children[i] is VALVARIAPimsAssayBranchExcelViewModel)
				{
					childModels.Add(DataVM.Children[i] as VALVARIAPimsAssayBranchExcelViewModel);
				}
			}
			return childModels;
		}

		/// <summary>
		/// Walks from vm itself up the Parent chain and returns the first branch view model found,
		/// or null when the chain ends without one.
		/// </summary>
		private VALVARIAPimsAssayBranchViewModel getProperParentVM(IValvariaViewModel vm)
		{
			VALVARIAPimsAssayBranchViewModel BranchVm = null;
			for (; vm != null; vm = vm.Parent)
			{
				if (vm is VALVARIAPimsAssayBranchViewModel)
				{
					BranchVm = vm as VALVARIAPimsAssayBranchViewModel;
					break;
				}
			}
			return BranchVm;
		}

		/// <summary>
		/// Same walk as getProperParentVM, but stops at the branches collection type instead.
		/// </summary>
		private VALVARIAPimsAssayBranchesViewModel getTopProperParentVM(IValvariaViewModel vm)
		{
			VALVARIAPimsAssayBranchesViewModel BranchVm = null;
			for (; vm != null; vm = vm.Parent)
			{
				if (vm is VALVARIAPimsAssayBranchesViewModel)
				{
					BranchVm = vm as VALVARIAPimsAssayBranchesViewModel;
					break;
				}
			}
			return BranchVm;
		}
		#endregion
	}
}
