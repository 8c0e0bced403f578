using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Base of the steps of the cut crudes setup wizard: the case and its PIMS tables, the recut
    /// view models of the assay branches the wizard was opened for, and the checks a step runs
    /// on the sibling steps when it is left.
    /// </summary>
    public class VALVARIACutCrudesWizardPimsBaseViewModel : VALVARIAWizardWorkspaceBaseViewModel
    {
        private IValvariaCase _valvariaCase;
        private IEnumerable<VALVARIAReCutViewModel> _cutCrudesVms;

        public VALVARIACutCrudesWizardPimsBaseViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
        }

        /// <summary>
        /// The case given to InitializeProperties, or the document's current case before that.
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                if (_valvariaCase == null)
                {
                    _valvariaCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
                }
                return _valvariaCase;
            }
            set { _valvariaCase = value; }
        }

        public IValvariaPIMSTables PimsTable
        {
            get { return ValvariaCase == null ? null : ValvariaCase.PIMSTables; }
        }

        /// <summary>
        /// The recut view models of the assay branches, as the wizard was given them.
        /// </summary>
        public IEnumerable<VALVARIAReCutViewModel> CutCrudesVms
        {
            get { return _cutCrudesVms; }
            set { _cutCrudesVms = value; }
        }

        /// <summary>
        /// Where the step's data is first read from; the map crudes step decides it.
        /// </summary>
        public virtual VALVARIACutCrudesWzdIniType IniType
        {
            get { return VALVARIACutCrudesWzdIniType.PimsService; }
        }

        public bool RemindUserReimport { get; set; }

        /// <summary>
        /// Keeps the case and takes the recut view models from the parent wizard, so the step
        /// must have its parent before this is called.
        /// </summary>
        public virtual void InitializeProperties(IValvariaCase valvariaCase)
        {
            ValvariaCase = valvariaCase;
            VALVARIAWizardViewModel wizardVM = Parent as VALVARIAWizardViewModel;
            if (wizardVM != null && wizardVM.HostCutCrudesVMs != null)
            {
                CutCrudesVms = wizardVM.HostCutCrudesVMs.OfType<VALVARIAReCutViewModel>().ToList();
            }
        }

        /// <summary>
        /// The recut view model of the named assay branch (its parent's name), or null.
        /// </summary>
        public VALVARIAReCutViewModel FindCutCrudesViewModel(string branchName)
        {
            if (CutCrudesVms == null)
            {
                return null;
            }
            return CutCrudesVms.FirstOrDefault(x => x.Parent != null && string.Equals(x.Parent.Name, branchName));
        }

        /// <summary>
        /// Closes the wizard when the button allows it (asking first when bShowMessage is set),
        /// offering to save the step's changes first when saveChange is set.
        /// </summary>
        protected void CloseWizard(VALVARIAWizardButton button, bool bShowMessage = true, bool saveChange = true)
        {
            if (WantCloseWizard(button, bShowMessage))
            {
                if (saveChange)
                {
                    SaveChangeBeforeCloseWizard();
                }
                RaiseCloseWizard(button);
            }
        }

        /// <summary>
        /// Lets the map properties step work out again whether it is complete.
        /// </summary>
        protected void CheckMapPropsStepIsCompleted()
        {
            VALVARIAWizardWorkspaceBaseViewModel mapProperties = FindChildViewModel("VALVARIACutCrudesWizardMapPropertiesViewModel");
            if (mapProperties != null)
            {
                mapProperties.CheckIsCompleted();
            }
        }

        /// <summary>
        /// Lets the transfer data step check the assay sources of the crudes again.
        /// </summary>
        protected void CheckAssaySourceInTrsfDataStep()
        {
            VALVARIAWizardWorkspaceBaseViewModel transferData = FindChildViewModel("VALVARIACutCrudesWizardTransferDataViewModel");
            if (transferData != null)
            {
                transferData.CheckIsCompleted();
            }
        }
    }
}
