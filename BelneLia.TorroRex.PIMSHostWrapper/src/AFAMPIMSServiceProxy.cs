/*
 * Holds one static connection to the PIMS assay manager service and a cache of the PSC data read
 * through it. Each getter fills its cache field from the service on first use and only keeps it.
 * Each setter replaces the field and also writes the value as JSON into the PIMS tables of Doc's
 * current case, under a fixed key. RefreshData and the Reinitialize methods go through the
 * setters, so they rewrite the case as well as the cache. InitializeServiceProxy has to run before
 * anything reaches the service, and every method that calls the service checks Proxy first.
 * Evaluation results are taken once by InitializeResults and then handed out only for a matching
 * reference case, period and case number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using PSCAssayContract;
using PSCCase;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The plug-in's link to the PIMS assay manager service. It keeps the PSC data it is given or
    /// fetches (assays, supplies, distillation units, Excel files, library list); what it is given,
    /// or reads after a refresh, it also writes into the current case's PIMS data store as JSON,
    /// under the keys other code reads back.
    /// </summary>
    public static class AFAMPIMSServiceProxy
    {
        /// <summary>
        /// Cache fields: null means not read yet. The getters fill them from the service on first
        /// use, and the setters overwrite them. ExitService does not clear them, so cached data
        /// stays readable after the connection is gone.
        /// </summary>
        private static Assays _pimsAssays;
        private static Supplies _supplies;
        private static DistillationUnits _distillationUnits;
        private static AssayExcelFiles _assayExcelFiles;
        private static IEnumerable<EntityBase> _assayLibraryInfoList;
        /// <summary>
        /// Set only by InitializeResults. The three evaluation readers accept it only when it
        /// matches the requested reference case and period.
        /// </summary>
        private static EvaluationResult _evaluationResult;

        /// <summary>
        /// Null until InitializeServiceProxy succeeds, and null again after ExitService.
        /// </summary>
        public static IAssayManager Proxy { get; set; }

        public static Callback CallBack { get; set; }

        /// <summary>
        /// RefreshData raises this flag and then only returns once other code sets it back to
        /// false.
        /// </summary>
        public static bool IsWaitingForPIMSCallback { get; set; }

        /// <summary>
        /// The document whose current case receives the JSON copies. When it is null or has no
        /// current case, the setters update only the cache.
        /// </summary>
        public static IValvariaDocument Doc { get; set; }

        #region Service
        /// <summary>
        /// Connects to the service the host opened under the given address.
        /// </summary>
        public static bool InitializeServiceProxy(string address)
        {
            // A fresh Callback for each connection. RefreshData reads its isRefreshDataError after
            // the wait.
            CallBack = new Callback();
            Proxy = AssayManagerEndpoint.Connect(address, CallBack);
            // Success is judged only by whether Connect gave back a proxy.
            return Proxy != null;
        }

        public static IAssayManager GetServiceProxy()
        {
            return Proxy;
        }

        public static bool canExecutePIMSCommunication()
        {
            return Proxy != null;
        }

        public static void ExitServiceNormally()
        {
            ExitService(false);
        }

        public static void ExitServiceByError()
        {
            ExitService(true);
        }

        private static void ExitService(bool byError)
        {
            // A second call after an exit finds Proxy null and does nothing.
            if (Proxy == null)
            {
                return;
            }

            Proxy.Exit(byError);
            // Cleared after Exit, so later service calls fall back to their no-service results.
            Proxy = null;
        }

        /// <summary>
        /// Asks PIMS to read its model again, then fetches all of its data. False when there is no
        /// service or it reports an error.
        /// </summary>
        public static bool RefreshData()
        {
            if (Proxy == null)
            {
                return false;
            }

            // The callback may arrive before the call returns, so the flag is raised first.
            IsWaitingForPIMSCallback = true;
            Proxy.RefreshData();
            // Polls every 100 ms with no timeout, so the calling thread stays blocked until the
            // flag is cleared.
            while (IsWaitingForPIMSCallback)
            {
                Thread.Sleep(100);
            }

            if (CallBack.isRefreshDataError)
            {
                return false;
            }

            // Each setter replaces the cache and writes to the case. Cases and periods are written
            // only to the case and are not cached here.
            SetPimsAssays(Proxy.GetAssays());
            SetSuppies(Proxy.GetSupplies());
            SetDistillationUnits(Proxy.GetDistUnits());
            SetAssayExcelFiles(Proxy.GetAssayExcelFiles());
            SetAssayLibraryInfoList(Proxy.GetAssayLibrary());
            SetPIMSDataJson("SCECases", Proxy.GetCases(), typeof(Cases));
            SetPIMSDataJson("SCEPeriods", Proxy.GetPeriods(), typeof(Periods));
            return true;
        }

        /// <summary>
        /// True when the current case holds PIMS data retrieved before.
        /// </summary>
        public static bool IsPIMSDataRetrieved()
        {
            IValvariaPIMSTables pimsTables = GetPimsTables();
            // Only the "PimsAssays" key is checked. SetPIMSDataJson skips null data, so a null
            // assay list from the service leaves this reporting false.
            return pimsTables != null && !string.IsNullOrEmpty(pimsTables.GetPIMSDataJson("PimsAssays"));
        }

        /// <summary>
        /// Drops the kept assays, supplies and distillation units and reads them from the service
        /// again.
        /// </summary>
        public static void ReinitializePscData()
        {
            if (Proxy == null)
            {
                return;
            }

            SetPimsAssays(Proxy.GetAssays());
            SetSuppies(Proxy.GetSupplies());
            SetDistillationUnits(Proxy.GetDistUnits());
        }

        public static void ReinitializeAssayExcelFiles()
        {
            if (Proxy == null)
            {
                return;
            }

            SetAssayExcelFiles(Proxy.GetAssayExcelFiles());
        }

        /// <summary>
        /// 0: no micro-cut data, 1: micro cuts made by hand, 2: micro-cut data created in PIMS.
        /// </summary>
        public static int GetCreateMicrocutData()
        {
            // Without a service the answer is 0, meaning no micro-cut data.
            return Proxy == null ? 0 : Proxy.GetCreateMicroCutData();
        }

        /// <summary>
        /// Adds the MICROCUT branch to the kept assays when PIMS has none yet.
        /// </summary>
        public static void CreateMicroCutAssay()
        {
            Assays assays = GetPscAssays();
            // Does nothing when no assays are available or a MICROCUT branch already exists, so
            // repeated calls add the branch at most once.
            if (assays == null || assays.Any(m => m.Name == "MICROCUT"))
            {
                return;
            }

            // The branch is added to the cached collection itself, and SetPimsAssays then writes
            // that same collection to the case.
            assays.Add(new Mode { Name = "MICROCUT", Updated = DateTime.Now, Crudes = new List<Crude>() });
            SetPimsAssays(assays);
        }
        #endregion

        #region PSC data
        // What is read from the service is only kept; what is set (or read again after a refresh
        // or an update) is also written to the case.
        public static Assays GetPscAssays()
        {
            // Only a null field triggers a fetch. Once the field is set, even to an empty
            // collection, it is not read again until a setter replaces it. A null answer from the
            // service leaves it null, so the next call asks again.
            if (_pimsAssays == null && Proxy != null)
            {
                _pimsAssays = Proxy.GetAssays();
            }

            return _pimsAssays;
        }

        public static Supplies GetSupplies()
        {
            if (_supplies == null && Proxy != null)
            {
                _supplies = Proxy.GetSupplies();
            }

            return _supplies;
        }

        public static DistillationUnits GetDistillationUnits()
        {
            if (_distillationUnits == null && Proxy != null)
            {
                _distillationUnits = Proxy.GetDistUnits();
            }

            return _distillationUnits;
        }

        public static AssayExcelFiles GetAssayExcelFiles()
        {
            if (_assayExcelFiles == null && Proxy != null)
            {
                _assayExcelFiles = Proxy.GetAssayExcelFiles();
            }

            return _assayExcelFiles;
        }

        public static IEnumerable<EntityBase> GetAssayLibraryInfoList()
        {
            if (_assayLibraryInfoList == null && Proxy != null)
            {
                _assayLibraryInfoList = Proxy.GetAssayLibrary();
            }

            return _assayLibraryInfoList;
        }

        public static void SetPimsAssays(Assays assays)
        {
            _pimsAssays = assays;
            SetPIMSDataJson("PimsAssays", assays, typeof(Assays));
        }

        public static void SetSuppies(Supplies supplies)
        {
            _supplies = supplies;
            SetPIMSDataJson("Supplies", supplies, typeof(Supplies));
        }

        public static void SetDistillationUnits(DistillationUnits distillationUnits)
        {
            _distillationUnits = distillationUnits;
            SetPIMSDataJson("DistillationUnits", distillationUnits, typeof(DistillationUnits));
        }

        public static void SetAssayExcelFiles(AssayExcelFiles assayExcelFiles)
        {
            _assayExcelFiles = assayExcelFiles;
            SetPIMSDataJson("AssayExcelFiles", assayExcelFiles, typeof(AssayExcelFiles));
        }

        public static void SetAssayLibraryInfoList(IEnumerable<EntityBase> assayLibraryInfoList)
        {
            _assayLibraryInfoList = assayLibraryInfoList;
            SetPIMSDataJson("AssayLibraryInfoList", assayLibraryInfoList, typeof(IEnumerable<EntityBase>));
        }

        private static IValvariaPIMSTables GetPimsTables()
        {
            // A null Doc or no current case gives null, which SetPIMSDataJson treats as nothing to
            // write.
            IValvariaCase valvariaCase = Doc == null ? null : Doc.GetCurrentCase();
            return valvariaCase == null ? null : valvariaCase.PIMSTables;
        }

        private static void SetPIMSDataJson(string key, object data, Type dataType)
        {
            IValvariaPIMSTables pimsTables = GetPimsTables();
            // Null data is skipped. Setting null therefore clears the cache field but leaves the
            // earlier JSON in the case.
            if (pimsTables != null && data != null)
            {
                pimsTables.SetPIMSDataJson(key, VALVARIAUtility.GetJsonByObject(data, dataType));
            }
        }

        public static Mode GetModeByBranchName(string branchName)
        {
            Assays assays = GetPscAssays();
            // Branch names are compared with exact, case-sensitive string equality, and the first
            // match wins.
            return assays == null ? null : assays.FirstOrDefault(m => m.Name == branchName);
        }

        public static List<string> GetCrudeTagsByBranchName(string branchName)
        {
            Mode mode = GetModeByBranchName(branchName);
            if (mode == null || mode.Crudes == null)
            {
                return new List<string>();
            }

            // Crude names come in the order PIMS gives them, duplicates included. The result is an
            // empty list, never null, when the branch or its crudes are missing.
            return mode.Crudes.Select(c => c.Name).ToList();
        }

        /// <summary>
        /// True when a crude of the branch has the cut with the property (given as engine tag).
        /// </summary>
        public static bool IsCutPropertyExisting(string branchName, string cutTag, string propTag)
        {
            Mode mode = GetModeByBranchName(branchName);
            if (mode == null || mode.Crudes == null)
            {
                return false;
            }

            // Crudes with no cuts are skipped. The same cut tag may appear under several crudes,
            // and one crude whose cut holds the property is enough.
            return mode.Crudes.Where(c => c.Cuts != null).SelectMany(c => c.Cuts)
                .Any(cut => cut.Name == cutTag && cut.FindProp(propTag) != null);
        }

        /// <summary>
        /// Branches of the model, each with the assay workbooks PIMS names for it.
        /// </summary>
        public static List<PIMSModelAssayBranchData> GetModelBranchs(string modelPath)
        {
            Assays assays = GetPscAssays();
            // Missing workbooks count as an empty set, so assays with no workbooks still yield
            // branches, each with an empty workbook list.
            AssayExcelFiles excelFiles = GetAssayExcelFiles() ?? new AssayExcelFiles();
            if (assays == null && excelFiles.Count == 0)
            {
                return null;
            }

            // Assay branch names come first, then names found only in workbooks, and Distinct
            // keeps the first occurrence. For example, assays A and B with workbooks for B and C
            // give A, B, C; A gets an empty list, and B and C get their own workbooks.
            List<string> branchNames = (assays ?? new Assays()).Select(m => m.Name)
                .Concat(excelFiles.Select(f => f.AssayName)).Distinct().ToList();
            return branchNames.Select(name => new PIMSModelAssayBranchData(name, excelFiles.Where(f => f.AssayName == name)
                .Select(f => new PIMSAssayExcelFileData(name, f.Worksheet, f.Workbook, f.Worksheet, f.Enabled, modelPath)).ToList())).ToList();
        }

        /// <summary>
        /// Adds the mapping's branch to the kept assays, with its crudes and cuts, when PIMS has
        /// no such branch.
        /// </summary>
        public static void AddNewModeByMapping(VALVARIAServiceMapping mapping)
        {
            // With no assays available a new collection is started, and SetPimsAssays at the end
            // makes it the cache.
            Assays assays = GetPscAssays() ?? new Assays();
            if (assays.Any(m => m.Name == mapping.BranchName))
            {
                return;
            }

            Mode mode = new Mode { Name = mapping.BranchName, Updated = DateTime.Now, Crudes = new List<Crude>() };
            if (mapping.CrudeMap != null && mapping.CrudeMap.Items != null)
            {
                foreach (VALVARIAServiceCrudeMapItem crudeItem in mapping.CrudeMap.Items)
                {
                    List<Cut> cuts = new List<Cut>();
                    if (mapping.CutMap != null && mapping.CutMap.Items != null)
                    {
                        // The cut list is rebuilt for each crude, so crudes do not share Cut
                        // objects. Each cut gets only the checked PropCutMap items with its tag,
                        // converted to PIMS tags. For example, checked (C1,P1) and (C2,P2) plus
                        // unchecked (C1,P3) give cut C1 with P1 and cut C2 with P2 under every
                        // crude.
                        cuts = mapping.CutMap.Items.Select(c => new Cut
                        {
                            Name = c.Tag,
                            Description = c.Description,
                            Properties = mapping.PropCutMap == null || mapping.PropCutMap.Items == null ? new List<Property>() :
                                mapping.PropCutMap.Items.Where(p => p.CutTag == c.Tag && p.IsChecked)
                                .Select(p => new Property { Name = VALVARIAPimsHostWrapperUtility.GetPimsPropertyTag(p.PropTag) }).ToList()
                        }).ToList();
                    }

                    mode.Crudes.Add(new Crude { Name = crudeItem.Tag, Description = crudeItem.Name, Cuts = cuts });
                }
            }

            assays.Add(mode);
            SetPimsAssays(assays);
        }

        /// <summary>
        /// Fills the options' lists of crude codes PIMS knows: those with assay data in a branch,
        /// and the purchased ones without.
        /// </summary>
        public static void getExistingPIMSCodeList(IValvariaOptions options)
        {
            Assays assays = GetPscAssays() ?? new Assays();
            Supplies supplies = GetSupplies() ?? new Supplies();
            // Every crude code found in any branch, without duplicates.
            options.ExistingAssaysPIMSCrudeCodeLst = assays.Where(m => m.Crudes != null).SelectMany(m => m.Crudes)
                .Select(c => c.Name).Distinct().ToList();
            // This filter reads the list assigned just above, so that assignment must come first.
            // Codes already in an assay branch are dropped, and the two lists share no code.
            options.ExistingOtherPIMSCrudeCodeLst = supplies.Where(s => s.Crudes != null).SelectMany(s => s.Crudes)
                .Select(c => c.Name).Where(n => !options.ExistingAssaysPIMSCrudeCodeLst.Contains(n)).Distinct().ToList();
        }
        #endregion

        #region Spot crude evaluation
        /// <summary>
        /// Reference cases as "Id - Name", periods, the crude units of the branch, and the quantity
        /// and currency units of the model.
        /// </summary>
        public static void getSetupSourceDataFromContract(ref List<string> refiningCases, ref List<string> periods,
            ref List<string> crudeUnits, ref string quantityUnit, ref string currencyUnit, string branchName)
        {
            // Without a service every ref argument keeps the value the caller passed in.
            if (Proxy == null)
            {
                return;
            }

            // Each case becomes "Id - Name"; for example, Id 3 and Name Base give "3 - Base".
            refiningCases = (Proxy.GetCases() ?? new Cases()).Select(c => c.Id + " - " + c.Name).ToList();
            periods = (Proxy.GetPeriods() ?? new Periods()).Select(p => p.Name).ToList();
            // Crude units come from the cached assay library list, read on first use, filtered to
            // the branch. A null result becomes an empty list.
            crudeUnits = (GetAssayLibraryInfoList().GetCdNames(branchName) ?? new List<string>()).ToList();
            Units units = Proxy.GetUnits();
            // When the service gives no units, the caller's quantity and currency values stay as
            // they were.
            if (units != null)
            {
                quantityUnit = units.Quantity;
                currencyUnit = units.Currency;
            }
        }

        public static void GetContractData(ref Assays assays, ref DistillationUnits distillationUnits, ref Supplies supplies,
            ref Cases cases, ref Periods periods, ref Units units)
        {
            if (Proxy == null)
            {
                return;
            }

            // Null answers become empty collections, except units, which may stay null. Nothing
            // here touches the cache or the case.
            assays = Proxy.GetAssays() ?? new Assays();
            distillationUnits = Proxy.GetDistUnits() ?? new DistillationUnits();
            supplies = Proxy.GetSupplies() ?? new Supplies();
            cases = Proxy.GetCases() ?? new Cases();
            periods = Proxy.GetPeriods() ?? new Periods();
            units = Proxy.GetUnits();
        }

        public static void SetContractData(Assays assays, DistillationUnits distillationUnits, Supplies supplies,
            Cases cases, Periods periods)
        {
            if (Proxy == null)
            {
                return;
            }

            // Sent in this order. The cache and the case are not updated, so GetPscAssays returns
            // the old data until a refresh or a setter replaces it.
            Proxy.SetAssays(assays);
            Proxy.SetDistUnits(distillationUnits);
            Proxy.SetSupplies(supplies);
            Proxy.SetCases(cases);
            Proxy.SetPeriods(periods);
        }

        /// <summary>
        /// Takes the result of the last evaluation from the service.
        /// </summary>
        public static void InitializeResults()
        {
            // Replaces any earlier result. Without a service the result becomes null, and the
            // readers then return false.
            _evaluationResult = Proxy == null ? null : Proxy.GetEvaluationResult();
        }

        private static bool IsResultOf(string refCase, string period)
        {
            // A result with no RefCase matches any reference case, and an empty period matches any
            // period. Otherwise the Id and the Period must equal the arguments exactly.
            return _evaluationResult != null &&
                (_evaluationResult.RefCase == null || _evaluationResult.RefCase.Id == refCase) &&
                (string.IsNullOrEmpty(period) || _evaluationResult.Period == period);
        }

        public static bool getEconomicSummaryData(string refCase, string period, ref string caseNumber, ref string refGrossMargin,
            ref string evaGrossMargin, ref string breakevenPrice, ref string tradePotential)
        {
            if (!IsResultOf(refCase, period))
            {
                return false;
            }

            caseNumber = _evaluationResult.CaseNumber;
            // Numbers are formatted with the current culture, so 1234.5 shows as "1234,5" under a
            // culture with a comma decimal separator.
            refGrossMargin = _evaluationResult.RefGrossMargin.ToString(CultureInfo.CurrentCulture);
            evaGrossMargin = _evaluationResult.EvaGrossMargin.ToString(CultureInfo.CurrentCulture);
            breakevenPrice = _evaluationResult.BreakevenPrice.ToString(CultureInfo.CurrentCulture);
            tradePotential = _evaluationResult.TradePotential.ToString(CultureInfo.CurrentCulture);
            return true;
        }

        public static bool getKPIData(string refCase, string period, string caseNumber,
            ref Dictionary<string, double> refCaseActiveBounds, ref Dictionary<string, double> refCaseMarginals,
            ref Dictionary<string, double> evaCaseActiveBounds, ref Dictionary<string, double> evaCaseMarginals,
            ref Dictionary<string, string> itemDescriptions)
        {
            // The case number must match as well. On false the ref arguments are left as the
            // caller passed them.
            if (!IsResultOf(refCase, period) || _evaluationResult.CaseNumber != caseNumber)
            {
                return false;
            }

            // Copies are handed out, so callers can change the dictionaries without altering the
            // kept result.
            refCaseActiveBounds = new Dictionary<string, double>(_evaluationResult.RefCaseActiveBounds);
            refCaseMarginals = new Dictionary<string, double>(_evaluationResult.RefCaseMarginals);
            evaCaseActiveBounds = new Dictionary<string, double>(_evaluationResult.EvaCaseActiveBounds);
            evaCaseMarginals = new Dictionary<string, double>(_evaluationResult.EvaCaseMarginals);
            itemDescriptions = new Dictionary<string, string>(_evaluationResult.ItemDescriptions);
            return true;
        }

        public static bool getPieChartDataSource(string refCase, string period, string caseNumber,
            ref Dictionary<string, double> refCaseCrudeActivity, ref Dictionary<string, double> evaCaseCrudeActivity)
        {
            if (!IsResultOf(refCase, period) || _evaluationResult.CaseNumber != caseNumber)
            {
                return false;
            }

            refCaseCrudeActivity = new Dictionary<string, double>(_evaluationResult.RefCaseCrudeActivity);
            evaCaseCrudeActivity = new Dictionary<string, double>(_evaluationResult.EvaCaseCrudeActivity);
            return true;
        }
        #endregion
    }
}
