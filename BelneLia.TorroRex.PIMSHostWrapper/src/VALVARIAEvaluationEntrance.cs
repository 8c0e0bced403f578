/*
 * Opens the spot crude evaluation for the assay branch named in CurrentAssayBranch. It sets the
 * options' run mode and refreshes the document's commands, resolves a new evaluation view model,
 * links it to the PIMS assay branch that owns the cut crudes view model of that branch, and backs
 * up the case's assays. It then publishes a ShowScreenEvent that opens a VALVARIAEvaluationScreen
 * on the model in a new tab.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Opens the spot crude evaluation of an assay branch.
    /// </summary>
    internal class VALVARIAEvaluationEntrance : IValvariaEvaluationEntrance
    {
        private const string EvaluationPaneName = "Evaluation";
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;

        public VALVARIAEvaluationEntrance(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
        }

        public string CurrentAssayBranch { get; set; }

        /// <summary>
        /// Switches the host to evaluation mode, sets the case's assays aside (the screen puts
        /// them back when it closes) and shows a new evaluation in the "Evaluation" pane.
        /// </summary>
        public void ShowEvaluationScreen()
        {
            IValvariaOptions options = _container.Resolve<IValvariaOptions>();
            // The run mode is set before RefreshCommands so the refreshed commands see the new
            // mode.
            options.RunMode = VALVARIARunMode.VALVARIA_RUNMODE_SCEAFAM;
            _container.Resolve<IValvariaDocument>().RefreshCommands();

            VALVARIAEvaluationViewModel evaluation = _container.Resolve<IValvariaViewModel>(VALVARIAViewModelTypes.SpotCrudeEvaluationViewModel) as VALVARIAEvaluationViewModel;
            evaluation.Name = EvaluationPaneName;
            IValvariaViewModel recut = VALVARIAUtility.FindCutCrudesViewModel(_container, CurrentAssayBranch);
            // If no cut crudes view model is found for the branch, or its parent is not a
            // VALVARIAPimsAssayBranchViewModel, the evaluation gets no PIMS assay branch.
            evaluation.CurrentPIMSAssayVM = recut == null ? null : recut.Parent as VALVARIAPimsAssayBranchViewModel;
            evaluation.BackupAssaysInCase();

            // The factory key selects VALVARIAEvaluationScreen, whose InitializeScreen reads this
            // view model back out of the VALVARIAScreenSubject and uses its Name as the header.
            ShowScreenEventArgs args = new ShowScreenEventArgs
            {
                ScreenFactoryKey = VALVARIAEvaluationScreen.FactoryKey,
                ScreenSubject = new VALVARIAScreenSubject { ViewModel = evaluation },
                PaneName = VALVARIABasicViewModel.MakeLegalPaneName(EvaluationPaneName),
                CreateNewTab = true,
                InitialLocation = ScreenLocation.NewTab
            };
            _eventAggregator.GetEvent<ShowScreenEvent>().Publish(args);
        }
    }
}
