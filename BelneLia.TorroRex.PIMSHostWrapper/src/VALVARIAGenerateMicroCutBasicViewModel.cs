/*
 * Collects the recut view models found in the document's PIMS table model tree for a micro-cut
 * wizard step, and exposes the current case, PIMS tables and PSC assays, loading the tables and
 * assays on first use. InitializeProperties runs the collection chain: GetPimsAssaysModel finds
 * the assay-branches node, FindAllRecutViewModels gathers recut entries from each branch's
 * children, and GetHostCutCrudesVms keeps those that really are VALVARIAReCutViewModel instances.
 * The result is stored in CutCrudesVms. FindCutCrudesViewModel then searches that list by branch
 * name, so it depends on InitializeProperties or the setter having run first.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using PSCAssayContract;
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAGenerateMicroCutBasicViewModel : VALVARIAWizardWorkspaceBaseViewModel
    {
        private IValvariaCase _valvariaCase;
        private IValvariaPIMSTables _pimsTable;
        private IEnumerable<VALVARIAReCutViewModel> _cutCrudesVMs;
        private Assays _pimsAssays;
        private string _textStepTitle = string.Empty;
        private string _wizardIntroduction = string.Empty;
        public VALVARIAGenerateMicroCutBasicViewModel()
        {

        }

        public string TextStepTitle
        {
            get
            {
                return _textStepTitle;
            }
            set
            {
                _textStepTitle = value;
                OnPropertyChanged("TextStepTitle");
            }
        }


        public string WizardIntroduction
        {
            get
            {
                return _wizardIntroduction;
            }
            set
            {
                _wizardIntroduction = value;
                OnPropertyChanged("WizardIntroduction");
            }
        }

        /// <summary>
        /// Resolves the document on every read, so the case follows the document's current case.
        /// When no document resolves, it returns the case cached by the last successful read, which
        /// is null if none has happened yet.
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                var document = UnityContainer.Resolve<IValvariaDocument>();
                if (document == null)
                {
                    return _valvariaCase;
                }
                _valvariaCase = document.GetCurrentCase();               
                return _valvariaCase;
            }
        }

        /// <summary>
        /// The table is cached once it is non-null, so later changes of the current case are not
        /// picked up. When the current case has no PIMSTables, a container-registered
        /// IValvariaPIMSTables is used instead.
        /// </summary>
        protected IValvariaPIMSTables PimsTable
        {
            get
            {
                if (_pimsTable == null)
                {
                    var currentCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
                    _pimsTable = currentCase.PIMSTables;

                    if (_pimsTable == null)
                    {
                        _pimsTable = _container.Resolve<IValvariaPIMSTables>();
                    }
                }
                return _pimsTable;
            }
        }

        public IEnumerable<VALVARIAReCutViewModel> CutCrudesVms
        {
            get
            {
                return _cutCrudesVMs;
            }
            set
            {
                _cutCrudesVMs = value;
            }
        }

        /// <summary>
        /// Returns null while the service proxy is missing and caches nothing in that case. Once
        /// the proxy exists, the assays are fetched once and reused. If the fetch returns null, it
        /// is tried again on the next read.
        /// </summary>
        protected Assays PimsAssays
        {
            get
            {
                if (AFAMPIMSServiceProxy.Proxy == null)
                {
                    return null;
                }
                if (_pimsAssays == null)
                {
                    _pimsAssays = AFAMPIMSServiceProxy.GetPscAssays();
                }
                return _pimsAssays;
            }
        }

        public bool RemindUserReimport
        {
            get;
            set;
        }

        /// <summary>
        /// The Name match is exact and case-sensitive, and entries without a Parent are skipped.
        /// The result is the first match, or null if none matches. FirstOrDefault throws if
        /// CutCrudesVms is still null.
        /// </summary>
        public VALVARIAReCutViewModel FindCutCrudesViewModel(string branchName)
        {
            return CutCrudesVms.FirstOrDefault(x => x.Parent != null && string.Equals(x.Parent.Name, branchName));
        }

        public void InitializeProperties(IValvariaCase valvariaCase)
        {
            var wizardVM = this.Parent as VALVARIAWizardViewModel;
            this.CutCrudesVms = GetHostCutCrudesVms(wizardVM);
        }

        /// <summary>
        /// Picks the first child of the PIMS table model whose Type string equals
        /// "VALVARIAPimsAssayBranchesViewModel". It returns null when the table model or its
        /// children are missing.
        /// </summary>
        private IValvariaViewModel GetPimsAssaysModel()
        {
            IValvariaViewModel assaysModel = null;
            var pimsTableModel = UnityContainer.Resolve<IValvariaDocument>().GetPimsTableModel();
            if (pimsTableModel != null && pimsTableModel.Children != null)
            {
                assaysModel = pimsTableModel.Children.FirstOrDefault(x => string.Equals(x.Type, "VALVARIAPimsAssayBranchesViewModel"));
            }
            return assaysModel;
        }

        /// <summary>
        /// Walks exactly two levels below the assay-branches node: each assay model, then each of
        /// its children. It keeps those whose Type string is "VALVARIAReCutViewModel". The Contains
        /// check stops the same entry from being added twice when it appears under more than one
        /// assay.
        /// </summary>
        private List<BelneLia.TorroRex.UI.Infrastructure.IValvariaViewModel> FindAllRecutViewModels()
        {
            var recutVMs = new List<IValvariaViewModel>();
            var assaysModel = GetPimsAssaysModel();

            if (assaysModel != null)
            {
                assaysModel.Children.ToList().ForEach(pimsAssayModel =>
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
        /// The Type string match above does not guarantee the runtime class, so the as-cast drops
        /// any entry that is not a VALVARIAReCutViewModel.
        /// </summary>
        private List<VALVARIAReCutViewModel> GetHostCutCrudesVms(VALVARIAWizardViewModel wizardVM)
        {
           var viewModels = FindAllRecutViewModels();
            var cutCrudesVMs = new List<VALVARIAReCutViewModel>();
            viewModels.ToList().ForEach(x =>
            {
                var cutVM = x as VALVARIAReCutViewModel;
                if (cutVM != null)
                {
                    cutCrudesVMs.Add(cutVM);
                }
            });
            return cutCrudesVMs;
        }
    }
}
