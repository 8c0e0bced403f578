/*
 * Base view model for one wizard step. It holds the Unity container and event aggregator, resolves
 * shared settings, and works through its parent wizard view model for everything else. A step uses
 * paired subscribe and unsubscribe calls to receive the parent's button-group clicks and
 * navigation-panel changes, and overrides the empty virtual handlers to react to them. It finds
 * neighbouring steps by matching a view model Type string against the parent's Steps list and
 * moving one index back or forward. It reports button and nav panel state through UpdateWizard,
 * and handles closing with confirmation dialogs, an optional save prompt and a close request sent
 * to the parent.
 */
using System;
using System.Windows;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using System.ComponentModel;
using System.Linq;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Base for one step of the setup wizard. Every lookup goes through Parent cast to
    /// VALVARIAWizardViewModel, so with no such parent the lookups return null or empty and the
    /// subscribe, unsubscribe and close calls do nothing.
    /// </summary>
    public class VALVARIAWizardWorkspaceBaseViewModel : VALVARIABasicViewModel, IValvariaWizardUpdate, 
        IValvariaWizardCancel, IValvariaWizardCanNavigate, INotifyPropertyChanged
    {
        /// <summary>
        /// Written only through the EventAggregator property, so RegisterEvents and
        /// UnregisterEvents stay paired with whatever value is stored here.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Stays null until the first read of ValvariaUnitTable, which resolves and caches it.
        /// </summary>
        private IValvariaUnitTable _valvariaUnitTable;
        /// <summary>
        /// IsChanged returns this value unless a derived class overrides IsChanged.
        /// </summary>
        private bool _isChanged = false;

        /// <summary>
        /// Assigning EventAggregator here goes through the property setter. RegisterEvents
        /// therefore runs inside the base constructor, before any derived constructor body, so an
        /// override must not depend on fields a derived constructor sets.
        /// </summary>
        public VALVARIAWizardWorkspaceBaseViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.UnityContainer = container;
            this.EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Used with property injection: when Unity later sets the [Dependency] EventAggregator
        /// property, RegisterEvents runs at that moment.
        /// </summary>
        public VALVARIAWizardWorkspaceBaseViewModel()
        {
        }

        /// <summary>
        /// This Property is injected by Unity dependency injection container at the time of WorkspaceViewModel need to be resolved.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                // Assigning the same aggregator again does nothing. Switching aggregators
                // unregisters from the old one before registering with the new one, so
                // subscriptions move instead of doubling. Assigning null only unregisters.
                if (_eventAggregator != value)
                {
                    if (_eventAggregator != null) UnregisterEvents(_eventAggregator);
                    _eventAggregator = value;
                    if (_eventAggregator != null) RegisterEvents(_eventAggregator);
                }
            }
        }

        /// <summary>
        /// Hook for derived steps to subscribe to aggregator events. The setter calls it each time
        /// a different non-null aggregator is stored, and UnregisterEvents is its counterpart.
        /// </summary>
        public virtual void RegisterEvents(IEventAggregator aggregator) { }

        public virtual void UnregisterEvents(IEventAggregator aggregator) { }

        public IValvariaUnitTable ValvariaUnitTable
        {
            get
            {
                // Resolved once and then reused, so UnityContainer must be set before the first
                // read.
                if (_valvariaUnitTable == null) _valvariaUnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                return _valvariaUnitTable;
            }
        }

        public IValvariaOptions ValvariaOptions
        {
            get
            {
                // Resolved again on every read, so the instance returned depends on how the
                // container registers IValvariaUnitTable's sibling options type.
                return UnityContainer.Resolve<IValvariaOptions>();
            }
        }

        /// <summary>
        /// Returns the first of the parent's Children whose Type equals childVMType, compared
        /// case-sensitively. It returns null when there is no wizard parent, Children is null,
        /// nothing matches, or the match is not a VALVARIAWizardWorkspaceBaseViewModel.
        /// </summary>
        protected VALVARIAWizardWorkspaceBaseViewModel FindChildViewModel(string childVMType)
        {
            VALVARIAWizardWorkspaceBaseViewModel vm = null;
            if (Parent != null)
            {
                VALVARIAWizardViewModel workVm = Parent as VALVARIAWizardViewModel;
                if (workVm != null && workVm.Children != null)
                {
                    vm = workVm.Children.FirstOrDefault(x => string.Equals(x.Type, childVMType)) as VALVARIAWizardWorkspaceBaseViewModel;
                }
            }
            return vm;
        }

        #region Parent wizard view model button click event

        public void SubscribeWizardButtonGroupClick()
        {
            VALVARIAWizardViewModel workVm = Parent as VALVARIAWizardViewModel;
            if (workVm != null)
            {
                // Removing before adding leaves exactly one attachment, so calling this twice
                // still runs ButtonGroupClick only once per click. Removing a handler that is not
                // attached has no effect.
                workVm.ButtonGroupClickEvent -= ButtonGroupClick;
                workVm.ButtonGroupClickEvent += ButtonGroupClick;
            }
        }

        public void UnSubscribeWizardButtonGroupClick()
        {
            VALVARIAWizardViewModel workVm = Parent as VALVARIAWizardViewModel;
            if (workVm != null)
            {
                // Detaches from the current Parent, which must be the same wizard the step
                // subscribed to.
                workVm.ButtonGroupClickEvent -= ButtonGroupClick;
            }
        }

        /// <summary>
        /// Put logic of the step-wise action required on clicking the button on the bottom of the step.
        /// Generally logic would be same for the Previous/Next/Close/Completed and Cancel button
        /// </summary>
        /// <param name="sender">Sender can be used to determine the button press or Workspace</param>
        /// <param name="e">VALVARIAWizardButton button values</param>
        public virtual void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
        }

        #endregion Parent wizard view model button click event

        #region Parent wizard view model nav panel selection changed event

        public void SubscribeWizardNavPanSelItemChanged()
        {
            VALVARIAWizardViewModel workVm = Parent as VALVARIAWizardViewModel;
            if (workVm != null)
            {
                // Same remove-then-add pattern as the button-group subscription, so repeated calls
                // never stack handlers.
                workVm.NavPanSelItemChanged -= NavPanSelItemChanged;
                workVm.NavPanSelItemChanged += NavPanSelItemChanged;
            }
        }

        public void UnSubscribeWizardNavPanSelItemChanged()
        {
            VALVARIAWizardViewModel workVm = Parent as VALVARIAWizardViewModel;
            if (workVm != null)
            {
                workVm.NavPanSelItemChanged -= NavPanSelItemChanged;
            }
        }

        /// <summary>
        /// Virtual function to handel nav panel selection changed event
        /// </summary>
        protected virtual void NavPanSelItemChanged(object sender, VALVARIAWizardNavPanSelItemChangedEventArgs e)
        {
        }

        #endregion Parent wizard view model nav panel selection changed event

        #region Previous and Next viewmodel type

        /// <summary>
        /// Returns the Type of the step just before the step whose view model has vmType. Example
        /// with step types A, B, C: "B" gives index 1, then index 0, giving "A". "A" gives index 0,
        /// then -1, giving an empty string.
        /// </summary>
        protected string FindPreviousVmType(string vmType)
        {
            string previousVmType = string.Empty;
            VALVARIAWizardViewModel workVm = Parent as VALVARIAWizardViewModel;
            if (workVm != null && workVm.Steps != null)
            {
                VALVARIAWizardStep curStep = FindCurrentStep(vmType);
                if (curStep != null)
                {
                    int curIndex = workVm.Steps.IndexOf(curStep);
                    if (curIndex != -1)
                    {
                        int desIndex = curIndex - 1;
                        string desVmType = GetVmTypeFromIndex(desIndex);
                        if (!string.IsNullOrEmpty(desVmType))
                            previousVmType = desVmType;
                    }
                }
            }
            return previousVmType;
        }

        /// <summary>
        /// Mirror of FindPreviousVmType. With step types A, B, C: "B" gives "C". "C" gives index 2,
        /// then 3, which equals Count, so the result is an empty string.
        /// </summary>
        protected string FindNextVmType(string vmType)
        {
            string nextVmType = string.Empty;
            VALVARIAWizardViewModel workVm = Parent as VALVARIAWizardViewModel;
            if (workVm != null && workVm.Steps != null)
            {
                VALVARIAWizardStep curStep = FindCurrentStep(vmType);
                if (curStep != null)
                {
                    int curIndex = workVm.Steps.IndexOf(curStep);
                    if (curIndex != -1)
                    {
                        int desIndex = curIndex + 1;
                        string desVmType = GetVmTypeFromIndex(desIndex);
                        if (!string.IsNullOrEmpty(desVmType))
                            nextVmType = desVmType;
                    }
                }
            }
            return nextVmType;
        }

        /// <summary>
        /// Returns the first step whose workspace view model Type equals vmType, skipping steps
        /// that have no workspace or no view model. Returns null if nothing matches or there is no
        /// wizard parent.
        /// </summary>
        private VALVARIAWizardStep FindCurrentStep(string vmType)
        {
            VALVARIAWizardStep desStep=null;
            VALVARIAWizardViewModel workVm = Parent as VALVARIAWizardViewModel;
            if (workVm != null)
            {
                desStep = workVm.Steps.FirstOrDefault(s => {
                    if(s.Workspace!=null && s.Workspace.WorkspaceViewModel!=null)
                    {
                        if (string.Equals(s.Workspace.WorkspaceViewModel.Type,vmType))
                        {
                            return true;
                        }
                    }
                    return false;
                 });
            }
            return desStep;
        }

        private string GetVmTypeFromIndex(int desIndex)
        {
            string desVmType = string.Empty;
            VALVARIAWizardViewModel workVm = Parent as VALVARIAWizardViewModel;
            // The bounds check turns -1 (coming from the first step) and Count (coming from the
            // last step) into an empty string instead of an exception.
            if (workVm != null && workVm.Steps != null && desIndex>-1 && desIndex<workVm.Steps.Count)
            {
                VALVARIAWizardStep desStep = workVm.Steps.ElementAt(desIndex);
                if(desStep.Workspace!=null && desStep.Workspace.WorkspaceViewModel!=null)
                {
                    desVmType = desStep.Workspace.WorkspaceViewModel.Type;
                }
            }
            return desVmType;
        }

        #endregion

        #region Update Wizard

        public event VALVARIAWizardUpdateWindowEventHandler UpdateWizard;

        public virtual bool IsCompleted { get; set; }

        /// <summary>
        /// Convenience overload that tags the update with this step's own Type.
        /// </summary>
        public virtual void OnUpdateWizard(bool isNavPanEnabled,
                                           VALVARIAWizardButton enabledButton, 
                                           VALVARIAWizardButton visibleButton,
                                           VALVARIAWizardButton defaultButton)
        {
            this.OnUpdateWizard(this.Type, isNavPanEnabled, enabledButton, visibleButton, defaultButton);
        }

        public virtual void OnUpdateWizard(string viewModelType, bool isNavPanEnabled, 
                                           VALVARIAWizardButton enabledButton,
                                           VALVARIAWizardButton visibleButton,
                                           VALVARIAWizardButton defaultButton)
        {
            // With no subscribers nothing is raised. The event args carry the nav panel flag and
            // the enabled, visible and default button values unchanged.
            if (UpdateWizard != null)
            {
                UpdateWizard(this, new VALVARIAWizardUpdateWindowEventArgs()
                {
                    ViewModelType=viewModelType,
                    IsNavPanEnabled = isNavPanEnabled,
                    EnabledButton = enabledButton,
                    VisibleButton = visibleButton,
                    DefaultButton = defaultButton
                });
            }
        }

        /// <summary>
        /// Empty hook. Derived steps override it to work out IsCompleted.
        /// </summary>
        public virtual void CheckIsCompleted() { }

        #endregion

        #region SaveChange

        public virtual bool IsChanged { get { return _isChanged; } }
        public virtual void SaveChange()
        {
        }

        /// <summary>
        /// a message will be given when closing the wizard if the state has been changed
        /// and press the Save button when closing the wizard
        /// </summary>
        protected void SaveChangeBeforeCloseWizard()
        {
            // Going through the interface picks up any overrides of IsChanged and SaveChange.
            IValvariaWizardCancel saver = this;
            if (saver == null) return;
            if (saver.IsChanged)
            {
                // The dialog defaults to Yes, so pressing Enter saves. SaveChange runs only on
                // Yes, and when nothing has changed no dialog is shown.
                if (MessageBox.Show(MessageCancel, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    saver.SaveChange();
                }
            }
        }

        private string MessageCancel
        {
            get { return VALVARIABasicScreensResource.TextMessageCancel; }
        }
        
        /// <summary>
        /// Outcomes: Close without bShowMessage returns true with no dialog. Close with
        /// bShowMessage returns true only if the user answers Yes. Cancel always asks and returns
        /// true only on Yes. Any other button returns false. Both dialogs default to No.
        /// </summary>
        protected bool WantCloseWizard(VALVARIAWizardButton button, bool bShowMessage = false)
        {
            bool isCloseWizard = false;
            if (button == VALVARIAWizardButton.Close)
            {
                if (bShowMessage)
                {
                    if (MessageBox.Show(VALVARIABasicScreensResource.TextCloseSetupWizard,VALVARIAShellResource.Shell_ProductName, 
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        isCloseWizard = true;
                    }
                }
                else
                {
                    isCloseWizard = true;
                }
            }
            else if( button == VALVARIAWizardButton.Cancel)
            {
                if (MessageBox.Show(VALVARIABasicScreensResource.TextCancelTheOperation, VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    isCloseWizard = true;
                }
            }

            return isCloseWizard;
        }

        /// <summary>
        /// Only asks the parent wizard to close. Without a wizard parent nothing happens.
        /// </summary>
        protected void RaiseCloseWizard(VALVARIAWizardButton button)
        {
            VALVARIAWizardViewModel workvm = Parent as VALVARIAWizardViewModel;
            if (workvm != null)
            {
                workvm.RaiseCloseWizard(button);
            }
        }
       
        #endregion

        #region Property Changed

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// propertyName must match the property's name for data bindings to refresh.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// The default allows navigation from any step. Derived steps override this to block
        /// navigation depending on oldStep.
        /// </summary>
        public virtual bool CanBeNavigatedTo(VALVARIAWizardStep oldStep)
        {
            return true;
        }
    }
}
