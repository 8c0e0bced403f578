/*
 * Lists the assay branch names of the current case's PIMS tables, keeps one of them selected and
 * hands it to the calibration view model. BuildData announces Branches and picks the first branch
 * when none is selected. Every change of SelectedBranch re-evaluates CalibrateCommand, which is
 * enabled only for a non-empty selection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// View model of the SCD calibration screen: the assay branches of the case, of which the
    /// selected one is calibrated by the calibration wizard.
    /// </summary>
    public class AFAMSCDcalibViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        private string _selectedBranch;

        public AFAMSCDcalibViewModel(IUnityContainer container)
        {
            UnityContainer = container;
            Type = "AFAMSCDcalibViewModel";
            Name = "SCD Calibration";
            CalibrateCommand = new DelegateCommand<object>(x => Calibrate(), x => !string.IsNullOrEmpty(SelectedBranch));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DelegateCommand<object> CalibrateCommand { get; private set; }

        /// <summary>
        /// The assay branches of the case's PIMS tables.
        /// </summary>
        public List<string> Branches
        {
            get
            {
                // The document is resolved on every read, so the list reflects whichever case is
                // current when the binding asks.
                IValvariaCase valvariaCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
                if (valvariaCase == null || valvariaCase.PIMSTables == null)
                {
                    return new List<string>();
                }
                return valvariaCase.PIMSTables.PIMSTableAssays.Select(x => x.PIMSTableAssayName).ToList();
            }
        }

        public string SelectedBranch
        {
            get { return _selectedBranch; }
            set
            {
                _selectedBranch = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedBranch"));
                }
                // Without this call a bound button would keep its old enabled state after the
                // selection changes.
                CalibrateCommand.RaiseCanExecuteChanged();
            }
        }

        public override void BuildData()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Branches"));
            }
            // A rebuild keeps an earlier choice. With no branches FirstOrDefault gives null, and
            // the command stays disabled.
            if (SelectedBranch == null)
            {
                SelectedBranch = Branches.FirstOrDefault();
            }
        }

        /// <summary>
        /// Opens the calibration wizard for the selected branch.
        /// </summary>
        public void Calibrate()
        {
            // The calibration view model is resolved by name on each call, and its
            // "RunCalibration" command receives the branch name.
            UnityContainer.Resolve<IValvariaViewModel>("AFAMSCDCalibrationViewModel").RunCommand("RunCalibration", SelectedBranch);
        }
    }
}
