/*
 * Shows a read-only grid of the Excel files under one PIMS assay branch, with one row per Excel
 * child holding the file path and a status text. Setting DataViewModel rebuilds Table from the
 * branch's children and subscribes UpdateData to VALVARIAPimsExcelChangedEvent. After that, add,
 * update and remove notifications change RawData in place instead of rebuilding it. Each change
 * reassigns the table's ItemsSource to RawData.DataRecords and raises a Table change, so the bound
 * grid refreshes. Records are matched to Excel view models by reference through their Tag, so
 * every record must carry one.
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
using System.Linq;
using System.Windows.Data;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
	internal class VALVARIAPimsAssayBranchGridControlViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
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
		VALVARIAPimsAssayBranchViewModel _DataViewModel;

		/// <summary>
		/// Records behind the grid: one per Excel child, with column [0] the path and column [1]
		/// the status.
		/// </summary>
		VALVARIADataCollection _rawData = new VALVARIADataCollection();
		private VALVARIADataCollection RawData
		{
			get
			{
				return _rawData;
			}
		}


		#endregion

		#region Constructor and Distructor and Initialization
		public VALVARIAPimsAssayBranchGridControlViewModel()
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

		public VALVARIAPimsAssayBranchViewModel DataViewModel
		{
			get
			{
				return _DataViewModel;
			}
			set
			{
				// The field is set before BuildData, which reads it; the subscription is made only
				// for a non-null model.
				_DataViewModel = value;
				BuildData();
				if (_DataViewModel != null)
				{
					_DataViewModel.EventAggregator.GetEvent<VALVARIAPimsExcelChangedEvent>().Subscribe(UpdateData);
				}
			}
		}

		private void UpdateData(VALVARIAPimsExcelChangedEventArgs args)
		{
			if (args == null || (DataViewModel == null))
			{
				return;
			}
			// Notifications for other branches are ignored by comparing branch names on this
			// branch's data object.
			if (args.BranchName != (DataViewModel.GetDataObject() as PIMSModelAssayBranchData).BranchName)
			{
				return;
			}
			// Any other option value leaves the rows unchanged.
			switch (args.option)
			{
				case ExcelChangedType.Update:
					UpdateRow(args.excelVm);
					break;
				case ExcelChangedType.Remove:
					RemoveRow(args.excelVm);
					break;
				case ExcelChangedType.Add:
					AddNewRow(args.excelVm);
					break;
				default:
					break;
			}
		}

		private void AddNewRow(VALVARIAPimsAssayBranchExcelViewModel vm)
		{
			// If a record already carries this view model, it is refreshed instead of a duplicate
			// row being added.
			if (RawData.DataRecords.Count > 0 && RawData.DataRecords.FirstOrDefault(record => vm == (record.Tag as VALVARIAPimsAssayBranchExcelViewModel)) != null)
			{
				UpdateRow(vm);
				return;
			}
			VALVARIADataRecord dr = new VALVARIADataRecord();
			dr.Tag = vm;
			IValvariaOptions option = DataViewModel.UnityContainer.Resolve<IValvariaOptions>();
			string path = vm.Data.GerExcelFilePath(option.PimsModelPath);
			dr.DataColumns.Add(path);
			dr.DataColumns.Add(getStatusFromAssayExcelVM(vm));
			RawData.DataRecords.Add(dr);
			// With no table built yet, only RawData changes; the next BuildData discards it
			// anyway.
			if (Table != null)
			{
				(Table as BindingDataTable).ItemsSource = RawData.DataRecords;
				OnPropertyChanged("Table");
			}
		}

		private void RemoveRow(VALVARIAPimsAssayBranchExcelViewModel vm)
		{
			// Removes only the first record tagged with vm; the loop is left right after, so
			// indexes never shift mid-scan.
			for (int i = 0; i < RawData.DataRecords.Count; i++)
			{
				VALVARIADataRecord dr = RawData.DataRecords[i];
				if ((dr.Tag as VALVARIAPimsAssayBranchExcelViewModel) == vm)
				{
					RawData.DataRecords.Remove(dr);
					if (Table == null)
					{
						break;
					}
					(Table as BindingDataTable).ItemsSource = RawData.DataRecords;
					OnPropertyChanged("Table");
					return;
				}
			}
		}

		private void UpdateRow(VALVARIAPimsAssayBranchExcelViewModel vm)
		{
			for (int i = 0; i < RawData.DataRecords.Count; i++)
			{
				VALVARIADataRecord dr = RawData.DataRecords[i];
				if ((dr.Tag as VALVARIAPimsAssayBranchExcelViewModel) == vm)
				{
					// The columns are rebuilt from scratch so [0] and [1] reflect the view model's
					// current path and state.
					dr.DataColumns.Clear();
					IValvariaOptions option = DataViewModel.UnityContainer.Resolve<IValvariaOptions>();
					string path = vm.Data.GerExcelFilePath(option.PimsModelPath);
					dr.DataColumns.Add(path);
					dr.DataColumns.Add(getStatusFromAssayExcelVM(vm));
					if (Table == null)
					{
						break;
					}
					(Table as BindingDataTable).ItemsSource = RawData.DataRecords;
					OnPropertyChanged("Table");
					return;
				}
			}
		}


		/// <summary>
		/// A null view model clears the grid; otherwise a new table replaces the old one and raises
		/// a Table change.
		/// </summary>
		public override void BuildData()
		{
			if (DataViewModel == null)
			{
				Table = null;
				return;
			}
			Table = BuildBindingData();
		}

		DataTable BuildBindingData()
		{
			BindingDataTable bdt = new BindingDataTable(CreateBindingFields());
			RawData.Clear();
			// Children that are not Excel view models are skipped; a branch without any gives an
			// empty grid.
			List<VALVARIAPimsAssayBranchExcelViewModel> vms = GetChildVMs(DataViewModel);
			foreach (VALVARIAPimsAssayBranchExcelViewModel vm in vms)
			{
				VALVARIADataRecord dr = new VALVARIADataRecord();
				dr.Tag = vm;
				IValvariaOptions option = DataViewModel.UnityContainer.Resolve<IValvariaOptions>();
				string path = vm.Data.GerExcelFilePath(option.PimsModelPath);
				dr.DataColumns.Add(path);
				dr.DataColumns.Add(getStatusFromAssayExcelVM(vm));
				RawData.DataRecords.Add(dr);
			}
			bdt.ItemsSource = RawData.DataRecords;
			return bdt;
		}

		IEnumerable<BindingDataColumn> CreateBindingFields()
		{
			List<BindingDataColumn> dataColumns = new List<BindingDataColumn>();
			dataColumns.Add(createNewDataColumn(VALVARIABasicScreensResource.TextExcelfile, "[0]"));
			// Binds the status column to record index [1], the value from
			// getStatusFromAssayExcelVM.
			dataColumns.Add(createNewDataColumn(VALVARIABasicScreensResource.TextStatus, "[1]"));
			return dataColumns;
		}

		private BindingDataColumn createNewDataColumn(string HeaderStr, string BindingPathStr)
		{
			VALVARIADataTag dataTag = new VALVARIADataTag();
			dataTag.DataType = VALVARIADataColumnType.Textbox;
			BindingDataColumn dataColumn = new BindingDataColumn(BindingPathStr);
			dataColumn.Header = HeaderStr;
			dataColumn.DefaultDataType = DataRow.StringType;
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
		/// Checks run in order: a missing file or sheet is reported before suppression, so a
		/// suppressed file that is also missing shows the not-found text.
		/// </summary>
		private string getStatusFromAssayExcelVM(VALVARIAPimsAssayBranchExcelViewModel vm)
		{
			if (!vm.IsExcelFileAndSheetExisted)
			{
				return VALVARIABasicScreensResource.TextNotFound;
			}
			if (vm.IsSuppressed)
			{
				return VALVARIABasicScreensResource.TextSuppres;
			}
			return VALVARIABasicScreensResource.TextActive;
		}
		#endregion
	}
}
