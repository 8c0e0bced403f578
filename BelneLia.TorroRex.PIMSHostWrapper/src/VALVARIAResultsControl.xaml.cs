/*
 * Shows the results of an evaluation as pie charts and an economic summary grid, and lets the user
 * accept the result or export it to an Excel sheet. Setting the ViewModel dependency property runs
 * ViewModelChanged, which makes a VALVARIAResultsViewModel the DataContext, builds its data and
 * hands row headers to the summary grid; other view model types are ignored. The export handler
 * reads tables and chart sources from that view model and from its parent's setup view model. It
 * writes them section by section down one new worksheet using a running row offset, and embeds
 * pictures of the visible chart panels through RenderControlImage and CaptureBMPSource. Accepting
 * publishes events through the view model's event aggregator and then returns to the cut crudes
 * step.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using Microsoft.Practices.Composite.Presentation.Commands;
    using Infragistics.Controls.Charts;
    using System.Collections.ObjectModel;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.GridControls;
    using Infragistics.Documents.Excel;
    using System.IO;
    using Microsoft.Win32;
    using BelneLia.TorroRex.Localization;

    /// <summary>
    /// Interaction logic for VALVARIAResultsControl.xaml
    /// </summary>
    public partial class VALVARIAResultsControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing store for ViewModel. Its change callback, OnViewModelChanged, is what wires a
        /// new view model into the control. The default is null, so nothing is built until a value
        /// is assigned.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel",
            typeof(IValvariaViewModel),
            typeof(VALVARIAResultsControl),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnViewModelChanged)));

        public VALVARIAResultsControl()
        {
            // InitializeComponent must run first, because the named elements used below (the
            // summary grid and the four pie charts) are created by it.
            this.InitializeComponent();
            // The binding's Source is the control itself and its path goes through ViewModel, so
            // the grid's table follows whatever view model is assigned later rather than being
            // fixed at construction.
            BindingOperations.SetBinding(this.EconomicSummaryGrid, VALVARIAEconomicSummaryControl.EconomicSummaryTableProperty, new System.Windows.Data.Binding() { Source = this, Path = new PropertyPath("ViewModel.EconomicSummaryTable") });
            // The positive-result flag uses the same pattern. Both bindings stay unresolved while
            // ViewModel is null.
            BindingOperations.SetBinding(this.EconomicSummaryGrid, VALVARIAEconomicSummaryControl.IsPositiveResultProperty, new System.Windows.Data.Binding() { Source = this, Path = new PropertyPath("ViewModel.IsPositiveResult") });

            // Each slice takes its label from DisplayNameString and its size from Value on the
            // bound items, so the items of all four charts need both properties.
            referencePieChart.LabelMemberPath = "DisplayNameString";
            referencePieChart.ValueMemberPath = "Value";
            // All four charts share pieChart_SliceClick, which toggles the exploded state of the
            // clicked slice.
            referencePieChart.SliceClick += new SliceClickEventHandler(this.pieChart_SliceClick);

            EvaluationPieChart.LabelMemberPath = "DisplayNameString";
            EvaluationPieChart.ValueMemberPath = "Value";
            EvaluationPieChart.SliceClick += new SliceClickEventHandler(this.pieChart_SliceClick);
            // Only the evaluation chart listens for TargetUpdated, which it uses to re-explode the
            // evaluated crude's slice. WPF raises this event only for bindings that set
            // NotifyOnTargetUpdated.
            EvaluationPieChart.TargetUpdated += new EventHandler<DataTransferEventArgs>(PieChart_TargetUpdated);

            DisplacedCrudesPieChart.LabelMemberPath = "DisplayNameString";
            DisplacedCrudesPieChart.ValueMemberPath = "Value";
            DisplacedCrudesPieChart.SliceClick += new SliceClickEventHandler(this.pieChart_SliceClick);

            AddedCrudesPieChart.LabelMemberPath = "DisplayNameString";
            AddedCrudesPieChart.ValueMemberPath = "Value";
            AddedCrudesPieChart.SliceClick += new SliceClickEventHandler(this.pieChart_SliceClick);

        }

       /// <summary>
        /// Explodes the slice of the evaluated crude when the items source of the chart is updated.
       /// </summary>
       /// <param name="sender"> update source. </param>
       /// <param name="e">event arg</param>
        void PieChart_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Other senders and other bound properties are ignored, so only an ItemsSource refresh
            // re-selects the slice.
            XamPieChart eveChart = sender as XamPieChart;

            if (eveChart == null || e.Property.Name != "ItemsSource")
            {
                return;
            }

            // A view model of any other type, or null, leaves the chart's exploded slices
            // unchanged.
            VALVARIAResultsViewModel resultsViewModel = this.ViewModel as VALVARIAResultsViewModel;

            if (resultsViewModel != null)
            {
                // Requires the results view model's Parent to be a VALVARIAEvaluationViewModel and
                // the chart items to be an ObservableCollection<CrudeComponent>. Otherwise one of
                // the next lines throws.
                VALVARIASetupEvaluationViewModel valvariaSetEvaViewModel = (resultsViewModel.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel;
                // The setup view model's PIMSCode names the evaluated crude that is searched for
                // among the chart items.
                ObservableCollection<CrudeComponent> pieChartSource = eveChart.ItemsSource as ObservableCollection<CrudeComponent>;
                CrudeComponent match = null;

                // Linear search for the first component whose Name equals PIMSCode. If several
                // components share that name, only the first is exploded.
                foreach (CrudeComponent compMatch in pieChartSource)
                {
                    if (compMatch.Name == valvariaSetEvaViewModel.PIMSCode)
                    {
                        match = compMatch;
                        break;
                    }
                }

                // With no match, ExplodedSlices keeps its old value. With a match, it is replaced
                // by a new collection holding only the match's index, which also pulls back any
                // slices the user had exploded by clicking. For example, a match at position 2
                // gives ExplodedSlices = {2}.
                if (match != null)
                {
                    IndexCollection eveIndex = new IndexCollection();
                    eveIndex.Add(pieChartSource.IndexOf(match));
                    eveChart.ExplodedSlices = eveIndex;
                }
            }
        }

        /// <summary>
        /// Get or set the View Model property.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get
            {
                return (IValvariaViewModel)this.GetValue(ViewModelProperty);
            }

            set
            {
                this.SetValue(ViewModelProperty, value);
            }
        }


        /// <summary>
        /// Handles the view model property changed event of the behavior.
        /// </summary>
        /// <param name="d">dependency object</param>
        /// <param name="args">event arguments</param>
        public static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as VALVARIAResultsControl).ViewModelChanged(args.OldValue as IValvariaViewModel, args.NewValue as IValvariaViewModel);
        }


        private void pieChart_SliceClick(object sender, SliceClickEventArgs e)
        {
            // Flipping the flag makes every click a toggle: an exploded slice is pulled back in,
            // and any other slice is pulled out.
            e.IsExploded = !e.IsExploded;
        }

        /// <summary>
        /// when the view model is set, do the datacontext and data prepare operation.
        /// </summary>
        /// <param name="oldValue">oldvalue</param>
        /// <param name="newValue">newvalue</param>
        public void ViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A view model that is not a VALVARIAResultsViewModel is ignored, and the control
            // keeps its previous DataContext.
            VALVARIAResultsViewModel resultsVM = newValue as VALVARIAResultsViewModel;
            // In order, the control sets DataContext, then calls BuildData, then reads the row
            // headers for the summary grid. Assigning ViewModel the value it already holds does
            // not raise the change callback again, so this call does not recurse.
            if (resultsVM != null)
            {
                this.DataContext = resultsVM;
                this.ViewModel = resultsVM;
                resultsVM.BuildData();
                this.EconomicSummaryGrid.RowHeaders = resultsVM.GetEconomicSummaryRowHeader();
            }
        }


        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            // The handler acts only when the view model is a VALVARIAResultsViewModel, and then
            // only after the user answers Yes in the confirmation box.
            VALVARIAResultsViewModel model = this.ViewModel as VALVARIAResultsViewModel;
            if (model != null)
            {
                if (MessageBox.Show(VALVARIABasicScreensResource.Msg_AcceptAssayConfirmation, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The steps run in this order: mark a normal exit, publish the unit-set
                    // change, ask subscribers to close the pane whose name is built from
                    // "Evaluation", and then return to cut crudes.
                    IValvariaResultsExit i = model;
                    if (i != null)
                    {
                        i.SetExitNormallyTrue();
                    }

                    model.PublishUnitSetChangedEvent();


                    VALVARIACloseScreensEventArgs args = new VALVARIACloseScreensEventArgs();

                    args.PaneNames.Add(VALVARIABasicViewModel.MakeLegalPaneName("Evaluation"));
                    // Closing is requested through the shared event aggregator. This control does
                    // not close the pane itself.
                    model.EventAggregator.GetEvent<VALVARIACloseScreensEvent>().Publish(args);

                    model.ReturnToCutCrudes();
                }
            }
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // Export entry point. The chosen file may be new or existing. CheckFileExists is off,
            // so a new name is accepted. OverwritePrompt is off because an existing workbook is
            // loaded and given one more sheet instead of being replaced.
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.InitialDirectory = (this.ViewModel as VALVARIAResultsViewModel).getModelPath();

            fileDialog.CheckFileExists = false;
            fileDialog.OverwritePrompt = false;
            // The .xls filter matches the Excel 97-2003 format used below for new workbooks.
            fileDialog.Filter = "Excel Documents|*.xls";
            // ShowDialog returns a nullable bool. Any result other than true, such as cancelling
            // or closing the dialog, ends the export with nothing written.
            if (fileDialog.ShowDialog() != true)
            {
                return;
            }

            // The setup view model is reached through the parent evaluation view model. It
            // supplies the sheet name and the three input tables written first.
            VALVARIAResultsViewModel model = this.ViewModel as VALVARIAResultsViewModel;
            if (model != null)
            {
                VALVARIASetupEvaluationViewModel eval = (model.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel;

                // firstRow stays 0 throughout. Every write uses firstRow + offset, where offset is
                // the next free row, and each section advances it.
                int firstRow = 0;
                int offset = 0;
                //// Values CrudeProperty, IndicationString,KeyActiveConstraits,
                //// Those three Data Table Screen row Values title's row count.
                Workbook book = null;

                // A missing file gets a fresh workbook, while an existing file is loaded so its
                // sheets are kept. A load failure is shown to the user and stops the export before
                // any sheet is added.
                if (!File.Exists(fileDialog.FileName))
                {
                    book = new Workbook(Infragistics.Documents.Excel.WorkbookFormat.Excel97To2003);
                }
                else
                {
                    try
                    {
                        book = Workbook.Load(fileDialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // Picks a sheet name that is not already in the workbook: the PIMS code first,
                // then code-2, code-3 and so on. For example, with sheets ABC and ABC-2 present,
                // the loop tries ABC, then ABC-2, and stops at ABC-3. The comparison uses
                // string.Equals, which is case-sensitive.
                Boolean customSheetExist = false;
                string sheetname = eval.PIMSCode;
                int count = 2;
                do
                {
                    if (book.Worksheets.FirstOrDefault(s => s.Name.Equals(sheetname)) != null)
                    {
                        sheetname = eval.PIMSCode + "-" + count.ToString();
                        ++count;
                        customSheetExist = true;
                    }
                    else
                    {
                        customSheetExist = false;
                    }
                }
                while (customSheetExist);

                // Every section below is written to this one new sheet, from top to bottom.
                Worksheet ChartWorksheet = book.Worksheets.Add(sheetname);

                //// Crude Property Sheet part.
                ChartWorksheet.Rows[firstRow + offset].Cells[0].Value = VALVARIABasicScreensResource.EvaluationTabResultExportString_CrudeProperties;
                ++offset;
                List<string> rowheaders = eval.GetCrudePropertyRowHeader();
                // Each Insert helper returns the row after the last one it wrote, so assigning the
                // result back to offset keeps the sections stacked without overlap.
                offset = InsertTableWithoutColumnHeader(eval.CrudePropertyRawData.DataRecords, firstRow, offset, ChartWorksheet, rowheaders);

                // This extra increment leaves a blank row between sections.
                offset++;
                ChartWorksheet.Rows[firstRow + offset].Cells[0].Value = VALVARIABasicScreensResource.EvaluationTabResultExportString_IndicationString;
                ++offset;
                // Section 2 is the indication table, laid out the same way as section 1.
                rowheaders = eval.GetEvaluationRowHeader();
                offset = InsertTableWithoutColumnHeader(eval.EvaluationDataRawData.DataRecords, firstRow, offset, ChartWorksheet, rowheaders);

                offset++;
                // Section 3 is the library assay property table. It gets a bordered header row
                // taken from the table's columns, then its records with an empty header list, so
                // its data starts at column 0 and lines up under those headers.
                int col = 0;
                foreach (var fin in eval.LibraryAssayPropertyTable.Columns)
                {
                    ChartWorksheet.Rows[firstRow + offset].Cells[col].Value = fin.Header;
                    ChartWorksheet.Rows[firstRow + offset].Cells[col].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[col].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[col].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[col].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    col++;
                }

                offset++;
                offset = InsertTableWithoutColumnHeader(eval.LibraryAssayPropertyRawData.DataRecords, firstRow, offset, ChartWorksheet, new List<string>());

                offset++;
                // Section 4 is the economic summary, with its own title row.
                ChartWorksheet.Rows[firstRow + offset].Cells[0].Value = VALVARIABasicScreensResource.EvaluationTabResultResultsControlString1;
                ++offset;

                List<string> resultRowHeaders = model.GetEconomicSummaryRowHeader();
                // The records are copied into a new collection, so removing an entry from the copy
                // does not change the view model's record collection.
                ObservableCollection<VALVARIADataRecord> sourcedata = new ObservableCollection<VALVARIADataRecord>(model.EconomicSummaryRawData.DataRecords);

                ////to remove the first column which is used for record the first column's color
                sourcedata.RemoveAt(0);
                // The first record and the first row header are both dropped, so each remaining
                // header still lines up with its record.
                rowheaders = resultRowHeaders;
                rowheaders.RemoveAt(0);

                // Only the last data column of each record is written, beside its header.
                offset = InsertSpecialTableWithoutColumnHeader(sourcedata, firstRow, offset, ChartWorksheet, rowheaders);
                offset++;

                ////because here is a text block in first chart, so first chart will show as image, so it don't need a row for first chart title.
                //// First chart render.
                FrameworkElement exportcontrol = this.referencePieChartPanel;
                // Section 5 holds pictures of the chart panels. Each picture is anchored over rows
                // offset to offset + 19, which is 20 rows. The reference panel spans columns 0 to
                // 5 and the evaluation panel columns 4 to 9.
                int excelFirstColumn = 0;
                int excelLastColumn = 5;

                RenderControlImage(ChartWorksheet, exportcontrol, firstRow + offset, firstRow + offset + 19, excelFirstColumn, excelLastColumn);

                exportcontrol = this.EvaluationPieChartPanel;
                excelFirstColumn = 4;
                excelLastColumn = 9;
                RenderControlImage(ChartWorksheet, exportcontrol, firstRow + offset, firstRow + offset + 19, excelFirstColumn, excelLastColumn);

                // Panels that are not Visible are not exported. This flag also decides where the
                // added-crudes columns go further down.
                bool isDisplaceNotCollapse = this.DisplacedCrudesPieChartPanel.Visibility == Visibility.Visible;
                if (isDisplaceNotCollapse)
                {
                    exportcontrol = this.DisplacedCrudesPieChartPanel;
                    excelFirstColumn = 10;
                    excelLastColumn = 15;

                    RenderControlImage(ChartWorksheet, exportcontrol, firstRow + offset, firstRow + offset + 19, excelFirstColumn, excelLastColumn);
                }

                bool isAddedNotCollapse = this.AddedCrudesPieChartPanel.Visibility == Visibility.Visible;
                // Added crudes use columns 16 to 21 when the displaced panel is exported.
                // Otherwise they move left into columns 10 to 15, so no empty block is left
                // between the tables.
                if (isAddedNotCollapse)
                {
                    exportcontrol = this.AddedCrudesPieChartPanel;
                    excelFirstColumn = 16;
                    excelLastColumn = 21;
                    if (!isDisplaceNotCollapse)
                    {
                        excelFirstColumn = 10;
                        excelLastColumn = 15;
                    }

                    RenderControlImage(ChartWorksheet, exportcontrol, firstRow + offset, firstRow + offset + 19, excelFirstColumn, excelLastColumn);
                }

                // Skips the 20 rows covered by the pictures, so the tables start just below them.
                offset = offset + 20;
                // The code that marks the evaluated crude in the tables below comes from the
                // parent's currentAssayPimsCode, not from the setup PIMSCode used for the sheet
                // name.
                IEvaluationViewModel evalViewModel = model.Parent as IEvaluationViewModel;
                string PIMSCode = evalViewModel.currentAssayPimsCode;

                //// Three Charts Data table.
                excelFirstColumn = 0;
                // Section 6 starts with a title row for each chart's table, placed at the first
                // column of that chart's picture.
                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].Value = VALVARIABasicScreensResource.EvaluationTabResultResultsControlString3;
                excelFirstColumn = 4;
                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].Value = VALVARIABasicScreensResource.EvaluationTabResultResultsControlString4;
                if (isDisplaceNotCollapse)
                {
                    excelFirstColumn = 10;
                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].Value = VALVARIABasicScreensResource.EvaluationTabResultResultsControlString5;
                }

                if (isAddedNotCollapse)
                {
                    excelFirstColumn = 16;
                    if (!isDisplaceNotCollapse)
                    {
                        excelFirstColumn = 10;
                    }

                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].Value = VALVARIABasicScreensResource.EvaluationTabResultResults_AddedCrudes_String;
                }

                // The next row holds a bordered header pair for each table, a crude label and the
                // flow unit, at columns 0-1, 4-5, 10-11 and 16-17. The added-crudes pair moves to
                // 10-11 when the displaced table is not exported.
                offset++;
                ChartWorksheet.Rows[firstRow + offset].Cells[0].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[0].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[0].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[0].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[0].Value = VALVARIABasicScreensResource.EvaluationTabResultExportString_CrudeString;
                ChartWorksheet.Rows[firstRow + offset].Cells[1].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[1].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[1].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[1].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[1].Value = model._FlowUnit;

                ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[4].Value = VALVARIABasicScreensResource.EvaluationTabResultExportString_CrudeString;
                ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[5].Value = model._FlowUnit;

                if (isDisplaceNotCollapse)
                {
                    ChartWorksheet.Rows[firstRow + offset].Cells[10].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[10].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[10].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[10].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[10].Value = VALVARIABasicScreensResource.EvaluationTabResultExportString_CrudeString;
                    ChartWorksheet.Rows[firstRow + offset].Cells[11].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[11].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[11].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[11].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[11].Value = model._FlowUnit;
                }

                if (isAddedNotCollapse)
                {
                    int addcol = 16;
                    int valuecol = 17;

                    if (!isDisplaceNotCollapse)
                    {
                        addcol = 10;
                        valuecol = 11;
                    }

                    ChartWorksheet.Rows[firstRow + offset].Cells[addcol].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[addcol].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[addcol].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[addcol].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[addcol].Value = VALVARIABasicScreensResource.EvaluationTabResultExportString_CrudeString;
                    ChartWorksheet.Rows[firstRow + offset].Cells[valuecol].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[valuecol].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[valuecol].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[valuecol].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[valuecol].Value = model._FlowUnit;
                }

                offset++;
                // All four tables start on the same row and fill their own column pair. Each table
                // keeps its own row counter, so lists of different lengths end on different rows.
                int maxrow = offset;
                foreach (var comp in model.referencePieChartSource)
                {
                    ChartWorksheet.Rows[firstRow + maxrow].Cells[0].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + maxrow].Cells[0].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + maxrow].Cells[0].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + maxrow].Cells[0].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + maxrow].Cells[1].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + maxrow].Cells[1].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + maxrow].Cells[1].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + maxrow].Cells[1].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                    // In the reference table, the evaluated crude's row keeps its borders but gets
                    // no name or value, which leaves a blank bordered row. In every table, a zero
                    // value leaves the value cell empty.
                    if (PIMSCode != comp.Name)
                    {
                        ChartWorksheet.Rows[firstRow + maxrow].Cells[0].Value = comp.Name;

                        if (comp.AbsoluteValue != 0)
                        {
                            ChartWorksheet.Rows[firstRow + maxrow].Cells[1].Value = comp.AbsoluteValue;
                        }
                    }

                    maxrow++;
                }

                int evamaxrow = offset;
                // In the evaluation table, every component is named, including the evaluated
                // crude.
                foreach (var eva in model.EvaluationPieChartSource)
                {
                    ChartWorksheet.Rows[firstRow + evamaxrow].Cells[4].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + evamaxrow].Cells[4].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + evamaxrow].Cells[4].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + evamaxrow].Cells[4].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + evamaxrow].Cells[5].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + evamaxrow].Cells[5].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + evamaxrow].Cells[5].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + evamaxrow].Cells[5].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + evamaxrow].Cells[4].Value = eva.Name;

                    if (eva.AbsoluteValue != 0)
                    {
                        ChartWorksheet.Rows[firstRow + evamaxrow].Cells[5].Value = eva.AbsoluteValue;
                    }

                    // The evaluated crude's two cells are filled with its brush colour. The WPF
                    // colour is copied channel by channel into a System.Drawing colour and then
                    // cast to a workbook colour. Other rows copy the fill of column 3 on the same
                    // row.
                    if (PIMSCode == eva.Name)
                    {
                        SolidColorBrush evabrush = this.GetColorBrushByPIMSTag(eva.Name);
                        System.Drawing.Color evacolor = System.Drawing.Color.FromArgb((int)evabrush.Color.A, (int)evabrush.Color.R, (int)evabrush.Color.G, (int)evabrush.Color.B);

                        ChartWorksheet.Rows[firstRow + evamaxrow].Cells[4].CellFormat.Fill = Infragistics.Documents.Excel.CellFill.CreateSolidFill((WorkbookColorInfo)evacolor);
                        ChartWorksheet.Rows[firstRow + evamaxrow].Cells[5].CellFormat.Fill = Infragistics.Documents.Excel.CellFill.CreateSolidFill((WorkbookColorInfo)evacolor);
                    }
                    else
                    {
                        ChartWorksheet.Rows[firstRow + evamaxrow].Cells[4].CellFormat.Fill = ChartWorksheet.Rows[firstRow + evamaxrow].Cells[3].CellFormat.Fill;
                        ChartWorksheet.Rows[firstRow + evamaxrow].Cells[5].CellFormat.Fill = ChartWorksheet.Rows[firstRow + evamaxrow].Cells[3].CellFormat.Fill;
                    }

                    evamaxrow++;
                }

                if (isDisplaceNotCollapse)
                {
                    int dismaxrow = offset;
                    // As in the reference table, the evaluated crude's row is left unnamed here.
                    foreach (var dis in model.DisplacedCrudesPieChartSource)
                    {
                        ChartWorksheet.Rows[firstRow + dismaxrow].Cells[10].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + dismaxrow].Cells[10].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + dismaxrow].Cells[10].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + dismaxrow].Cells[10].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + dismaxrow].Cells[11].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + dismaxrow].Cells[11].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + dismaxrow].Cells[11].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + dismaxrow].Cells[11].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                        if (PIMSCode != dis.Name)
                        {
                            ChartWorksheet.Rows[firstRow + dismaxrow].Cells[10].Value = dis.Name;

                            if (dis.AbsoluteValue != 0)
                            {
                                ChartWorksheet.Rows[firstRow + dismaxrow].Cells[11].Value = dis.AbsoluteValue;
                            }
                        }

                        dismaxrow++;
                    }
                }

                if (isAddedNotCollapse)
                {
                    // Uses the same column choice as the picture and headers above: 16-17, or
                    // 10-11 without the displaced table. Every component is named here, and the
                    // evaluated crude is highlighted with its brush colour.
                    int addmaxrow = offset;
                    int addEcol = 16;
                    int addvaluecol = 17;

                    if (!isDisplaceNotCollapse)
                    {
                        addEcol = 10;
                        addvaluecol = 11;
                    }

                    foreach (var add in model.AddedCrudesPieChartSource)
                    {
                        ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addEcol].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addEcol].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addEcol].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addEcol].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addvaluecol].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addvaluecol].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addvaluecol].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addvaluecol].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                        ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addEcol].Value = add.Name;
                        if (add.AbsoluteValue != 0)
                        {
                            ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addvaluecol].Value = add.AbsoluteValue;
                        }

                        if (PIMSCode == add.Name)
                        {
                            SolidColorBrush addmcolor = this.GetColorBrushByPIMSTag(add.Name);
                            System.Drawing.Color add_color = System.Drawing.Color.FromArgb((int)addmcolor.Color.A, (int)addmcolor.Color.R, (int)addmcolor.Color.G, (int)addmcolor.Color.B);
                            ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addEcol].CellFormat.Fill = Infragistics.Documents.Excel.CellFill.CreateSolidFill((WorkbookColorInfo)add_color);
                            ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addvaluecol].CellFormat.Fill = Infragistics.Documents.Excel.CellFill.CreateSolidFill((WorkbookColorInfo)add_color);
                        }
                        else
                        {
                            ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addEcol].CellFormat.Fill = ChartWorksheet.Rows[firstRow + evamaxrow].Cells[12].CellFormat.Fill;
                            ChartWorksheet.Rows[firstRow + addmaxrow].Cells[addvaluecol].CellFormat.Fill = ChartWorksheet.Rows[firstRow + evamaxrow].Cells[12].CellFormat.Fill;
                        }

                        addmaxrow++;
                    }
                }

                // The totals row goes on the larger of the reference and evaluation end rows.
                offset = Math.Max(maxrow, evamaxrow);

                excelFirstColumn = 0;
                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].Value = VALVARIABasicScreensResource.EvaluationTabResultResults_Total_String;
                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

                // The reference and displaced totals skip the evaluated crude, matching their
                // tables. The evaluation and added totals sum every component. For example,
                // reference values 10 and 20 plus the evaluated crude at 5 give a reference total
                // of 30. A null or empty source leaves its total at 0.
                double refsum = 0;
                if (model.referencePieChartSource != null && model.referencePieChartSource.Count > 0)
                {
                    model.referencePieChartSource.ToList().ForEach(c =>
                    {
                        if (PIMSCode != c.Name)
                        {
                            refsum += c.AbsoluteValue;
                        }
                    });
                }

                // Totals are written as numbers in bold, next to their bold label.
                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn + 1].Value = refsum;
                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn + 1].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

                excelFirstColumn = 4;
                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].Value = VALVARIABasicScreensResource.EvaluationTabResultResults_Total_String;
                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                double evasum = 0;
                if (model.EvaluationPieChartSource != null && model.EvaluationPieChartSource.Count > 0)
                {
                    model.EvaluationPieChartSource.ToList().ForEach(c =>
                    {
                        evasum += c.AbsoluteValue;
                    });
                }

                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn + 1].Value = evasum;
                ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn + 1].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

                if (isDisplaceNotCollapse)
                {
                    excelFirstColumn = 10;
                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].Value = VALVARIABasicScreensResource.EvaluationTabResultResults_Total_String;
                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                    double dissum = 0;
                    if (model.DisplacedCrudesPieChartSource != null && model.DisplacedCrudesPieChartSource.Count > 0)
                    {
                        model.DisplacedCrudesPieChartSource.ToList().ForEach(c =>
               {
                   if (PIMSCode != c.Name)
                   {
                       dissum += c.AbsoluteValue;
                   }
               });
                    }

                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn + 1].Value = dissum;
                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn + 1].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                }

                if (isAddedNotCollapse)
                {
                    excelFirstColumn = 16;
                    if (!isDisplaceNotCollapse)
                    {
                        excelFirstColumn = 10;
                    }

                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].Value = VALVARIABasicScreensResource.EvaluationTabResultResults_Total_String;
                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                    double sum = 0;
                    if (model.AddedCrudesPieChartSource != null && model.AddedCrudesPieChartSource.Count > 0)
                    {
                        model.AddedCrudesPieChartSource.ToList().ForEach(c =>
               {
                   sum += c.AbsoluteValue;
               });
                    }

                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn + 1].Value = sum;
                    ChartWorksheet.Rows[firstRow + offset].Cells[excelFirstColumn + 1].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                }

                //// Data Table End

                offset++;
                offset++;
                //// Active Constraints part
                ChartWorksheet.Rows[firstRow + offset].Cells[0].Value = VALVARIABasicScreensResource.EvaluationTabResultExportString_KPIresultString;
                offset++;
                // The first header row has two merged group headers, over columns 2-3 and 4-5.
                // Each merged region is styled through its index, which is the last one added.
                ChartWorksheet.Rows[firstRow + offset].Cells[2].Value = VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString1;
                ChartWorksheet.MergedCellsRegions.Add(firstRow + offset, 2, firstRow + offset, 3);
                int conindex = ChartWorksheet.MergedCellsRegions.Count - 1;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                ChartWorksheet.Rows[firstRow + offset].Cells[4].Value = VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString2;
                ChartWorksheet.MergedCellsRegions.Add(firstRow + offset, 4, firstRow + offset, 5);
                conindex = ChartWorksheet.MergedCellsRegions.Count - 1;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                //// have an additional second row to display header title 

                offset++;
                // After offset moves to the second header row, offset - 1 points to the first
                // header row again. Columns 0 and 1 get labels merged down across both header
                // rows.
                ChartWorksheet.Rows[firstRow + offset - 1].Cells[0].Value = VALVARIABasicScreensResource.Text_Label;
                ChartWorksheet.MergedCellsRegions.Add(firstRow + offset - 1, 0, firstRow + offset, 0);
                conindex = ChartWorksheet.MergedCellsRegions.Count - 1;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                ChartWorksheet.Rows[firstRow + offset - 1].Cells[1].Value = VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString7;
                ChartWorksheet.MergedCellsRegions.Add(firstRow + offset - 1, 1, firstRow + offset, 1);
                conindex = ChartWorksheet.MergedCellsRegions.Count - 1;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.MergedCellsRegions[conindex].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                // The second header row holds sub-headers for columns 2 to 5. Columns 3 and 5
                // share the same resource text.
                ChartWorksheet.Rows[firstRow + offset].Cells[2].Value = VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString5;
                ChartWorksheet.Rows[firstRow + offset].Cells[2].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[2].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[2].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[2].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                ChartWorksheet.Rows[firstRow + offset].Cells[3].Value = VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString4;
                ChartWorksheet.Rows[firstRow + offset].Cells[3].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[3].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[3].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[3].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                ChartWorksheet.Rows[firstRow + offset].Cells[4].Value = VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString3;
                ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                ChartWorksheet.Rows[firstRow + offset].Cells[5].Value = VALVARIABasicScreensResource.EvaluationTabResultMergedGridHeaderString4;
                ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                offset++;

                // Each constraint gets one bordered row: name, description, and then a bound and a
                // marginal value for each of the two groups.
                foreach (KeyActiveContraintsItem kac in model.KeyActiveContraintsSource)
                {
                    ChartWorksheet.Rows[firstRow + offset].Cells[0].Value = kac.Name;
                    ChartWorksheet.Rows[firstRow + offset].Cells[0].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[0].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[0].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[0].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[1].Value = kac.Description;
                    ChartWorksheet.Rows[firstRow + offset].Cells[1].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[1].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[1].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[1].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    // A NaN bound or marginal leaves its cell empty but bordered. A bound is
                    // written as text with an arrow prefix: true gives an up arrow, false gives a
                    // down arrow, and any other flag value gives no arrow. For example, a true
                    // flag and 12.5 give ↑12.5, aligned right.
                    if (!double.IsNaN(kac.RefActiveBound))
                    {
                        string tempstring = string.Empty;
                        if (kac.IsRefUpArrow == true)
                        {
                            tempstring = "↑";
                        }
                        else if(kac.IsRefUpArrow == false)
                        {
                            tempstring = "↓";
                        }

                        ChartWorksheet.Rows[firstRow + offset].Cells[2].Value = tempstring + kac.RefActiveBound.ToString();
                        ChartWorksheet.Rows[firstRow + offset].Cells[2].CellFormat.Alignment = HorizontalCellAlignment.Right;
                    }

                    ChartWorksheet.Rows[firstRow + offset].Cells[2].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[2].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[2].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[2].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                    if (!double.IsNaN(kac.RefMarginal))
                    {
                        // Marginal values are written as numbers, not text, and they carry no
                        // arrow.
                        ChartWorksheet.Rows[firstRow + offset].Cells[3].Value = kac.RefMarginal;
                    }

                    ChartWorksheet.Rows[firstRow + offset].Cells[3].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[3].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[3].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[3].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                    if (!double.IsNaN(kac.EvaActiveBound))
                    {
                        string tempstring = string.Empty;
                        if (kac.IsEvaUpArrow == true)
                        {
                            tempstring = "↑";
                        }
                        else if(kac.IsEvaUpArrow == false)
                        {
                            tempstring = "↓";
                        }

                        ChartWorksheet.Rows[firstRow + offset].Cells[4].Value = tempstring + kac.EvaActiveBound.ToString();
                        ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.Alignment = HorizontalCellAlignment.Right;
                    }

                    ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[4].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                    if (!double.IsNaN(kac.EvaMarginal))
                    {
                        ChartWorksheet.Rows[firstRow + offset].Cells[5].Value = kac.EvaMarginal;
                    }

                    ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[firstRow + offset].Cells[5].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    offset++;
                }

                // The final increment leaves a blank row after the last constraint.
                offset++;

                // Widens columns 0, 1 and 3. All other columns keep their default widths.
                ChartWorksheet.Columns[0].Width = 6000;
                ChartWorksheet.Columns[1].Width = 3000;
                ChartWorksheet.Columns[3].Width = 3000;
                // A save failure is shown in a message box, and the export then ends. The new
                // sheet exists only in memory.
                try
                {
                    book.Save(fileDialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Gets the brush for a code through the BrushesConverter resource. FindResource throws
        /// when no resource has that key, so Black is returned only when the resource exists but is
        /// not a PieChartBrushesConverter.
        /// </summary>
        private SolidColorBrush GetColorBrushByPIMSTag(string pimsCode)
        {
            PieChartBrushesConverter converter = this.FindResource("BrushesConverter") as PieChartBrushesConverter;
            if (converter != null)
            {
                return converter.GetColorBrush(pimsCode);
            }

            return Brushes.Black;
        }

        /// <summary>
        /// Embeds a picture of a control in the sheet, stretched between the top-left cell
        /// (rowstart, colstart) and the bottom-right cell (rowend, colend). Nothing is added when
        /// the capture fails.
        /// </summary>
        private static void RenderControlImage(Worksheet ChartWorksheet, FrameworkElement exportcontrol, int rowstart, int rowend, int colstart, int colend)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // Starts from 96 DPI and the control's size in device-independent units, then
                // scales both by the device transform. For example, at 150% scaling M11 is 1.5, so
                // DPI becomes 144 and a 400-unit-wide panel gives a 600-pixel image.
                double dpiX = 96;
                double dpiY = 96;
                int imageWidth = (int)exportcontrol.ActualWidth;
                int imageHeight = (int)exportcontrol.ActualHeight;

                // The device transform is used only when both scale factors are positive.
                // Otherwise the 96 DPI defaults are kept.
                Matrix m = PresentationSource.FromVisual(exportcontrol).CompositionTarget.TransformToDevice;
                if (m.M11 > 0 && m.M22 > 0)
                {
                    dpiX = m.M11 * 96;
                    dpiY = m.M22 * 96;
                    imageWidth = (int)(exportcontrol.ActualWidth * m.M11);
                    imageHeight = (int)(exportcontrol.ActualHeight * m.M22);
                }
                // Render to a bitmap
                RenderTargetBitmap rt = CaptureBMPSource(exportcontrol, dpiX, dpiY);
                if (rt == null)
                {
                    // Capture failed
                    return;
                }

                // Save the bitmap 
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // The capture is encoded as PNG into the memory stream so System.Drawing can read
                // it back.
                encoder.Frames.Add(BitmapFrame.Create(rt));
                encoder.Save(ms);
                ms.Flush();

                // The PNG keeps transparency, so it is drawn onto a white bitmap of the computed
                // size. Transparent areas therefore appear white in the sheet.
                var b1 = new System.Drawing.Bitmap(imageWidth, imageHeight);
                var g = System.Drawing.Graphics.FromImage(b1);
                g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), 0, 0, imageWidth, imageHeight);
                g.DrawImage(System.Drawing.Image.FromStream(ms), 0, 0);

                WorksheetImage image = new WorksheetImage(b1);
                // Anchoring to two cells makes the picture's size follow those cells rather than
                // the bitmap's pixel size.
                image.TopLeftCornerCell = ChartWorksheet.Rows[rowstart].Cells[colstart];
                image.BottomRightCornerCell = ChartWorksheet.Rows[rowend].Cells[colend];
                // Clearing the outline means the picture has no border line.
                image.Outline = null;
                ChartWorksheet.Shapes.Add(image);
            }
        }

        /// <summary>
        /// Renders a visual into a bitmap sized from its descendant bounds at the given DPI.
        /// Returns null for a null target or for infinite bounds.
        /// </summary>
        private static RenderTargetBitmap CaptureBMPSource(Visual target, double dpiX, double dpiY)
        {
            if (target == null)
            {
                return null;
            }

            // GetDescendantBounds covers everything the visual and its children draw, which can
            // differ from ActualWidth and ActualHeight.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
            if (double.IsInfinity(bounds.Width) || double.IsInfinity(bounds.Height))
            {
                return null;
            }

            // Pixel size is the bound times DPI over 96. For example, a 300-unit-wide bound at 144
            // DPI gives 450 pixels.
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap(
            (int)(bounds.Width * dpiX / 96.0),
            (int)(bounds.Height * dpiY / 96.0),
            dpiX,
            dpiY,
            PixelFormats.Pbgra32);

            // The target is painted through a VisualBrush into a rectangle at the origin, so the
            // capture is not shifted by where the control sits in its parent.
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext ctx = dv.RenderOpen())
            {
                VisualBrush v = new VisualBrush(target);
                ctx.DrawRectangle(v, null, new Rect(new System.Windows.Point(), bounds.Size));
            }

            renderBitmap.Render(dv);

            return renderBitmap;
        }

        /// <summary>
        /// Writes one sheet row per record starting at startrow + offset, and returns the offset of
        /// the row after the last one. With a non-empty header list, column 0 holds the header at
        /// the same index and data starts at column 1, so the list needs at least one entry per
        /// record or indexing throws. With an empty list, data starts at column 0. For example,
        /// offset 5 with 3 records writes rows 5 to 7 and returns 8.
        /// </summary>
        private static int InsertTableWithoutColumnHeader(ObservableCollection<VALVARIADataRecord> records, int startrow, int offset, Worksheet ChartWorksheet, List<string> rowheaders)
        {
            int rowheaderindex = 0;
            foreach (var record in records)
            {
                int col = 0;
                if (rowheaders.Count > 0)
                {
                    ChartWorksheet.Rows[startrow + offset].Cells[col].Value = rowheaders[rowheaderindex];
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    col++;
                }

                foreach (object obj in record.DataColumns)
                {
                    ChartWorksheet.Rows[startrow + offset].Cells[col].Value = obj;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    col++;
                }

                offset++;
                rowheaderindex++;
            }

            return offset;
        }

        /// <summary>
        /// Uses the same row and header layout as InsertTableWithoutColumnHeader, with the same
        /// one-header-per-record rule. It writes only the last entry of each record's DataColumns,
        /// so each row has at most two cells.
        /// </summary>
        private static int InsertSpecialTableWithoutColumnHeader(ObservableCollection<VALVARIADataRecord> records, int startrow, int offset, Worksheet ChartWorksheet, List<string> rowheaders)
        {
            int rowheaderindex = 0;
            foreach (var record in records)
            {
                int col = 0;
                if (rowheaders.Count > 0)
                {
                    ChartWorksheet.Rows[startrow + offset].Cells[col].Value = rowheaders[rowheaderindex];
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                    ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;
                    col++;
                }

                ChartWorksheet.Rows[startrow + offset].Cells[col].Value = record.DataColumns[record.DataColumns.Count - 1];
                ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.LeftBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.RightBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
                ChartWorksheet.Rows[startrow + offset].Cells[col].CellFormat.TopBorderStyle = CellBorderLineStyle.Medium;

                offset++;
                rowheaderindex++;
            }

            return offset;
        }
    }


}
