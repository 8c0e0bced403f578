/*
 * Shows the crudes of a branch's recut setup in a grid and records the action the user picks for
 * each crude. The base BuildData clears RawData, calls BuildRecords only when CutCrudes exists,
 * then calls CreateColumns and finally SetCellStyles. An edit to a cell reaches OnCellEdited
 * through the base RawData handler. The edit stores the action in the setup, publishes a
 * recut-list event that activates or deactivates that crude for the branch, and asks the parent to
 * validate. RunCommand answers the parent's queries by filling the Result of a
 * VALVARIACommandGeneralResult, or acts on the setups in bulk.
 */
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The setup step of a branch's recut: one row per crude of the branch with its assay, whether
    /// PIMS uses it, the action of the update (Update, Do not update, Deactivate for PIMS crudes;
    /// Add, Do not use for new ones) and the assay status.
    /// </summary>
    public class VALVARIAReCutSetupViewModel : VALVARIAReCutStepViewModel
    {
        public VALVARIAReCutSetupViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator, "VALVARIAReCutSetupViewModel")
        {
        }

        /// <summary>
        /// Yields an empty sequence when there are no cut crudes or no setup list, so the loops,
        /// counts and checks below see zero crudes instead of failing.
        /// </summary>
        private IEnumerable<IValvariaCutCrudesSetUp> Setups
        {
            get { return CutCrudes == null || CutCrudes.SetupList == null ? Enumerable.Empty<IValvariaCutCrudesSetUp>() : CutCrudes.SetupList; }
        }

        /// <summary>
        /// Only the Action column passes isReadOnly false, so the base CreateColumn binds it TwoWay
        /// and makes it the one cell the user can edit; the other columns bind OneWay.
        /// </summary>
        protected override List<BindingDataColumn> CreateColumns()
        {
            return new List<BindingDataColumn>
            {
                CreateColumn(VALVARIAPimsRecutSetupColumnIndexes.PimsCrudeCode, VALVARIABasicScreensResource.TextCrudeTagColumn, 100, true),
                CreateColumn(VALVARIAPimsRecutSetupColumnIndexes.AssayName, VALVARIABasicScreensResource.TextAssayNameColumn, 200, true),
                CreateColumn(VALVARIAPimsRecutSetupColumnIndexes.CurrentlyUsedInPims, "Currently used in PIMS", 150, true),
                CreateColumn(VALVARIAPimsRecutSetupColumnIndexes.Action, "Action", 120, false),
                CreateColumn(VALVARIAPimsRecutSetupColumnIndexes.AssayStatus, VALVARIABasicScreensResource.SetupColumnAssayStatus, 150, true),
            };
        }

        /// <summary>
        /// Values are added in column-index order because each column binds to the path "[index]".
        /// The setup goes in Tag so that OnCellEdited can reach the engine object behind an edited
        /// row.
        /// </summary>
        protected override void BuildRecords()
        {
            foreach (IValvariaCutCrudesSetUp setup in Setups)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(setup.PIMSCrudeCode);
                record.DataColumns.Add(setup.PIMSCrudeName);
                // The text stored here is read back by SetCellStyles to choose which actions the
                // Action cell offers.
                record.DataColumns.Add(VALVARIAPimsRecutSetupSupport.CurrentlyUsedInPims.GetCurrentlyUsedInPims(setup.IsUsedInPIMSTable));
                record.DataColumns.Add(setup.GetUiAction());
                record.DataColumns.Add(VALVARIAPimsRecutSetupSupport.AssayStatus.GetDefaultAssayStatus(ValvariaCase, setup.PIMSCrudeName));
                record.Tag = setup;
                RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// The action cell offers the actions of its crude: Update, Do not update and Deactivate
        /// for a crude PIMS uses, Add and Do not use for a new one.
        /// </summary>
        protected override void SetCellStyles(BindingDataTable table)
        {
            // Each row's action list comes from its own currently-used text, so crudes used in
            // PIMS and new crudes get different choices in the same grid.
            foreach (DataRow row in table.Rows)
            {
                string currentlyUsed = row[VALVARIAPimsRecutSetupColumnIndexes.CurrentlyUsedInPims].Value as string;
                ReCutUtilities.SetContentToDataCell(row[VALVARIAPimsRecutSetupColumnIndexes.Action], VALVARIAPimsRecutSetupSupport.Action.GetActionItems(currentlyUsed));
                string status = row[VALVARIAPimsRecutSetupColumnIndexes.AssayStatus].Value as string;
                row[VALVARIAPimsRecutSetupColumnIndexes.AssayStatus].Tooltip = VALVARIAPimsRecutSetupSupport.AssayStatus.GetTooltip(status);
            }
        }

        /// <summary>
        /// A new action is stored in the setup; a crude to update or add needs a recut, any other
        /// drops out of it.
        /// </summary>
        protected override void OnCellEdited(VALVARIADataRecord record, int columnIndex, object value)
        {
            // Ignores edits with no setup behind them, edits to other columns and values that are
            // not strings.
            IValvariaCutCrudesSetUp setup = record.Tag as IValvariaCutCrudesSetUp;
            if (setup == null || columnIndex != VALVARIAPimsRecutSetupColumnIndexes.Action || !(value is string))
            {
                return;
            }
            SetAction(setup, (string)value);
            // Validation runs after SetAction, so the parent checks the setup with the new action
            // already in place.
            Parent.RunCommand("ValidateRecut", null);
        }

        /// <summary>
        /// Writes the action, then tells listeners whether this single crude code joins
        /// (ActiveItem) or leaves (DeactiveItem) the current branch's recut list; the branch name
        /// comes from the grandparent view model.
        /// </summary>
        private void SetAction(IValvariaCutCrudesSetUp setup, string uiAction)
        {
            setup.SetAction(uiAction);
            VALVARIAPimsHandleCurrentBranchRecutListEventArgs args = new VALVARIAPimsHandleCurrentBranchRecutListEventArgs();
            // Reads the action back from the setup after SetAction, so the choice follows what the
            // setup reports rather than the raw text passed in.
            args.HandleType = IsUpdateOrAdd(setup) ? VALVARIAPimsRecutListEditType.ActiveItem : VALVARIAPimsRecutListEditType.DeactiveItem;
            args.RecutAssayList = new List<string> { setup.PIMSCrudeCode };
            args.CurrentBranchName = BranchName;
            EventAggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Publish(args);
        }

        /// <summary>
        /// Update is compared with the shared constant and Add with the literal "Add"; any other
        /// action, including an empty one, counts as neither.
        /// </summary>
        private static bool IsUpdateOrAdd(IValvariaCutCrudesSetUp setup)
        {
            string action = setup.GetUiAction();
            return action == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update || action == "Add";
        }

        /// <summary>
        /// Valid when the branch has crudes, each has an action, and the assay of each crude to
        /// update or add is in the case.
        /// </summary>
        private bool IsValidSetup()
        {
            // An empty setup list or a missing case makes the setup invalid. For example, with
            // crude A set to Update and its assay found, and crude B set to Do not update, the
            // setup is valid; if FindAssay returns null for A, it is invalid.
            List<IValvariaCutCrudesSetUp> setups = Setups.ToList();
            if (setups.Count == 0 || ValvariaCase == null)
            {
                return false;
            }
            // Crudes that are neither updated nor added only need a non-empty action; their assays
            // are not looked up.
            return setups.All(setup => !string.IsNullOrEmpty(setup.GetUiAction())
                && (!IsUpdateOrAdd(setup) || ValvariaCase.FindAssay(setup.PIMSCrudeName) != null));
        }

        /// <summary>
        /// Adds the assays of the items to the branch through the host's add-assays event.
        /// </summary>
        private void PublishAddAssayEvent(IEnumerable<VALVARIAPimsSetupAddAssayItem> items)
        {
            // Only items marked IsAdded are sent. A missing AssayCode is filled in place on the
            // caller's item from the assay's PIMSTag, or set to null when the assay or its
            // description is missing. The event is published only when at least one item remains.
            VALVARIAAddAssaysEventArgs args = new VALVARIAAddAssaysEventArgs();
            foreach (VALVARIAPimsSetupAddAssayItem item in items.Where(x => x.IsAdded))
            {
                if (string.IsNullOrEmpty(item.AssayCode) && ValvariaCase != null)
                {
                    IValvariaAssay assay = ValvariaCase.FindAssay(item.AssayName);
                    item.AssayCode = assay == null || assay.Description == null ? null : assay.Description.PIMSTag;
                }
                args.Items.Add(item);
            }
            if (args.Items.Count > 0)
            {
                EventAggregator.GetEvent<VALVARIAAddAssaysEvent>().Publish(args);
            }
        }

        public override void RunCommand(string commandname, object args)
        {
            // The argument may be a result wrapper whose Parameter holds the crude tags, or the
            // tag list itself, so crudeTags serves both styles of call.
            VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
            List<string> crudeTags = result == null ? args as List<string> : result.Parameter as List<string>;
            switch (commandname)
            {
                // Drops the records and the table without rebuilding; the grid stays empty until
                // BuildData runs again.
                case "IntializeSetup":
                    RawData.Clear();
                    Table = null;
                    break;
                case "GetUpdateCrudeTags":
                    if (result != null)
                    {
                        // Returns only the crudes set to Update; crudes set to Add are not
                        // included.
                        result.Result = Setups.Where(x => x.GetUiAction() == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update).Select(x => x.PIMSCrudeCode).ToList();
                    }
                    break;
                case "GetIsValidSetup":
                    if (result != null)
                    {
                        result.Result = IsValidSetup();
                    }
                    break;
                case "GetAssayNumber":
                    if (result != null)
                    {
                        result.Result = (int?)Setups.Count();
                    }
                    break;
                case "GetIsToggleVisible":
                    if (result != null)
                    {
                        // The toggle is shown only when the passed crude-tag list has at least one
                        // entry.
                        result.Result = crudeTags != null && crudeTags.Count > 0;
                    }
                    break;
                case "PublishAddAssayEvent":
                    IEnumerable<VALVARIAPimsSetupAddAssayItem> items = result == null ? null : result.Parameter as IEnumerable<VALVARIAPimsSetupAddAssayItem>;
                    if (items != null)
                    {
                        PublishAddAssayEvent(items);
                    }
                    break;
                // True sets Update and false sets Do not update, and only for crudes used in the
                // PIMS table, so new crudes keep their action. Each SetAction publishes its own
                // event. The grid is then rebuilt so it shows the new actions, and the parent
                // validates once at the end.
                case "ChangeAllAction":
                    if (args is bool)
                    {
                        string action = (bool)args ? VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update : VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.DoNotUpdate;
                        foreach (IValvariaCutCrudesSetUp setup in Setups.Where(x => x.IsUsedInPIMSTable).ToList())
                        {
                            SetAction(setup, action);
                        }
                        BuildData();
                        Parent.RunCommand("ValidateRecut", null);
                    }
                    break;
                // Calls the setup's SetAction directly, so unlike an edit it publishes no
                // recut-list event, rebuilds no grid and asks for no validation.
                case "DeactiveAssayInSetup":
                    if (crudeTags != null)
                    {
                        foreach (IValvariaCutCrudesSetUp setup in Setups.Where(x => crudeTags.Contains(x.PIMSCrudeCode)).ToList())
                        {
                            setup.SetAction(VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Deactive);
                        }
                    }
                    break;
                // True only when at least one crude is set to Update or Add and every such crude's
                // code is in the list. For example, with linked crudes A and B, the list {A,B,C}
                // gives true, {A} gives false, and no linked crudes gives false.
                case "IsDelinkAllCrudes":
                    if (result != null && crudeTags != null)
                    {
                        List<IValvariaCutCrudesSetUp> linked = Setups.Where(IsUpdateOrAdd).ToList();
                        result.Result = linked.Count > 0 && linked.All(x => crudeTags.Contains(x.PIMSCrudeCode));
                    }
                    break;
                // True when any crude of the branch, whatever its action, has a code in the list.
                case "IsDelinkedCrudeExistedInBranch":
                    if (result != null && crudeTags != null)
                    {
                        result.Result = Setups.Any(x => crudeTags.Contains(x.PIMSCrudeCode));
                    }
                    break;
                default:
                    base.RunCommand(commandname, args);
                    break;
            }
        }
    }
}
