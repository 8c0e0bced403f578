/*
 * Runs the last wizard step, which lists one row per distinct assay that the case holds for the
 * PIMS table's crudes and characterizes the checked rows on command. BuildData fills WzdAssays
 * from PimsTable.SetupList and ValvariaCase. Characterize then reads each checked row's match
 * option, characterizes the assay and updates the row. It passes the assays it characterized to
 * the document and publishes their names in a recut-list event. Progress decides whether the
 * Characterize or the Stop button is shown and default, and each row's PropertyChanged makes
 * CharacterizeCommand re-query whether it can run.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Last step of the cut crudes setup wizard: the mapped crudes' assays in the case, of which
    /// the checked ones are characterized, each matching its cuts or its whole crude. The
    /// branches' recut lists are then marked as set up by the wizard.
    /// </summary>
    public class VALVARIACutCrudesWizardCharacterizeAssaysViewModel : VALVARIACutCrudesWizardPimsBaseViewModel
    {
        /// <summary>
        /// BuildData replaces this collection as a whole through the WzdAssays setter rather than
        /// clearing it, so bindings get a single change notification.
        /// </summary>
        private ObservableCollection<VALVARIACutCrudesWzdAssay> _wzdAssays = new ObservableCollection<VALVARIACutCrudesWzdAssay>();
        private VALVARIACutCrudesWzdChaProgress _progress = VALVARIACutCrudesWzdChaProgress.NotStart;
        /// <summary>
        /// Characterize resets this at the start of each run and reads it before each assay, so a
        /// stop request takes effect only between assays, not during one assay's Characterize call.
        /// </summary>
        private bool _stopRequested;

        public VALVARIACutCrudesWizardCharacterizeAssaysViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "VALVARIACutCrudesWizardCharacterizeAssaysViewModel";
            // Characterize can run only while at least one row is checked; this is re-queried from
            // BuildData and from every row's PropertyChanged.
            CharacterizeCommand = new DelegateCommand<object>(x => Characterize(), x => WzdAssays.Any(a => a.IsChecked));
            // Stop only sets the flag; the running loop leaves before its next assay.
            StopCommand = new DelegateCommand<object>(x => _stopRequested = true);
        }

        public DelegateCommand<object> CharacterizeCommand { get; private set; }

        public DelegateCommand<object> StopCommand { get; private set; }

        public ObservableCollection<VALVARIACutCrudesWzdAssay> WzdAssays
        {
            get { return _wzdAssays; }
            private set
            {
                _wzdAssays = value;
                OnPropertyChanged("WzdAssays");
            }
        }

        /// <summary>
        /// The header check box: checks or unchecks every assay.
        /// </summary>
        public bool IsAllChecked
        {
            // An empty list reads as unchecked here, since All on an empty sequence would give
            // true.
            get { return WzdAssays.Count > 0 && WzdAssays.All(x => x.IsChecked); }
            set
            {
                // Each row's IsChecked setter raises PropertyChanged, which also makes
                // CharacterizeCommand re-query whether it can run.
                foreach (VALVARIACutCrudesWzdAssay assay in WzdAssays)
                {
                    assay.IsChecked = value;
                }
                OnPropertyChanged("IsAllChecked");
            }
        }

        public VALVARIACutCrudesWzdChaProgress Progress
        {
            get { return _progress; }
            // Only the four derived button properties are notified; all of them depend only on
            // whether the value equals Characterizing.
            private set
            {
                _progress = value;
                OnPropertyChanged("CharacterizeVisibility");
                OnPropertyChanged("StopVisibility");
                OnPropertyChanged("IsCharacterizeDefault");
                OnPropertyChanged("IsStopDefault");
            }
        }

        public Visibility CharacterizeVisibility
        {
            get { return Progress == VALVARIACutCrudesWzdChaProgress.Characterizing ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility StopVisibility
        {
            get { return Progress == VALVARIACutCrudesWzdChaProgress.Characterizing ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsCharacterizeDefault
        {
            get { return Progress != VALVARIACutCrudesWzdChaProgress.Characterizing; }
        }

        public bool IsStopDefault
        {
            get { return Progress == VALVARIACutCrudesWzdChaProgress.Characterizing; }
        }

        /// <summary>
        /// One row per crude of the PIMS table whose assay is in the case; assays not yet
        /// characterized start checked.
        /// </summary>
        public override void BuildData()
        {
            ObservableCollection<VALVARIACutCrudesWzdAssay> assays = new ObservableCollection<VALVARIACutCrudesWzdAssay>();
            if (PimsTable != null && ValvariaCase != null)
            {
                foreach (IValvariaCutCrudesSetUp setup in PimsTable.SetupList)
                {
                    // A setup with no crude name is skipped instead of being looked up.
                    IValvariaAssay assay = string.IsNullOrEmpty(setup.PIMSCrudeName) ? null : ValvariaCase.FindAssay(setup.PIMSCrudeName);
                    // Several setups may name the same assay; the name check keeps one row per
                    // assay, carrying the first setup's PIMS code.
                    if (assay != null && !assays.Any(x => x.AssayName == assay.Name))
                    {
                        VALVARIACutCrudesWzdAssay row = new VALVARIACutCrudesWzdAssay(setup.PIMSCrudeCode, assay.Name, assay.Description.Status.ToString());
                        // An assay with status Characterized starts unchecked, and one with any
                        // other status starts checked.
                        row.IsChecked = assay.Description.Status != ValvariaAssayStatus.Characterized;
                        // Any change on the row, including a status change, re-queries
                        // CharacterizeCommand.
                        row.PropertyChanged += (s, e) => CharacterizeCommand.RaiseCanExecuteChanged();
                        assays.Add(row);
                    }
                }
            }
            WzdAssays = assays;
            // Replacing the collection does not raise IsAllChecked by itself, so it is raised
            // here.
            OnPropertyChanged("IsAllChecked");
            CharacterizeCommand.RaiseCanExecuteChanged();
            // The step counts as complete when no row is checked, which includes having no rows at
            // all.
            IsCompleted = assays.All(x => !x.IsChecked);
        }

        /// <summary>
        /// Characterizes the checked assays in turn until all are done or Stop is pressed, tells
        /// the document which were characterized and marks the branches' recut lists.
        /// </summary>
        public void Characterize()
        {
            // The flag is cleared so that a Stop pressed during an earlier run does not end this
            // run at once.
            _stopRequested = false;
            Progress = VALVARIACutCrudesWzdChaProgress.Characterizing;
            List<IValvariaAssay> characterized = new List<IValvariaAssay>();
            foreach (VALVARIACutCrudesWzdAssay row in WzdAssays.Where(x => x.IsChecked))
            {
                if (_stopRequested)
                {
                    break;
                }
                // The assay is looked up again by name; if the case no longer holds it, the row is
                // skipped and stays checked.
                IValvariaAssay assay = ValvariaCase.FindAssay(row.AssayName);
                if (assay == null)
                {
                    continue;
                }
                // Matching the crude adjusts the cuts to the whole-crude (bulk) values.
                assay.AdjustBulk = row.IsMatchCrude;
                assay.Characterize();
                row.Status = assay.Description.Status.ToString();
                // Unchecking marks the row as done, so IsCompleted and CanExecute afterwards
                // reflect only the rows still left, such as those not reached after Stop.
                row.IsChecked = false;
                characterized.Add(assay);
            }
            Progress = VALVARIACutCrudesWzdChaProgress.Finished;

            // Nothing is sent when no assay was characterized, for example when Stop came before
            // the first assay.
            if (characterized.Count > 0)
            {
                UnityContainer.Resolve<IValvariaDocument>().UpdateCharacterizedAssays(characterized);
                EventAggregator.GetEvent<VALVARIAPimsHandleAllBranchRecutListEvent>().Publish(new VALVARIAPimsHandleAllBranchRecutListEventArgs
                {
                    HandleType = VALVARIAPimsRecutListEditType.UserSetupWizard,
                    RecutAssayList = characterized.Select(x => x.Name).ToList()
                });
            }
            // For example, a run stopped after two of three checked rows leaves one row checked,
            // so the step stays incomplete.
            IsCompleted = WzdAssays.All(x => !x.IsChecked);
        }

        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // Every step receives the button event, and only the step that is current acts on it.
            if (!string.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }
            if (e.ClickedButton == VALVARIAWizardButton.Apply)
            {
                Characterize();
            }
        }

        protected override void NavPanSelItemChanged(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            // Data is rebuilt each time the step is selected, so earlier checks and match options
            // are reset to their defaults.
            if (string.Equals(e.NewVmType, Type))
            {
                BuildData();
            }
        }

        /// <summary>
        /// Reached only from the transfer data step.
        /// </summary>
        public override bool CanBeNavigatedTo(VALVARIAWizardStep oldStep)
        {
            // The previous step is identified by its type string, and a null previous step is
            // refused.
            return oldStep != null && oldStep.VmType == "VALVARIACutCrudesWizardTransferDataViewModel";
        }
    }

    /// <summary>
    /// One assay of the characterize assays step.
    /// </summary>
    public class VALVARIACutCrudesWzdAssay : INotifyPropertyChanged
    {
        private bool _isChecked;
        private string _status;

        public VALVARIACutCrudesWzdAssay(string pimsCode, string assayName, string status)
        {
            PimsCode = pimsCode;
            AssayName = assayName;
            _status = status;
            // A row starts by matching cuts, the first option; IsMatchCrude compares against the
            // second option.
            MatchOption = MatchOptions[0];
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string PimsCode { get; private set; }

        public string AssayName { get; private set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Match the cuts (first) or the whole crude.
        /// </summary>
        public List<string> MatchOptions
        {
            get
            {
                // A new list of localized strings is built on each call; MatchOption holds one of
                // these strings, so options are compared by their text.
                return new List<string> { VALVARIABasicScreensResource.ContentWzdCharacterizeAssaysMatchCut, VALVARIABasicScreensResource.ContentWzdCharacterizeAssaysMatchCrude };
            }
        }

        public string MatchOption { get; set; }

        public bool IsMatchCrude
        {
            // This holds only while the two resource strings differ; with equal texts, matching
            // cuts would read as matching the crude.
            get { return string.Equals(MatchOption, MatchOptions[1]); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
