/*
 * Shows the branch's distillation cuts against its towers and keeps the engine's fractionation
 * entries and tower cut lists in step with grid edits. Eight fixed columns come first, then one
 * column per tower starting at TowerColumnStart, then a trailing blank column; BuildRecords adds
 * values in the same order, so a column index and a tower position map one to one. Each accepted
 * edit writes into the cut info, its fractionation entry or a tower cut, then
 * ValidateFractionationModel rebuilds ValidationMessage and the branch change is reported.
 * Tower-level actions (add, delete, clear or set products, cancel loss-cut assignment) are
 * commands created by RunCommand, and each ends in OnTowersChanged, which rebuilds this step and
 * its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The fractionation model step of a branch's recut by distillation: one row per cut with
    /// its cut points and sloppiness (SI top and bottom), and one column per tower saying what
    /// the cut is in that tower (feed, product, swing, ignored or nothing). Its child is the
    /// tower loss-cut step.
    /// </summary>
    public class VALVARIAReCutFractionationViewModel : VALVARIAReCutStepViewModel
    {
        /// <summary>
        /// Index of the first tower column, right after the eight fixed columns built in
        /// CreateColumns; tower i sits in column 8 + i, e.g. the third tower in column 10.
        /// </summary>
        private const int TowerColumnStart = 8;
        /// <summary>
        /// Starts empty, so no reasons show before the first validation.
        /// </summary>
        private string _validationMessage = string.Empty;

        public VALVARIAReCutFractionationViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator, "VALVARIAReCutFractionationViewModel")
        {
        }

        /// <summary>
        /// The commands stay null until RunCommand receives the initialize command.
        /// </summary>
        public ICommand AddTowerCommand { get; private set; }
        public ICommand DeleteTowerCommand { get; private set; }
        public ICommand CancelLossCutAssignmentCommand { get; private set; }
        public ICommand ClearAllProductsCommand { get; private set; }
        public ICommand SetAllProductsCommand { get; private set; }

        public bool IsDebugMode
        {
            get { return UnityContainer.Resolve<IValvariaOptions>().IsDebugEnvironment; }
        }

        /// <summary>
        /// Why the fractionation model is not valid, one reason a line.
        /// </summary>
        public string ValidationMessage
        {
            get { return _validationMessage; }
            private set
            {
                // Raising the change lets a bound message view follow every validation.
                _validationMessage = value;
                OnPropertyChanged("ValidationMessage");
            }
        }

        private List<IValvariaCutCrudesCutInfo> CutInfos
        {
            // Unlike the heart-cut step, this does not rebuild cut infos from the UI cuts before
            // filtering out non-distillation cuts.
            get { return CutCrudes == null || CutCrudes.CutInfoList == null ? new List<IValvariaCutCrudesCutInfo>() : CutCrudes.CutInfoList.Where(x => !x.IsNonDistillationCut).ToList(); }
        }

        private List<IValvariaCutCrudesTower> Towers
        {
            // A copy of the tower list; a list already read does not change when a tower is added
            // or removed.
            get { return CutCrudes == null || CutCrudes.TowerList == null ? new List<IValvariaCutCrudesTower>() : CutCrudes.TowerList.Towers.ToList(); }
        }

        protected override List<BindingDataColumn> CreateColumns()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>
            {
                CreateColumn(VALVARIAPimsRecutFracModelColIndexes.PimsCutCode, VALVARIABasicScreensResource.TextCutTagColumn, 100, true),
                CreateColumn(VALVARIAPimsRecutFracModelColIndexes.PimsCutDescription, VALVARIABasicScreensResource.TextCutDescriptionColumn, 150, true),
                CreateColumn(VALVARIAPimsRecutFracModelColIndexes.OldIBP, "Old IVT", 90, true),
                CreateColumn(VALVARIAPimsRecutFracModelColIndexes.OldFBP, VALVARIABasicScreensResource.TextOldFBP, 90, true),
                CreateColumn(VALVARIAPimsRecutFracModelColIndexes.NewIBP, "New IVT", 90, false),
                CreateColumn(VALVARIAPimsRecutFracModelColIndexes.NewFBP, VALVARIABasicScreensResource.TextNewFBP, 90, false),
                CreateColumn(VALVARIAPimsRecutFracModelColIndexes.SITop, VALVARIAPimsWrapperResource.TextSITop, 90, false),
                CreateColumn(VALVARIAPimsRecutFracModelColIndexes.SIBottom, VALVARIAPimsWrapperResource.TextSIBottom, 90, false),
            };
            // Read once, so the number of tower columns and their indexes come from the same list.
            List<IValvariaCutCrudesTower> towers = Towers;
            for (int i = 0; i < towers.Count; i++)
            {
                // The tower name is both the header and the key the tower commands use to find the
                // tower; the tag also marks the first tower column.
                BindingDataColumn column = CreateColumn(TowerColumnStart + i, towers[i].Name, 90, false);
                column.Tag = new VALVARIACutCrudesTowerColumnTag(i == 0 ? VALVARIACutCrudesTowerColType.FirstTowerColumn : VALVARIACutCrudesTowerColType.NormalTowerColumn, towers[i].Name);
                columns.Add(column);
            }
            // Read-only blank column after the last tower, e.g. with two towers it is column 10.
            BindingDataColumn blank = CreateColumn(TowerColumnStart + towers.Count, string.Empty, 90, true);
            blank.Tag = new VALVARIACutCrudesTowerColumnTag(VALVARIACutCrudesTowerColType.BlankColumn, string.Empty);
            columns.Add(blank);
            return columns;
        }

        protected override void BuildRecords()
        {
            List<IValvariaCutCrudesTower> towers = Towers;
            foreach (IValvariaCutCrudesCutInfo cutInfo in CutInfos)
            {
                // Finding an entry may create one, so building the grid can add fractionation
                // entries to the engine.
                IValvariaCutCrudesFracModelInfo fracInfo = FindFracModel(cutInfo.PIMSCutCode);
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(cutInfo.PIMSCutCode);
                record.DataColumns.Add(cutInfo.PIMSCutDescription);
                record.DataColumns.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.OldIBP));
                record.DataColumns.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.OldFBP));
                record.DataColumns.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewIBP));
                record.DataColumns.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewFBP));
                record.DataColumns.Add(fracInfo.SITop);
                record.DataColumns.Add(fracInfo.SIBottom);
                foreach (IValvariaCutCrudesTower tower in towers)
                {
                    IValvariaCutCrudesTowerCut towerCut = tower.CutList.Find(cutInfo.PIMSCutCode);
                    // A cut missing from the tower and a cut typed Empty both show as an empty
                    // cell; any other type shows its enum name, which SetTowerCutType parses back.
                    record.DataColumns.Add(towerCut == null || towerCut.Type == VALVARIACutCrudesTowerCutType.Empty ? string.Empty : towerCut.Type.ToString());
                }
                // Value for the blank column, keeping each record as long as the column list.
                record.DataColumns.Add(string.Empty);
                // The row tag only tells the grid whether the row is a loss cut; unlike the
                // heart-cut step it is not the cut info, so edits find the cut by its code.
                record.Tag = new VALVARIACutCrudesLossCutRowTag(cutInfo.IsLossStream ? VALVARIACutCrudesLossCutRowType.LossCut : VALVARIACutCrudesLossCutRowType.NormalCut);
                RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// The fractionation entry of a cut; a cut without one gets it, with the cut's new IBP as
        /// its effective cut point.
        /// </summary>
        private IValvariaCutCrudesFracModelInfo FindFracModel(string cutCode)
        {
            IValvariaCutCrudesFracModelInfo fracInfo = CutCrudes.CrdFractionationList.FirstOrDefault(x => x.PIMSCutCode == cutCode);
            if (fracInfo == null)
            {
                fracInfo = CutCrudes.CreateFracModel(cutCode);
                // A new entry starts with the cut's new IBP as its effective cut point; a later
                // NewIBP edit keeps the two equal.
                fracInfo.EffectiveCutPoint = CutInfos.First(x => x.PIMSCutCode == cutCode).NewIBP;
            }
            return fracInfo;
        }

        /// <summary>
        /// A tower cell chooses between nothing, feed, product, swing and ignored.
        /// </summary>
        protected override void SetCellStyles(BindingDataTable table)
        {
            // The texts must equal enum names so that Enum.TryParse in SetTowerCutType maps a
            // chosen item back; the empty item becomes Empty.
            List<string> towerCutTypes = new List<string> { string.Empty, "Feed", "Product", "Swing", "Ignored" };
            foreach (DataRow row in table.Rows)
            {
                // Towers is read again for each row, building a new copy each time.
                for (int i = 0; i < Towers.Count; i++)
                {
                    ReCutUtilities.SetContentToDataCell(row[TowerColumnStart + i], towerCutTypes);
                }
            }
        }

        protected override void OnCellEdited(VALVARIADataRecord record, int columnIndex, object value)
        {
            // The row's code column identifies the cut; a code that no longer matches a
            // distillation cut ignores the edit.
            string cutCode = record[VALVARIAPimsRecutFracModelColIndexes.PimsCutCode] as string;
            IValvariaCutCrudesCutInfo cutInfo = CutInfos.FirstOrDefault(x => x.PIMSCutCode == cutCode);
            if (cutInfo == null)
            {
                return;
            }
            double number = double.NaN;
            // Parsed once for the SI columns; SI text that does not parse is not stored and falls
            // through to the final else.
            bool isNumber = value != null && double.TryParse(value.ToString(), out number);
            if (columnIndex == VALVARIAPimsRecutFracModelColIndexes.NewIBP)
            {
                // A NewIBP edit also moves the fractionation entry's effective cut point, so both
                // hold the same value.
                cutInfo.NewIBP = VALVARIAPimsRecutHeartCutSupport.GetEngineBpFromUI(value);
                FindFracModel(cutCode).EffectiveCutPoint = cutInfo.NewIBP;
            }
            else if (columnIndex == VALVARIAPimsRecutFracModelColIndexes.NewFBP)
            {
                cutInfo.NewFBP = VALVARIAPimsRecutHeartCutSupport.GetEngineBpFromUI(value);
            }
            else if (columnIndex == VALVARIAPimsRecutFracModelColIndexes.SITop && isNumber)
            {
                FindFracModel(cutCode).SITop = number;
            }
            else if (columnIndex == VALVARIAPimsRecutFracModelColIndexes.SIBottom && isNumber)
            {
                FindFracModel(cutCode).SIBottom = number;
            }
            else if (columnIndex >= TowerColumnStart && columnIndex < TowerColumnStart + Towers.Count)
            {
                // Column index minus 8 gives the tower position; the blank column lies outside the
                // tower range and is not handled here.
                SetTowerCutType(Towers[columnIndex - TowerColumnStart], cutCode, value as string);
            }
            else
            {
                // Unparsed SI text and edits to any other column skip validation and the branch
                // change.
                return;
            }
            // Validation runs before the branch change is reported, so ValidationMessage is
            // already current.
            ValidateFractionationModel();
            OnBranchChanged();
        }

        private static void SetTowerCutType(IValvariaCutCrudesTower tower, string cutCode, string typeText)
        {
            VALVARIACutCrudesTowerCutType type;
            // Empty or unknown text becomes Empty, so clearing a cell keeps the cut in the tower
            // with no role instead of removing it.
            if (string.IsNullOrEmpty(typeText) || !Enum.TryParse(typeText, out type))
            {
                type = VALVARIACutCrudesTowerCutType.Empty;
            }
            // A cut not yet in the tower, such as a loss cut, is created in it here.
            IValvariaCutCrudesTowerCut towerCut = tower.CutList.Find(cutCode) ?? tower.CutList.Create(cutCode);
            towerCut.Type = type;
        }

        private void AddTower()
        {
            // Starts at count + 1 and steps up until the name is free; e.g. with two towers named
            // by the prefix plus 1 and 3, it tries 3, finds it taken and uses 4.
            int number = Towers.Count + 1;
            while (CutCrudes.TowerList.Find(VALVARIAPimsWrapperResource.StringTower + number) != null)
            {
                number++;
            }
            IValvariaCutCrudesTower tower = CutCrudes.TowerList.Create(VALVARIAPimsWrapperResource.StringTower + number);
            // A loss cut is in a tower's cut list only when assigned to it (tower loss-cut step).
            foreach (IValvariaCutCrudesCutInfo cutInfo in CutInfos.Where(x => !x.IsLossStream))
            {
                // Every non-loss cut starts in the new tower with type Empty.
                tower.CutList.Create(cutInfo.PIMSCutCode).Type = VALVARIACutCrudesTowerCutType.Empty;
            }
            OnTowersChanged();
        }

        /// <summary>
        /// The type the distillation calculation reads for a tower cut type this step writes: a
        /// product is a singular cut, a feed the light initial point, a swing a swing cut and an
        /// ignored cut a loss cut. Other types stay as they are.
        /// </summary>
        public static VALVARIACutCrudesTowerCutType GetCalculationCutType(VALVARIACutCrudesTowerCutType type)
        {
            switch (type)
            {
                case VALVARIACutCrudesTowerCutType.Product:
                    return VALVARIACutCrudesTowerCutType.SingularCut;
                case VALVARIACutCrudesTowerCutType.Feed:
                    return VALVARIACutCrudesTowerCutType.LightInitialPoint;
                case VALVARIACutCrudesTowerCutType.Swing:
                    return VALVARIACutCrudesTowerCutType.SwingCut;
                case VALVARIACutCrudesTowerCutType.Ignored:
                    return VALVARIACutCrudesTowerCutType.LossCut;
                default:
                    return type;
            }
        }

        private bool IsLossCut(IValvariaCutCrudesTowerCut towerCut)
        {
            // A tower cut counts as a loss cut when a distillation loss cut has the tower cut's
            // name as its code.
            return CutInfos.Any(x => x.IsLossStream && x.PIMSCutCode == towerCut.Name);
        }

        private void OnTowersChanged()
        {
            // A full rebuild is needed because towers add or remove grid columns; validation and
            // the branch change follow.
            BuildData();
            ValidateFractionationModel();
            OnBranchChanged();
        }

        /// <summary>
        /// Sets the cut type of every cut of the tower that is of one of the given types; with no
        /// type the cuts leave the tower.
        /// </summary>
        private void SetTowerCuts(object parameter, Func<IValvariaCutCrudesTowerCut, bool> which, VALVARIACutCrudesTowerCutType? type)
        {
            VALVARIACutCrudesTowerColumnTag tag = parameter as VALVARIACutCrudesTowerColumnTag;
            // The command parameter is the tower column tag; the tower is found by the name it
            // carries.
            IValvariaCutCrudesTower tower = tag == null || CutCrudes == null ? null : CutCrudes.TowerList.Find(tag.TowerName);
            if (tower == null)
            {
                return;
            }
            // The matching cuts are copied first, since the loop may remove them from the tower's
            // list.
            foreach (IValvariaCutCrudesTowerCut towerCut in tower.CutList.Cuts.Where(which).ToList())
            {
                // With a type each matching cut is retyped; with null each leaves the tower, e.g.
                // cancelling loss-cut assignment removes every loss cut from it.
                if (type.HasValue)
                {
                    towerCut.Type = type.Value;
                }
                else
                {
                    tower.CutList.Remove(towerCut);
                }
            }
            OnTowersChanged();
        }

        /// <summary>
        /// Checks the towers and cuts with the tower rules; the reasons go to ValidationMessage.
        /// </summary>
        private bool ValidateFractionationModel()
        {
            List<string> messages = new List<string>();
            if (CutCrudes == null || CutCrudes.TowerList == null)
            {
                // Without a tower list there are no reasons to show, yet the model counts as
                // invalid.
                ValidationMessage = string.Empty;
                return false;
            }
            List<IValvariaCutCrudesCutInfo> cutInfos = CutInfos;
            // Tower rules: each failed rule adds a line of the form 'tower name: reason'.
            foreach (IValvariaCutCrudesTower tower in Towers)
            {
                List<VALVARIATowerInvalidType> invalids = new List<VALVARIATowerInvalidType>();
                if (!tower.IsTowerEmpty())
                {
                    invalids.Add(VALVARIATowerInvalidType.TowerIsEmpty);
                }
                else
                {
                    if (tower.IsOnlyIngoredCutInTower())
                    {
                        invalids.Add(VALVARIATowerInvalidType.OnlyIgnoreEmptyCutInTower);
                    }
                    // Exactly one product fails this rule; zero products, or two and more, pass
                    // it.
                    if (tower.CutList.Cuts.Count(x => x.Type == VALVARIACutCrudesTowerCutType.Product) == 1)
                    {
                        invalids.Add(VALVARIATowerInvalidType.OnlyOneProduct);
                    }
                    if (!tower.IsFeeOrProductTempContiguous(VALVARIACutCrudesTowerCutType.Feed, cutInfos))
                    {
                        invalids.Add(VALVARIATowerInvalidType.FeedTempNotContiguous);
                    }
                    if (!tower.IsProductAndSwingTempContiguous(VALVARIACutCrudesTowerCutType.Product, cutInfos))
                    {
                        invalids.Add(VALVARIATowerInvalidType.ProductTempNotContiguous);
                    }
                    if (!tower.ProductTempsSpanIvt2Fvt(cutInfos))
                    {
                        invalids.Add(VALVARIATowerInvalidType.ProductTempNotSpanIvtToFvt);
                    }
                    if (!tower.ProductTempSpanFeedTemp(cutInfos))
                    {
                        invalids.Add(VALVARIATowerInvalidType.ProductTempNotSpanFeedTemp);
                    }
                }
                messages.AddRange(invalids.Select(x => tower.Name + ": " + x.GetCorrespondingInvalidString()));
            }
            IValvariaCutCrudesTowerList towerList = CutCrudes.TowerList;
            // Cut rules over all towers: each failed rule adds a line of the form 'cut code:
            // reason'.
            foreach (IValvariaCutCrudesCutInfo cutInfo in cutInfos)
            {
                List<VALVARIATowerInvalidType> invalids = new List<VALVARIATowerInvalidType>();
                if (!cutInfo.ProductNotBelongToMultiTowers(towerList))
                {
                    invalids.Add(VALVARIATowerInvalidType.ProductBelongsToMultiTowers);
                }
                // A loss cut fails when no tower holds it at all; any other cut uses the engine's
                // empty-in-towers check.
                if (cutInfo.IsLossStream ? !Towers.Any(x => x.CutExists(cutInfo.PIMSCutCode)) : cutInfo.IsCutEmptyInTowers(towerList))
                {
                    invalids.Add(cutInfo.IsLossStream ? VALVARIATowerInvalidType.LossCutNotAssignToTower : VALVARIATowerInvalidType.CutIsEmpty);
                }
                // The ignored-cut rules apply only when some tower marks this cut Ignored.
                if (Towers.Any(x => x.CutList.Find(cutInfo.PIMSCutCode)?.Type == VALVARIACutCrudesTowerCutType.Ignored))
                {
                    if (!cutInfo.IgnoredCutNotBelongToMultiTowers(towerList))
                    {
                        invalids.Add(VALVARIATowerInvalidType.IgnoredCutBelongsToMultiTowers);
                    }
                    if (!cutInfo.IgnoredCutNotBelongToFeedOfOtherTowers(towerList))
                    {
                        invalids.Add(VALVARIATowerInvalidType.IgnoredCutIsFeedOfOtherTower);
                    }
                    if (!cutInfo.IgnoredCutNotBelongToProductOfOtherTowers(towerList))
                    {
                        invalids.Add(VALVARIATowerInvalidType.IgnoredCutIsProductOfOtherTower);
                    }
                }
                messages.AddRange(invalids.Select(x => cutInfo.PIMSCutCode + ": " + x.GetCorrespondingInvalidString()));
            }
            // Reasons are joined one per line; the message is empty when every rule passes.
            ValidationMessage = string.Join(Environment.NewLine, messages);
            // Valid needs at least one tower and no reasons, so a branch with no towers shows an
            // empty message yet answers false.
            return Towers.Count > 0 && messages.Count == 0;
        }

        public override void BuildData()
        {
            // Rebuilds this step's table first, then each child step, so the children follow the
            // same towers and cuts.
            base.BuildData();
            foreach (IValvariaViewModel child in Children)
            {
                child.BuildData();
            }
        }

        public override void RunCommand(string commandname, object args)
        {
            VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
            switch (commandname)
            {
                case "IntializeFractionationModeCommands":
                    // Adding a tower is enabled only when the branch has a tower list.
                    AddTowerCommand = new DelegateCommand<object>(parameter => AddTower(), parameter => CutCrudes != null && CutCrudes.TowerList != null);
                    DeleteTowerCommand = new DelegateCommand<object>(parameter =>
                    {
                        VALVARIACutCrudesTowerColumnTag tag = parameter as VALVARIACutCrudesTowerColumnTag;
                        // A tag that names no tower does nothing.
                        IValvariaCutCrudesTower tower = tag == null ? null : CutCrudes.TowerList.Find(tag.TowerName);
                        if (tower != null)
                        {
                            CutCrudes.TowerList.Remove(tower);
                            OnTowersChanged();
                        }
                    });
                    // Removes every loss cut from the chosen tower.
                    CancelLossCutAssignmentCommand = new DelegateCommand<object>(parameter => SetTowerCuts(parameter, IsLossCut, null));
                    // Products become Empty but stay in the tower.
                    ClearAllProductsCommand = new DelegateCommand<object>(parameter => SetTowerCuts(parameter,
                        towerCut => towerCut.Type == VALVARIACutCrudesTowerCutType.Product, VALVARIACutCrudesTowerCutType.Empty));
                    // Each empty non-loss cut becomes a product; cuts of any other type keep their
                    // type.
                    SetAllProductsCommand = new DelegateCommand<object>(parameter => SetTowerCuts(parameter,
                        towerCut => towerCut.Type == VALVARIACutCrudesTowerCutType.Empty && !IsLossCut(towerCut), VALVARIACutCrudesTowerCutType.Product));
                    break;
                // Both command names answer the same validity query.
                case "GetRecutFractionationModelIsValidEventHandler":
                case "GetvalidateFractionationModel":
                    if (result != null)
                    {
                        result.Result = ValidateFractionationModel();
                    }
                    break;
                case "ValidateFractionationModel":
                    ValidateFractionationModel();
                    break;
                case "IsResultCreatedInResultList":
                    if (result != null)
                    {
                        // True when the branch's result list holds at least one result.
                        result.Result = CutCrudes != null && CutCrudes.ResultList != null && CutCrudes.ResultList.Results.Any();
                    }
                    break;
                case "SetFracModelPcToolTip":
                    if (Table is BindingDataTable && CutCrudes != null)
                    {
                        // Same PC tooltip rule as the heart-cut step, applied to this step's IVT
                        // columns.
                        string maxBoilingPoint = CutCrudes.GetMaxBoilingPoint(UnityContainer).ToString();
                        foreach (DataRow row in Table.Rows)
                        {
                            foreach (int index in new[] { VALVARIAPimsRecutFracModelColIndexes.OldIBP, VALVARIAPimsRecutFracModelColIndexes.NewIBP })
                            {
                                if (Equals(row[index].Value, "PC"))
                                {
                                    row[index].Tooltip = maxBoilingPoint;
                                }
                            }
                        }
                    }
                    break;
                case "GetBranchName":
                    if (result != null)
                    {
                        result.Result = BranchName;
                    }
                    break;
                default:
                    // Any other command name is handled by the base step.
                    base.RunCommand(commandname, args);
                    break;
            }
        }
    }
}
