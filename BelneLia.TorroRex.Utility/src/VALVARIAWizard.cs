using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Arguments of a wizard button click: the button and the type of the step shown when it was
    /// clicked.
    /// </summary>
    public class VALVARIAWizardButtonGroupClickEventArgs : EventArgs
    {
        public VALVARIAWizardButton ClickedButton { get; set; }
        public string CurrentStepVMType { get; set; }
    }

    /// <summary>
    /// Arguments of a move from one step to another, by the view model types of both steps.
    /// </summary>
    public class VALVARIAWizardNavPanSelItemChangedEventArgs : EventArgs
    {
        public string OldVmType { get; set; }
        public string NewVmType { get; set; }
    }

    /// <summary>
    /// Arguments a step sends to change its own buttons and the navigation pane.
    /// </summary>
    public class VALVARIAWizardUpdateWindowEventArgs : EventArgs
    {
        public string ViewModelType { get; set; }
        public bool IsNavPanEnabled { get; set; }
        public VALVARIAWizardButton EnabledButton { get; set; }
        public VALVARIAWizardButton VisibleButton { get; set; }
        public VALVARIAWizardButton DefaultButton { get; set; }
    }

    /// <summary>
    /// Arguments of a request to close the wizard, with the button that caused it.
    /// </summary>
    public class VALVARIAWizardCloseWizardEventArgs : EventArgs
    {
        public VALVARIAWizardButton Button { get; set; }
    }

    /// <summary>
    /// The entry of a step in the navigation pane: an image and the step's text.
    /// </summary>
    public class VALVARIAWizardNavPaneItem
    {
        public VALVARIAWizardNavPaneItem(ImageSource image, string indicatorText)
        {
            Image = image;
            IndicatorText = indicatorText;
        }

        public ImageSource Image { get; set; }
        public string IndicatorText { get; set; }
    }

    /// <summary>
    /// The page of a step: the control shown and its view model.
    /// </summary>
    public class VALVARIAWizardWorkspace
    {
        public FrameworkElement WorkspaceControl { get; set; }
        public IValvariaViewModel WorkspaceViewModel { get; set; }
    }

    /// <summary>
    /// One step of a wizard. ActiveSteps lists the steps that can be reached from it; with no
    /// list every step can be reached.
    /// </summary>
    public class VALVARIAWizardStep
    {
        public VALVARIAWizardStep()
        {
            IsNavPanEnabled = true;
        }

        public VALVARIAWizardNavPaneItem NavPaneItem { get; set; }
        public VALVARIAWizardWorkspace Workspace { get; set; }
        public VALVARIAWizardButton EnabledButton { get; set; }
        public VALVARIAWizardButton VisibleButton { get; set; }
        public VALVARIAWizardButton DefaultButton { get; set; }
        public bool IsNavPanEnabled { get; set; }
        public List<VALVARIAWizardStep> ActiveSteps { get; set; }

        /// <summary>
        /// The view model type of the step, or null when it has no view model.
        /// </summary>
        public string VmType
        {
            get { return Workspace != null && Workspace.WorkspaceViewModel != null ? Workspace.WorkspaceViewModel.Type : null; }
        }
    }

    /// <summary>
    /// What VALVARIAWizardViewModel.AddWizardStep needs to build a step.
    /// </summary>
    public class VALVARIAWizardStepBuilder
    {
        public IUnityContainer UnityContainer { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public string StepName { get; set; }
        public ImageSource NavPaneItemImage { get; set; }
        public string NavPaneTitle { get; set; }
        public FrameworkElement WorkspaceCtrl { get; set; }
        public IValvariaViewModel WorkspaceVm { get; set; }
        public VALVARIAWizardButton VisiableButton { get; set; }
        public VALVARIAWizardButton EnabledButton { get; set; }
    }

    /// <summary>
    /// The wizard: its steps, the current step and the moves between steps. Button clicks go to
    /// every step view model (each checks CurrentStepVMType); Back, Next and SetupComplete then
    /// move to the neighbouring step when the current step lists it as active and the target
    /// step agrees (IValvariaWizardCanNavigate).
    /// </summary>
    public class VALVARIAWizardViewModel : VALVARIABasicViewModel
    {
        private List<VALVARIAWizardStep> _steps = new List<VALVARIAWizardStep>();
        private VALVARIAWizardStep _currentStep;
        private object _dataObject;

        public VALVARIAWizardViewModel()
        {
            Type = "VALVARIAWizardViewModel";
            ContextItems = new List<string>();
        }

        public event VALVARIAWizardButtonGroupClickEventHandler ButtonGroupClickEvent;
        public event VALVARIAWizardNavPanSelItemChangedEventHandler NavPanSelItemChanged;
        public event VALVARIAWizardCloseWizardEventHandler CloseWizard;

        /// <summary>
        /// Raised when the current step, its buttons or the context items change, so the window
        /// can show them again.
        /// </summary>
        public event EventHandler WizardChanged;

        public string HeaderText { get; set; }
        public string HelpId { get; set; }
        public IEnumerable<IValvariaViewModel> HostCutCrudesVMs { get; set; }

        public IList<string> ContextItems { get; private set; }
        public string SelectedContextItem { get; set; }
        public string ContextLabel { get; set; }

        /// <summary>
        /// Setting the steps wires each step view model to this wizard.
        /// </summary>
        public List<VALVARIAWizardStep> Steps
        {
            get { return _steps; }
            set
            {
                _steps = value ?? new List<VALVARIAWizardStep>();
                foreach (var step in _steps)
                {
                    ConnectStep(step);
                }
            }
        }

        /// <summary>
        /// Setting the current step tells every step view model which step was left and which
        /// entered.
        /// </summary>
        public VALVARIAWizardStep CurrentStep
        {
            get { return _currentStep; }
            set
            {
                VALVARIAWizardStep old = _currentStep;
                _currentStep = value;
                if (old != value && NavPanSelItemChanged != null)
                {
                    NavPanSelItemChanged(this, new VALVARIAWizardNavPanSelItemChangedEventArgs
                    {
                        OldVmType = old == null ? null : old.VmType,
                        NewVmType = value == null ? null : value.VmType
                    });
                }
                RaiseWizardChanged();
            }
        }

        public override void SetDataObject(object data)
        {
            _dataObject = data;
        }

        public override object GetDataObject()
        {
            return _dataObject;
        }

        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "SetContextItems":
                    ContextItems = new List<string>(args as IEnumerable<string> ?? new string[0]);
                    break;
                case "SelectContextItem":
                    SelectedContextItem = args as string;
                    break;
                case "SetContextLabel":
                    ContextLabel = args as string;
                    break;
                default:
                    base.RunCommand(commandname, args);
                    return;
            }
            RaiseWizardChanged();
        }

        /// <summary>
        /// Builds a step from the builder, makes its view model a child of this wizard and adds
        /// it at the end.
        /// </summary>
        public void AddWizardStep(VALVARIAWizardStepBuilder builder)
        {
            IValvariaViewModel vm = builder.WorkspaceVm;
            if (vm != null)
            {
                VALVARIAWizardWorkspaceBaseViewModel stepVm = vm as VALVARIAWizardWorkspaceBaseViewModel;
                if (stepVm != null)
                {
                    if (builder.UnityContainer != null && stepVm.UnityContainer == null) stepVm.UnityContainer = builder.UnityContainer;
                    if (builder.EventAggregator != null && stepVm.EventAggregator == null) stepVm.EventAggregator = builder.EventAggregator;
                }
                vm.Parent = this;
                if (Children == null) Children = new ObservableCollection<IValvariaViewModel>();
                if (!Children.Contains(vm)) Children.Add(vm);
            }

            VALVARIAWizardStep step = new VALVARIAWizardStep
            {
                NavPaneItem = new VALVARIAWizardNavPaneItem(builder.NavPaneItemImage, builder.NavPaneTitle ?? builder.StepName),
                Workspace = new VALVARIAWizardWorkspace { WorkspaceControl = builder.WorkspaceCtrl, WorkspaceViewModel = vm },
                EnabledButton = builder.EnabledButton,
                VisibleButton = builder.VisiableButton
            };
            _steps.Add(step);
            ConnectStep(step);
        }

        /// <summary>
        /// Sets the steps reachable from the step of view model type vmType, by their view model
        /// types. Unknown types are skipped.
        /// </summary>
        public void SetActiveSteps(string vmType, List<string> activeVmTypes)
        {
            VALVARIAWizardStep step = FindStep(vmType);
            if (step == null) return;
            step.ActiveSteps = activeVmTypes.Select(FindStep).Where(s => s != null).ToList();
        }

        /// <summary>
        /// Tells every step view model of the click, then moves on for Back, Next and
        /// SetupComplete.
        /// </summary>
        public void OnButtonGroupClicked(VALVARIAWizardButton button)
        {
            VALVARIAWizardStep current = CurrentStep;
            if (ButtonGroupClickEvent != null)
            {
                ButtonGroupClickEvent(this, new VALVARIAWizardButtonGroupClickEventArgs
                {
                    ClickedButton = button,
                    CurrentStepVMType = current == null ? null : current.VmType
                });
            }

            if (current == null || CurrentStep != current) return;
            int index = _steps.IndexOf(current);
            if (button == VALVARIAWizardButton.Back)
            {
                NavigateTo(index > 0 ? _steps[index - 1] : null);
            }
            else if (button == VALVARIAWizardButton.Next || button == VALVARIAWizardButton.SetupComplete)
            {
                NavigateTo(index >= 0 && index + 1 < _steps.Count ? _steps[index + 1] : null);
            }
        }

        /// <summary>
        /// Moves to the target when the current step lists it as active and the target accepts.
        /// Returns whether the move was made.
        /// </summary>
        public bool NavigateTo(VALVARIAWizardStep target)
        {
            VALVARIAWizardStep current = CurrentStep;
            if (target == null || target == current) return false;
            if (current != null && current.ActiveSteps != null && !current.ActiveSteps.Contains(target)) return false;
            IValvariaWizardCanNavigate gate = target.Workspace == null ? null : target.Workspace.WorkspaceViewModel as IValvariaWizardCanNavigate;
            if (gate != null && !gate.CanBeNavigatedTo(current)) return false;
            CurrentStep = target;
            return true;
        }

        public void RaiseCloseWizard(VALVARIAWizardButton button)
        {
            if (CloseWizard != null)
            {
                CloseWizard(this, new VALVARIAWizardCloseWizardEventArgs { Button = button });
            }
        }

        private VALVARIAWizardStep FindStep(string vmType)
        {
            return _steps.FirstOrDefault(s => s != null && string.Equals(s.VmType, vmType));
        }

        private void ConnectStep(VALVARIAWizardStep step)
        {
            IValvariaViewModel vm = step == null || step.Workspace == null ? null : step.Workspace.WorkspaceViewModel;
            VALVARIAWizardWorkspaceBaseViewModel stepVm = vm as VALVARIAWizardWorkspaceBaseViewModel;
            if (stepVm != null && stepVm.Parent == this)
            {
                stepVm.SubscribeWizardButtonGroupClick();
                stepVm.SubscribeWizardNavPanSelItemChanged();
            }
            IValvariaWizardUpdate update = vm as IValvariaWizardUpdate;
            if (update != null)
            {
                update.UpdateWizard -= Step_UpdateWizard;
                update.UpdateWizard += Step_UpdateWizard;
            }
        }

        private void Step_UpdateWizard(object sender, VALVARIAWizardUpdateWindowEventArgs e)
        {
            VALVARIAWizardStep step = FindStep(e.ViewModelType);
            if (step == null) return;
            step.IsNavPanEnabled = e.IsNavPanEnabled;
            step.EnabledButton = e.EnabledButton;
            step.VisibleButton = e.VisibleButton;
            step.DefaultButton = e.DefaultButton;
            RaiseWizardChanged();
        }

        private void RaiseWizardChanged()
        {
            if (WizardChanged != null) WizardChanged(this, EventArgs.Empty);
        }
    }
}
