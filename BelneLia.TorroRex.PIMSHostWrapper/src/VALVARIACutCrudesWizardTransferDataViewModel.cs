using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Transfer data step of the cut crudes setup wizard: Apply brings the assay of every mapped
    /// crude (from PIMS, a library or the current model) into the case. Each crude is listed with
    /// its status; transferred crudes then map to the current model.
    /// </summary>
    public class VALVARIACutCrudesWizardTransferDataViewModel : VALVARIACutCrudesWizardPimsBaseViewModel
    {
        private ObservableCollection<CrudeMapInfo> _transferItems = new ObservableCollection<CrudeMapInfo>();
        private VALVARIACutCrudesWzdTransferDataStatusType _status = VALVARIACutCrudesWzdTransferDataStatusType.NotStart;
        private double _progressRate;
        private string _displayProgress = string.Empty;
        private bool _stopRequested;

        public VALVARIACutCrudesWizardTransferDataViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "VALVARIACutCrudesWizardTransferDataViewModel";
            IsRefreshAssayListRequired = true;
            StopCommand = new DelegateCommand<object>(x => _stopRequested = true, x => Status == VALVARIACutCrudesWzdTransferDataStatusType.Transferring);
        }

        /// <summary>
        /// Set when the crude map changed, so the list is built again on the next visit.
        /// </summary>
        public bool IsRefreshAssayListRequired { get; set; }

        public DelegateCommand<object> StopCommand { get; private set; }

        public ObservableCollection<CrudeMapInfo> TransferItems
        {
            get { return _transferItems; }
            private set
            {
                _transferItems = value;
                OnPropertyChanged("TransferItems");
            }
        }

        public VALVARIACutCrudesWzdTransferDataStatusType Status
        {
            get { return _status; }
            private set
            {
                _status = value;
                OnPropertyChanged("Status");
                StopCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Percentage of the listed crudes handled.
        /// </summary>
        public double ProgressRate
        {
            get { return _progressRate; }
            private set
            {
                _progressRate = value;
                OnPropertyChanged("ProgressRate");
            }
        }

        public string DisplayProgress
        {
            get { return _displayProgress; }
            private set
            {
                _displayProgress = value;
                OnPropertyChanged("DisplayProgress");
            }
        }

        /// <summary>
        /// Lists the crudes of the PIMS table that have an assay name and a source other than
        /// none; a crude whose assay is already in the case counts as transferred.
        /// </summary>
        public override void BuildData()
        {
            if (!IsRefreshAssayListRequired || PimsTable == null)
            {
                return;
            }
            ObservableCollection<CrudeMapInfo> items = new ObservableCollection<CrudeMapInfo>();
            foreach (IValvariaCutCrudesSetUp setup in TransferableSetups())
            {
                items.Add(new CrudeMapInfo
                {
                    AssayPimsCode = setup.PIMSCrudeCode,
                    CrudeName = setup.PIMSCrudeName,
                    Status = ValvariaCase.FindAssay(setup.PIMSCrudeName) != null
                });
            }
            TransferItems = items;
            IsRefreshAssayListRequired = false;
            Status = VALVARIACutCrudesWzdTransferDataStatusType.NotStart;
            ProgressRate = 0;
            DisplayProgress = string.Empty;
            IsCompleted = TransferItems.All(x => x.Status);
        }

        /// <summary>
        /// The assay sources may have changed in another step, so the list is built again on the
        /// next visit.
        /// </summary>
        public override void CheckIsCompleted()
        {
            IsRefreshAssayListRequired = true;
        }

        /// <summary>
        /// The named assays left the case, so their crudes are to be transferred again.
        /// </summary>
        public void RemoveTransferedAssays(List<string> assayNames)
        {
            foreach (CrudeMapInfo item in TransferItems.Where(x => assayNames.Contains(x.CrudeName)))
            {
                item.Status = false;
            }
            IsCompleted = false;
        }

        /// <summary>
        /// Finds each listed crude's assay from its source and brings it into the case, until all
        /// are done or Stop is pressed. The transferred crudes then map to the current model in
        /// the map crudes step, which saves the crude map again.
        /// </summary>
        public void TransferData()
        {
            BuildData();
            _stopRequested = false;
            Status = VALVARIACutCrudesWzdTransferDataStatusType.Transferring;
            VALVARIAPimsAssayFinder finder = new VALVARIAPimsAssayFinder();
            List<IValvariaCutCrudesSetUp> transferred = new List<IValvariaCutCrudesSetUp>();
            List<IValvariaCutCrudesSetUp> setups = TransferableSetups();
            int done = 0;
            foreach (CrudeMapInfo item in TransferItems)
            {
                if (_stopRequested)
                {
                    break;
                }
                IValvariaCutCrudesSetUp setup = setups.FirstOrDefault(x => x.PIMSCrudeCode == item.AssayPimsCode);
                if (!item.Status && setup != null)
                {
                    string source = VALVARIARecutUIEngineService.Setup.GetUIAssaySourceFromEngine(setup.Source);
                    IValvariaAssay assay = finder.FindAssay(setup.PIMSCrudeCode, setup.PIMSCrudeName, source, setup.SelectedBranchLibName);
                    if (assay != null)
                    {
                        item.Status = true;
                        transferred.Add(setup);
                    }
                }
                done++;
                ProgressRate = 100.0 * done / TransferItems.Count;
                DisplayProgress = string.Format("{0}/{1}", done, TransferItems.Count);
            }
            Status = VALVARIACutCrudesWzdTransferDataStatusType.Finished;

            VALVARIACutCrudesWizardMapCrudesViewModel mapCrudes = FindChildViewModel("VALVARIACutCrudesWizardMapCrudesViewModel") as VALVARIACutCrudesWizardMapCrudesViewModel;
            if (mapCrudes != null && transferred.Count > 0)
            {
                mapCrudes.RefreshMappingAfterTransferData(transferred);
                mapCrudes.SaveChange();
            }
            IValvariaViewModel caseModel = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCaseModel();
            if (caseModel != null)
            {
                caseModel.UpdateChildren();
            }
            IsCompleted = TransferItems.All(x => x.Status);
        }

        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            if (!string.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }
            if (e.ClickedButton == VALVARIAWizardButton.Apply)
            {
                TransferData();
            }
            else if (e.ClickedButton == VALVARIAWizardButton.Cancel)
            {
                CloseWizard(e.ClickedButton, true, false);
            }
        }

        protected override void NavPanSelItemChanged(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
            if (string.Equals(e.NewVmType, Type))
            {
                BuildData();
            }
        }

        /// <summary>
        /// Reached from the map crudes, define cut points, map properties and characterize
        /// assays steps.
        /// </summary>
        public override bool CanBeNavigatedTo(VALVARIAWizardStep oldStep)
        {
            string oldType = oldStep == null ? null : oldStep.VmType;
            return oldType == "VALVARIACutCrudesWizardMapCrudesViewModel"
                || oldType == "VALVARIACutCrudesWizardDefineCutPointsViewModel"
                || oldType == "VALVARIACutCrudesWizardMapPropertiesViewModel"
                || oldType == "VALVARIACutCrudesWizardCharacterizeAssaysViewModel";
        }

        private List<IValvariaCutCrudesSetUp> TransferableSetups()
        {
            int none = VALVARIARecutUIEngineService.Setup.GetEngineAssaySourceFromUI(VALVARIAPimsAssayFinder.None);
            return PimsTable.SetupList.Where(x => !string.IsNullOrEmpty(x.PIMSCrudeName) && x.Source != none).ToList();
        }
    }
}
