/*
 * Builds and opens the PIMS cut-crudes setup wizard and creates or rebuilds the "MICROCUT" assay
 * branch for the current case. Both public entry points first run three PIMS data checks in a
 * fixed order. Any failed check shows a message, exits the PIMS service, requests application
 * shutdown and returns. ShowWizard then collects the recut view models under the PIMS assay
 * branches, stamps them with the startup type, and shows a six-step modal wizard. Each step's view
 * model is parented to a wizard view model resolved from the Unity container, and the links
 * between steps are set by matching each step's indicator text. GenerateMicroCutWizard instead
 * copies pure-component cut infos from the first other branch that has cut infos into a fresh
 * MICROCUT assay table and seeds its recut table, opening no window.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Unity;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.Utility;
    using PSCAssayContract;

    /// <summary>
    /// Entry object for the cut-crudes wizard. It holds no case data of its own and reaches the
    /// document, options, unit table and named view models through the Unity container passed to
    /// the constructor.
    /// </summary>
    internal class VALVARIAPimsCutCrudesEntrance : IValvariaCutCrudesEntrance
    {
        /// <summary>
        /// Container used to resolve the document, options, unit table and named view models. Every
        /// step view model built here is also given this same container.
        /// </summary>
        private IUnityContainer _unityContainer;
        /// <summary>
        /// Given to each wizard step view model. GenerateMicroCutTable also uses it to publish the
        /// add-node event when it creates a new micro-cut branch.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Backing field for the lazily resolved options. It stays null until ValvariaOptions is
        /// first read.
        /// </summary>
        private IValvariaOptions _valvariaOptions;
        /// <summary>
        /// Starts as true and is read and written only through IsCstChecked.
        /// </summary>
        private bool _isCstChecked = true;

        /// <summary>
        /// Localized header text for the cut-crudes setup wizard window.
        /// </summary>
        private string WizardHeaderText
        {
            get { return VALVARIABasicScreensResource.HeaderWzdPimsCutCrudes; }
        }

        /// <summary>
        /// Indicator text of the first step. It depends on whether PIMS data has already been
        /// retrieved, so two reads can return different text. SetWizardNavigationRelationship finds
        /// the first step by comparing with this value, so both reads must agree for that step to
        /// be found.
        /// </summary>
        private string WizardRetrievePimsData
        {
            get
            {
                var retrieveItem = AFAMPIMSServiceProxy.IsPIMSDataRetrieved() ? VALVARIABasicScreensResource.TextReviewPIMSData : VALVARIABasicScreensResource.TextWzdRetrieveStep;
                return retrieveItem;
            }
        }

        /// <summary>
        /// Indicator texts of steps two to six. These strings also act as lookup keys in
        /// SetWizardNavigationRelationship, so two steps with equal text would both resolve to the
        /// first one in the list.
        /// </summary>
        private string WizardMapCrudes
        {
            get { return VALVARIABasicScreensResource.TextWzdMapCrudesStep; }
        }

        private string WizardDefineCutPoints
        {
            get { return VALVARIABasicScreensResource.TextWzdDefineCutPointsStep; }
        }

        private string WizardMapProperties
        {
            get { return VALVARIABasicScreensResource.TextWzdMapPropertiesStep; }
        }

        private string WizardTransferData
        {
            get { return VALVARIABasicScreensResource.TextWzdTransferDataStep; }
        }

        private string WizardCharacterizeAssays
        {
            get { return VALVARIABasicScreensResource.TextWzdCharacterizeAssaysStep; }
        }

        /// <summary>
        /// Only stores the container and the aggregator; nothing is resolved until a member first
        /// needs it.
        /// </summary>
        public VALVARIAPimsCutCrudesEntrance(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
        }

        private IUnityContainer UnityContainer
        {
            get { return _unityContainer; }
            set { _unityContainer = value; }
        }

        private IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set { _eventAggregator = value; }
        }

        /// <summary>
        /// Resolves IValvariaOptions on the first read and caches the result. Later reads return
        /// the cached instance without asking the container again.
        /// </summary>
        private IValvariaOptions ValvariaOptions
        {
            get
            {
                if (_valvariaOptions == null)
                {
                    _valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                }

                return _valvariaOptions;
            }
        }

        /// <summary>
        /// Returns the document's current case, creating one with an empty name when there is none.
        /// The document is resolved again on every read, so each caller gets the case that is
        /// current at that moment. Null comes back when the container yields a null document or
        /// when CreateNewCase reports failure.
        /// </summary>
        private IValvariaCase ValvariaCase
        {
            get
            {
                IValvariaCase valvariaCase = null;
                var valvariaDocument = UnityContainer.Resolve<IValvariaDocument>();
                if (valvariaDocument != null)
                {
                    valvariaCase = valvariaDocument.GetCurrentCase();
                    if (valvariaCase == null)
                    {
                        // When CreateNewCase returns false, valvariaCase stays null and the caller
                        // receives null.
                        if (valvariaDocument.CreateNewCase(string.Empty))
                        {
                            valvariaCase = valvariaDocument.GetCurrentCase();
                        }
                    }
                }

                return valvariaCase;
            }
        }

        /// <summary>
        /// Plain wrapper over _isCstChecked with no side effects on get or set.
        /// </summary>
        private bool IsCstChecked
        {
            get
            {
                return _isCstChecked;
            }

            set
            {
                _isCstChecked = value;
            }
        }

        #region IAFAMCutCrudesEntrance Members
        /// <summary>
        /// Opens the cut-crudes wizard. The checks run in order: VBAL/WBAL coexistence, duplicated
        /// crude tags, then duplicated property tags. The first check that fails shows its message,
        /// exits the PIMS service, requests shutdown and returns before any wizard is built.
        /// </summary>
        public void ShowWizard(VALVARIAReCutStartupType startupType)
        {
            // Firstly, verify PIMS alert messages
            if (VALVARIAPimsDataChecker.ExistVbalWbal())
            {
                // Shutdown is only requested here; the return that follows keeps the rest of the
                // method from running while the application closes.
                MessageBox.Show(VALVARIABasicScreensResource.MessageBALCoexistenceCheck, VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                Application.Current.Shutdown();
                return;
            }

            if (VALVARIAPimsDataChecker.ExistDuplicatedCrudeTags())
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_AssayPIMSCodeDuplicate, VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                Application.Current.Shutdown();
                return;
            }

            // The checker fills errorMsg through ref, and that text is shown as-is when duplicated
            // property tags are found.
            var errorMsg = string.Empty;
            if (VALVARIAPimsDataChecker.ExistDuplicatedPropertyTags(ref errorMsg))
            {
                MessageBox.Show(errorMsg, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                Application.Current.Shutdown();
                return;
            }

            // This reads ValvariaCase, which creates a new case when the document has none, before
            // any wizard step is built.
            GetCutInfosFromNormalAssays();

            // A non-zero create-microcut flag reloads the assay Excel files and requires one whose
            // AssayName equals "MICROCUT" exactly, case-sensitive. Without it a message is raised
            // and the method returns with no wizard and no shutdown. With a zero flag the Excel
            // files are not checked at all.
            if (AFAMPIMSServiceProxy.GetCreateMicrocutData() != 0)
            {
                AFAMPIMSServiceProxy.ReinitializeAssayExcelFiles();
                if (AFAMPIMSServiceProxy.GetAssayExcelFiles().FirstOrDefault(e => string.Equals(e.AssayName, "MICROCUT")) == null)
                {
                    VALVARIAMessageService.HandleMessage("There is no excel file for creating Micro Cuts. 'Setup Wizard' is not allowed access.");
                    return;
                }
            }
            // The recut view models found here are later passed to the wizard through
            // HostCutCrudesVMs, and their startup type is set before the window opens.
            List<IValvariaViewModel> cutCrudesRecutVMs = FindAllRecutViewModels();

            SetStartupType(cutCrudesRecutVMs, startupType);

            ShowWizard(cutCrudesRecutVMs);
        }

        /// <summary>
        /// Get CutInfosFromNormalAssays
        /// </summary>
        /// <returns>A list of cut infos</returns>
        private List<IValvariaCutCrudesCutInfo> GetCutInfosFromNormalAssays()
        {
            // Starting from an empty list means a case without PIMS tables or assay branches
            // yields an empty, non-null list.
            List<IValvariaCutCrudesCutInfo> infos = new List<IValvariaCutCrudesCutInfo>();
            if (ValvariaCase.PIMSTables == null || ValvariaCase.PIMSTables.PIMSTableAssays == null)
            {
                return infos;
            }

            // Takes the cut-info list of the first branch in table order that is not MICROCUT and
            // has at least one cut info. The branch's own list object is returned, so changes made
            // through it reach that branch. Example: branches MICROCUT (3 cuts), A (0 cuts), B (5
            // cuts) return B's list.
            foreach (IValvariaPIMSTableAssays branch in ValvariaCase.PIMSTables.PIMSTableAssays)
            {
                if (branch.PIMSTableAssayName != "MICROCUT" && 
                    branch.CutCrudes.CutInfoList.Any())
                {
                    infos = branch.CutCrudes.CutInfoList;
                    break;
                }
            }

            return infos;
        }

        /// <summary>
        /// Shows the duplicate-crude message, exits the PIMS service and requests shutdown when a
        /// crude name repeats within one assay mode. Names are compared only inside each mode, so
        /// the same name in two different modes is not flagged.
        /// </summary>
        private static void CheckDuplicatedCrudeTags()
        {
            Assays pscAssays = AFAMPIMSServiceProxy.GetPscAssays();
            if (pscAssays == null)
            {
                return;
            }

            foreach (var mode in pscAssays)
            {
                if (mode.Crudes == null)
                {
                    continue;
                }

                // Null and empty names are filtered out before counting, so they are never
                // reported as duplicates. The query is deferred and is re-enumerated for every tag
                // it is compared against. Example: names A, B, A give a count of 2 for A.
                IEnumerable<string> crudeNameList = from x in mode.Crudes where !string.IsNullOrEmpty(x.Name) select x.Name;
                foreach (string crudeTag in crudeNameList)
                {
                    int count = (from x in crudeNameList where string.Equals(x, crudeTag) select x).Count();
                    if (count > 1)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.Msg_AssayPIMSCodeDuplicate, VALVARIAShellResource.Shell_ProductName,
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                        AFAMPIMSServiceProxy.ExitServiceNormally();
                        Application.Current.Shutdown();
                    }
                }
            }
        }

        /// <summary>
        /// Builds one combined message covering every assay mode, listing each cut whose property
        /// names repeat. The message is shown once at the end, followed by exiting the PIMS service
        /// and requesting shutdown, only if at least one duplicate was found.
        /// </summary>
        private static void CheckDuplicatedPropertyTags()
        {
            Assays pscAssays = AFAMPIMSServiceProxy.GetPscAssays();
            if (pscAssays == null)
            {
                return;
            }

            string finalErrorMsg = string.Empty;
            foreach (var mode in pscAssays)
            {
                if (mode.Crudes != null)
                {
                    string lineMsg = string.Empty;
                    // Maps a cut name to the distinct property names that repeat in that cut. It
                    // is rebuilt for each mode and keyed only by cut name, so same-named cuts
                    // under different crudes of one mode share a single entry.
                    Dictionary<string, List<string>> cutDuplicatePropDic = new Dictionary<string, List<string>>();
                    foreach (Crude c in mode.Crudes)
                    {
                        if (c.Cuts != null)
                        {
                            foreach (var cut in c.Cuts)
                            {
                                if (cut.Properties != null)
                                {
                                    IEnumerable<string> propertyNameList = from x in cut.Properties select x.Name;
                                    foreach (string propertyTag in propertyNameList.ToList())
                                    {
                                        // Counts how often this name occurs in the same cut.
                                        // Example: properties SG, SUL, SG give SG a count of 2. SG
                                        // is then recorded only once, because the Contains check
                                        // blocks the second add.
                                        int count = (from x in propertyNameList.ToList() where string.Equals(x, propertyTag) select x).Count();
                                        if (count > 1)
                                        {
                                            if (!cutDuplicatePropDic.ContainsKey(cut.Name))
                                            {
                                                List<string> propertyNames = new List<string>();
                                                propertyNames.Add(propertyTag);
                                                cutDuplicatePropDic.Add(cut.Name, propertyNames);
                                            }
                                            else if (!cutDuplicatePropDic[cut.Name].Contains(propertyTag))
                                            {
                                                cutDuplicatePropDic[cut.Name].Add(propertyTag);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Consider multiple crude items
                    #region
                    if (cutDuplicatePropDic.Count > 0)
                    {
                        // lineMsg is reset for each mode, so this mode header is written once per
                        // mode that has duplicates, before that mode's cut lines.
                        if (string.IsNullOrEmpty(lineMsg))
                        {
                            lineMsg =
                                string.Format(VALVARIABasicScreensResource.Msg_BranchAttachedExcelFileError, mode.Name) + Environment.NewLine;
                        }

                        foreach (string cutName in cutDuplicatePropDic.Keys)
                        {
                            // Joins a cut's duplicated property names with commas in insertion
                            // order. Example: SG then SUL becomes "SG,SUL".
                            var propName = string.Empty;
                            foreach (string prop in cutDuplicatePropDic[cutName])
                            {
                                if (string.IsNullOrEmpty(propName))
                                {
                                    propName = prop;
                                }
                                else
                                {
                                    propName = propName + "," + prop;
                                }
                            }

                            lineMsg = lineMsg + string.Format(
                                VALVARIABasicScreensResource.Msg_CutDuplicatePropertyError, cutName, propName) + Environment.NewLine;
                        }
                    }
                    #endregion
                    // The overall heading is prepended only before the first mode's lines; later
                    // modes only append their own lines.
                    if (!string.IsNullOrEmpty(lineMsg))
                    {
                        if (string.IsNullOrEmpty(finalErrorMsg))
                        {
                            finalErrorMsg = VALVARIABasicScreensResource.Msg_PropertyPIMSCodeDuplicate + Environment.NewLine;
                        }

                        finalErrorMsg += lineMsg;
                    }
                }
            }

            // The message appears only when at least one mode produced lines, so a clean assay set
            // passes silently.
            if (!string.IsNullOrEmpty(finalErrorMsg))
            {
                MessageBox.Show(finalErrorMsg, VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Search PIMS Assays branches and get all recut view models
        /// </summary>
        /// <returns>recut view models</returns>
        private List<IValvariaViewModel> FindAllRecutViewModels()
        {
            // Walks two levels below the assay-branches view model: each branch, then each child
            // of that branch. It collects children whose Type string is exactly
            // "VALVARIAReCutViewModel". The Contains check keeps each one only once, and the list
            // stays empty when no branches model is found.
            List<IValvariaViewModel> recutVMs = new List<IValvariaViewModel>();

            IValvariaViewModel pimsAssaysModel = GetPimsAssaysModel();

            if (pimsAssaysModel != null)
            {
                // ToList takes a snapshot, so the ForEach calls run over copies rather than the
                // live Children collections. Branches whose Children is null are skipped.
                pimsAssaysModel.Children.ToList().ForEach(pimsAssayModel =>
                {
                    if (pimsAssayModel.Children != null)
                    {
                        pimsAssayModel.Children.ToList().ForEach(x =>
                        {
                            if (string.Equals(x.Type, "VALVARIAReCutViewModel") && !recutVMs.Contains(x))
                            {
                                recutVMs.Add(x);
                            }
                        });
                    }
                });
            }

            return recutVMs;
        }

        /// <summary>
        /// Only objects that really are VALVARIAReCutViewModel instances receive the startup type.
        /// Any other object in the list is passed over without error.
        /// </summary>
        private void SetStartupType(List<IValvariaViewModel> recutVMs, VALVARIAReCutStartupType startupType)
        {
            foreach (IValvariaViewModel recutVM in recutVMs)
            {
                VALVARIAReCutViewModel recutViewModel = recutVM as VALVARIAReCutViewModel;
                if (recutViewModel != null)
                {
                    recutViewModel.StartupType = startupType;
                }
            }
        }
        /// <summary>
        /// Returns the first child of the document's PIMS table model whose Type is
        /// "VALVARIAPimsAssayBranchesViewModel". The result is null when the table model or its
        /// children are missing or when no child matches.
        /// </summary>
        private IValvariaViewModel GetPimsAssaysModel()
        {
            IValvariaViewModel assaysVM = null;
            var pimsTableModel = UnityContainer.Resolve<IValvariaDocument>().GetPimsTableModel();
            if (pimsTableModel != null && pimsTableModel.Children != null)
            {
                assaysVM = pimsTableModel.Children.FirstOrDefault(x => string.Equals(
                    x.Type, "VALVARIAPimsAssayBranchesViewModel"));
            }

            return assaysVM;
        }

        /// <summary>
        /// Thin wrapper that hands the recut view models to DisplaySetupWizardWindow.
        /// </summary>
        private void ShowWizard(IEnumerable<IValvariaViewModel> cutCrudesVMs)
        {
            DisplaySetupWizardWindow(cutCrudesVMs);
        }

        /// <summary>
        /// Check if VBAL and WBAL exist in PIMS properties
        /// </summary>
        /// <returns>if VBAL and WBAL exist in PIMS properties</returns>
        private bool CheckVbalWbalCoexist()
        {
            // Returns true only when both VBAL and WBAL occur among the property names of all
            // modes, crudes and cuts. It returns false when the assays object is null or when
            // either name is absent.
            Assays pimsAssays = AFAMPIMSServiceProxy.GetPscAssays();
            if (pimsAssays != null)
            {
                List<string> pimsPropNames = GetPropPimsNames(pimsAssays);

                bool hasVBAL = pimsPropNames.Contains("VBAL");
                bool hasWBAL = pimsPropNames.Contains("WBAL");

                if (hasVBAL && hasWBAL)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get PIMS property names into a list
        /// </summary>
        /// <param name="pimsAssays">pims assays object</param>
        /// <returns>all pims property names</returns>
        private List<string> GetPropPimsNames(Assays pimsAssays)
        {
            // Collects the distinct property names across every mode, crude and cut in first-seen
            // order. Null crude, cut or property collections are skipped. Each add first does a
            // linear Contains check, so the list holds each name once.
            List<string> pimsPropNames = new List<string>();

            pimsAssays.ForEach(mode =>
            {
                if (mode.Crudes != null)
                {
                    mode.Crudes.ToList().ForEach(crude =>
                    {
                        if (crude.Cuts != null)
                        {
                            crude.Cuts.ToList().ForEach(cut =>
                            {
                                if (cut.Properties != null)
                                {
                                    cut.Properties.ToList().ForEach(prop =>
                                    {
                                        if (!pimsPropNames.Contains(prop.Name))
                                        {
                                            pimsPropNames.Add(prop.Name);
                                        }
                                    });
                                }
                            });
                        }
                    });
                }
            });

            return pimsPropNames;
        }

        /// <summary>
        /// Builds the six-step wizard and shows it modally. The order of the Add calls fixes both
        /// the page order and which page comes first. Navigation links and the map-crudes reference
        /// are set only after all steps exist, because both look steps up in the finished list.
        /// ShowDialog blocks until the window closes.
        /// </summary>
        private void DisplaySetupWizardWindow(IEnumerable<IValvariaViewModel> cutCrudesVMs)
        {
            VALVARIAWizardWindow window = new VALVARIAWizardWindow();
            window.Owner = Application.Current.MainWindow;
            // The wizard view model is resolved by name and cast with as. The hosted recut view
            // models are given to it before any step is added.
            var wizardVM = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAWizardViewModel") as VALVARIAWizardViewModel;
            wizardVM.HeaderText = WizardHeaderText;
            wizardVM.HelpId = "396";
            wizardVM.HostCutCrudesVMs = cutCrudesVMs;

            List<VALVARIAWizardStep> steps = new List<VALVARIAWizardStep>();
            AddWizardRetrievePimsDataStep(wizardVM, steps);
            AddWizardMapCrudesStep(wizardVM, steps);
            AddWizardDefineCutPointsStep(wizardVM, steps);
            AddWizardMapPropertiesStep(wizardVM, steps);
            AddWizardTransferDataStep(wizardVM, steps);
            AddWizardCharacterizeAssaysStep(wizardVM, steps);

            SetWizardNavigationRelationship(steps);
            ReferenceMapCrudes(steps);

            wizardVM.Steps = steps;
            // First() makes the retrieve-data step the opening page; First() throws on an empty
            // list.
            wizardVM.CurrentStep = wizardVM.Steps.First();

            window.ViewModel = wizardVM;
            window.ShowInTaskbar = false;
            window.ShowDialog();
        }

        /// <summary>
        /// The retrieve-data step. Like every Add...Step method here, it builds a nav pane item, a
        /// control and a view model sharing the container and aggregator. It then links the view
        /// model to the wizard, initializes it with the current case and wraps everything in a
        /// workspace and a step with button flags.
        /// </summary>
        private void AddWizardRetrievePimsDataStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            ImageSource wizardTriangle = ImageResources.WizardTriangle;
            var indicatorText = WizardRetrievePimsData;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(wizardTriangle, indicatorText);
            VALVARIACutCrudesWizardRetrievePimsDataControl retrievePimsDataControl = new VALVARIACutCrudesWizardRetrievePimsDataControl();
            VALVARIACutCrudesWizardRetrievePimsDataViewModel retrievePimsDataViewModel = new VALVARIACutCrudesWizardRetrievePimsDataViewModel(UnityContainer, EventAggregator);
            SetWizardParentChildrenRelationship(wizardVM, retrievePimsDataViewModel);

            // ValvariaCase is read afresh here, which resolves the document again and may create a
            // case if none exists.
            retrievePimsDataViewModel.InitializeProperties(this.ValvariaCase);
            retrievePimsDataControl.ViewModel = retrievePimsDataViewModel;

            // Repeats the VBAL/WBAL coexistence check after this step's view model has been
            // initialized, showing the same message and requesting shutdown as ShowWizard does.
            if (VALVARIAPimsDataChecker.ExistVbalWbal())
            {
                MessageBox.Show(VALVARIABasicScreensResource.MessageBALCoexistenceCheck, VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);

                AFAMPIMSServiceProxy.ExitServiceNormally();
                Application.Current.Shutdown();
            }

            VALVARIAWizardWorkspace workspace = new VALVARIAWizardWorkspace
            {
                WorkspaceControl = retrievePimsDataControl,
                WorkspaceViewModel = retrievePimsDataViewModel
            };

            // Only Next is enabled and visible, so the opening page offers neither Back nor
            // Cancel.
            VALVARIAWizardButton enabledButton = VALVARIAWizardButton.Next;
            VALVARIAWizardButton visibleButton = VALVARIAWizardButton.Next;

            VALVARIAWizardStep step = new VALVARIAWizardStep()
            {
                NavPaneItem = navPaneItem,
                Workspace = workspace,
                EnabledButton = enabledButton,
                VisibleButton = visibleButton
            };

            steps.Add(step);
        }

        /// <summary>
        /// The map-crudes step, with Back, Next and Cancel enabled and visible. ReferenceMapCrudes
        /// later finds this view model by its Type string and assigns it to the map-properties view
        /// model.
        /// </summary>
        private void AddWizardMapCrudesStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            var indicatorText = WizardMapCrudes;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(ImageResources.WizardTriangle, indicatorText);
            VALVARIACutCrudesWizardMapCrudesControl mapCrudesControl = new VALVARIACutCrudesWizardMapCrudesControl();
            VALVARIACutCrudesWizardMapCrudesViewModel mapCrudesViewModel = new VALVARIACutCrudesWizardMapCrudesViewModel(UnityContainer, EventAggregator);
            SetWizardParentChildrenRelationship(wizardVM, mapCrudesViewModel);
            mapCrudesViewModel.InitializeProperties(this.ValvariaCase);

            mapCrudesControl.ViewModel = mapCrudesViewModel;

            VALVARIAWizardWorkspace workspace = new VALVARIAWizardWorkspace
            {
                WorkspaceControl = mapCrudesControl,
                WorkspaceViewModel = mapCrudesViewModel
            };

            VALVARIAWizardButton enabledButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel;
            VALVARIAWizardButton visibleButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel;

            VALVARIAWizardStep step = new VALVARIAWizardStep()
            {
                NavPaneItem = navPaneItem,
                Workspace = workspace,
                EnabledButton = enabledButton,
                VisibleButton = visibleButton
            };

            steps.Add(step);
        }

        /// <summary>
        /// The define-cut-points step. ReferenceMapCrudes requires this view model in the step list
        /// before it links map crudes into map properties, even though it is not itself linked
        /// there.
        /// </summary>
        private void AddWizardDefineCutPointsStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            var indicatorText = WizardDefineCutPoints;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(ImageResources.WizardTriangle, indicatorText);
            VALVARIACutCrudesWizardDefineCutPointsControl defineCutPointsControl = new VALVARIACutCrudesWizardDefineCutPointsControl();
            var currentCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCaseModel();
            VALVARIACutCrudesWizardDefineCutPointsViewModel defineCutPointsViewModel = new VALVARIACutCrudesWizardDefineCutPointsViewModel(UnityContainer, EventAggregator);
            SetWizardParentChildrenRelationship(wizardVM, defineCutPointsViewModel);
            defineCutPointsViewModel.InitializeProperties(this.ValvariaCase);
            var workspace = new VALVARIAWizardWorkspace
            {
                WorkspaceControl = defineCutPointsControl,
                WorkspaceViewModel = defineCutPointsViewModel
            };
            defineCutPointsControl.ViewModel = defineCutPointsViewModel;

            VALVARIAWizardButton enabledButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel;
            VALVARIAWizardButton visibleButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel;

            VALVARIAWizardStep step = new VALVARIAWizardStep()
            {
                NavPaneItem = navPaneItem,
                Workspace = workspace,
                EnabledButton = enabledButton,
                VisibleButton = visibleButton
            };

            steps.Add(step);
        }

        /// <summary>
        /// The map-properties step. After all steps are added, ReferenceMapCrudes sets its
        /// MapCrudes property to the map-crudes view model.
        /// </summary>
        private void AddWizardMapPropertiesStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            ImageSource wizardTriangle = ImageResources.WizardTriangle;
            var indicatorText = WizardMapProperties;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(wizardTriangle, indicatorText);
            VALVARIACutCrudesWizardMapPropertiesControl mapPropertiesControl = new VALVARIACutCrudesWizardMapPropertiesControl();
            VALVARIACutCrudesWizardMapPropertiesViewModel mapPropertiesViewModel = new VALVARIACutCrudesWizardMapPropertiesViewModel(UnityContainer, EventAggregator);
            SetWizardParentChildrenRelationship(wizardVM, mapPropertiesViewModel);

            mapPropertiesViewModel.InitializeProperties(this.ValvariaCase);
            var workspace = new VALVARIAWizardWorkspace
            {
                WorkspaceControl = mapPropertiesControl,
                WorkspaceViewModel = mapPropertiesViewModel
            };

            // Passing null makes SetWizardParentChildrenRelationship return at once, so this call
            // changes no parent or child link.
            SetWizardParentChildrenRelationship(wizardVM, null);
            mapPropertiesControl.ViewModel = mapPropertiesViewModel;

            VALVARIAWizardButton enabledButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel;
            VALVARIAWizardButton visibleButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel;

            VALVARIAWizardStep step = new VALVARIAWizardStep()
            {
                NavPaneItem = navPaneItem,
                Workspace = workspace,
                EnabledButton = enabledButton,
                VisibleButton = visibleButton
            };

            steps.Add(step);
        }

        /// <summary>
        /// The transfer-data step. It enables Apply in addition to Back, Next and Cancel.
        /// </summary>
        private void AddWizardTransferDataStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            ImageSource wizardTriangle = ImageResources.WizardTriangle;
            var indicatorText = WizardTransferData;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(wizardTriangle, indicatorText);
            VALVARIACutCrudesWizardTransferDataControl transferDataControl = new VALVARIACutCrudesWizardTransferDataControl();
            var transferDataViewModel = new VALVARIACutCrudesWizardTransferDataViewModel(UnityContainer, EventAggregator);

            VALVARIAWizardWorkspace workspace = new VALVARIAWizardWorkspace
            {
                WorkspaceControl = transferDataControl,
                WorkspaceViewModel = transferDataViewModel
            };

            SetWizardParentChildrenRelationship(wizardVM, transferDataViewModel);
            transferDataViewModel.InitializeProperties(this.ValvariaCase);
            transferDataControl.ViewModel = transferDataViewModel;

            VALVARIAWizardButton enabledButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Apply | VALVARIAWizardButton.Cancel;
            VALVARIAWizardButton visibleButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Apply | VALVARIAWizardButton.Cancel;

            VALVARIAWizardStep step = new VALVARIAWizardStep()
            {
                NavPaneItem = navPaneItem,
                Workspace = workspace,
                EnabledButton = enabledButton,
                VisibleButton = visibleButton
            };

            steps.Add(step);
        }

        /// <summary>
        /// The characterize-assays step, which is the last page. It offers Back, Next and Apply but
        /// no Cancel. Parent is set directly here and again by SetWizardParentChildrenRelationship,
        /// which also adds the view model to the wizard's children.
        /// </summary>
        private void AddWizardCharacterizeAssaysStep(VALVARIAWizardViewModel wizardVM, List<VALVARIAWizardStep> steps)
        {
            ImageSource wizardTriangle = ImageResources.WizardTriangle;
            var indicatorText = WizardCharacterizeAssays;
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(wizardTriangle, indicatorText);
            VALVARIACutCrudesWizardCharacterizeAssaysControl characterizeAssaysControl = new VALVARIACutCrudesWizardCharacterizeAssaysControl();

            var characterizeAssaysViewModel = new VALVARIACutCrudesWizardCharacterizeAssaysViewModel(UnityContainer, EventAggregator);
            characterizeAssaysViewModel.Parent = wizardVM;

            VALVARIAWizardWorkspace workspace = new VALVARIAWizardWorkspace
            {
                WorkspaceControl = characterizeAssaysControl,
                WorkspaceViewModel = characterizeAssaysViewModel
            };

            SetWizardParentChildrenRelationship(wizardVM, characterizeAssaysViewModel);
            characterizeAssaysViewModel.InitializeProperties(this.ValvariaCase);
            characterizeAssaysControl.ViewModel = characterizeAssaysViewModel;

            VALVARIAWizardButton enabledButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Apply;
            VALVARIAWizardButton visibleButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Apply;

            VALVARIAWizardStep step = new VALVARIAWizardStep()
            {
                NavPaneItem = navPaneItem,
                Workspace = workspace,
                EnabledButton = enabledButton,
                VisibleButton = visibleButton
            };

            steps.Add(step);
        }

        /// <summary>
        /// Links a step view model to the wizard in both directions by setting its Parent and
        /// adding it to the wizard's Children. The Children collection is created on first use. A
        /// null step is ignored. A step already in Children is not added again, but its Parent is
        /// still reassigned.
        /// </summary>
        private void SetWizardParentChildrenRelationship(IValvariaViewModel wizardVM, IValvariaViewModel stepVM)
        {
            if (stepVM == null)
            {
                return;
            }

            stepVM.Parent = wizardVM;
            if (wizardVM.Children == null)
            {
                wizardVM.Children = new ObservableCollection<IValvariaViewModel>();
            }

            if (!wizardVM.Children.Contains(stepVM))
            {
                wizardVM.Children.Add(stepVM);
            }
        }

        /// <summary>
        /// Finds each of the six steps by its indicator text and gives each one the list of steps
        /// reachable from it. The resulting links are 1→2; 2→1,3,4,5; 3→2,4,5; 4→2,3,5; 5→2,3,4,6;
        /// 6→5. A step that is not found gets no list of its own, but it still appears as a null
        /// entry in the lists of other steps.
        /// </summary>
        private void SetWizardNavigationRelationship(List<VALVARIAWizardStep> steps)
        {
            if (steps == null || steps.Count == 0)
            {
                return;
            }

            // WizardRetrievePimsData is evaluated again for this comparison. Step 1 is found only
            // if IsPIMSDataRetrieved gives the same answer as when the step was built.
            VALVARIAWizardStep step1P = steps.FirstOrDefault(s =>
            {
                if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == WizardRetrievePimsData)
                {
                    return true;
                }

                return false;
            });

            VALVARIAWizardStep step2P = steps.FirstOrDefault(s =>
            {
                if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == WizardMapCrudes)
                {
                    return true;
                }

                return false;
            });

            VALVARIAWizardStep step3P = steps.FirstOrDefault(s =>
            {
                if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == WizardDefineCutPoints)
                {
                    return true;
                }

                return false;
            });

            VALVARIAWizardStep step4P = steps.FirstOrDefault(s =>
            {
                if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == WizardMapProperties)
                {
                    return true;
                }

                return false;
            });

            VALVARIAWizardStep step5P = steps.FirstOrDefault(s =>
            {
                if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == WizardTransferData)
                {
                    return true;
                }

                return false;
            });

            VALVARIAWizardStep step6P = steps.FirstOrDefault(s =>
            {
                if (s.NavPaneItem != null && s.NavPaneItem.IndicatorText == WizardCharacterizeAssays)
                {
                    return true;
                }

                return false;
            });

            if (step1P != null)
            {
                step1P.ActiveSteps = new List<VALVARIAWizardStep>()
                {
                    step2P
                };
            }

            // Step 2 is the only step that links back to step 1; steps 3 and 4 link back only as
            // far as step 2.
            List<VALVARIAWizardStep> step2L = new List<VALVARIAWizardStep>()
                {
                    step1P, step3P, step4P, step5P
                };
            if (step2P != null)
            {
                step2P.ActiveSteps = step2L;
            }

            List<VALVARIAWizardStep> step3L = new List<VALVARIAWizardStep>()
                {
                    step2P, step4P, step5P
                };
            if (step3P != null)
            {
                step3P.ActiveSteps = step3L;
            }

            List<VALVARIAWizardStep> step4L = new List<VALVARIAWizardStep>()
                {
                    step2P, step3P, step5P
                };
            if (step4P != null)
            {
                step4P.ActiveSteps = step4L;
            }

            // Step 5 is the only step that links forward to step 6.
            List<VALVARIAWizardStep> step5L = new List<VALVARIAWizardStep>()
                {
                    step2P, step3P, step4P, step6P
                };
            if (step5P != null)
            {
                step5P.ActiveSteps = step5L;
            }

            List<VALVARIAWizardStep> step6L = new List<VALVARIAWizardStep>()
                {
                    step5P
                };
            if (step6P != null)
            {
                step6P.ActiveSteps = step6L;
            }
        }

        /// <summary>
        /// Reference map crudes view model to map properties view model
        /// </summary>
        /// <param name="steps">wizard steps</param>
        private void ReferenceMapCrudes(List<VALVARIAWizardStep> steps)
        {
            // Get all workspace view model.
            var workspaceViewModels = from x in steps  where   (x.Workspace != null && x.Workspace.WorkspaceViewModel != null)  
                                      select  x.Workspace.WorkspaceViewModel;

            // The query is deferred and runs again for each lookup. Each lookup matches on the
            // view model's Type string and then casts with as, so a match of another class gives
            // null.
            IValvariaCutCrudesWzdMapCrudes mapCrudes = workspaceViewModels.FirstOrDefault(vm => string.Equals(
                vm.Type, "VALVARIACutCrudesWizardMapCrudesViewModel")) as VALVARIACutCrudesWizardMapCrudesViewModel;
            VALVARIACutCrudesWizardDefineCutPointsViewModel defineCutPoints = workspaceViewModels.FirstOrDefault(vm => string.Equals(
                 vm.Type, "VALVARIACutCrudesWizardDefineCutPointsViewModel")) as VALVARIACutCrudesWizardDefineCutPointsViewModel;
            VALVARIACutCrudesWizardMapPropertiesViewModel mapProperties = workspaceViewModels.FirstOrDefault(vm => string.Equals(
                 vm.Type, "VALVARIACutCrudesWizardMapPropertiesViewModel")) as VALVARIACutCrudesWizardMapPropertiesViewModel;

            // The link is made only when all three view models are found. The define-cut-points
            // view model is required here although it is not assigned anywhere.
            if (defineCutPoints != null && mapProperties != null && mapCrudes != null)
            {
                mapProperties.MapCrudes = mapCrudes;
            }
        }
        #endregion

        #region Microcut
        /// <summary>
        /// Generate Micro Cut Wizard
        /// </summary>
        public void GenerateMicroCutWizard()
        {
            // Firstly, verify PIMS alert messages
            if (VALVARIAPimsDataChecker.ExistVbalWbal())
            {
                // Runs the same three checks, in the same order and with the same shutdown path,
                // as ShowWizard. The micro-cut table is generated only after all three pass, and
                // no wizard window is shown.
                MessageBox.Show(VALVARIABasicScreensResource.MessageBALCoexistenceCheck, VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                Application.Current.Shutdown();
                return;
            }

            if (VALVARIAPimsDataChecker.ExistDuplicatedCrudeTags())
            {
                MessageBox.Show(VALVARIABasicScreensResource.Msg_AssayPIMSCodeDuplicate, VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                Application.Current.Shutdown();
                return;
            }

            var errorMsg = string.Empty;
            if (VALVARIAPimsDataChecker.ExistDuplicatedPropertyTags(ref errorMsg))
            {
                MessageBox.Show(errorMsg, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                AFAMPIMSServiceProxy.ExitServiceNormally();
                Application.Current.Shutdown();
                return;
            }

            // Walks the assay branches for recut view models before the micro-cut table is
            // regenerated.
            FindAllRecutViewModels();

            GenerateMicroCutTable();
        }

        /// <summary>
        /// Generate Micro cut table
        /// </summary>
        public void GenerateMicroCutTable()
        {
            // The rest of this method depends on the branches model's Parent being a
            // VALVARIAPimsTableViewModel whose PimsTable holds the assay tables.
            IValvariaViewModel pimsAssaysModel = GetPimsAssaysModel();
            IValvariaViewModel assayBranchVM = pimsAssaysModel.GetChildByType("VALVARIAPimsAssayBranchViewModel");
            bool hasMicroCut = false;
            IValvariaViewModel mcvm = null;

            // Scans every branch by name. If several are named "MICROCUT", mcvm ends up holding
            // the last one seen.
            if (pimsAssaysModel != null)
            {
                pimsAssaysModel.Children.ToList().ForEach(pimsAssayModel =>
               {
                   if (string.Equals(pimsAssayModel.Name, "MICROCUT"))
                   {
                       mcvm = pimsAssayModel;
                       hasMicroCut = true;
                   }
               });
            }

            // The source cut infos come from the first non-MICROCUT assay with a non-null
            // CutCrudes and at least one cut info. This matches GetCutInfosFromNormalAssays but
            // reads through the table view model rather than the case. With no such assay the list
            // stays empty and the branch gets no cut infos.
            List<IValvariaCutCrudesCutInfo> cuts = new List<IValvariaCutCrudesCutInfo>();

            foreach (IValvariaPIMSTableAssays assay in (pimsAssaysModel.Parent as VALVARIAPimsTableViewModel).PimsTable.PIMSTableAssays)
            {
                if (assay.PIMSTableAssayName != "MICROCUT" &&
                   assay.CutCrudes != null && assay.CutCrudes.CutInfoList.Count > 0)
                {
                    cuts = assay.CutCrudes.CutInfoList;
                    break;
                }
            }

            // New-branch path. It resolves a branch view model named MICROCUT and attaches it
            // under the branches model. It replaces any existing MICROCUT assay table with a newly
            // built one, adds a recut child constructed with true and seeds its defaults. Finally
            // it refreshes the children and publishes an add-node event for the new node, then
            // returns.
            if (!hasMicroCut)
            {
                // The view-model name is taken from the data object, so the branch node and the
                // assay table are both named "MICROCUT".
                PIMSModelAssayBranchData mdata = new PIMSModelAssayBranchData("MICROCUT");
                mcvm = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPimsAssayBranchViewModel");
                mcvm.Name = mdata.BranchName;
                pimsAssaysModel.Children.Add(mcvm);
                mcvm.SetDataObject(mdata);
                mcvm.Parent = pimsAssaysModel;

                // Remove pims assay view model.
                if ((pimsAssaysModel.Parent as VALVARIAPimsTableViewModel).PimsTable.PIMSTableAssays.FirstOrDefault(p => string.Equals(
                    p.PIMSTableAssayName, mdata.BranchName)) != null)
                {
                    (pimsAssaysModel.Parent as VALVARIAPimsTableViewModel).PimsTable.RemovePIMSTableAssay("MICROCUT");
                }

                // Builds the MICROCUT assay table from the current cuts; any earlier table with
                // that name was removed just above, so only the new one is left.
                CreateMicroCutBranch(pimsAssaysModel, cuts);

                // Create micro cut table.
                IValvariaViewModel newReCutVM = new VALVARIAReCutViewModel(UnityContainer, EventAggregator, true)
                {
                    Parent = mcvm
                };

                mcvm.Children.Add(newReCutVM);

                // This command runs only after the recut view model has its Parent set and has
                // been added to mcvm's children.
                newReCutVM.RunCommand("SetupDefaultPropertyCutTableInfoDicForMicroCutTable", null);
                pimsAssaysModel.UpdateChildren();

                // Uses the field directly, which holds the same instance as the EventAggregator
                // property.
                var addNodeEvent = _eventAggregator.GetEvent<VALVARIAAddNodeEvent>();
                addNodeEvent.Publish(new VALVARIAAddNodeEventArgs()
                {
                    Updatenode = pimsAssaysModel,
                    SubModels = new List<IValvariaViewModel>()
                    {
                        mcvm
                    }
                });

                return;
            }
            else if ((pimsAssaysModel.Parent as VALVARIAPimsTableViewModel).PimsTable.PIMSTableAssays.FirstOrDefault(p => string.Equals(
                p.PIMSTableAssayName, "MICROCUT")) != null)
            {
                // Delete
                (pimsAssaysModel.Parent as VALVARIAPimsTableViewModel).PimsTable.RemovePIMSTableAssay("MICROCUT");
            }

            // Existing-branch path. The MICROCUT assay table is removed when present and then
            // recreated, while the branch view model is kept. Its recut child, if any, is
            // re-seeded and BuildData is called to refresh it from the new table. No add-node
            // event is published, because the node is already in the tree.
            CreateMicroCutBranch(pimsAssaysModel, cuts);
            
            {
                IValvariaViewModel recut = mcvm.GetChildByType("VALVARIAReCutViewModel");
                if (recut != null)
                {
                    recut.RunCommand("SetupDefaultPropertyCutTableInfoDicForMicroCutTable", null);
                    recut.BuildData();
                }
            }
        }

        /// <summary>
        /// Create Micro Cut Branch
        /// </summary>
        /// <param name="pimsAssaysModel">PIMS assays model</param>
        /// <param name="cuts">cut crude cut info</param>
        private void CreateMicroCutBranch(IValvariaViewModel pimsAssaysModel, List<IValvariaCutCrudesCutInfo> cuts)
        {
            // Creates the MICROCUT assay table on the PIMS table. When the table view model has a
            // crude-map child, each entry in SetupList is copied into a new branch setup keyed by
            // its PIMS crude code.
            IValvariaPIMSTableAssays AssayBranch = (pimsAssaysModel.Parent as VALVARIAPimsTableViewModel).PimsTable.CreatePIMSTableAssay("MICROCUT");

            if (pimsAssaysModel.Parent.GetChildByType("VALVARIAPimsCrudeMapViewModel") != null)
            {
                (pimsAssaysModel.Parent as VALVARIAPimsTableViewModel).PimsTable.SetupList.ToList().ForEach(setupInfo =>
                {
                    IValvariaCutCrudesSetUp branchSetup = AssayBranch.CutCrudes.CreateSetup(setupInfo.PIMSCrudeCode);
                    setupInfo.Copy(branchSetup);
                });
            }

            new VALVARIACommandGeneralResult();
            IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            double maxPc = VALVARIAPreDefineValue.PC;
            string temperatureUnit = "C";
            // Only pure-component cut infos are copied into the branch. Each copy keeps the code,
            // description, temperature unit, loss settings, flags and the old and new IBP and FBP.
            // Cuts that are not pure components are left out.
            foreach (var cutInfo in cuts)
            {
                if (cutInfo.IsPureComponent)
                {
                    IValvariaCutCrudesCutInfo newCutInfo = AssayBranch.CutCrudes.CreateCutInfo(cutInfo.PIMSCutCode);
                    newCutInfo.PIMSCutDescription = cutInfo.PIMSCutDescription;
                    newCutInfo.TemperatureUnit = cutInfo.TemperatureUnit;
                    newCutInfo.IsLossStream = cutInfo.IsLossStream;
                    newCutInfo.LossFraction = cutInfo.LossFraction;
                    newCutInfo.OldLossFraction = cutInfo.OldLossFraction;
                    newCutInfo.IsFromPIMS = cutInfo.IsFromPIMS;
                    newCutInfo.IsPureComponent = cutInfo.IsPureComponent;
                    newCutInfo.IsStarIFVT = cutInfo.IsStarIFVT;
                    newCutInfo.IsNonDistillationCut = cutInfo.IsNonDistillationCut;
                    newCutInfo.OldFBP = cutInfo.OldFBP;
                    newCutInfo.OldIBP = cutInfo.OldIBP;
                    newCutInfo.NewFBP = cutInfo.NewFBP;
                    newCutInfo.NewIBP = cutInfo.NewIBP;
                    // temperatureUnit follows the most recently copied cut, and that cut's
                    // component boiling point is read in this unit.
                    temperatureUnit = newCutInfo.TemperatureUnit;
                    var compName = VALVARIAUtility.getCompNameByDisplayName(UnityContainer, newCutInfo.PIMSCutDescription);
                    IValvariaComponent comp = VALVARIAUtility.GetValvariaComponent(UnityContainer, newCutInfo.PIMSCutDescription);
                    var unitValue = VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(unitTable, "Temperature", temperatureUnit);
                    // The component is looked up by the cut description. maxPc starts at the
                    // predefined PC value and rises to the highest boiling point seen. Example: a
                    // start of 30 with boiling points 25 and 36 ends at 36.
                    double compBP = comp.BoilingPoint.GetValueInUnits(unitValue);
                    if (compBP > maxPc)
                    {
                        maxPc = compBP;
                    }
                }
            }
        }

        private void ShowGenerateMicroCutWizard()
        {
            // Builds a four-step micro-cut wizard through step builders added to the wizard view
            // model, rather than through a step list filled here. Page order follows the Add
            // calls, and the first added step is the opening page.
            VALVARIAWizardWindow window = new VALVARIAWizardWindow();
            window.Owner = Application.Current.MainWindow;
            var wizardVM = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAWizardViewModel") as VALVARIAWizardViewModel;
            wizardVM.HeaderText = "Generate Micro Cut Table";
            wizardVM.HelpId = "396";

            AddWizardSelectCharacterizedAssayStep(wizardVM);

            AddWizardDefineMicrocutStep(wizardVM);

            AddWizardSelectPropertyStep(wizardVM);

            AddWizardSelectCutPropertyCellStep(wizardVM);

            // Runs after all four steps are added, because SetActiveSteps refers to them by
            // view-model name.
            SetActiveSteps(wizardVM);
            wizardVM.CurrentStep = wizardVM.Steps.First();

            window.ViewModel = wizardVM;
            window.ShowInTaskbar = false;
            window.ShowDialog();
        }

        /// <summary>
        /// Each of the four steps can reach every one of the other three. Steps are identified by
        /// their view-model name strings.
        /// </summary>
        private void SetActiveSteps(VALVARIAWizardViewModel wizardVM)
        {
            wizardVM.SetActiveSteps("SelectCharacterizedAssayViewModel", new List<string>() { 
                "DefineMicroCutViewModel", "SelectPropertiesViewModel", "SelectCutPropertyCellViewModel"});
            wizardVM.SetActiveSteps("DefineMicroCutViewModel", new List<string>() { 
                "SelectCharacterizedAssayViewModel", "SelectPropertiesViewModel", "SelectCutPropertyCellViewModel"});
            wizardVM.SetActiveSteps("SelectPropertiesViewModel", new List<string>() { 
                "DefineMicroCutViewModel", "SelectCharacterizedAssayViewModel", "SelectCutPropertyCellViewModel"});
            wizardVM.SetActiveSteps("SelectCutPropertyCellViewModel", new List<string>() { 
                "DefineMicroCutViewModel", "SelectCharacterizedAssayViewModel", "SelectPropertiesViewModel"});
        }

        /// <summary>
        /// Last micro-cut step, offering Back, Next and Finish with no Cancel. Unlike the property
        /// and characterized-assay steps, its view model is not initialized with the case here.
        /// </summary>
        private void AddWizardSelectCutPropertyCellStep(VALVARIAWizardViewModel wizardVM)
        {
            string stepName = "Select Cut Property";
            ImageSource navPaneItemImage = ImageResources.WizardTriangle;
            SelectCutPropertyCellControl propertyControl = new SelectCutPropertyCellControl();
            var viewModel = new SelectCutPropertyCellViewModel(UnityContainer, EventAggregator);
            propertyControl.ViewModel = viewModel;
            VALVARIAWizardStepBuilder stepbuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = UnityContainer,
                EventAggregator = EventAggregator,
                StepName = stepName,
                NavPaneItemImage = navPaneItemImage,
                NavPaneTitle = stepName,
                WorkspaceCtrl = propertyControl,
                WorkspaceVm = viewModel,
                VisiableButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Finish,
                EnabledButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Finish
            };

            wizardVM.AddWizardStep(stepbuilder);
        }

        /// <summary>
        /// Select-property step, offering Back, Next and Cancel. Its view model is initialized with
        /// the current case before the control is bound, which reads ValvariaCase and may create a
        /// case.
        /// </summary>
        private void AddWizardSelectPropertyStep(VALVARIAWizardViewModel wizardVM)
        {
            string stepName = "Select Property";
            SelectPropertiesControl propertiesControl = new SelectPropertiesControl();
            var propertiesViewModel = new SelectPropertiesViewModel(UnityContainer, EventAggregator);
            propertiesViewModel.InitializeProperties(this.ValvariaCase);
            ImageSource navPaneItemImage = ImageResources.WizardTriangle;
            propertiesControl.ViewModel = propertiesViewModel;
            VALVARIAWizardStepBuilder stepbuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = UnityContainer,
                EventAggregator = EventAggregator,
                StepName = stepName,
                NavPaneItemImage = navPaneItemImage,
                NavPaneTitle = stepName,
                WorkspaceCtrl = propertiesControl,
                WorkspaceVm = propertiesViewModel,
                VisiableButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel,
                EnabledButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel
            };

            wizardVM.AddWizardStep(stepbuilder);
        }

        /// <summary>
        /// First micro-cut step, offering only Next and Cancel. Its view model is initialized with
        /// the current case before it is bound to the control.
        /// </summary>
        private void AddWizardSelectCharacterizedAssayStep(VALVARIAWizardViewModel wizardVM)
        {
            ImageSource navPaneItemImage = ImageResources.WizardTriangle;
            string stepName = "Select Characterized Assay";

            SelectCharacterizedAssayControl characterizedAssayControl = new SelectCharacterizedAssayControl();
            var characterizedAssayViewModel = new SelectCharacterizedAssayViewModel(UnityContainer, EventAggregator);
            characterizedAssayViewModel.InitializeProperties(this.ValvariaCase);
            characterizedAssayControl.ViewModel = characterizedAssayViewModel;

            VALVARIAWizardStepBuilder stepbuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = UnityContainer,
                EventAggregator = EventAggregator,
                StepName = stepName,
                NavPaneItemImage = navPaneItemImage,
                NavPaneTitle = stepName,
                WorkspaceCtrl = characterizedAssayControl,
                WorkspaceVm = characterizedAssayViewModel,
                VisiableButton = VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel,
                EnabledButton = VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel
            };

            wizardVM.AddWizardStep(stepbuilder);
        }

        /// <summary>
        /// Define-micro-cut step, offering Back, Next and Cancel. Its view model is bound to the
        /// control without being initialized with the case.
        /// </summary>
        private void AddWizardDefineMicrocutStep(VALVARIAWizardViewModel wizardVM)
        {
            ImageSource navPaneItemImage = ImageResources.WizardTriangle;
            string stepName = "Define Micro Cut";

            // Property Cut Crude
            VALVARIAWizardNavPaneItem navPaneItem = new VALVARIAWizardNavPaneItem(navPaneItemImage, stepName);

            DefineMicroCutControl defineMicrocutControl = new DefineMicroCutControl();
            DefineMicroCutViewModel defineMicrocutView = new DefineMicroCutViewModel(UnityContainer, EventAggregator);

            defineMicrocutControl.ViewModel = defineMicrocutView;

            VALVARIAWizardButton enabledButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel;
            VALVARIAWizardButton visibleButton = VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.Cancel;

            VALVARIAWizardStepBuilder stepbuilder = new VALVARIAWizardStepBuilder
            {
                UnityContainer = UnityContainer,
                EventAggregator = EventAggregator,
                StepName = stepName,
                NavPaneItemImage = navPaneItemImage,
                NavPaneTitle = stepName,
                WorkspaceCtrl = defineMicrocutControl,
                WorkspaceVm = defineMicrocutView,
                VisiableButton = enabledButton,
                EnabledButton = visibleButton
            };
            wizardVM.AddWizardStep(stepbuilder);
        }
        #endregion
    }
}
