/*
 * Answers named commands from RunCommand by reading, and sometimes creating, SCD calibration data
 * on the cut/crude object. That object belongs to the current case's PIMS table assay whose name
 * equals BranchName. Neither ValvariaCase nor CutCrudeObject is cached. Each read resolves the
 * document through UnityContainer, so BranchName must be set by "SetBranchName" or
 * "InitializeSettings" before the other commands can find data. ColumnSettings is a per-tower
 * cache that "InitializeSettings" fills and "GetColumnSettings" reads first. Most answers go back
 * through the Result of the VALVARIACommandGeneralResult passed as args.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Represents a view model for a Valvaria calibration setting
    /// </summary>
    public class VALVARIACalibrationSettingViewModel : VALVARIABasicViewModel
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIACalibrationSettingViewModel class.
        /// </summary>
        /// <param name="container"> Unity container instance</param>
        /// <param name="eventAggregator"> Event aggregator</param>
        public VALVARIACalibrationSettingViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            // Every read of ValvariaCase resolves the document through this container, so no case
            // or cut/crude data is reachable unless it has been set. The event aggregator is not
            // kept.
            UnityContainer = container;
        }

        /// <summary>
        /// Initializes a new instance of the VALVARIACalibrationSettingViewModel class.
        /// </summary>
        public VALVARIACalibrationSettingViewModel()
        {
        }

        /// <summary>
        /// Gets or sets branch name
        /// </summary>
        public string BranchName {
            get;
            set;
        }

        /// <summary>
        /// cut and crude object
        /// </summary>
        private IValvariaCutCrudes _cutCrudeObject = null;

        /// <summary>
        /// Case 
        /// </summary>
        private IValvariaCase _valvariaCase = null;

        /// <summary>
        /// Gets an Valvaria cutcrudes instance
        /// </summary>
        public IValvariaCutCrudes CutCrudeObject
        {
            get
            {
                // Recomputed on each get, so the field only remembers the latest lookup. Because
                // each read scans the assays again, a method that reads CutCrudeObject several
                // times repeats that scan each time.
                _cutCrudeObject = GetCutCrudeObjectOfCurrentBranch();
                return _cutCrudeObject;
            }
        }

        /// <summary>
        /// Valvaria Column Settings
        /// </summary>
        private Dictionary<string, List<ColumnSettingItem>> _columnSettings = new Dictionary<string, List<ColumnSettingItem>>();
        /// <summary>
        /// Maps a tower name to its rows. Only InitializeSettings adds entries here, and only
        /// "GetColumnSettings" reads them. The setter replaces the whole dictionary.
        /// </summary>
        public Dictionary<string, List<ColumnSettingItem>> ColumnSettings
        {
            get { return _columnSettings; }
            set { _columnSettings = value; }
        }

        public IValvariaCase ValvariaCase
        {
            get
            {
                var document = UnityContainer.Resolve<IValvariaDocument>();
                if (document != null)
                {
                    // The current case is fetched again on every read rather than taken from the
                    // field.
                    _valvariaCase = document.GetCurrentCase();

                    // When there is no current case, one is created with an empty name. It is read
                    // back only if CreateNewCase reports success; otherwise the getter returns
                    // null.
                    if (_valvariaCase == null && document.CreateNewCase(string.Empty))
                    {
                        _valvariaCase = document.GetCurrentCase();
                    }
                }
                // If the document resolves to null, the case stored by an earlier read is returned
                // unchanged.
                return _valvariaCase;
            }
        }
         /// <summary>
        /// Run Command
        /// </summary>
        /// <param name="commandname"></param>
        /// <param name="args"></param>
        public override void RunCommand(string commandname, object args)
        {
            // Unknown command names fall through without any effect; most commands hand their
            // answer back through the Result of the VALVARIACommandGeneralResult passed in args.
            switch (commandname)
            {
                // Parameter carries the tower name. For example, after "InitializeSettings" has
                // stored rows for "T1", asking for "T1" returns those cached rows. Asking for "T2"
                // builds rows from the engine fractionation list, and those rows are not added to
                // the cache.
                case "GetColumnSettings":
                    VALVARIACommandGeneralResult generalResult = args as VALVARIACommandGeneralResult;
                    string btName = null;
                    if (generalResult != null && generalResult.Parameter != null)
                    {
                        btName = generalResult.Parameter.ToString();
                        if (ColumnSettings.ContainsKey(btName))//if it exists in ColumnSettings, just return it
                        {
                            generalResult.Result = ColumnSettings[btName];
                        }
                        else//if it does not exist, return all engine fractionation cuts
                        {
                            generalResult.Result = GetEngineFractionationCutsData(this.BranchName, btName);
                        }
                    }

                    break;
                case "SetBranchName":
                    // A non-string argument sets BranchName to null, and then only an assay with a
                    // null name can match.
                    BranchName = args as string;
                    break;
                case "InitializeSettings":
                    // The branch is set first because InitializeSettings reads CutCrudeObject,
                    // which looks up the assay by BranchName.
                    BranchName = args as string;
                    InitializeSettings();
                    break;
                case "GetLightProperties":
                    VALVARIACommandGeneralResult generalResult2 = args as VALVARIACommandGeneralResult;
                    if (generalResult2 != null && generalResult2.Parameter != null)
                    {
                        // A tower that is not found yields an empty list, not null.
                        List<IValvariaPropertyInstance> towerProperties = GetTowerPropertiesOfLightProduct(generalResult2.Parameter.ToString());
                        generalResult2.Result = towerProperties;
                    }
                    break;
                case "GetCurrentTowerLightProductTable":
                    VALVARIACommandGeneralResult argsWithPropertiesGeneralResult = args as VALVARIACommandGeneralResult;
                    if (argsWithPropertiesGeneralResult != null && argsWithPropertiesGeneralResult.Parameter != null)
                    {
                        // A missing tower or missing cut/crude data leaves Result null.
                        IValvariaPropertiesForCutsTable properties = GetCurrentTowerLightProductTable(argsWithPropertiesGeneralResult.Parameter.ToString());
                        argsWithPropertiesGeneralResult.Result = properties;
                    }
                    break;
                case "GetCurrentTowerHeavyProductTable":
                    VALVARIACommandGeneralResult argsWithPropertiesGeneralResult2 = args as VALVARIACommandGeneralResult;
                    if (argsWithPropertiesGeneralResult2 != null && argsWithPropertiesGeneralResult2.Parameter != null)
                    {
                        IValvariaPropertiesForCutsTable properties = GetCurrentTowerHeavyProductTable(argsWithPropertiesGeneralResult2.Parameter.ToString());
                        argsWithPropertiesGeneralResult2.Result = properties;
                    }
                    break;
                case "GetSCDCalibConfg":
                    VALVARIACommandGeneralResult generalResult3 = args as VALVARIACommandGeneralResult;
                    if (generalResult3 != null && generalResult3.Parameter != null)
                    {
                        // Result is null when the tower has no SCD calibration entry.
                        IValvariaCutCrudesSCDCalibConfg saveableObject = GetSCDCalibConfg(generalResult3.Parameter.ToString());
                        generalResult3.Result = saveableObject;
                    }
                    break;  
                case "RunSCDCalibration":
                    VALVARIACommandGeneralResult runResult= args as VALVARIACommandGeneralResult;
                    if (runResult != null)
                    {
                        // These resolutions happen outside the try, so a failure here escapes
                        // RunCommand instead of setting Result to 1.
                        IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();
                        IValvariaCalculateAssay glCalAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();
                        string modelPath = options.PimsModelPath;
                        string modelName = options.PimsModelName;
                        try
                        {
                            // When no cut/crude object is found, Result keeps whatever value the
                            // caller put in it.
                            if (CutCrudeObject != null)
                            {
                                // ValvariaCase and CutCrudeObject are each resolved again for this
                                // call. Whatever the engine returns becomes Result.
                                runResult.Result = glCalAssay.RunSCDCalibration(ValvariaCase,CutCrudeObject, modelPath, modelName); 
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception from the lookups or the calibration run is swallowed
                            // and reported as the value 1.
                            runResult.Result = 1;
                        }
                    }
                    break;
                case "GetSCDCalibResult":
                    VALVARIACommandGeneralResult generalResult4 = args as VALVARIACommandGeneralResult;
                    if (generalResult4 != null && generalResult4.Parameter != null)
                    {
                        IValvariaCutCrudesSCDCalibResults scdResult= GetSCDCalibResult(generalResult4.Parameter.ToString());
                        generalResult4.Result = scdResult;
                    }
                    break;
                case "GenerateInitialValues":
                    // Needs no args and sets no Result.
                    GenerateInitialValues();
                    break;
                case "GetAllCuts":
                    VALVARIACommandGeneralResult generalResult5 = args as VALVARIACommandGeneralResult;
                    if (generalResult5 != null && generalResult5.Parameter != null)
                    {
                        List<string> scdCuts = GetAllCuts(generalResult5.Parameter.ToString());
                        generalResult5.Result = scdCuts;
                    }
                    break;

                case "TransferTuningParameter":
                    VALVARIACommandGeneralResult generalResult6 = args as VALVARIACommandGeneralResult;
                    if (generalResult6 != null && generalResult6.Parameter != null)
                    {
                        // The tower name only gates the call; the method works over the SCD
                        // calibration towers.
                        TransferTuningParameter(generalResult6.Parameter.ToString());
                    }
                    break;
                case "GetTowers":
                    VALVARIACommandGeneralResult generalResult7 = args as VALVARIACommandGeneralResult;
                    // No Parameter is required for this command.
                    if (generalResult7 != null)
                    {
                        generalResult7.Result = GetTowers();
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the name of every tower in TowerList, in list order. As a side effect, it gives
        /// each tower without an SCD calibration entry a new one, so later per-tower commands can
        /// find that tower in SCDCalib.Towers.
        /// </summary>
        private List<string> GetTowers()
        {
            IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
            List<string> towers = new List<string>();
            if (cutCrudesSource == null || cutCrudesSource.TowerList == null)
            {
                return towers;
            }
            foreach (IValvariaCutCrudesTower tower in cutCrudesSource.TowerList.Towers)
            {
                towers.Add(tower.Name);
                // The name is added before this check, so towers that already have a calibration
                // entry are still listed, and their existing entries are left untouched.
                if (cutCrudesSource.SCDCalib.Towers.ContainsKey(tower.Name))
                {
                    continue;
                }
                IValvariaCutCrudesSCDCalibTower scdCalibTower = cutCrudesSource.SCDCalib.CreateTower(tower);
                // A new calibration tower starts with one light-stream cut named "OffGas" on a
                // mass basis. If CreateCut returns null, the tower is kept without that cut.
                IValvariaCutDescription offGasCut = scdCalibTower.TowerInput.LightStreamInput.Cuts.CreateCut();
                if (offGasCut != null)
                {
                    offGasCut.Name = "OffGas";
                    offGasCut.LightBasis = "mass";
                }
            }
            return towers;
        }
         /// <summary>
        /// Generate initial values
        /// </summary>
        private void GenerateInitialValues()
        {
           IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
           // With no cut/crude object or no SCD calibration, nothing is generated.
           if (cutCrudesSource == null || cutCrudesSource.SCDCalib == null)
           {
               return;
           }
           // Towers are visited by position in their enumeration order, and
           // GenerateCalibInitialGuess is called with 0 on each one.
           for (int index = 0; index < cutCrudesSource.SCDCalib.Towers.Count(); index++)
            {
                var tower = cutCrudesSource.SCDCalib.Towers.ElementAt(index);
                tower.Value.GenerateCalibInitialGuess(0);
            }
        }
         /// <summary>
        /// Transfer Tuning Parameter
        /// </summary>
         /// <param name="towername"></param>
        private void TransferTuningParameter(string towername)
        {
            IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
            if (cutCrudesSource == null || cutCrudesSource.SCDCalib == null)
            {
                return;
            }
            // TransferTuningParams is called on each SCD calibration tower in enumeration order.
            for (int index = 0; index < cutCrudesSource.SCDCalib.Towers.Count(); index++)
            {
                var tower = cutCrudesSource.SCDCalib.Towers.ElementAt(index);
                tower.Value.TransferTuningParams();
            }
        }

        /// <summary>
        ///  Get ALL Cuts(Including SCD Cuts)
        /// </summary>
        /// <param name="towername"></param>
        private List<string> GetAllCuts(string towername)
        {

            IValvariaCutCrudesSCDCalibResults scdCutResults = null;
            IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
            if (cutCrudesSource == null || cutCrudesSource.SCDCalib == null)
            {
                return new List<string>();
            }
            // A tower name that has no calibration entry leaves scdCutResults null, so an empty
            // list comes back.
            if (cutCrudesSource.SCDCalib.Towers.ContainsKey(towername))
            {
                scdCutResults = cutCrudesSource.SCDCalib.Towers[towername].TowerCalibResults;
            }
            if (scdCutResults == null)
            {
                return new List<string>();
            }
            // ToList builds a new list, so a caller that changes the returned list does not change
            // PIMSCutCodes.
            return scdCutResults.PIMSCutCodes.ToList();
        }
     
       
        /// <summary>
        /// initializ settings
        /// </summary>        
        private void InitializeSettings()
        {
           // Builds one row list per SCD calibration tower from that tower's configured PIMS cut
           // codes, and stores it under the tower's name. Unlike the engine path, IVT and FVT are
           // left null here.
           IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
           // SCDCalib is checked here too, as in the other methods, before its towers are read.
           if (cutCrudesSource == null || cutCrudesSource.TowerList==null||cutCrudesSource.TowerList.Towers == null || cutCrudesSource.SCDCalib == null)
           {
               return;
           }
         
            foreach (KeyValuePair<string, IValvariaCutCrudesSCDCalibTower> scdTower in cutCrudesSource.SCDCalib.Towers)
            {
                IValvariaCutCrudesSCDCalibTower calibTower = scdTower.Value;
                List<ColumnSettingItem> settingItems = new List<ColumnSettingItem>();
                foreach (string cutCode in calibTower.TowerConfiguration.PIMSCutCodes)
                {
                    ColumnSettingItem item = new ColumnSettingItem();
                    item.PIMSCode = cutCode;
                    VALVARIACutCrudesTowerCutType type;
                    // If the stored text does not parse, CutType keeps its default value of zero.
                    // Enum.TryParse also accepts numeric text, so "2" becomes the enum value 2
                    // even if no member is named for it.
                    if (Enum.TryParse(calibTower.TowerConfiguration.CutTypes[cutCode],out type))
                       item.CutType = type;
                    item.PIMSCUtDescription = calibTower.TowerConfiguration.PIMSCutdes[cutCode];
                    // This reads CutCrudeObject again, so every cut code repeats the branch lookup
                    // instead of using cutCrudesSource.
                    IValvariaCutCrudesFracModelInfo frac = CutCrudeObject.FindFracModelInfo(cutCode);
                    if (frac != null)
                    {
                        // NaN means no value, and such fields stay null. Other values use
                        // double.ToString in the current culture, so 0.5 may become "0,5".
                        if (!double.IsNaN(frac.SIBottom))
                        {
                            item.SIBottom = frac.SIBottom.ToString();
                        }
                        if (!double.IsNaN(frac.SITop))
                        {
                            item.SITop = frac.SITop.ToString();
                        }
                        // Only cut codes that have fractionation model info get a row; the others
                        // are dropped from the tower's settings.
                        settingItems.Add(item);
                    }
                           
                }
                // A repeated tower name replaces the earlier settings stored for that tower.
                ColumnSettings[calibTower.Name] = settingItems;
            }
        }
 
        /// <summary>
        /// Get tower properties of the tower light product table
        /// </summary>
        /// <param name="towername"></param>
        private List<IValvariaPropertyInstance> GetTowerPropertiesOfLightProduct(string towername)
        {
            // Callers always receive a list, which is empty when the data or tower is missing.
            List<IValvariaPropertyInstance> towerProperties = new List<IValvariaPropertyInstance>();
            IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
            if (cutCrudesSource == null || cutCrudesSource.SCDCalib == null)
            {
                return towerProperties;
            }
            if (cutCrudesSource.SCDCalib.Towers.ContainsKey(towername))
            {
                IValvariaCutCrudesSCDCalibTower scdTower = cutCrudesSource.SCDCalib.Towers[towername];
                // The tower's light-stream property instances are copied into the new list, so
                // changing the list does not change the tower's collection.
                towerProperties.AddRange(scdTower.TowerInput.LightStreamInput.Properties.PropertyInstances);
            }
            return towerProperties;
        }
 /// <summary>
        /// Get current light product table
        /// </summary>
        /// <param name="towername"></param>
        private IValvariaPropertiesForCutsTable GetCurrentTowerLightProductTable(string towername)
        {
            // Returns the tower's light-stream table itself, or null when the data or tower is
            // missing.
            IValvariaPropertiesForCutsTable properties = null;
            IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
            if (cutCrudesSource == null || cutCrudesSource.SCDCalib == null)
            {
                return properties;
            }
            if (cutCrudesSource.SCDCalib.Towers.ContainsKey(towername))
            {
                IValvariaCutCrudesSCDCalibTower scdTower = cutCrudesSource.SCDCalib.Towers[towername];
                properties=scdTower.TowerInput.LightStreamInput;
            }
            return properties;
        }
        /// <summary>
        /// Get current heavy product table
        /// </summary>
        /// <param name="towername"></param>
        private IValvariaPropertiesForCutsTable GetCurrentTowerHeavyProductTable(string towername)
        {
            // Same lookup as the light table, but it returns the heavy-stream input.
            IValvariaPropertiesForCutsTable properties = null;
            IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
            if (cutCrudesSource == null || cutCrudesSource.SCDCalib == null)
            {
                return properties;
            }
            if (cutCrudesSource.SCDCalib.Towers.ContainsKey(towername))
            {
                IValvariaCutCrudesSCDCalibTower scdTower = cutCrudesSource.SCDCalib.Towers[towername];
                properties = scdTower.TowerInput.HeavyStreamInput;
            }
            return properties;
        }

        /// <summary>
        /// Get Cut and Crude object of the current branch
        /// </summary>        
        private IValvariaCutCrudes GetCutCrudeObjectOfCurrentBranch()
        {
            // A null ValvariaCase throws here instead of returning null.
            IValvariaPIMSTables pims = ValvariaCase.PIMSTables;
            // Without PIMS tables or any assays, there is no cut/crude object for any branch.
            if (pims == null)
            {
               return null;
            }
            if (pims.PIMSTableAssays == null || pims.PIMSTableAssays.Count == 0)
            {
                return null;
            }
            // The first assay whose name equals BranchName wins. string.Equals on strings is
            // ordinal and case-sensitive, so "Crude1" does not match "crude1".
            foreach (IValvariaPIMSTableAssays assay in pims.PIMSTableAssays)
            {
                if (string.Equals(assay.PIMSTableAssayName, BranchName))
                {
                    return assay.CutCrudes;
                }
            }
            return null;
        }
        /// <summary>
        /// Get engine  fractionationCuts
        /// </summary>
        /// <param name="branchname"></param>
        /// <param name="towername"></param>
        /// <returns></returns>
        public List<ColumnSettingItem> GetEngineFractionationCutsData(string branchname, string towername)
        {
            // Builds one row per fractionation model entry that has cut info marked as a pure
            // component or a normal cut. Rows follow CrdFractionationList order. IVT and FVT come
            // from the model's new boiling points, converted by GetUIBpFromEngine. Each reference
            // to CutCrudeObject below repeats the branch lookup.
            List<ColumnSettingItem> settingItems = new List<ColumnSettingItem>();
            if (CutCrudeObject == null || CutCrudeObject.CrdFractionationList == null)
            {
                return settingItems;
            }

            foreach (IValvariaCutCrudesFracModelInfo fracModelInfo in CutCrudeObject.CrdFractionationList)
            {
                string pimsCode = fracModelInfo.PIMSCutCode;
                string pimsdes = fracModelInfo.PIMSCutDescription;
                string ivt = VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(fracModelInfo.GetNewIBP(CutCrudeObject));
                string fvt = VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(fracModelInfo.GetNewFBP(CutCrudeObject));
                double? topsi=null;
                double? bottomsi=null;
                // NaN SI values become null, so the row's SI text stays null instead of "NaN".
                if (!double.IsNaN(fracModelInfo.SITop))
                {
                    topsi = fracModelInfo.SITop;
                }
                if (!double.IsNaN(fracModelInfo.SIBottom))
                {
                    bottomsi = fracModelInfo.SIBottom;
                }
                // Takes the first cut info whose PIMS code matches. Entries with no match, or
                // whose match is neither pure nor normal, produce no row.
                IValvariaCutCrudesCutInfo cutInfo = CutCrudeObject.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == fracModelInfo.PIMSCutCode);
                if (cutInfo != null && (cutInfo.IsPureComponent || cutInfo.IsNormalCut()))
                {
                    ColumnSettingItem item = new ColumnSettingItem();
                    item.PIMSCode = pimsCode;
                    item.PIMSCUtDescription = pimsdes;
                    // The type comes from the named tower's cut list, and falls back to Normal.
                    item.CutType = GetTowerTypeFromEngine(pimsCode, towername);
                    item.IVT = ivt;
                    item.FVT = fvt;
                    // A nullable double that has a value prints the same as its double, in the
                    // current culture.
                    item.SITop = null == topsi ? null : topsi.ToString();
                    item.SIBottom = null == bottomsi ? null : bottomsi.ToString();
                    settingItems.Add(item);
                }
            }
            return settingItems;
        }
        /// <summary>
        /// get tower type
        /// </summary>
        /// <param name="cutCode"></param>
        /// <param name="towername"></param>
        /// <returns></returns>
        private VALVARIACutCrudesTowerCutType GetTowerTypeFromEngine(string cutCode,string towername)
        {
            // Returns Normal when there is no tower list, no tower with this name, or no matching
            // cut.
            IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
            if (cutCrudesSource == null || cutCrudesSource.TowerList == null || cutCrudesSource.TowerList.Towers == null)
            {
                return VALVARIACutCrudesTowerCutType.Normal;
            }
            // The loop does not stop at the first tower with the name. With duplicate names, the
            // first of them whose cut list contains the code decides the type.
            foreach (IValvariaCutCrudesTower tower in cutCrudesSource.TowerList.Towers)
            {
                if (string.Equals(towername, tower.Name))
                {
                    if (tower.CutList != null)
                    {
                        IValvariaCutCrudesTowerCut cut = tower.CutList.Find(cutCode);
                        if (cut != null)
                        {
                            return cut.Type;
                        }
                    }
                }
            }
            return VALVARIACutCrudesTowerCutType.Normal;
        }
        /// <summary>
        /// Get Cuts and CrudeCalib
        /// </summary>
        /// <param name="towername">tower name</param>
        /// <returns> return cuttrudecalib</returns>
        private IValvariaCutCrudesSCDCalibConfg GetSCDCalibConfg(string towername)
        {

            // Null when there is no cut/crude object, no SCD calibration, or no entry for the
            // tower.
            IValvariaCutCrudesSCDCalibConfg scdCutCrudeCalibConfg = null;
            IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
            if (cutCrudesSource == null || cutCrudesSource.SCDCalib == null)
            {
                return scdCutCrudeCalibConfg;
            }
            if (cutCrudesSource.SCDCalib.Towers.ContainsKey(towername))
            {
                scdCutCrudeCalibConfg = cutCrudesSource.SCDCalib.Towers[towername].TowerCalibConfiguration;
            }
            return scdCutCrudeCalibConfg;
        }

        /// <summary>
        /// Get SCD calibration results
        /// </summary>
        /// <param name="towername"></param>
        private IValvariaCutCrudesSCDCalibResults GetSCDCalibResult(string towername)
        {
            // Null in the same cases, and also when the tower has no results yet.
            IValvariaCutCrudesSCDCalibResults scdResults = null;
            IValvariaCutCrudes cutCrudesSource = CutCrudeObject;
            if (cutCrudesSource == null || cutCrudesSource.SCDCalib == null)
            {
                return scdResults;
            }
            if (cutCrudesSource.SCDCalib.Towers.ContainsKey(towername))
            {
                scdResults = cutCrudesSource.SCDCalib.Towers[towername].TowerCalibResults;
            }
            return scdResults;
        }
 
    }
   
  }
