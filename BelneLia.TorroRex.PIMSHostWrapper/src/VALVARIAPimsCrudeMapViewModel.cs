/*
 * Shows the current case's PIMS crude setup list as a four-column grid and keeps that list in step
 * with assay edits made elsewhere in the application. BuildData copies PimsTable.SetupList into
 * RawData records and wraps them in a BindingDataTable whose columns bind by index paths; it then
 * switches between the blank view and the main view. Record edits return through
 * RawData_PropertyChanged. Aggregator events for assay changes, recut setup map updates, assay tag
 * changes, build requests and case saves update the setup list, rebuild the grid and republish
 * crude map updated events. The delink path checks the selected rows through RunCommand and runs
 * DelinkForAllBranches as the progress-window worker; that worker fills two fields, which
 * BuildUIForDelink then reads to update the branches and trim the setup list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Defines a VALVARIAPimsCrudeMapViewModel class which inherits from the VALVARIAPimsBaseViewModel class.
    /// </summary>
    public class VALVARIAPimsCrudeMapViewModel : VALVARIAPimsBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Grid model handed to the view. BuildData replaces it on every rebuild through the Table
        /// setter, which raises the change notification. It becomes null when no setup list is
        /// available.
        /// </summary>
        private DataTable _table;
        /// <summary>
        /// Row records behind the grid, one per setup entry, each holding four slots in
        /// VALVARIAPimsCrudeMapColIndexes order. The constructor subscribes to this instance's
        /// PropertyChanged, and this code only clears and refills it, so that subscription stays
        /// attached.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        /// <summary>
        /// Filled on first read of ValvariaOptions and reused afterwards.
        /// </summary>
        private IValvariaOptions _valvariaOptions;
        /// <summary>
        /// Mapping loaded from the mapping XML by ValvariaRecuttingMapping. Once it is non-null the
        /// file is not read again through that property.
        /// </summary>
        private VALVARIARecutMapping _valvariaRecuttingMapping;
        /// <summary>
        /// Backing field for RetrievePimsDataCommand, created in the constructor.
        /// </summary>
        private DelegateCommand<object> _retrievePimsDataCommand;
        /// <summary>
        /// Crude codes delinked by the last DelinkForAllBranches run. BuildUIForDelink uses it to
        /// drop those codes from the setup list and passes it to the branch commands.
        /// </summary>
        private List<string> _crudeTagList = new List<string>();
        /// <summary>
        /// Branch names affected by the last delink run. BuildUIForDelink sends commands only to
        /// branches whose Name appears here.
        /// </summary>
        private List<string> _availableBranches = new List<string>();

        #endregion

        #region Properties

        /// <summary>
        /// Localized column headers used by CreateBindingFields. Through each column's Header they
        /// also end up in the XML written by ExportTableToXml.
        /// </summary>
        private string HeaderPimsCrudeCode
        {
            get
            {
                return VALVARIABasicScreensResource.TextCrudeTagColumn;
            }
        }

        private string HeaderAssayName
        {
            get
            {
                return VALVARIABasicScreensResource.TextVALVARIAAssayNameColumn;
            }
        }

        private string HeaderRemap
        {
            get
            {
                return VALVARIABasicScreensResource.TextRemap;
            }
        }

        private string HeaderAssayStatus
        {
            get
            {
                return VALVARIABasicScreensResource.SetupColumnAssayStatus;
            }
        }

        /// <summary>
        /// Template for the Remap column, passed as NormalTemplate. CreateBindingFields reads it on
        /// every BuildData, so it must be set before the first build for the column to use it.
        /// </summary>
        public ControlTemplate ColumnTemplate { get; set; }

        private string MessageRemapCrude
        {
            get
            {
                // Format text for the prompt in DealCrudeCodeExisting: {0} is the crude code, {1}
                // the name it is mapped to now, and {2} the proposed name.
                return "Crude code {0} is originally mapped with {1}. Do you want to remap it with {2}?";
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the VALVARIAPimsCrudeMapViewModel class.
        /// </summary>
        /// <param name="container">Unity container.</param>
        /// <param name="eventAggregator">Composite event aggregator.</param>
        public VALVARIAPimsCrudeMapViewModel(IUnityContainer container, IEventAggregator eventAggregator) 
            : base(container, eventAggregator)
        {
            // Besides identifying the view model, this string becomes the root element name in
            // ExportTableToXml and is the name BuildUIForDelink-related lookups do not depend on.
            Type = "VALVARIAPimsCrudeMapViewModel";

            Name = VALVARIAPimsWrapperResource.TextPIMSCrudeMapName;

            // Events
            RawData.PropertyChanged += RawData_PropertyChanged;

            // Command
            RetrievePimsDataCommand = new DelegateCommand<object>(ExecuteRetrievePimsDataCommand, CanExecuteRetrievePimsDataCommand);
        }
        #endregion

        #region Virtual Properties
        /// <summary>
        /// Gets VALVARIANodeConfig.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                // Builds a new config on each read, pointing the screen factory back at this
                // instance. The setter discards assigned values, so the config cannot be replaced
                // from outside.
                VALVARIANodeConfig config = new VALVARIANodeConfig
                {
                    MainFactoryKey = "AFAMPIMSCrudeMapScreenFactory",
                    MainSubject = new VALVARIAScreenSubject()
                    {
                        ViewModel = this
                    },
                    NodeDisplayText = VALVARIABasicScreensResource.TextPimsCrudeMapNode
                };
                return config;
            }
            set
            {
                // Do nothing here.
            }
        }
        /// <summary>
        /// Gets is ViewModel be enabled.
        /// </summary>
        public override bool IsEnable
        {
            get
            {
                // Resolves the options on every read instead of using the cached ValvariaOptions.
                // The screen is disabled only in the burner-tip run mode.
                var valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();

                if (valvariaOptions.RunMode == VALVARIARunMode.AMSBurnerTip)
                {
                    return false;
                }

                return true;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets RawData.
        /// </summary>
        private VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            set
            {
                _rawData = value;
            }
        }

        /// <summary>
        /// Gets or sets table.
        /// </summary>
        public DataTable Table
        {
            get
            {
                return _table;
            }
            set
            {
                // The outgoing table goes through ClearByGalvara before the field is replaced, and
                // the view is notified afterwards. Assigning null, as ClearData does, follows the
                // same path.
                _table.ClearByGalvara();
                _table = value;

                RaisePropertyChanged("Table");
            }
        }

        /// <summary>
        /// Gets PimsTable.
        /// </summary>
        private IValvariaPIMSTables PimsTable
        {
            get
            {
                // Resolves the document and its current case on every access, so the result
                // follows whichever case is current at the time of the call.
                return UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            }
        }

        /// <summary>
        /// Gets Current Case
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                // Reading this property can create a case: when the document has no current case
                // it calls CreateNewCase with an empty name and reads the case again. It returns
                // null when the document is not resolved or creation reports failure.
                IValvariaCase currentCase = null;
                IValvariaDocument doc = UnityContainer.Resolve<IValvariaDocument>();
                if (doc != null)
                {
                    currentCase = doc.GetCurrentCase();
                    if (currentCase == null && doc.CreateNewCase(string.Empty))
                    {
                        currentCase = doc.GetCurrentCase();
                    }
                }

                return currentCase;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Build the PIMS Crude Map data.
        /// </summary>
        public override void BuildData()
        {
            // BuildBindingData returns null when there is no setup list, so Table can become null
            // here. SetStyle runs after the table is set, and it skips styling when Table is null.
            this.Table = this.BuildBindingData();

            this.SetMainContentVisibility();

            SetStyle();
        }

        /// <summary>
        /// Exports table to xml.
        /// </summary>
        /// <returns>The string.</returns>
        public string ExportTableToXml(BindingDataTable table)
        {
            // Output shape: a root element named by Type holds Columns, then Rows. Each Column
            // carries Header and Type attributes and an optional Tag. Each Row holds one RowData
            // per record slot, followed by an empty RowTag.
            XmlDocument doc = new XmlDocument();
            XmlElement element = doc.CreateElement(this.Type);
            doc.AppendChild(element);

            XmlElement elementColumns = doc.CreateElement("Columns");
            element.AppendChild(elementColumns);

            // Column elements come from the table passed in, but row elements come from RawData.
            // The two line up only when the table was built from the current RawData.
            foreach (DataColumn columnItem in table.Columns)
            {
                XmlElement elementColumn = doc.CreateElement("Column");

                elementColumn.SetAttribute("Header", columnItem.Header);
                elementColumn.SetAttribute("Type", columnItem.DefaultDataType.ToString());

                elementColumns.AppendChild(elementColumn);

                var dataTag = columnItem.Tag as VALVARIADataTag;

                if (dataTag != null)
                {
                    if (dataTag.DataType == VALVARIADataColumnType.TBPCut && dataTag.CutDescription != null)
                    {
                        // For a TBP cut, the upper and lower temperatures are converted to the
                        // cut's own temperature unit. A bound whose value type is None is written
                        // as an empty string.
                        var upper = dataTag.CutDescription.UpperTemperature.VType == ValvariaValueType.None ? string.Empty : dataTag.CutDescription.UpperTemperature.GetValueInUnits(dataTag.CutDescription.TemperatureUnit).ToString();
                        var lower = dataTag.CutDescription.LowerTemperature.VType == ValvariaValueType.None ? string.Empty : dataTag.CutDescription.LowerTemperature.GetValueInUnits(dataTag.CutDescription.TemperatureUnit).ToString();

                        XmlElement elementTag = doc.CreateElement("Tag");

                        XmlElement elementTagData = doc.CreateElement("TagData");
                        elementTagData.SetAttribute("DataName", "Upper");
                        elementTagData.SetAttribute("DataValue", upper);
                        elementTag.AppendChild(elementTagData);

                        elementTagData = doc.CreateElement("TagData");
                        elementTagData.SetAttribute("DataName", "Lower");
                        elementTagData.SetAttribute("DataValue", lower);
                        elementTag.AppendChild(elementTagData);

                        elementColumn.AppendChild(elementTag);
                    }
                    else if (dataTag.DataType == VALVARIADataColumnType.RealGravity)
                    {
                        XmlElement elementTag = doc.CreateElement("Tag");
                        elementTag.SetAttribute("Type", VALVARIADataColumnType.RealGravity.ToString());

                        XmlElement elementTagData = doc.CreateElement("TagData");
                        elementTagData.SetAttribute("DataName", "Lower");
                        elementTagData.SetAttribute("DataValue", "Initial Temperature");
                        elementTag.AppendChild(elementTagData);

                        elementTagData = doc.CreateElement("TagData");
                        elementTagData.SetAttribute("DataName", "Upper");
                        elementTagData.SetAttribute("DataValue", "Final Temperature");
                        elementTag.AppendChild(elementTagData);

                        elementColumn.AppendChild(elementTag);
                    }
                }
            }

            XmlElement elementRows = doc.CreateElement("Rows");
            element.AppendChild(elementRows);

            foreach (VALVARIADataRecord recordItem in this.RawData.DataRecords)
            {
                XmlElement elementRow = doc.CreateElement("Row");

                // Each record slot becomes one RowData. For a record [code, name, setup, status],
                // that gives four elements; the setup slot is written through its ToString, and
                // null slots become empty strings.
                foreach (object dataItem in recordItem.DataColumns)
                {
                    XmlElement elementRowData = doc.CreateElement("RowData");

                    if (dataItem != null)
                    {
                        elementRowData.SetAttribute("DataValue", dataItem.ToString());
                    }
                    else
                    {
                        elementRowData.SetAttribute("DataValue", string.Empty);
                    }

                    elementRow.AppendChild(elementRowData);
                }

                XmlElement elementRowTag = doc.CreateElement("RowTag");
                elementRow.AppendChild(elementRowTag);

                elementRows.AppendChild(elementRow);
            }

            return doc.InnerXml;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Build the binding data table.
        /// </summary>
        /// <returns>The binding data table.</returns>
        private BindingDataTable BuildBindingData()
        {
            // With no tables or no setup list, the method returns before RawData.Clear, so the
            // previous records stay in RawData while the caller sets Table to null.
            if (this.PimsTable == null || this.PimsTable.SetupList == null)
            {
                return null;
            }

            BindingDataTable bindingTable = new BindingDataTable(this.CreateBindingFields());

            // Cleared in place rather than replaced, which keeps the constructor's PropertyChanged
            // subscription valid.
            this.RawData.Clear();

            this.PimsTable.SetupList.ToList().ForEach(setupInfo =>
            {
                // The column order here is code, assay name, the setup object, then UI status. It
                // must match the VALVARIAPimsCrudeMapColIndexes values used for the bindings and
                // reads.
                VALVARIADataRecord nullRecord = new VALVARIADataRecord();
                nullRecord.DataColumns.Add(setupInfo.PIMSCrudeCode);
                nullRecord.DataColumns.Add(setupInfo.PIMSCrudeName);
                nullRecord.DataColumns.Add(setupInfo);
                // The engine status is stored as UI text. IsCrudeAvailable and
                // GetAvailableCrudeTagListForSelectedRows compare this text with
                // StatusTextNoAssayData to decide whether a row has assay data.
                nullRecord.DataColumns.Add(VALVARIAPimsRecutSetupSupport.AssayStatus.GetUIAssayStatusFromEngine(setupInfo.AssayStatus));

                this.RawData.DataRecords.Add(nullRecord);
            });

            // The grid reads RawData.DataRecords directly, so a grid row index equals a record
            // index. The row-index commands in RunCommand depend on this match.
            bindingTable.ItemsSource = this.RawData.DataRecords;

            return bindingTable;
        }

        /// <summary>
        /// Create the binding fields definition.
        /// </summary>
        /// <returns>The collections of the data column.</returns>
        private IEnumerable<VALVARIADataColumnWithSetting> CreateBindingFields()
        {
            List<VALVARIADataColumnWithSetting> bindingColumns = new List<VALVARIADataColumnWithSetting>();

            // Each column binds through an indexer path such as "[0]" into the record. All four
            // columns are marked read-only.
            VALVARIADataColumnWithSetting bindingCodeColumn = new VALVARIADataColumnWithSetting(this.GetBindingPath(VALVARIAPimsCrudeMapColIndexes.PimsCrudeCode))
            {
                Header = HeaderPimsCrudeCode,
                DefaultDataType = DataRow.StringType,
                Tag = null,
                BindingMode = BindingMode.TwoWay,
                Width = 100,
                IsReadOnly = true
            };
            bindingColumns.Add(bindingCodeColumn);

            VALVARIADataColumnWithSetting bindingNameColumn = new VALVARIADataColumnWithSetting(this.GetBindingPath(VALVARIAPimsCrudeMapColIndexes.AssayName))
            {
                Header = HeaderAssayName,
                DefaultDataType = DataRow.StringType,
                Tag = null,
                BindingMode = BindingMode.TwoWay,
                Width = 180,
                IsReadOnly = true,
                HeaderTextHorizontalAlignment = HorizontalAlignment.Left
            };
            bindingColumns.Add(bindingNameColumn);

            // Unlike the other columns, this one is drawn with ColumnTemplate instead of plain
            // text.
            VALVARIADataColumnWithSetting bindingRemapColumn = new VALVARIADataColumnWithSetting(this.GetBindingPath(VALVARIAPimsCrudeMapColIndexes.Remap))
            {
                Header = HeaderRemap,
                DefaultDataType = DataRow.StringType,
                Tag = null,
                BindingMode = BindingMode.TwoWay,
                Width = 80,
                NormalTemplate = ColumnTemplate,
                IsReadOnly = true
            };
            bindingColumns.Add(bindingRemapColumn);

            VALVARIADataColumnWithSetting bindingAssayStatusColumn = new VALVARIADataColumnWithSetting(this.GetBindingPath(VALVARIAPimsCrudeMapColIndexes.AssayStatus))
            {
                Header = HeaderAssayStatus,
                DefaultDataType = DataRow.StringType,
                Tag = null,
                BindingMode = BindingMode.TwoWay,
                Width = 150,
                IsReadOnly = true,
                HeaderTextHorizontalAlignment = HorizontalAlignment.Left
            };
            bindingColumns.Add(bindingAssayStatusColumn);

            return bindingColumns;
        }

        /// <summary>
        /// Gets bind string path.
        /// </summary>
        /// <param name="colIndex">Column index.</param>
        /// <returns>Bind string.</returns>
        private string GetBindingPath(int colIndex)
        {
            // Produces an indexer binding path. For example, colIndex 2 gives "[2]", which reads
            // slot 2 of a VALVARIADataRecord.
            return string.Concat("[", colIndex, "]");
        }
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "Item[]" is the generic notice that some indexer value changed. It names no column,
            // so there is nothing to act on.
            if (e.PropertyName == "Item[]")
            {
                return;
            }

            // Gets the column index from the property name through a utility parser. The code and
            // name are then read from the record whichever column changed.
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            VALVARIADataRecord raw = sender as VALVARIADataRecord;

            if (raw == null)
            {
                return;
            }
            int colIndex = VALVARIAPimsCrudeMapColIndexes.PimsCrudeCode;
            int assayName = VALVARIAPimsCrudeMapColIndexes.AssayName;
            string code = raw[colIndex] as string;
            string name = raw[assayName] as string;
            // Only an assay-name edit changes data. The setup is found by the record's crude code
            // and takes the new name. Its status is recomputed from the assay with that name, the
            // grid is rebuilt and a CrudeRemapped event is published. If the code has no setup,
            // the handler stops before styling and the recut events.
            if (index == VALVARIAPimsCrudeMapColIndexes.AssayName)
            {
                var setupInfo = this.PimsTable.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == code);
                if (setupInfo == null)
                {
                    return;
                }
                setupInfo.PIMSCrudeName = name;
                // When no case is available, the setup has already taken the new name, but its
                // status, the rebuild and the events are skipped.
                if (ValvariaCase == null)
                {
                    return;
                }
                string uiStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(this.ValvariaCase.FindAssay(name));
                setupInfo.AssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetEngineAssayStatusFromUI(uiStatus);

                // BuildData refills RawData from the setup list, so the sender record is no longer
                // in the grid after this call.
                BuildData();
                this.PublishCrudeMapUpdatedEvent(code, name);
            }

            // Runs for every indexed change, not only name edits. Two recut-list events follow for
            // the record's code: RemapCrude first, then ReloadRemapData.
            SetStyle();

            VALVARIAPimsHandleAllBranchRecutListEventArgs args = new VALVARIAPimsHandleAllBranchRecutListEventArgs();
            args.HandleType = VALVARIAPimsRecutListEditType.RemapCrude;
            args.RecutAssayList = new List<string>() { code };
            EventAggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>().Publish(args);

            VALVARIAPimsHandleAllBranchRecutListEventArgs argsDel = new VALVARIAPimsHandleAllBranchRecutListEventArgs();
            argsDel.HandleType = VALVARIAPimsRecutListEditType.ReloadRemapData;
            EventAggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>().Publish(argsDel);
        }

        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }

            // Expects Parameters[0] to be a record whose slot 0 is the new code and Parameters[1]
            // a name. It adds true when another code already maps to that name. Example: with
            // setups {A:"X"}, code B with name "X" gives true, and code A with "X" gives false.
            if (commandname == "FindSameCrude")
            {
                VALVARIACommandComplexResult info = args as VALVARIACommandComplexResult;

                if (info == null || info.Parameters.Count() < 2)
                {
                    return;
                }

                // The casts expect Parameters to be a List<object> holding a VALVARIADataRecord
                // first. Other shapes fail here instead of returning.
                string newCode = ((VALVARIADataRecord)((List<object>)info.Parameters)[0])[0] as string;
                string name = ((List<object>)info.Parameters)[1] as string;

                foreach (IValvariaCutCrudesSetUp item in this.PimsTable.SetupList.ToList())
                {
                    if (item.PIMSCrudeName == name && item.PIMSCrudeCode != newCode)
                    {
                        info.Results.Add(true);
                        return;
                    }
                }

                info.Results.Add(false);
                return;
            }

            if (commandname == "DelinkAssaysForAllBranches")
            {
                this.DelinkAssaysForAllBranches(args as List<int>);
                return;
            }

            // The three query commands write info.Result only when Parameter is a List<int>, and
            // the last two also need it to be non-empty. Otherwise Result is left as the caller
            // set it.
            if (commandname == "CrudeHasAssayData")
            {
                VALVARIACommandGeneralResult info = args as VALVARIACommandGeneralResult;

                if (info != null && info.Parameter != null && info.Parameter is List<int>)
                {
                    List<int> rowIndexes = info.Parameter as List<int>;

                    info.Result = this.IsCrudeAvailable(rowIndexes);
                }
            }
            else if (commandname == "GetCrudeCodeForSelectedRows")
            {
                VALVARIACommandGeneralResult info = args as VALVARIACommandGeneralResult;

                if (info != null && info.Parameter != null && info.Parameter is List<int> && (info.Parameter as List<int>).Count > 0)
                {
                    List<int> rowIndexes = info.Parameter as List<int>;
                    List<string> availableCrudeTagList = this.GetAvailableCrudeTagListForSelectedRows(rowIndexes);
                    info.Result = availableCrudeTagList;
                }
            }
            else if (commandname == "GetEmptyBranchNames")
            {
                VALVARIACommandGeneralResult info = args as VALVARIACommandGeneralResult;

                if (info != null && info.Parameter != null && info.Parameter is List<int> && (info.Parameter as List<int>).Count > 0)
                {
                    List<int> rowIndexes = info.Parameter as List<int>;

                    info.Result = this.GetEmptyBranchNames(rowIndexes);
                }
            }
        }

        /// <summary>
        /// Delink the assays for all branches.
        /// </summary>
        /// <param name="rowIndexes">The row indexes.</param>
        private void DelinkAssaysForAllBranches(List<int> rowIndexes)
        {
            // Empty input, or a selection with no deliverable codes, returns before any progress
            // window is opened.
            if (rowIndexes == null || rowIndexes.Count == 0)
            {
                return;
            }

            List<string> availableCrudeTagList = this.GetAvailableCrudeTagListForSelectedRows(rowIndexes);

            if (availableCrudeTagList == null || availableCrudeTagList.Count == 0)
            {
                return;
            }

            // The branch count becomes the progress maximum. UpdateAllPIMSTablesForDelinkedCrudes
            // advances the bar by one for each branch it processes, so a full run reaches that
            // maximum.
            List<string> availableBranchNames = this.GetAvailableBranchNames(availableCrudeTagList);
            string windowHead = VALVARIAPimsWrapperResource.TextPleaseWaitWhileWeDelinkCrudes;

            VALVARIAProgressWindowHelp.Initialize();
            VALVARIAProgressWindowHelp.InitializeProgressWindow(windowHead, availableBranchNames.Count);

            // The worker gets only the row indexes and computes the code and branch lists again
            // itself. It closes the progress window in its finally block.
            VALVARIAProgressWindowHelp.StartWorkThread(this.DelinkForAllBranches, rowIndexes);
            // BuildUIForDelink reads _crudeTagList and _availableBranches, which the worker fills.
            // Its result therefore depends on the worker having finished by the time
            // ShowProgressWindow returns.
            VALVARIAProgressWindowHelp.ShowProgressWindow();

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                // Any exception from the UI rebuild is shown in a message box instead of being
                // passed on. The finally block restores the arrow cursor in every case.
                this.BuildUIForDelink();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Gets the empty assay branch names.
        /// </summary>
        /// <param name="rowIndexes">The row indexes.</param>
        /// <returns>The list of the empty assay branch names.</returns>
        private List<string> GetEmptyBranchNames(List<int> rowIndexes)
        {
            // Each branch's recut setup child is asked through the command "IsDelinkAllCrudes"
            // with the available codes. A branch is listed only when the answer is the boolean
            // true; a null or non-bool answer skips it.
            List<string> availableCrudeTagList = this.GetAvailableCrudeTagListForSelectedRows(rowIndexes);

            List<string> emptyBranchNames = new List<string>();
            
            IValvariaViewModel branchesViewModel = this.GetBranchesViewModel();

            // find all available branch names
            foreach (var childItem in branchesViewModel.Children)
            {
                VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;

                if (branchViewModel != null)
                {
                    VALVARIACommandGeneralResult commandInfo = new VALVARIACommandGeneralResult();
                    commandInfo.Parameter = availableCrudeTagList;
                    VALVARIAReCutSetupViewModel reCutSetupViewModel = branchViewModel.GetChildByType("VALVARIAReCutSetupViewModel") as VALVARIAReCutSetupViewModel;
                    reCutSetupViewModel.RunCommand("IsDelinkAllCrudes", commandInfo);
                    if (commandInfo.Result != null && commandInfo.Result is bool)
                    {
                        if ((bool)commandInfo.Result)
                        {
                            emptyBranchNames.Add(branchViewModel.Name);
                        }
                    }
                }
            }
            return emptyBranchNames;
        }

        /// <summary>
        /// Whether the assay is available for data exist in the branches.
        /// </summary>
        /// <param name="rowIndexes">The row indexes.</param>
        /// <returns>True if the crude is available; otherwise false.</returns>
        private bool IsCrudeAvailable(List<int> rowIndexes)
        {
            // Returns true only when every gate passes: some selected row has assay data, some
            // selected code is available, each affected branch reports all sheets present, and
            // PIMS communication can run. Example: if every selected row shows the no-assay-data
            // status, the result is false.
            bool isNotNullAssayCrude = false;

            //// Use assay name for host.
            List<string> crudeNamesExistData = new List<string>();
            // Row indexes are used directly as positions in RawData.DataRecords, which matches the
            // grid order set by BuildBindingData.
            for (int i = 0; i < rowIndexes.Count; i++)
            {
                int rowIndex = rowIndexes[i];

                VALVARIADataRecord record = this.RawData.DataRecords[rowIndex];
                string assayStatus = record[VALVARIAPimsCrudeMapColIndexes.AssayStatus] as string;
                string assayName = record[VALVARIAPimsCrudeMapColIndexes.AssayName] as string;

                // Text_NoAssayData
                if (!string.Equals(assayStatus, VALVARIAPimsWrapperResource.StatusTextNoAssayData))
                {
                    crudeNamesExistData.Add(assayName);
                    isNotNullAssayCrude = true;
                }
            }

            //// Full step for delink.
            // Get available crude code list and available branch names
            List<string> availableCrudeTagList = this.GetAvailableCrudeTagListForSelectedRows(rowIndexes);

            // Available codes are the selected rows that have assay data and whose code appears
            // among the crudes in the PIMS assay JSON. No such code means there is nothing to
            // delink.
            if (availableCrudeTagList.Count <= 0)
            {
                return false;
            }
            List<string> availableBranchNames = this.GetAvailableBranchNames(availableCrudeTagList);

            // Judge same file for all selected assay crudes.
            if (isNotNullAssayCrude)
            {
                // This check only runs when some selected row has assay data. Branches outside the
                // available set are not examined.
                IValvariaViewModel branchesViewModel = this.GetBranchesViewModel();
                foreach (IValvariaViewModel childItem in branchesViewModel.Children)
                {
                    VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;
                    if (branchViewModel != null && availableBranchNames.Contains(branchViewModel.Name))
                    {
                        // all branch view model contains data
                        if (!branchViewModel.AllSheetsExist())
                        {
                            return false;
                        }
                    }
                }
            }

            //// if have assay data, judge has the communication menu.
            //// if do not have the communication menu, return false.
            if (isNotNullAssayCrude && !AFAMPIMSServiceProxy.canExecutePIMSCommunication())
            {
                return false;
            }

            // try to open for all these branch which contains assay crude, if can not open, return false.
            if (isNotNullAssayCrude)
            {
                IValvariaViewModel branchesViewModel = this.GetBranchesViewModel();
                foreach (IValvariaViewModel childItem in branchesViewModel.Children)
                {
                    VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;
                    if (branchViewModel != null && availableBranchNames.Contains(branchViewModel.Name))
                    {
                        // returns whether the file can open by exclusion
                        while (!branchViewModel.CanUpdateExcelFile(true))
                        {
                        }
                    }
                }
            }
            // At this point every gate has passed, so the flag decides the answer.
            return isNotNullAssayCrude;
        }

        /// <summary>
        /// Delink for all branches.
        /// </summary>
        /// <param name="data">The list of the code.</param>
        private void DelinkForAllBranches(object data)
        {
            // Both fields are reset at the start so results from an earlier run never carry into
            // this one.
            this._crudeTagList = new List<string>();
            this._availableBranches = new List<string>();

            try
            {
                // The bar starts at zero with the preparation text, before any branch is
                // processed.
                VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.TextPrepareData, 0);

                List<int> rowIndexes = data as List<int>;

                if (rowIndexes == null || rowIndexes.Count == 0)
                {
                    // Each early return still closes the progress window in the finally block.
                    return;
                }

                List<string> crudeTagList = this.GetAvailableCrudeTagListForSelectedRows(rowIndexes);
                if (crudeTagList == null || crudeTagList.Count == 0)
                {
                    return;
                }

                List<string> branchNames = this.GetAvailableBranchNames(crudeTagList);
                if (branchNames == null || branchNames.Count == 0)
                {
                    return;
                }

                // Branch settings are saved before the PIMS tables are changed, then the mapping file
                // is updated. The worker closes the progress window after all three steps.
                this.SaveSettingForDelink(branchNames, crudeTagList);

                // Advances the progress bar once per processed branch and may mark one branch as
                // current.
                this.UpdateAllPIMSTablesForDelinkedCrudes(branchNames, crudeTagList);

                // Removes the delinked codes from the mapping file on disk.
                this.UpdateRecutMappingForDelinkAssays(crudeTagList);

                // These fields hand the delink results from the worker to BuildUIForDelink. Any early
                // return above leaves them empty.
                this._crudeTagList = crudeTagList;
                this._availableBranches = branchNames;
            }
            finally
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();
            }
        }
        
        /// <summary>
        /// Gets the available crude tag list for the selected rows.
        /// </summary>
        /// <param name="rowIndexes">The row indexes.</param>
        /// <returns>The list of the available crude tag list.</returns>
        private List<string> GetAvailableCrudeTagListForSelectedRows(List<int> rowIndexes)
        {
            //// Get the valid assay codes (Codes which exists in assays.bas).
            string jonString = PimsTable.GetPIMSDataJson("PimsAssays");

            List<string> assayCodeList = new List<string>();
            try
            {
                // Collects distinct crude names across every mode in the contract. A code is
                // available only if it appears in this list.
                if (!string.IsNullOrEmpty(jonString))
                {
                    // If parsing fails, the catch leaves assayCodeList empty, so no selected row
                    // passes the filter below and the result is an empty list.
                    PSCAssayContract.Assays assayContract = VALVARIAUtility.DeserializeJsonStringToObject<PSCAssayContract.Assays>(jonString);
                    foreach (var mode in assayContract)
                    {
                        foreach (PSCAssayContract.Crude crude in mode.Crudes)
                        {
                            if (!assayCodeList.Contains(crude.Name))
                            {
                                assayCodeList.Add(crude.Name);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //// do nothing, it will treat as the status is no assay data status 
            }

            //// Create a simple data to dispose.
            List<string> crudeTagList = new List<string>();
            if (this.RawData != null && this.RawData.DataRecords.Count != 0)
            {
                // Walks all records and tests membership, so codes come out in record order, not
                // selection order, and duplicate indexes add nothing. Example: rowIndexes [3, 1]
                // gives the codes of rows 1 and then 3.
                for (int index = 0; index < this.RawData.DataRecords.Count; index ++)
                {
                    if (rowIndexes.Contains(index))
                    {
                        VALVARIADataRecord recordItem = this.RawData.DataRecords[index];

                        string assayCode = recordItem.DataColumns[VALVARIAPimsCrudeMapColIndexes.PimsCrudeCode] as string;

                        string assayStatus = recordItem[VALVARIAPimsCrudeMapColIndexes.AssayStatus] as string;
                        // Text_NoAssayData
                        if (!string.Equals(assayStatus, VALVARIAPimsWrapperResource.StatusTextNoAssayData)
                            && assayCodeList.Contains(assayCode))
                        {
                            crudeTagList.Add(assayCode);
                        }
                    }
                }
            }

            return crudeTagList;
        }

        /// <summary>
        /// Gets the available branch names.
        /// </summary>
        /// <param name="crudeTagList">The crude tag list.</param>
        /// <returns>The list of the available branch names.</returns>
        private List<string> GetAvailableBranchNames(List<string> crudeTagList)
        {
            // A branch is included when its recut setup child answers the boolean true to
            // IsDelinkedCrudeExistedInBranch for the given codes.
            List<string> branchNames = new List<string>();
            IValvariaViewModel branchesViewModel = this.GetBranchesViewModel();

            // find all available branch names
            foreach (var childItem in branchesViewModel.Children)
            {
                VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;

                if (branchViewModel != null)
                {
                    VALVARIACommandGeneralResult commandInfo = new VALVARIACommandGeneralResult();
                    commandInfo.Parameter = crudeTagList;
                    VALVARIAReCutSetupViewModel reCutSetupViewModel = branchViewModel.GetChildByType("VALVARIAReCutSetupViewModel") as VALVARIAReCutSetupViewModel;
                    reCutSetupViewModel.RunCommand("IsDelinkedCrudeExistedInBranch", commandInfo);
                    if (commandInfo.Result != null && commandInfo.Result is bool)
                    {
                        if ((bool)commandInfo.Result)
                        {
                            branchNames.Add(branchViewModel.Name);
                        }
                    }
                }
            }

            return branchNames;
        }

        /// <summary>
        /// Save setting for delink. 
        /// </summary>
        /// <param name="branchNames">The branch names.</param>
        /// <param name="crudeTagList">The crude tag list.</param>
        private void SaveSettingForDelink(List<string> branchNames, List<string> crudeTagList)
        {
            // Called from DelinkForAllBranches before the PIMS tables are changed. It sends
            // commands only to branches named in branchNames.
            IValvariaViewModel branchesViewModel = this.GetBranchesViewModel();

            // Step 2: find all branch view model and save setting
            foreach (var childItem in branchesViewModel.Children)
            {
                VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;

                if (branchViewModel != null && branchNames.Contains(branchViewModel.Name))
                {
                    branchViewModel.GetChildByType("VALVARIAReCutViewModel").RunCommand("SaveSettingForDelinkedCrudes", crudeTagList);
                }
            }
        }

        /// <summary>
        /// Build the UI For Delink.
        /// </summary>
        private void BuildUIForDelink()
        {
            if (EventAggregator != null)
            {
                // The completion status text is published before any branch is updated.
                EventAggregator.GetEvent<UpdateStatusTextEvent>()
                    .Publish(new UpdateStatusTextEventArgs()
                    {
                        Text = VALVARIAShellResource.Status_ReCutPIMSUpdateAssaysCompleted,
                        TextForeground = Brushes.Blue,
                    });
            }

            IValvariaViewModel branchesViewModel = this.GetBranchesViewModel();

            // Affected branches first refresh their sheet UI, and their recut view model
            // republishes the property map.
            foreach (var childItem in branchesViewModel.Children)
            {
                VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;
                if (branchViewModel != null && this._availableBranches.Contains(branchViewModel.Name))
                {
                    branchViewModel.RunCommand("UpdateExcelUI", null);
                    
                    VALVARIAReCutViewModel recutViewModel = branchViewModel.GetChildByType("VALVARIAReCutViewModel") as VALVARIAReCutViewModel;

                    recutViewModel.RunCommand("PublishBuildPropertyMapEvent", null);
                }
            }

            //// update all data with host
            List<IValvariaCutCrudesSetUp> updateFullInfoList = new List<IValvariaCutCrudesSetUp>();
            foreach (var setupInfo in this.PimsTable.SetupList)
            {
                if (!this._crudeTagList.Contains(setupInfo.PIMSCrudeCode))
                {
                    updateFullInfoList.Add(setupInfo);
                }
            }

            this.PimsTable.SetupList.Clear();
            this.PimsTable.SetupList.AddRange(updateFullInfoList);
            
            //// Case 7: Build data
            this.BuildData();

            //// Case 8: Save for delink.
            foreach (var childItem in branchesViewModel.Children)
            {
                VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;
                if (branchViewModel != null && this._availableBranches.Contains(branchViewModel.Name))
                {
                    branchViewModel.GetChildByType("VALVARIAReCutSetupViewModel").RunCommand("DeactiveAssayInSetup", this._crudeTagList);
                    branchViewModel.GetChildByType("VALVARIAReCutViewModel").RunCommand("ClearDataForDelink", this._crudeTagList);
                }
            }

            //// Case 9: Some settings after build data.
            foreach (var childItem in branchesViewModel.Children)
            {
                VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;
                if (branchViewModel != null && this._availableBranches.Contains(branchViewModel.Name))
                {
                    branchViewModel.GetChildByType("VALVARIAReCutViewModel").RunCommand("SetLinkedCrudesBack", null);
                    branchViewModel.GetChildByType("VALVARIAReCutSetupViewModel").BuildData();
                    branchViewModel.GetChildByType("VALVARIAReCutPreviewViewModel").RunCommand("BuildDataForDelilnk", null);
                }
            }

            //// Save the data which saved action not depending on document.
            UnityContainer.Resolve<IValvariaDocument>().RunCommand("SaveForDelinkCrudes", null);
        }

        /// <summary>
        /// Gets the branch view model.
        /// </summary>
        /// <returns>The branch viewmodel.</returns>
        private IValvariaViewModel GetBranchesViewModel()
        {
            // Returns null when the document has no PIMS table model or the model has no child of
            // the branches type.
            IValvariaViewModel pimsTable = UnityContainer.Resolve<IValvariaDocument>().GetPimsTableModel();
            IValvariaViewModel branch = null;

            if (pimsTable != null)
            {
                branch = pimsTable.Children.FirstOrDefault(c => string.Equals(c.Type, "VALVARIAPimsAssayBranchesViewModel"));
            }

            return branch;
        }

        /// <summary>
        /// Update recut mapping data for delinked assays.
        /// </summary>
        /// <param name="crudeTagList">The crude tag list.</param>
        private void UpdateRecutMappingForDelinkAssays(List<string> crudeTagList)
        {
            // Reads the mapping from the file rather than through the cached
            // ValvariaRecuttingMapping property. It keeps only assays whose Tag is not delinked
            // and writes the result back to the same path.
            VALVARIARecutMapping recutMapping = VALVARIAPimsHostWrapperUtility.GetRecutMappingFromFile(ValvariaOptions.PimsValvariaMappingDataXml);

            VALVARIAMappingAssay<MappingAssay> validAssays = new VALVARIAMappingAssay<MappingAssay>();

            foreach (var assay in recutMapping.Assays)
            {
                if(!crudeTagList.Contains(assay.Tag))
                {
                    validAssays.Add(assay);
                }
            }

            recutMapping.Assays = validAssays;

            VALVARIAPimsHostWrapperUtility.SaveRecutMapping(ValvariaOptions.PimsValvariaMappingDataXml, recutMapping);
        }

        /// <summary>
        /// Update the all host data causes by delinked crudes.
        /// </summary>
        /// <param name="branchNames">The collection of the branch name.</param>
        /// <param name="crudeTagList">The collection of the crude tag.</param>
        private void UpdateAllPIMSTablesForDelinkedCrudes(object branchNames, List<string> crudeTagList)
        {
            // The first non-empty string result from any branch names the branch that later
            // receives SetCurrentBranchName. If it stays empty, no branch receives that command.
            string currentBranchName = string.Empty;

            // branchNames arrives as object and is cast back. A value that is not a List<string>
            // becomes null here.
            List<string> availableBranchNames = branchNames as List<string>;

            IValvariaViewModel pimsTableModel = UnityContainer.Resolve<IValvariaDocument>().GetPimsTableModel();

            int loopCount = 0;
            if (pimsTableModel != null)
            {
                IValvariaViewModel branchesViewModel = pimsTableModel.Children.FirstOrDefault(c => string.Equals(c.Type, "VALVARIAPimsAssayBranchesViewModel"));

                foreach (var childItem in branchesViewModel.Children)
                {
                    VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;

                    if (branchViewModel != null && availableBranchNames.Contains(branchViewModel.Name))
                    {
                        IValvariaViewModel reCutViewModel = branchViewModel.GetChildByType("VALVARIAReCutViewModel");
                        if (reCutViewModel != null)
                        {
                            VALVARIACommandGeneralResult cResult = new VALVARIACommandGeneralResult();
                            cResult.Parameter = crudeTagList;
                            // The header names the branch being processed. The progress value is
                            // the count of branches done so far, which matches the maximum set in
                            // DelinkAssaysForAllBranches.
                            VALVARIAProgressWindowHelp.RefreshHeader(string.Format(VALVARIAPimsWrapperResource.TextWaitWhileDelinkCrudes, branchViewModel.Name));
                            reCutViewModel.RunCommand("UpdatePIMSTablesForDelinkedCrudes", cResult);
                            loopCount++;
                            VALVARIAProgressWindowHelp.RefreshProgress(string.Empty, loopCount);

                            if (cResult.Result != null && cResult.Result is string && string.IsNullOrEmpty(currentBranchName))
                            {
                                currentBranchName = cResult.Result as string;
                            }
                        }
                    }
                }
            }

            // Second pass: finds the branch named by the first result and tells its recut view
            // model to take the current branch name, then stops at that first match.
            if (pimsTableModel != null)
            {
                IValvariaViewModel branchesViewModel = pimsTableModel.Children.FirstOrDefault(c => string.Equals(c.Type, "VALVARIAPimsAssayBranchesViewModel"));

                foreach (var childItem in branchesViewModel.Children)
                {
                    VALVARIAPimsAssayBranchViewModel branchViewModel = childItem as VALVARIAPimsAssayBranchViewModel;

                    if (branchViewModel != null && string.Equals(currentBranchName, branchViewModel.Name))
                    {
                        IValvariaViewModel reCutViewModel = branchViewModel.GetChildByType("VALVARIAReCutViewModel");

                        if (reCutViewModel != null)
                        {
                            reCutViewModel.RunCommand("SetCurrentBranchName", null);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Publish event to update PIMS Crude Map.
        /// </summary>
        /// <param name="code">The code of the crude.</param>
        /// <param name="assayName">The name of the crude.</param>
        private void PublishCrudeMapUpdatedEvent(string code, string assayName)
        {
            // Single-item remap event carrying the code and new name, without a status.
            VALVARIAPimsCrudeMapUpdatedEventArgs args = new VALVARIAPimsCrudeMapUpdatedEventArgs();
            
            args.AddItem(code, assayName);
            args.UpdateType = VALVARIAPimsCrudeMapUpdateType.CrudeRemapped;

            this.EventAggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>().Publish(args);
        }

        #endregion

        #region Private Methods 

        /// <summary>
        /// Set Style.
        /// </summary>
        private void SetStyle()
        {
            SetReadonlyBackground();
        }

        /// <summary>
        /// Set the read-only background of the table.
        /// </summary>
        private void SetReadonlyBackground()
        {
            // Table is null when BuildBindingData found no setup list.
            if (Table == null)
            {
                return;
            }

            Table.SetReadonlyBackground();
        }

        /// <summary>
        /// Leaves both visibilities as they are when no setup list is available. An empty list
        /// shows the blank map, and any entries show the main content.
        /// </summary>
        protected void SetMainContentVisibility()
        {
            if (this.PimsTable == null || this.PimsTable.SetupList == null)
            {
                return;
            }

            if (this.PimsTable.SetupList.Count == 0)
            {
                this.BlankMapVisibility = Visibility.Visible;
                this.MainContentVisibility = Visibility.Collapsed;
            }
            else
            {
                this.BlankMapVisibility = Visibility.Collapsed;
                this.MainContentVisibility = Visibility.Visible;
            }
        }
        #endregion Private Methods

        #region Virtual Methods
        /// <summary>
        /// Register events handler method.
        /// </summary>
        /// <param name="aggregator">The event aggregator.</param>
        protected override void RegisterEvents(IEventAggregator aggregator)
        {
            // The subscriber is created once and reused. Unsubscribing before subscribing lets
            // this method run again with the same subscriber object.
            if (EventSubscriber == null)
            {
                this.EventSubscriber = new VALVARIAPimsCrudeMapEventSubscriber
                {
                    AssayChangedEventHandler = this.AssayChangedEventHandler,
                    RecutSetupAssayMapUpdatedEventHandler = this.RecutSetupAssayMapUpdatedEventHandler,
                    OhHandleVALVARIAAssaySummaryChangeEvent = this.OhHandleVALVARIAAssaySummaryChangeEvent
                };
            }

            EventSubscriber.UnsubscribeEvent(aggregator);
            EventSubscriber.SubscribeEvent(aggregator);

            // These two handlers are subscribed directly. UnregisterEvents removes them together
            // with the three handlers held by the subscriber.
            aggregator.GetEvent<VALVARIABuildCrudeMapEvent>()
                .Subscribe(this.BuildCrudeMapEventHandler);

            aggregator.GetEvent<VALVARIASaveCaseFileEvent>()
                .Subscribe(this.SaveCrudeMapToXMLFileEventHandler);
        }

        public IValvariaOptions ValvariaOptions
        {
            get
            {
                // Resolved on first use and reused afterwards.
                if (this._valvariaOptions == null)
                {
                    this._valvariaOptions = this._container.Resolve<IValvariaOptions>();
                }

                return this._valvariaOptions;
            }
        }

        public VALVARIARecutMapping ValvariaRecuttingMapping
        {
            get
            {
                // Loads only when nothing is cached and the file exists with non-empty text.
                // Otherwise it returns null and tries again on the next read. Example: a missing
                // file yields null until the file appears.
                if (this._valvariaRecuttingMapping == null
                    && !string.IsNullOrEmpty(ValvariaOptions.PimsValvariaMappingDataXml)
                    && Directory.Exists(Path.GetDirectoryName(ValvariaOptions.PimsValvariaMappingDataXml))
                    && File.Exists(ValvariaOptions.PimsValvariaMappingDataXml)
                    && !string.IsNullOrEmpty(File.ReadAllText(ValvariaOptions.PimsValvariaMappingDataXml)))
                {
                    this._valvariaRecuttingMapping = VALVARIAPimsHostWrapperUtility.GetRecutMappingFromFile(ValvariaOptions.PimsValvariaMappingDataXml);
                }

                return this._valvariaRecuttingMapping;
            }
            set
            {
                this._valvariaRecuttingMapping = value;
            }
        }

        private void SaveCrudeMapToXMLFileEventHandler(VALVARIASaveCaseFileEventArgs obj)
        {
            // Rebuilds the mapping's assay list from the setup list on every case save and writes
            // the file. Without a case, tables or loaded mapping, nothing is written.
            if (ValvariaCase == null)
            {
                return;
            }

            IValvariaPIMSTables pimsTable = ValvariaCase.PIMSTables;
            
            if (pimsTable == null)
            {
                return;
            }

            if (ValvariaRecuttingMapping == null)
            {
                return;
            }

            // The cached assay list is emptied before the setup-list check. A null setup list
            // therefore leaves the in-memory mapping empty without writing the file.
            ValvariaRecuttingMapping.Assays = new VALVARIAMappingAssay<MappingAssay>();

            if (pimsTable.SetupList == null)
            {
                return;
            }

            foreach (var setupInfo in pimsTable.SetupList)
            {
                MappingAssay assay = new MappingAssay();

                // Each setup becomes one MappingAssay. The engine source codes are converted to UI
                // strings, and the code goes into Tag.
                assay.AssayName = setupInfo.PIMSCrudeName;
                assay.AssayNames = new List<string>() { assay.AssayName };
                assay.AssaySource = VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(setupInfo.Source);
                List<string> sources = new List<string>();
                foreach (int i in setupInfo.Sources)
                {
                    sources.Add(VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(i));
                }

                assay.AssaySources = sources;
                assay.BranchOrLibName = setupInfo.SelectedBranchLibName;
                assay.BranchOrLibNames = new List<string>();
                if (setupInfo.BranchLibNames != null)
                {
                    assay.BranchOrLibNames.AddRange(setupInfo.BranchLibNames);
                }

                assay.Tag = setupInfo.PIMSCrudeCode;

                // A PIMS source becomes the current model source with its branch cleared. A
                // library source with no branch gets a fixed default name. A current model source
                // takes the names of every case assay whose PIMSTag equals the code. The None
                // source and any other source are left as read.
                if (!string.IsNullOrEmpty(assay.AssaySource))
                {
                    if (string.Equals(assay.AssaySource, VALVARIAReCutViewModel.FromPIMSSource))
                    {
                        assay.AssaySource = VALVARIAReCutViewModel.CurrentModelSource;
                        assay.BranchOrLibName = string.Empty;
                        assay.BranchOrLibNames.Clear();
                    }
                    else if (!string.Equals(assay.AssaySource, VALVARIAReCutViewModel.NoneSource))
                    {
                        if (string.Equals(assay.AssaySource, VALVARIAReCutViewModel.LibrarySource))
                        {
                            if (string.IsNullOrEmpty(assay.BranchOrLibName))
                            {
                                // The same default fills both the single name and the list, so
                                // both fields agree.
                                assay.BranchOrLibName = "Aspen Assay Library";
                                assay.BranchOrLibNames.Add("Aspen Assay Library");
                            }
                        }
                        else if (string.Equals(assay.AssaySource, VALVARIAReCutViewModel.CurrentModelSource))
                        {
                            List<string> assayNames = new List<string>();
                            if (ValvariaCase != null)
                            {
                                // Can produce an empty list, which replaces the single-name list
                                // set earlier.
                                ValvariaCase.Assays.Where(x => x.Description != null && x.Description.PIMSTag == assay.Tag).Select(x => x.Name).ToList().ForEach(x => assayNames.Add(x));
                            }

                            assay.AssayNames = assayNames;
                        }
                    }
                }

                ValvariaRecuttingMapping.Assays.Add(assay);
            }

            VALVARIAPimsHostWrapperUtility.SaveRecutMapping(ValvariaOptions.PimsValvariaMappingDataXml, ValvariaRecuttingMapping);
        }

        /// <summary>
        /// Unregister events handler method.
        /// </summary>
        /// <param name="aggregator">The event aggregator.</param>
        protected override void UnregisterEvents(IEventAggregator aggregator)
        {
            // Removes all five handlers one by one, including the three subscribed through
            // EventSubscriber in RegisterEvents.
            aggregator.GetEvent<VALVARIAAssayChangeEvent>()
                .Unsubscribe(this.AssayChangedEventHandler);

            aggregator.GetEvent<VALVARIAPimsRecutSetupAssayMapUpdatedEvent>()
                .Unsubscribe(this.RecutSetupAssayMapUpdatedEventHandler);

            aggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>()
                .Unsubscribe(this.OhHandleVALVARIAAssaySummaryChangeEvent);

            aggregator.GetEvent<VALVARIABuildCrudeMapEvent>()
                .Unsubscribe(this.BuildCrudeMapEventHandler);

            aggregator.GetEvent<VALVARIASaveCaseFileEvent>()
                .Unsubscribe(this.SaveCrudeMapToXMLFileEventHandler);
       }

        /// <summary>
        /// Assay Changed Event Handler.
        /// </summary>
        /// <param name="e">The event Args.</param>
        private void AssayChangedEventHandler(VALVARIAAssayChangeEventArgs e)
        {
            // Only Renamed, PropertyChanged, PropertySheetChanged and Deleted lead to work. Every
            // other change type returns here.
            if (e == null || e.AssaysID == null)
            {
                return;
            }

            if (e.ChangedType != VALVARIAAssayChangedType.Renamed
                && e.ChangedType != VALVARIAAssayChangedType.PropertyChanged
                && e.ChangedType != VALVARIAAssayChangedType.PropertySheetChanged
                && e.ChangedType != VALVARIAAssayChangedType.Deleted)
            {
                return;
            }

            if (e.AssaysID == null)
            {
                return;
            }

            // Codes are gathered before the setup list changes. For a rename, the setups must
            // still hold the old names for the lookup to match.
            List<string> changedAssayCodes = this.GetChangedAssayCodes(e);

            VALVARIAPimsCrudeMapUpdateType updateType = VALVARIAPimsCrudeMapUpdateType.NoneAction;

            switch (e.ChangedType)
            {
                case VALVARIAAssayChangedType.Renamed:
                    // Renamed setups take the new names and recomputed statuses.
                    this.UpdateAssayNamesAndAssayStatusOnAssayRenamed(e);
                    updateType = VALVARIAPimsCrudeMapUpdateType.CrudeRemapped;
                    break;
                case VALVARIAAssayChangedType.PropertyChanged:
                    this.UpdateAssayStatuses();
                    updateType = VALVARIAPimsCrudeMapUpdateType.CrudeUpdated;
                    //// publish this for update validation
                    VALVARIAPimsHandleAllBranchRecutListEventArgs args = new VALVARIAPimsHandleAllBranchRecutListEventArgs();
                    args.HandleType = VALVARIAPimsRecutListEditType.RemapCrude;
                    args.RecutAssayList = new List<string>();
                    changedAssayCodes.ForEach(x => args.RecutAssayList.Add(x));
                    this.EventAggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>().Publish(args);

                    break;
                case VALVARIAAssayChangedType.PropertySheetChanged:
                    this.UpdateAssayStatuses();
                    updateType = VALVARIAPimsCrudeMapUpdateType.CrudeUpdated;
                    break;
                case VALVARIAAssayChangedType.Deleted:
                    // Setups whose assay can no longer be found lose their name. Every status is
                    // then recomputed again, and a CrudeDeleted recut event goes out with the
                    // affected codes.
                    this.UpdateAssayNamesAndAssayStatusOnAssayDeleted();
                    this.UpdateAssayStatuses();
                    updateType = VALVARIAPimsCrudeMapUpdateType.CrudeRemapped;

                    VALVARIAPimsHandleAllBranchRecutListEventArgs argsDel = new VALVARIAPimsHandleAllBranchRecutListEventArgs();
                    argsDel.HandleType = VALVARIAPimsRecutListEditType.CrudeDeleted;
                    argsDel.RecutAssayList = new List<string>();
                    changedAssayCodes.ForEach(x => argsDel.RecutAssayList.Add(x));
                    this.EventAggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>().Publish(argsDel);
                    break;
                case VALVARIAAssayChangedType.Added:
                case VALVARIAAssayChangedType.TBPCurveChanged:
                case VALVARIAAssayChangedType.EditorSettingChanged:
                case VALVARIAAssayChangedType.ColorChanged:
                    break;
                default:
                    break;
            }

            if (updateType == VALVARIAPimsCrudeMapUpdateType.NoneAction)
            {
                return;
            }

            // The grid is rebuilt before the event is published, so listeners see the updated
            // setup list.
            this.BuildData();

            this.PublishCrudeMapUpdatedEvent(changedAssayCodes, updateType);
        }

        /// <summary>
        /// Gets the changed assay codes.
        /// </summary>
        /// <param name="e">The event args.</param>
        /// <returns>The list of the changed assay codes.</returns>
        private List<string> GetChangedAssayCodes(VALVARIAAssayChangeEventArgs e)
        {
            List<string> changedAssayCodes = new List<string>();
            // Each change type has its own matching rule. Types not listed produce an empty list.
            switch (e.ChangedType)
            {
                case VALVARIAAssayChangedType.Renamed:
                    this.GetChangedAssayCodesForRename(e).ForEach(code => changedAssayCodes.Add(code));
                    break;
                case VALVARIAAssayChangedType.Deleted:
                    this.GetChangedAssayCodesForDelete(e).ForEach(code => changedAssayCodes.Add(code));
                    break;
                case VALVARIAAssayChangedType.PropertyChanged:
                case VALVARIAAssayChangedType.PropertySheetChanged:
                    this.GetChangedAssayCodesForCh(e).ForEach(code => changedAssayCodes.Add(code));
                    break;
                default:
                    break;
            }
            return changedAssayCodes;
        }

        /// <summary>
        /// Gets the changed assay codes for rename.
        /// </summary>
        /// <param name="e">The event args.</param>
        /// <returns>The list of the changed assay codes.</returns>
        private List<string> GetChangedAssayCodesForRename(VALVARIAAssayChangeEventArgs e)
        {
            List<string> changedAssayCodes = new List<string>();
            if (e.NameItemList != null && e.NameItemList.Items != null)
            {
                this.PimsTable.SetupList.ToList().ForEach(setupInfo =>
                {
                    // Matches on the old name. Example: a rename from "X" to "Y" with setup A
                    // named "X" returns A.
                    if (e.NameItemList.Items.FirstOrDefault(x => x.OldAssayName == setupInfo.PIMSCrudeName) != null)
                    {
                        changedAssayCodes.Add(setupInfo.PIMSCrudeCode);
                    }
                });
            }

            return changedAssayCodes;
        }

        /// <summary>
        /// Gets the changed assay codes for delete.
        /// </summary>
        /// <param name="e">The event args.</param>
        /// <returns>The list of the changed assay codes.</returns>
        private List<string> GetChangedAssayCodesForDelete(VALVARIAAssayChangeEventArgs e)
        {
            List<string> changedAssayCodes = new List<string>();
            if (e.NameItemList != null && e.NameItemList.Items != null)
            {
                this.PimsTable.SetupList.ToList().ForEach(setupInfo =>
                {
                    // Matches on the name carried by each deleted item against the setup names.
                    if (e.NameItemList.Items.FirstOrDefault(x => x.AssayName == setupInfo.PIMSCrudeName) != null)
                    {
                        changedAssayCodes.Add(setupInfo.PIMSCrudeCode);
                    }
                });
            }

            return changedAssayCodes;
        }

        /// <summary>
        /// Gets the changed assay codes for change.
        /// </summary>
        /// <param name="e">The event args.</param>
        /// <returns>The list of the changed assay codes.</returns>
        private List<string> GetChangedAssayCodesForCh(VALVARIAAssayChangeEventArgs e)
        {
            List<string> changedAssayCodes = new List<string>();
            this.PimsTable.SetupList.ToList().ForEach(setupInfo =>
            {
                // Finds the assay under each setup's name and keeps the code when that assay's
                // uuid is among the changed IDs.
                var assay = this.ValvariaCase.FindAssay(setupInfo.PIMSCrudeName);
                if (assay != null && e.AssaysID.Contains(assay.uuid))
                {
                    changedAssayCodes.Add(setupInfo.PIMSCrudeCode);
                }
            });

            return changedAssayCodes;
        }

        /// <summary>
        /// Update assay code name and assay status.
        /// </summary>
        /// <param name="e">The event args.</param>
        private void UpdateAssayNamesAndAssayStatusOnAssayRenamed(VALVARIAAssayChangeEventArgs e)
        {
            if(e == null)
            {
                return;
            }

            if(e.AssaysID == null || e.NameItemList == null)
            {
                return;
            }

            if(this.PimsTable == null || this.PimsTable.SetupList == null)
            {
                return;
            }

            if(this.ValvariaCase == null)
            {
                return;
            }

            // For each ID, the setup is found by the old name. When several setups share that
            // name, only the first is renamed.
            e.AssaysID.ToList().ForEach(id =>
            {
                var assayNameItem = e.NameItemList.GetItem(id);
                if(assayNameItem == null)
                {
                    return;
                }

                string newName = assayNameItem.AssayName;
                string oldName = assayNameItem.OldAssayName;

                var setupInfo = this.PimsTable.SetupList.FirstOrDefault(x => x.PIMSCrudeName == oldName);
                if (setupInfo == null)
                {
                    return;
                }

                setupInfo.PIMSCrudeName = newName;

                // The status is derived from the assay found under the new name.
                string uiStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(this.ValvariaCase.FindAssay(setupInfo.PIMSCrudeName));
                setupInfo.AssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetEngineAssayStatusFromUI(uiStatus);
            });
        }

        /// <summary>
        /// Update Crude Statuses.
        /// </summary>
        private void UpdateAssayStatuses()
        {
            if (this.PimsTable == null || this.PimsTable.SetupList == null)
            {
                return;
            }

            if (this.ValvariaCase == null)
            {
                return;
            }

            this.PimsTable.SetupList.ToList().ForEach(setupInfo =>
            {
                string assayName = setupInfo.PIMSCrudeName;

                // Each setup's status is recomputed from the assay with its name. A missing assay
                // passes null to GetDefaultAssayStatus.
                string uiStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(this.ValvariaCase.FindAssay(assayName));

                setupInfo.AssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetEngineAssayStatusFromUI(uiStatus);
            });
        }

        /// <summary>
        /// Update assay code name and assay status on Host.
        /// </summary>
        private void UpdateAssayNamesAndAssayStatusOnAssayDeleted()
        {
            if (this.PimsTable == null || this.PimsTable.SetupList == null)
            {
                return;
            }

            if (this.ValvariaCase == null)
            {
                return;
            }

            this.PimsTable.SetupList.ToList().ForEach(setupInfo =>
            {
                string oldName = setupInfo.PIMSCrudeName;
                // A setup whose assay is gone gets an empty name. Its status is still derived from
                // that null lookup.
                var foundAssay = this.ValvariaCase.FindAssay(oldName);
                if (foundAssay == null)
                {
                    setupInfo.PIMSCrudeName = string.Empty;
                }

                string uiStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(foundAssay);
                setupInfo.AssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetEngineAssayStatusFromUI(uiStatus);
            });
        }

        /// <summary>
        /// Publish Crude MapUpdated Event
        /// </summary>
        /// <param name="changedAssayCodes">The crude map list need to be updated.</param>
        /// <param name="updateType">The update type of the event.</param>
        private void PublishCrudeMapUpdatedEvent(List<string> changedAssayCodes, VALVARIAPimsCrudeMapUpdateType updateType)
        {
            if (changedAssayCodes == null)
            {
                return;
            }

            //// Summary the changed assays to the setup list
            VALVARIAPimsCrudeMapUpdatedEventArgs crudeMapUpdatedEventAgrs = new VALVARIAPimsCrudeMapUpdatedEventArgs();

            // Only setups still in the list whose code is in the changed set are included, with
            // their names and statuses as they are after the update.
            this.PimsTable.SetupList.Where(setupInfo => changedAssayCodes.Contains(setupInfo.PIMSCrudeCode)).ToList().ForEach(setupInfo =>
            {
                string assayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetUIAssayStatusFromEngine(setupInfo.AssayStatus);
                crudeMapUpdatedEventAgrs.AddItem(setupInfo.PIMSCrudeCode, setupInfo.PIMSCrudeName, assayStatus);
            });

            crudeMapUpdatedEventAgrs.UpdateType = updateType;
            this.EventAggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>().Publish(crudeMapUpdatedEventAgrs);
        }

        /// <summary>
        /// Handles the VALVARIAPimsRecutSetupAssayMapUpdatedEvent by updating the Host data IAFAMSetupInfo.
        /// PIMSCrudeName may be updated.
        /// Function will be hooked up by the recut setup crude code changed events.
        /// </summary>
        /// <param name="e">Data is sent through event subscribers by using a class derived from EventArgs.</param>
        private void RecutSetupAssayMapUpdatedEventHandler(VALVARIAPimsRecutSetupAssayMapUpdatedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.ItemList.Items == null)
            {
                return;
            }

            if (PimsTable == null)
            {
                return;
            }

            if (ValvariaCase == null)
            {
                return;
            }

            VALVARIAPimsRecutSetupAssayMapUpdatedType updateType = e.UpdatedType;
            switch (updateType)
            {
                // A code that already exists goes to DealCrudeCodeExisting. A new code gets a
                // setup with the item's name, is not marked as used in the PIMS table, and takes
                // its status from the case.
                case VALVARIAPimsRecutSetupAssayMapUpdatedType.Create:
                    foreach (VALVARIAPimsRecutSetupAssayMapUpdatedItem item in e.ItemList.Items)
                    {
                        var foundSetupInfo = PimsTable.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == item.AssayCode);
                        if (foundSetupInfo != null)
                        {
                            this.DealCrudeCodeExisting(foundSetupInfo, item);

                            continue;
                        }

                        IValvariaCutCrudesSetUp setupInfo = PimsTable.CreateSetup(item.AssayCode);
                        setupInfo.PIMSCrudeName = item.AssayName;
                        // OhHandleVALVARIAAssaySummaryChangeEvent replaces a setup's code only
                        // while this flag is false.
                        setupInfo.IsUsedInPIMSTable = false;
                        string uiStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(ValvariaCase, item.AssayName);
                        setupInfo.AssayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetEngineAssayStatusFromUI(uiStatus);
                    }

                    break;
                // Removes the setup for each listed code that is present. An empty item list
                // returns without publishing or rebuilding.
                case VALVARIAPimsRecutSetupAssayMapUpdatedType.Del:
                    List<string> deletedAssayCodes = e.ItemList.Items.Select(x => x.AssayCode)
                        .ToList();
                    if (deletedAssayCodes.Count == 0)
                    {
                        return;
                    }

                    foreach (string crudeCode in deletedAssayCodes)
                    {
                        var foundSetupInfo = PimsTable.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == crudeCode);
                        if (foundSetupInfo != null)
                        {
                            PimsTable.RemoveSetup(crudeCode);
                        }
                    }

                    break;
                default:
                    break;
            }

            // Published before the rebuild. The event carries the incoming items as given,
            // including codes whose remap the user declined.
            PublishCrudeMapUpdatedEvent(e);

            BuildData();
        }

        private void DealCrudeCodeExisting(IValvariaCutCrudesSetUp foundSetupInfo, VALVARIAPimsRecutSetupAssayMapUpdatedItem item)
        {
            if(foundSetupInfo == null || item == null)
            {
                return;
            }

            // Find the same code, but with different assay name
            if (foundSetupInfo.PIMSCrudeName == item.AssayName)
            {
                return;
            }

            string pimsCrudeCode = foundSetupInfo.PIMSCrudeCode;
            string oldPimsCrudeName = foundSetupInfo.PIMSCrudeName;
            string newPimsCrudeName = item.AssayName;
            //// report message box to say user, if he want to re-map ....
            if (System.Windows.MessageBox.Show(string.Format(this.MessageRemapCrude, pimsCrudeCode, oldPimsCrudeName, newPimsCrudeName), VALVARIAShellResource.Shell_ProductName
                , MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            foundSetupInfo.PIMSCrudeName = item.AssayName;

            PublishCrudeMapUpdatedEvent(pimsCrudeCode, newPimsCrudeName);
        }

        /// <summary>
        /// Publish event to update PIMS Crude Map.
        /// </summary>
        /// <param name="e">The recut setup assay map updated event args.</param>
        private void PublishCrudeMapUpdatedEvent(VALVARIAPimsRecutSetupAssayMapUpdatedEventArgs e)
        {
            VALVARIAPimsCrudeMapUpdatedEventArgs crudeMapUpdatedEventArgs = new VALVARIAPimsCrudeMapUpdatedEventArgs();

            // Any other update type leaves UpdateType at its default.
            switch (e.UpdatedType)
            {
                case VALVARIAPimsRecutSetupAssayMapUpdatedType.Create:
                    crudeMapUpdatedEventArgs.UpdateType = VALVARIAPimsCrudeMapUpdateType.CrudeCodeCreated;
                    break;

                case VALVARIAPimsRecutSetupAssayMapUpdatedType.Del:
                    crudeMapUpdatedEventArgs.UpdateType = VALVARIAPimsCrudeMapUpdateType.CrudeCodeDeleted;
                    break;
                default:
                    break;
            }

            e.ItemList.Items.ToList().ForEach(item =>
            {
                // Status comes from the case for the item's name. When Sce is present, its
                // quality, price and Cds are added to the item.
                string assayStatus = VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(this.ValvariaCase, item.AssayName);
                //// add Quality Code/ Price to event data
                if (item.Sce == null)
                {
                    crudeMapUpdatedEventArgs.AddItem(item.AssayCode, item.AssayName, assayStatus);
                }
                else
                {
                    crudeMapUpdatedEventArgs.AddItem(item.AssayCode, item.AssayName, assayStatus, item.Sce.Quality, item.Sce.Price, item.Sce.Cds);
                }
            });

            this.EventAggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>().Publish(crudeMapUpdatedEventArgs);
        }

        /// <summary>
        /// Handles the OhHandleVALVARIAAssaySummaryChangeEvent.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public void OhHandleVALVARIAAssaySummaryChangeEvent(VALVARIAAssaySummaryChangeEventArgs args)
        {
            //// if the source is this or not change the Assay PIMS Tag, exit.
            if (args.OriginalSource == this || args.ChangedType + string.Empty != @"AssayPIMSTag")
            {
                return;
            }

            //// if PimsTable is null, can't get any information, exit. 
            if (PimsTable == null)
            {
                return;
            }

            //// if no setup data, exit.
            if (PimsTable.SetupList == null || PimsTable.SetupList.Count == 0)
            {
                return;
            }

            // Assays missing from the case are skipped. When an assay's name has no setup, or its
            // setup is used in the PIMS table, the loop returns and the remaining IDs go
            // unprocessed. Otherwise the setup takes the assay's PIMS tag as its code, and a
            // CrudeTagChange event is published for that assay.
            foreach (Guid assayID in args.AssaysID)
            {
                IValvariaAssay changedAssay = ValvariaCase.Assays.FirstOrDefault(x => x.uuid == assayID);

                if (changedAssay == null)
                {
                    continue;
                }

                string changedAssayName = changedAssay.Name;

                //// if assay is not in PIMSTable SetupList, exit.
                IValvariaCutCrudesSetUp assaySetup = PimsTable.SetupList.FirstOrDefault(x => x.PIMSCrudeName == changedAssay.Name);

                if (assaySetup == null)
                {
                    return;
                }

                if (assaySetup.IsUsedInPIMSTable)
                {
                    return;
                }

                //// Update assay data in host
                string oldPimsCrudeCode = assaySetup.PIMSCrudeCode;
                assaySetup.PIMSCrudeCode = changedAssay.Description.PIMSTag;

                VALVARIAPimsCrudeMapUpdatedEventArgs crudeMapUpdatedEventArgs = new VALVARIAPimsCrudeMapUpdatedEventArgs();

                crudeMapUpdatedEventArgs.UpdateType = VALVARIAPimsCrudeMapUpdateType.CrudeTagChange;
                crudeMapUpdatedEventArgs.AddItem(assaySetup.PIMSCrudeCode, changedAssay.Description.Name);
                this.EventAggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>().Publish(crudeMapUpdatedEventArgs);
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// Gets or sets RetrievePimsDataCommand.
        /// </summary>
        public DelegateCommand<object> RetrievePimsDataCommand
        {
            get
            {
                return _retrievePimsDataCommand;
            }
            set
            {
                _retrievePimsDataCommand = value;
                RaisePropertyChanged("RetrievePimsDataCommand");
            }
        }

        /// <summary>
        /// Execute RetrievePimsDataCommand.
        /// </summary>
        /// <param name="args">Args.</param>
        private void ExecuteRetrievePimsDataCommand(object args)
        {
            this.PublishRetrievePimsDataEvent();
        }

        private void PublishRetrievePimsDataEvent()
        {
            var servicer = this.UnityContainer.Resolve<IValvariaPimsServicer>("VALVARIAPimsServicer");
            // Retrieval is published only while the servicer reports the data as neither retrieved
            // nor refreshed. After that, the command has no effect.
            if (!servicer.IsDataRetrieved && !servicer.IsDataRefreshed)
            {
                EventAggregator.GetEvent<VALVARIAPimsRetrievePimsDataEvent>()
                    .Publish(new VALVARIAPimsRetrievePimsDataEventArgs());
            }
        }

        /// <summary>
        /// Whether could execute RetrievePimsDataCommand.
        /// </summary>
        /// <param name="args">Args.</param>
        /// <returns>True if can execute, false otherwise.</returns>
        private bool CanExecuteRetrievePimsDataCommand(object args)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Handles the BuildCrudeMapEvent by building the crude mapping.
        /// </summary>
        /// <param name="e">Data is sent through event subscribers by using a class derived from EventArgs.</param>
        private void BuildCrudeMapEventHandler(VALVARIABuildCrudeMapEventArgs e)
        {
            // Full rebuild from the setup list on request from elsewhere.
            this.BuildData();
        }
        #region Clear Data

        /// <summary>
        /// Clear Data.
        /// </summary>
        public override void ClearData()
        {
            // The items source is detached first so the grid stops reading RawData. Table = null
            // then runs the setter's clearing and notification, and the records are cleared last.
            if (Table is BindingDataTable)
            {
                ((BindingDataTable)Table).ItemsSource = null;
            }
            
            Table = null;

            RawData.Clear();
        }
        #endregion
    }
}
