/*
 * Builds the final wizard grid from what two sibling steps hold: the cut list from
 * DefineMicroCutViewModel and the selected property tags from SelectPropertiesViewModel, both
 * fetched through RunCommand with a result object. BuildData runs each time this step is navigated
 * to, so the grid follows the latest edits of the earlier steps. The property cells use
 * CellTemplate, which the view supplies with the "SetControlTemplate" command; it must arrive
 * before BuildData for the columns to use it.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Last step of the micro cut wizard: one row per micro cut of the define micro cut step, one
    /// check cell per property selected in the select properties step, all checked at first.
    /// </summary>
    public class SelectCutPropertyCellViewModel : VALVARIAGenerateMicroCutBasicViewModel
    {
        private DataTable _table;
        /// <summary>
        /// Records shared with the grid; every BuildData clears and refills them, so earlier check
        /// states are not kept.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        public SelectCutPropertyCellViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "SelectCutPropertyCellViewModel";
            TextStepTitle = "Select Cut Property";
        }

        /// <summary>
        /// The template the property cells are shown with.
        /// </summary>
        public ControlTemplate CellTemplate { get; set; }

        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        public override void BuildData()
        {
            // A missing sibling or a result of another type gives an empty list, so the grid then
            // has only the tag column or no rows.
            List<AFAMUICut> cuts = AskSibling("DefineMicroCutViewModel", "GetCutsList") as List<AFAMUICut> ?? new List<AFAMUICut>();
            List<string> properties = AskSibling("SelectPropertiesViewModel", "GetSelectedProperties") as List<string> ?? new List<string>();

            List<BindingDataColumn> columns = new List<BindingDataColumn>
            {
                new VALVARIADataColumnWithSetting("[0]") { Header = VALVARIABasicScreensResource.TextCutTagColumn, DefaultDataType = DataRow.StringType, IsReadOnly = true, Width = 120 }
            };
            // Column i+1 binds cell i+1 of each record, matching the order in which cells are
            // added below; with 2 properties the columns are [0], [1] and [2].
            for (int i = 0; i < properties.Count; i++)
            {
                columns.Add(new VALVARIADataColumnWithSetting("[" + (i + 1) + "]")
                {
                    Header = properties[i],
                    DefaultDataType = DataRow.BooleanType,
                    BindingMode = BindingMode.TwoWay,
                    Width = 80,
                    NormalTemplate = CellTemplate
                });
            }

            _rawData.Clear();
            foreach (AFAMUICut cut in cuts)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(cut.Tag);
                // One true per property, in column order: 3 cuts and 2 properties give 3 rows of
                // tag, true, true.
                properties.ForEach(p => record.DataColumns.Add(true));
                _rawData.DataRecords.Add(record);
            }
            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = _rawData.DataRecords;
            Table = table;
        }

        public override void RunCommand(string commandname, object args)
        {
            if (commandname == "SetControlTemplate")
            {
                CellTemplate = args as ControlTemplate;
            }
        }

        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // The wizard closes only when this is the current step and the button is Finish or the
            // close button.
            if (string.Equals(e.CurrentStepVMType, Type)
                && (e.ClickedButton == VALVARIAWizardButton.Finish || e.ClickedButton == VALVARIAWizardButton.CloseButton))
            {
                RaiseCloseWizard(e.ClickedButton);
            }
        }

        protected override void NavPanSelItemChanged(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            if (string.Equals(e.NewVmType, Type))
            {
                BuildData();
            }
        }

        private object AskSibling(string vmType, string command)
        {
            IValvariaViewModel sibling = FindChildViewModel(vmType);
            if (sibling == null)
            {
                return null;
            }
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            sibling.RunCommand(command, result);
            // Null when the sibling left the result unset.
            return result.Result;
        }
    }
}
