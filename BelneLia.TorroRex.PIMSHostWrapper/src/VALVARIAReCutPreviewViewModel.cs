/*
 * Runs short-cut distillation for a set of assays by starting an external VALVARIATaskWorker.exe
 * process for each group of assays, then reads the XML each worker leaves in the temp folder back
 * into the recut results and product distribution dictionaries.
 * SCDCalculateMultiAssaysInWorkThread splits the assays into groups, exports them, and runs
 * SCDInParallel for the groups on a parallel loop. It tracks which groups finished and which were
 * stopped. It then passes only the assays of finished groups to ImportSCDData. ImportSCDData
 * relies on FillDoubleArray, FillDouble and FillInt to parse the product sections. QuoteArgument
 * builds each command-line argument passed to the worker.
 */
using SCDVisualization.SCDAccess;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using PSCAssayContract;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutPreviewViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Blend rule codes are numbered in one consecutive run: the first six named rules are 0 to
        /// 5, and each Tn code equals n + 5, so T01 is 6 and T99 is 104.
        /// </summary>
        private const int PROP_BLENDRULE_DONOTBLEND = 0;
        private const int PROP_BLENDRULE_WT = 1;
        private const int PROP_BLENDRULE_VOL = 2;
        private const int PROP_BLENDRULE_INDX = 3;
        private const int PROP_BLENDRULE_SPECIAL = 4;
        private const int PROP_BLENDRULE_INVERSE = 5;
        private const int PROP_BLENDRULE_T01 = 6;
        private const int PROP_BLENDRULE_T02 = 7;
        private const int PROP_BLENDRULE_T03 = 8;
        private const int PROP_BLENDRULE_T04 = 9;
        private const int PROP_BLENDRULE_T05 = 10;
        private const int PROP_BLENDRULE_T06 = 11;
        private const int PROP_BLENDRULE_T07 = 12;
        private const int PROP_BLENDRULE_T08 = 13;
        private const int PROP_BLENDRULE_T09 = 14;
        private const int PROP_BLENDRULE_T10 = 15;
        private const int PROP_BLENDRULE_T11 = 16;
        private const int PROP_BLENDRULE_T12 = 17;
        private const int PROP_BLENDRULE_T13 = 18;
        private const int PROP_BLENDRULE_T14 = 19;
        private const int PROP_BLENDRULE_T15 = 20;
        private const int PROP_BLENDRULE_T16 = 21;
        private const int PROP_BLENDRULE_T17 = 22;
        private const int PROP_BLENDRULE_T18 = 23;
        private const int PROP_BLENDRULE_T19 = 24;
        private const int PROP_BLENDRULE_T20 = 25;
        private const int PROP_BLENDRULE_T21 = 26;
        private const int PROP_BLENDRULE_T22 = 27;
        private const int PROP_BLENDRULE_T23 = 28;
        private const int PROP_BLENDRULE_T24 = 29;
        private const int PROP_BLENDRULE_T25 = 30;
        private const int PROP_BLENDRULE_T26 = 31;
        private const int PROP_BLENDRULE_T27 = 32;
        private const int PROP_BLENDRULE_T28 = 33;
        private const int PROP_BLENDRULE_T29 = 34;
        private const int PROP_BLENDRULE_T30 = 35;
        private const int PROP_BLENDRULE_T31 = 36;
        private const int PROP_BLENDRULE_T32 = 37;
        private const int PROP_BLENDRULE_T33 = 38;
        private const int PROP_BLENDRULE_T34 = 39;
        private const int PROP_BLENDRULE_T35 = 40;
        private const int PROP_BLENDRULE_T36 = 41;
        private const int PROP_BLENDRULE_T37 = 42;
        private const int PROP_BLENDRULE_T38 = 43;
        private const int PROP_BLENDRULE_T39 = 44;
        private const int PROP_BLENDRULE_T40 = 45;
        private const int PROP_BLENDRULE_T41 = 46;
        private const int PROP_BLENDRULE_T42 = 47;
        private const int PROP_BLENDRULE_T43 = 48;
        private const int PROP_BLENDRULE_T44 = 49;
        private const int PROP_BLENDRULE_T45 = 50;
        private const int PROP_BLENDRULE_T46 = 51;
        private const int PROP_BLENDRULE_T47 = 52;
        private const int PROP_BLENDRULE_T48 = 53;
        private const int PROP_BLENDRULE_T49 = 54;
        private const int PROP_BLENDRULE_T50 = 55;
        private const int PROP_BLENDRULE_T51 = 56;
        private const int PROP_BLENDRULE_T52 = 57;
        private const int PROP_BLENDRULE_T53 = 58;
        private const int PROP_BLENDRULE_T54 = 59;
        private const int PROP_BLENDRULE_T55 = 60;
        private const int PROP_BLENDRULE_T56 = 61;
        private const int PROP_BLENDRULE_T57 = 62;
        private const int PROP_BLENDRULE_T58 = 63;
        private const int PROP_BLENDRULE_T59 = 64;
        private const int PROP_BLENDRULE_T60 = 65;
        private const int PROP_BLENDRULE_T61 = 66;
        private const int PROP_BLENDRULE_T62 = 67;
        private const int PROP_BLENDRULE_T63 = 68;
        private const int PROP_BLENDRULE_T64 = 69;
        private const int PROP_BLENDRULE_T65 = 70;
        private const int PROP_BLENDRULE_T66 = 71;
        private const int PROP_BLENDRULE_T67 = 72;
        private const int PROP_BLENDRULE_T68 = 73;
        private const int PROP_BLENDRULE_T69 = 74;
        private const int PROP_BLENDRULE_T70 = 75;
        private const int PROP_BLENDRULE_T71 = 76;
        private const int PROP_BLENDRULE_T72 = 77;
        private const int PROP_BLENDRULE_T73 = 78;
        private const int PROP_BLENDRULE_T74 = 79;
        private const int PROP_BLENDRULE_T75 = 80;
        private const int PROP_BLENDRULE_T76 = 81;
        private const int PROP_BLENDRULE_T77 = 82;
        private const int PROP_BLENDRULE_T78 = 83;
        private const int PROP_BLENDRULE_T79 = 84;
        private const int PROP_BLENDRULE_T80 = 85;
        private const int PROP_BLENDRULE_T81 = 86;
        private const int PROP_BLENDRULE_T82 = 87;
        private const int PROP_BLENDRULE_T83 = 88;
        private const int PROP_BLENDRULE_T84 = 89;
        private const int PROP_BLENDRULE_T85 = 90;
        private const int PROP_BLENDRULE_T86 = 91;
        private const int PROP_BLENDRULE_T87 = 92;
        private const int PROP_BLENDRULE_T88 = 93;
        private const int PROP_BLENDRULE_T89 = 94;
        private const int PROP_BLENDRULE_T90 = 95;
        private const int PROP_BLENDRULE_T91 = 96;
        private const int PROP_BLENDRULE_T92 = 97;
        private const int PROP_BLENDRULE_T93 = 98;
        private const int PROP_BLENDRULE_T94 = 99;
        private const int PROP_BLENDRULE_T95 = 100;
        private const int PROP_BLENDRULE_T96 = 101;
        private const int PROP_BLENDRULE_T97 = 102;
        private const int PROP_BLENDRULE_T98 = 103;
        private const int PROP_BLENDRULE_T99 = 104;

        /// <summary>
        /// Source type codes for a column feed; -1 marks an unknown source and the known kinds run
        /// from 0 to 3.
        /// </summary>
        private const short COLFEED_SRCTYPE_UNKNOWN = -1;
        private const short COLFEED_SRCTYPE_CRDMIX = 0;
        private const short COLFEED_SRCTYPE_COLCUT = 1;
        private const short COLFEED_SRCTYPE_CRDFEED = 2;
        private const short COLFEED_SRCTYPE_CRDSPLT = 3;

        /// <summary>
        /// Basis selector values: 0 for mass and 1 for volume.
        /// </summary>
        private const short mass_basis = 0;
        private const short vol_basis = 1;
        
        private CSCDWrapper pWrapper;

        #region Variable
        private IValvariaRecutPreviewUpdatePIMSTableService _service;
        private IValvariaCutCrudes _cutCrudeObject;
        private Microsoft.Practices.Composite.Events.IEventAggregator _eventAggregator;
        private IValvariaCase _valvariaCase;
        private IValvariaUnitTable _valvariaUnitTable;
        private List<VALVARIAPimsCutCrudesSetupInfo> _recutList;
        /// <summary>
        /// Keyed by an int, each entry holds a list of fractionationData records.
        /// </summary>
        private Dictionary<int, List<fractionationData>> _fractionationOverlapModel;
        private ComponentPropertyValueAndUnit _cutUnit;
        private bool _hasBeenRecut;
        private DataTable _table;
        private bool _isPreviewSelected;
        private Visibility _crudeCuttingResultsGridVisibility;
        private bool _isMessageExpandedPreview;
        private VALVARIADiffDescription _diffDescription;
        #endregion
        #region methods
        /// <summary>
        /// Forwards the assays unchanged to
        /// ShortCutDistillationForAMInWorkThreadFromOOMF_MultiTower and does no work of its own.
        /// </summary>
        public void SCDCalculationOneAssayInWorkThread(IEnumerable<IValvariaAssay> assays)
        {
            ShortCutDistillationForAMInWorkThreadFromOOMF_MultiTower(assays);
        }
        /// <summary>
        /// Do SCD calculation in the work thread.
        /// </summary>
        private void SCDCalculateMultiAssaysInWorkThread(IEnumerable<IValvariaAssay> assays)
        {
            // Options supply the temp folder in which the exported files, the worker outputs and
            // the XML results all meet.
            var options = _container.Resolve<IValvariaOptions>();
            // The mode is resolved once, before any worker runs, and is later passed to
            // ImportSCDData to read the old property values.
            PSCAssayContract.Mode currentPscMode = AFAMPIMSServiceProxy.GetModeByBranchName(AssayBranchName);

            var opt = new ParallelOptions();
            // One group per processor core, so on an 8-core machine up to 8 worker processes can
            // run at the same time.
            opt.MaxDegreeOfParallelism = Environment.ProcessorCount;
            Dictionary<int, List<IValvariaAssay>> assaysbyprocsss = new Dictionary<int, List<IValvariaAssay>>();
            int processnum = opt.MaxDegreeOfParallelism;
            // Fills assaysbyprocsss with int keys, each mapping to a list of assays; processnum is
            // given as the number of groups to spread them over.
            VALVARIAUtility.AssignAssayToProcess(assays, processnum, assaysbyprocsss);

            int progress = 0;
            // TempPath is joined to file names by plain string concatenation here and in
            // SCDInParallel, so it must end with a directory separator for the files to land
            // inside the folder.
            string entryFolder = options.TempPath;
            if (!Directory.Exists(entryFolder))
                Directory.CreateDirectory(entryFolder);

            // The export must finish before the loop starts, because each worker is handed a
            // .valvaria path in this folder.
            ExportAssayByProcess(assaysbyprocsss, entryFolder);
            List<int> stopIndexList = new List<int>();
            List<int> completedIndexList = new List<int>();

            // When there is no stop source, the options keep the default token, and the loop can
            // then only end by running every group.
            CancellationTokenSource stopSource = VALVARIAProgressWindowHelp.GetStopSource();
            if (stopSource != null)
            {
                CancellationToken stop = stopSource.Token;
                opt.CancellationToken = stopSource.Token;
            }

            try
            {
                Parallel.ForEach(assaysbyprocsss, opt,
                                (indexkvp, state) =>
                                {
                                    SCDInParallel(indexkvp.Value);

                                    // Cancellation is checked only after the group's worker
                                    // returns, so a group that was running when cancellation was
                                    // requested is recorded as stopped, and its results are
                                    // dropped even if its worker completed.
                                    if (opt.CancellationToken.IsCancellationRequested)
                                    {
                                        state.Stop();
                                        // stopIndexList serves as the single lock for both status
                                        // lists, including the add to completedIndexList below.
                                        lock (stopIndexList)
                                        {
                                            stopIndexList.Add(indexkvp.Key);
                                        }
                                    }
                                    else
                                    {
                                        lock (stopIndexList)
                                        {
                                            completedIndexList.Add(indexkvp.Key);
                                        }
                                        foreach (var assay in indexkvp.Value)
                                        {
                                            // Interlocked.Increment keeps the shared counter exact
                                            // when several groups report at once; each assay of a
                                            // finished group advances it by one.
                                            int curgress = Interlocked.Increment(ref progress);
                                            VALVARIAProgressWindowHelp.RefreshProgress(assay.Name, curgress);
                                        }
                                    }
                                });
            }
            catch (OperationCanceledException)
            {
                // Parallel.ForEach throws when the token is cancelled, and groups that never
                // started are then in neither list, so they are marked as stopped here; after
                // this, every key is in exactly one of the two lists.
                foreach (var key in assaysbyprocsss.Keys)
                {
                    if (!completedIndexList.Contains(key) && !stopIndexList.Contains(key))
                        stopIndexList.Add(key);
                }
            }

            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIAPimsWrapperResource.TextPrepareData, progress);
            // Works on a copy, so removing stopped assays does not change the caller's sequence.
            List<IValvariaAssay> availbleassays = assays.ToList();
            foreach (var index in stopIndexList)
            {
                assaysbyprocsss[index].ForEach((a) =>
                                               {
                                                   availbleassays.Remove(a);
                                               });
            }

            // Only assays from completed groups are imported, and even those are skipped if their
            // worker left no XML file.
            ImportSCDData(availbleassays, currentPscMode, entryFolder);

            // Reports the total assay count as the final progress, even when some groups were
            // stopped.
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressWindow_PreviewFinished,
                                          assays.Count());
        }

        /// <summary>
        /// Only the first assay of the group is used to build the worker arguments; an empty list
        /// or a null first entry starts no worker.
        /// </summary>
        private void SCDInParallel(List<IValvariaAssay> assays)
        {
            var options = _container.Resolve<IValvariaOptions>();
            string entryFolder = options.TempPath;
            if (!Directory.Exists(entryFolder))
                Directory.CreateDirectory(entryFolder);

            if (assays.Count() <= 0)
                return;

            IValvariaAssay assay = assays.First();

            if (assay == null)
            {
                return;
            }
            string assayName = assay.Name;
            // The worker input is named <uuid>_<branch>.valvaria and its output <uuid>.xml, both
            // in the temp folder; ImportSCDData later finds the output by the same uuid.
            string valvariaFilePath = entryFolder + assay.uuid.ToString() + "_" + AssayBranchName + ".valvaria";
            {
                var documentService = _container.Resolve<IValvariaDocument>();
                documentService.GetCurrentCase();
                var casemanager = _container.Resolve<IValvariaCaseManager>();
                // In multi-thread mode, an assay whose RefsysFluidPkg is not valid gets no worker,
                // so it writes no XML, and ImportSCDData silently skips it.
                if (options.RunMode == VALVARIARunMode.MultiThreads
                    && !assay.RefsysFluidPkg.IsValid)
                {
                    return;
                }
            }

            {
                // Argument order after /scd: .valvaria file, assay name, output .xml path, PIMS
                // branch, model path, model name. The worker writes the .xml that ImportSCDData
                // later reads.
                string arg = "/scd " + QuoteArgument(valvariaFilePath) + " " + QuoteArgument(assayName) + " " + QuoteArgument(entryFolder + assay.uuid.ToString() + ".xml")
                            + " " + QuoteArgument(options.CurrentPimsBranch) + " " + QuoteArgument(options.PimsModelPath) + " " + QuoteArgument(options.PimsModelName);
                {
                    // /a passes the directory of the host's entry assembly; /l takes
                    // DownloadWorkerStartArg as is, without quoting, or RunInRefsys when that
                    // option is empty.
                    arg += " /a " + QuoteArgument(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                    if (!string.IsNullOrEmpty(options.DownloadWorkerStartArg))
                    {
                        arg += " /l " + options.DownloadWorkerStartArg;
                    }
                    else
                        arg += " /l RunInRefsys";
                }

                // The worker executable is looked for next to the assembly that defines
                // VALVARIAReCutViewModel, not next to the entry assembly.
                FileInfo fileInfo = new FileInfo(Assembly.GetAssembly(typeof(VALVARIAReCutViewModel)).Location);
                Process process = Process.Start(new ProcessStartInfo(fileInfo.Directory + @"\" + @"VALVARIATaskWorker.exe", arg));

                // The process handle is wrapped with ownsHandle false and attached to a
                // ManualResetEvent, so WaitAny can wait on process exit and the stop event
                // together without the wrapper closing the process's own handle.
                Microsoft.Win32.SafeHandles.SafeWaitHandle safeHandle = new Microsoft.Win32.SafeHandles.SafeWaitHandle(process.Handle, false);
                ManualResetEvent mre = new ManualResetEvent(false);
                mre.SafeWaitHandle = safeHandle;
                WaitHandle mrestop = VALVARIAProgressWindowHelp.GetStopEvent();
                // WaitAny returns the index of the first handle signalled: 0 means the worker
                // exited, and 1 means the stop event fired first.
                int waitresult = WaitHandle.WaitAny(new WaitHandle[] { mre, mrestop });
                if (waitresult == 1)
                {
                    // Killing is guarded because the worker may exit between the wait returning
                    // and this check.
                    if (!process.HasExited)
                        process.Kill();
                }
            }
        }

        /// <summary>
        /// Quotes one argument by the usual Windows command-line parsing rules: a quote gets one
        /// extra escaping backslash, and any backslashes right before it are doubled. For example,
        /// a"b becomes "a\"b", and C:\dir\ becomes "C:\dir\\" so that the closing quote is not
        /// escaped; a null value becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value ?? string.Empty)
            {
                if (ch == '\\')
                {
                    // Backslashes are only counted here, because how many to write depends on
                    // whether a quote or the end of the value follows.
                    backslashes++;
                    continue;
                }
                // Before a quote, n pending backslashes become 2n+1: 2n give n literal backslashes
                // and one escapes the quote; before any other character they are written
                // unchanged.
                quoted.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                quoted.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled because the closing quote comes next.
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        private void ImportSCDData(IEnumerable<IValvariaAssay> assays, PSCAssayContract.Mode currentPscMode, string entryFolder)
        {
            // The four product dictionaries are cleared once and then filled across all assays, so
            // they hold the combined results of this run; this clearing happens even when the
            // method returns early below.
            this.ProdDistTemp.Clear();
            this.ProdDistYield.Clear();
            this.ProdFlow.Clear();
            this.ProdDistNum.Clear();

            var cutCrudeResultList = CutCrudeObject.ResultList;
            if (cutCrudeResultList == null)
                return;

            foreach (var assay in assays)
            {
                string entryFile = entryFolder + assay.uuid.ToString() + ".xml";
                if (File.Exists(entryFile))
                {
                    XmlDocument xml = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the worker file
                    // are not fetched while loading.
                    xml.XmlResolver = null;
                    xml.Load(entryFile);

                    XmlNode recutDataNode = xml.SelectSingleNode("/Data/RecutData");
                    if (recutDataNode != null)
                    {
                        foreach (XmlNode recutValueNode in recutDataNode.ChildNodes)
                        {
                            // Only RecutValue children are read, each carrying PropertyTag, CutTag
                            // and Value attributes; a missing attribute reads as an empty string.
                            if (String.Equals(recutValueNode.Name, "RecutValue"))
                            {
                                XmlNode recutValueAttrNode = null; string propertyTag = string.Empty; string cutTag = string.Empty;

                                recutValueAttrNode = recutValueNode.Attributes.GetNamedItem("PropertyTag");
                                propertyTag = recutValueAttrNode == null ? string.Empty : recutValueAttrNode.Value;

                                recutValueAttrNode = recutValueNode.Attributes.GetNamedItem("CutTag");
                                cutTag = recutValueAttrNode == null ? string.Empty : recutValueAttrNode.Value;
                                // Values are written back only for cut and property pairs that are
                                // checked in the current selection.
                                if(GetCutPropertyIsChecked(cutTag, propertyTag))
                                {
                                    var cutcrudeResult = cutCrudeResultList.Find(propertyTag, cutTag);
                                    if (cutcrudeResult != null)
                                    {
                                        string assayTag = FindAssayTagByAssayName(assay.Name);
                                        var resultValue = cutcrudeResult.ValueList.Find(assayTag);
                                        if (resultValue != null)
                                        {
                                            double? oldValue = RecutPropertyValueGetter.GetCutPropertyValue(currentPscMode, assayTag, cutTag, propertyTag);
                                            recutValueAttrNode = recutValueNode.Attributes.GetNamedItem("Value");
                                            string newValueString = recutValueAttrNode == null ? string.Empty : recutValueAttrNode.Value;
                                            // The old value is stored even when the new value
                                            // fails to parse, in which case NewValue and Diff keep
                                            // whatever they held before.
                                            resultValue.OldValue = oldValue;
                                            double newValue = 0;
                                            if (Double.TryParse(newValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out newValue))
                                            {
                                                // GetDiff's result is scaled by 100 to a percentage,
                                                // so a returned 0.05 is stored as a Diff of 5; a
                                                // null old value carries through to a null Diff.
                                                double? percentChange = RecutPropertyValueGetter.GetDiff(oldValue, newValue) * 100;
                                                resultValue.NewValue = newValue;
                                                resultValue.Diff = percentChange;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The product sections are read only when the file has a RecutData node,
                        // and each of these four nodes must then be present, since the Fill
                        // methods read its children without a null check.
                        string nodepath = "/Data/ProdDistTemp";
                        FillDoubleArray(xml, nodepath, ProdDistTemp);
                        nodepath = "/Data/ProdDistYield";
                        FillDoubleArray(xml, nodepath, ProdDistYield);
                        nodepath = "/Data/ProdFlow";
                        FillDouble(xml, nodepath, ProdFlow);
                        nodepath = "/Data/ProdDistNum";
                        FillInt(xml, nodepath, ProdDistNum);
                        // The XML is deleted only after a successful read with RecutData present;
                        // a file without that node is left in the temp folder.
                        File.Delete(entryFile);
                    }
                }
            }
        }
        /// <summary>
        /// Each child with a KeyName becomes one array built from the DoubleValue attributes of its
        /// own children, parsed with the invariant culture, and values that fail to parse are
        /// skipped. The key is added only if it is non-empty, not yet present and has at least one
        /// value, so when two assays report the same KeyName, the first assay's array is kept.
        /// </summary>
        private void FillDoubleArray(XmlDocument xmldoc, string nodepath, Dictionary<string, double[]> dic)
        {
            XmlNode parentNode = xmldoc.SelectSingleNode(nodepath);
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                XmlNode attr = node.Attributes.GetNamedItem("KeyName");
                if (attr != null)
                {
                    string keyname = attr.Value;
                    List<double> doublevalues = new List<double>();
                    foreach (XmlNode valueNode in node.ChildNodes)
                    {
                        attr = valueNode.Attributes.GetNamedItem("DoubleValue");
                        double doublevalue;
                        if (attr != null && Double.TryParse(attr.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out doublevalue))
                        {
                            doublevalues.Add(doublevalue);
                        }
                    }
                    if (!String.IsNullOrEmpty(keyname) && !dic.ContainsKey(keyname) && doublevalues.Count > 0)
                    {
                        dic.Add(keyname, doublevalues.ToArray());
                    }
                }
            }
        }
        /// <summary>
        /// Reads one KeyName and DoubleValue pair from each child element; the first value seen for
        /// a key wins, and entries that fail to parse or have an empty key are dropped.
        /// </summary>
        private void FillDouble(XmlDocument xmldoc, string nodepath, Dictionary<string, double> dic)
        {
            XmlNode parentNode = xmldoc.SelectSingleNode(nodepath);
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                XmlNode attr = node.Attributes.GetNamedItem("KeyName");
                if (attr != null)
                {
                    XmlNode doubleValueNode = node.Attributes.GetNamedItem("DoubleValue");
                    double doublevalue;
                    if (doubleValueNode != null && !String.IsNullOrEmpty(attr.Value) && !dic.ContainsKey(attr.Value)
                        && Double.TryParse(doubleValueNode.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out doublevalue))
                    {
                        dic.Add(attr.Value, doublevalue);
                    }
                }
            }
        }
        /// <summary>
        /// Reads one KeyName and IntValue pair per child; with NumberStyles.Float an integer such
        /// as 12.0 or 1E3 is accepted as 12 or 1000, while 12.5 is rejected and the entry dropped.
        /// The first value for a key wins.
        /// </summary>
        private void FillInt(XmlDocument xmldoc, string nodepath, Dictionary<string, int> dic)
        {
            XmlNode parentNode = xmldoc.SelectSingleNode(nodepath);
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                XmlNode attr = node.Attributes.GetNamedItem("KeyName");
                if (attr != null)
                {
                    XmlNode intValueNode = node.Attributes.GetNamedItem("IntValue");
                    int intvalue;
                    if (intValueNode != null && !String.IsNullOrEmpty(attr.Value) && !dic.ContainsKey(attr.Value)
                        && Int32.TryParse(intValueNode.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out intvalue))
                    {
                        dic.Add(attr.Value, intvalue);
                    }
                }
            }
        }
        #endregion
    }
}
