using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// What the steps (tabs) of a branch's recut screen share: the table their grid shows, the
    /// branch data taken from the parent recut view model, and telling the branch that a user
    /// edit needs a recut.
    /// </summary>
    public abstract class VALVARIAReCutStepViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        private DataTable _table;

        protected VALVARIAReCutStepViewModel(IUnityContainer container, IEventAggregator eventAggregator, string type)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = type;
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        public IEventAggregator EventAggregator { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// The records the table shows; an edited cell is written back to the branch.
        /// </summary>
        protected VALVARIADataCollection RawData { get; } = new VALVARIADataCollection();

        protected VALVARIAReCutViewModel ReCutViewModel
        {
            get { return Parent as VALVARIAReCutViewModel; }
        }

        protected IValvariaCutCrudes CutCrudes
        {
            get { return ReCutViewModel == null ? null : ReCutViewModel.CutCrudeObject; }
        }

        protected IValvariaCase ValvariaCase
        {
            get { return ReCutViewModel == null ? null : ReCutViewModel.ValvariaCase; }
        }

        protected string BranchName
        {
            get { return (Parent != null && Parent.Parent != null) ? Parent.Parent.Name : string.Empty; }
        }

        /// <summary>
        /// Whether the branch separates sharply (cut information tab) or by the fractionation
        /// model (fractionation tab).
        /// </summary>
        public bool IsSharpSeparation
        {
            get { return ReCutViewModel == null || ReCutViewModel.IsSharpSeparation(); }
        }

        public override void BuildData()
        {
            RawData.Clear();
            if (CutCrudes != null)
            {
                BuildRecords();
            }
            BindingDataTable table = new BindingDataTable(CreateColumns());
            table.ItemsSource = RawData.DataRecords;
            Table = table;
            SetCellStyles(table);
        }

        /// <summary>
        /// Fills RawData from the branch; each record's Tag is the engine object it shows.
        /// </summary>
        protected abstract void BuildRecords();

        protected abstract List<BindingDataColumn> CreateColumns();

        /// <summary>
        /// Writes the edited cell (column index) of a record back to the branch.
        /// </summary>
        protected abstract void OnCellEdited(VALVARIADataRecord record, int columnIndex, object value);

        protected virtual void SetCellStyles(BindingDataTable table)
        {
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            int columnIndex;
            if (record == null || e.PropertyName == null || !int.TryParse(e.PropertyName.Trim('[', ']'), out columnIndex))
            {
                return;
            }
            OnCellEdited(record, columnIndex, record[columnIndex]);
        }

        protected static BindingDataColumn CreateColumn(int index, string header, double width, bool isReadOnly)
        {
            VALVARIADataColumnWithSetting column = new VALVARIADataColumnWithSetting("[" + index + "]");
            column.Header = header;
            column.Width = width;
            column.IsReadOnly = isReadOnly;
            column.CanSorting = false;
            column.BindingMode = isReadOnly ? BindingMode.OneWay : BindingMode.TwoWay;
            column.HeaderTextHorizontalAlignment = HorizontalAlignment.Left;
            return column;
        }

        /// <summary>
        /// The crudes of the branch need a recut, and the recut screen checks its steps again.
        /// </summary>
        protected void OnBranchChanged()
        {
            if (EventAggregator != null)
            {
                VALVARIAPimsHandleCurrentBranchRecutListEventArgs args = new VALVARIAPimsHandleCurrentBranchRecutListEventArgs();
                args.HandleType = VALVARIAPimsRecutListEditType.ChangeNeeded;
                args.CurrentBranchName = BranchName;
                EventAggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Publish(args);
            }
            if (Parent != null)
            {
                Parent.RunCommand("ValidateRecut", null);
            }
        }

        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "ClearDataTable":
                    RawData.Clear();
                    Table = null;
                    break;
                case "RefreshSharpSloppyStatus":
                    OnPropertyChanged("IsSharpSeparation");
                    break;
                default:
                    base.RunCommand(commandname, args);
                    break;
            }
        }
    }
}
