/*
 * Lets the user pick one crude assay from a library and place it in the current case, replacing
 * the assay placed on the previous pick. SetSeletedAssayPimsCode stores the chosen assay and
 * library names and looks up the assay's PIMS tag. SendUseAssayFromLibraryToCase then uses those
 * names. It asks before deleting the previously used assay, removes that assay from the case and
 * from the case tree, publishing matching events, sends the new assay, and records which assay
 * appeared. The ID snapshot and PreviousUseAssayID carry this state from one call to the next, and
 * CleanDataWhenExistSCE resets most of it.
 */
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// ViewModel of VALVARIAFindCrude.
    /// </summary>
    internal class VALVARIAFindCrudeViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region private fileds
        private bool _isMessageExpandedSetup;
        /// <summary>
        /// Guid.Empty means no assay has been placed yet, so the next send deletes nothing.
        /// </summary>
        private Guid _PreviousUseAssayID = Guid.Empty;
        /// <summary>
        /// Snapshot of the case's assay IDs taken before any library assay is sent; any case assay
        /// missing from it was added by this view model.
        /// </summary>
        private List<Guid> _AssayFromManagerIDList = new List<Guid>();
        private bool _IsFindCrudeComplete;
        private IEventAggregator _eventAggregator;
        #endregion
        #region Public Properties 

        public VALVARIAFindCrudeViewModel(IUnityContainer container, IEventAggregator eventAggregator) : base()
        {
            // Assigning the property rather than the field runs its setter, which unregisters from
            // any old aggregator and registers with the new one.
            EventAggregator = eventAggregator;
            _container = container;
            Type = "VALVARIAFindCrudeViewModel";
        }

        /// <summary>
        /// Gets or sets the use assay id.
        /// </summary>
        /// <value>The use assay id.</value>
        public Guid PreviousUseAssayID
        {
            get { return _PreviousUseAssayID; }
            set { _PreviousUseAssayID = value; }
        }

        public bool IsMessageExpandedSetup
        {
            get { return _isMessageExpandedSetup;}
            set
            {
                // Notifies only on a real change, so setting the same value again raises nothing.
                if (_isMessageExpandedSetup != value)
                {
                    _isMessageExpandedSetup = value;
                    OnPropertyChanged("IsMessageExpandedSetup");
                }
            }
        }

        /// <summary>
        /// Gets the assay ID list.
        /// </summary>
        public List<Guid> AssayFromManagerIDList
        {
            get { return _AssayFromManagerIDList; }
            set { _AssayFromManagerIDList = value; }
        }

        /// <summary>
        /// Gets or sets the name of the assay.
        /// </summary>
        /// <value>The name of the assay.</value>
        public string assayName
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the name of the library.
        /// </summary>
        /// <value>The name of the library.</value>
        public string libraryName
        {
            get; set;
        }

        /// <summary>
        /// Returns false without changing anything if the document, the assay name or the current
        /// case is missing, or if the user declines the deletion. Returns true once the assay has
        /// been sent.
        /// </summary>
        public bool SendUseAssayFromLibraryToCase()
        {
            IValvariaDocument document = _container.Resolve<IValvariaDocument>();
            if(document == null)
                return false;

            if(assayName == null)
                return false;

            IValvariaCase currentCase = document.GetCurrentCase();
            if(currentCase == null)
                return false;

            // The snapshot is taken only while the list is empty. If the case starts with no
            // assays, it stays empty and is taken on the next call instead.
            if(_AssayFromManagerIDList.Count == 0)
            {
                foreach(var assay in currentCase.Assays)
                {
                    if(!_AssayFromManagerIDList.Contains(assay.uuid))
                        _AssayFromManagerIDList.Add(assay.uuid);
                }
            }
            // Nothing is deleted if the previous assay is no longer in the case.
            if(_PreviousUseAssayID != Guid.Empty)
            {
                IValvariaAssay previousAssay = currentCase.Assays.FirstOrDefault(assay => assay.uuid.Equals(_PreviousUseAssayID));
                if(previousAssay != null)
                {
                    // Answering No returns before anything is removed, so the case and the tree
                    // stay unchanged.
                    if(MessageBox.Show(string.Format(VALVARIABasicScreensResource.MsgDeleteUsedAssayConfirmation, previousAssay.Name), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        return false;

                    List<Guid> assayIdList = new List<Guid>();
                    assayIdList.Add(_PreviousUseAssayID);

                    currentCase.RemoveAssay(previousAssay);
                    // Other modules learn of the deletion through this event, which carries the ID
                    // and the name of the removed assay.
                    VALVARIAAssayChangeEventArgs unitChangeArgs = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.AssayDeleted, assayIdList, currentCase.uuid);
                    unitChangeArgs.NameItemList.AddItem(previousAssay.uuid, previousAssay.Name, null);

                    this.EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(unitChangeArgs);
                    // Assay nodes are searched only under the first child of the current case
                    // model; First throws if that model has no children.
                    IValvariaViewModel caseViewModel = document.GetCurrentCaseModel().Children.First();
                    List<IValvariaViewModel> subModels = new List<IValvariaViewModel>();
                    foreach(IValvariaViewModel assayViewModel in caseViewModel.Children)
                    {
                        // Assay nodes are found by their Type string, so only an exact
                        // "VALVARIAAssayViewModel" matches.
                        if (assayViewModel.Type == "VALVARIAAssayViewModel")
                        {
                            IValvariaViewModel vm = assayViewModel;
                            IValvariaAssay assay = vm.GetDataObject() as IValvariaAssay;
                            // assayIdList holds only the deleted assay's ID, so this picks that
                            // assay's node.
                            if (assay != null && assayIdList[0] == assay.uuid)
                            {
                                var closeScreensEventArgs = new VALVARIACloseScreensEventArgs();
                                VALVARIABasicViewModel valvariaViewModel = vm as VALVARIABasicViewModel;
                                if (valvariaViewModel != null)
                                {
                                    valvariaViewModel.GetPaneName(closeScreensEventArgs.PaneNames);
                                    // Screens for the node are closed before the node leaves the
                                    // tree.
                                    _eventAggregator.GetEvent<VALVARIACloseScreensEvent>().Publish(closeScreensEventArgs);
                                    subModels.Add(vm);
                                    // Stops at the first match, so subModels holds at most one
                                    // node.
                                    break;
                                }
                            }
                        }
                    }
                    // The node is taken out of the tree and the deletion is announced before the
                    // node is cleared and detached from its parent.
                    if (subModels.Count > 0)
                    {
                        caseViewModel.Children.Remove(subModels.First());
                        VALVARIADeleteNodeEventArgs eventArgs = new VALVARIADeleteNodeEventArgs() { Updatenode = caseViewModel, SubModels = subModels };
                        EventAggregator.GetEvent<VALVARIADeleteNodeEvent>().Publish(eventArgs);

                        //Update after delete
                        subModels.First().Clear();
                        subModels.First().Parent = null;
                    }
                }
            }

            // The library is stored as display text and must be mapped to the engine's library
            // name before sending.
            string engineLibraryName = VALVARIALibraryConfiguration.GetLibraryNameByUIText(this.libraryName);
            List<string> assayList = new List<string>();
            assayList.Add(this.assayName);
            document.SendLibraryAssaysToCase(assayList, engineLibraryName);

            // Finds the newly added assay by excluding the snapshot. Example: snapshot {A, B},
            // case after sending {A, B, C}, so C becomes PreviousUseAssayID and is the one deleted
            // on the next call.
            foreach(IValvariaAssay Assay in currentCase.Assays)
            {
                if(!AssayFromManagerIDList.Contains(Assay.uuid))
                {
                    _PreviousUseAssayID = Assay.uuid;
                    break;
                }
            }

            // Completion is flagged only when this view model sits under an evaluation view model
            // that has a setup view model; otherwise the send still returns true.
            if(this.Parent is VALVARIAEvaluationViewModel && (this.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel != null)
            {
                (this.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel.UpdateAfterUseSelectAssay();
                IsFindCrudeComplete = true;
            }

            return true;
        }

        public bool IsFindCrudeComplete
        {
            get { return _IsFindCrudeComplete; }
            set
            {
                // Unlike IsMessageExpandedSetup, this raises PropertyChanged on every set, even
                // when the value is unchanged.
                _IsFindCrudeComplete = value; OnPropertyChanged("IsFindCrudeComplete");
            }
        }
        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
        #region Methods to handle events Published by modules/non viz

        /// <summary>
        /// Unity can inject this property after construction, which runs the setter again.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                // The old aggregator is passed to UnregisterEvents before the field is
                // overwritten, since afterwards it could no longer be reached.
                if(_eventAggregator != value)
                {
                    IEventAggregator oldEventAggregator = _eventAggregator;
                    if(oldEventAggregator != null)
                    {
                        UnregisterEvents(oldEventAggregator);
                    }

                    _eventAggregator = value;
                    if(_eventAggregator != null)
                    {
                        RegisterEvents(_eventAggregator);
                    }
                }
            }
        }

        private void UnregisterEvents(IEventAggregator aggregator)
        {
        }

        /// <summary>
        /// Handle events from all modules/non viz
        /// </summary>
        private void RegisterEvents(IEventAggregator aggregator)
        {
        }
        #endregion

        public BindingDataTable FilterTable { get; set; }

        /// <summary>
        /// Stores the names that SendUseAssayFromLibraryToCase later reads, and resolves the PIMS
        /// tag of the assay through the engine library.
        /// </summary>
        public void SetSeletedAssayPimsCode(string ImportAssay, string SelectLibraryDisplayText)
        {
            assayName = ImportAssay;
            libraryName = SelectLibraryDisplayText;
            string engineLibraryName = VALVARIALibraryConfiguration.GetLibraryNameByUIText(this.libraryName);
                        
            IValvariaAssayLibrary engLibrary = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(_container.Resolve<IValvariaAssayLibraryManager>(), engineLibraryName);
            // If no library matches the name, selectedAssayPimsCode keeps its earlier value.
            if (engLibrary != null)
            {
                IValvariaAssayDescription valvariaAssayDescription = engLibrary.AssayDescription(this.assayName);
                this.selectedAssayPimsCode = valvariaAssayDescription.PIMSTag;
            }
        }

        public string selectedAssayPimsCode { get; set; }

        /// <summary>
        /// Writes the completion field directly, so no PropertyChanged is raised. The ID snapshot
        /// and selectedAssayPimsCode are kept.
        /// </summary>
        public void CleanDataWhenExistSCE()
        {
            _IsFindCrudeComplete = false;
            PreviousUseAssayID = System.Guid.Empty;
            assayName = string.Empty;
            libraryName = string.Empty;
        }

        public delegate void selectedCrudeChangedHandler(object sender, selectedCrudeChangedHandlerArgs arg);

        public event selectedCrudeChangedHandler selectedCrudeChanged;

        /// <summary>
        /// Nothing happens when there are no subscribers; each raise passes a new argument object.
        /// </summary>
        public void RaiseSelectedCrudeChangedEvent()
        {
            if(selectedCrudeChanged != null)
            {
                selectedCrudeChangedHandlerArgs arg = new selectedCrudeChangedHandlerArgs();
                selectedCrudeChanged(this, arg);
            }
        }
    }
}
