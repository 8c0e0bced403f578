/*
 * Coordinates a result step by creating three child view models, tracking the current tower and
 * routing string-named commands either up to the parent or down to every child. The tower and
 * build commands act only on what is in Children, which Initialize fills. UpdateContext is the
 * main path: it records the tower, pushes it to each child and rebuilds data. The transfer command
 * sends the current tower to the settings view model reached through the parent, then publishes a
 * fractionation model update event.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAResultStepViewModel : VALVARIACalibrationStepBasicViewModel
    {
        private DelegateCommand<object> _transferParameterCommand;
        /// <summary>
        /// Starts true, so a control bound to ShowTable starts on the table view.
        /// </summary>
        private bool _showTable = true;
        public VALVARIAResultStepViewModel()
            : base()
        {
            this.TextStepTitle = VALVARIAPimsWrapperResource.TextResultStepTitle;
            this.WizardIntroduction = VALVARIAPimsWrapperResource.TextInstructionalForTableResultStep;
            Type = "VALVARIAResultStepViewModel";
        }

        public bool ShowTable
        {
            get
            {
                return _showTable;
            }
            set
            {
                _showTable = value;
                OnPropertyChanged("ShowTable");
            }
        }

        public override void RunCommand(string commandname, object args)
        {

            // Command names not listed here are ignored without error.
            switch (commandname)
            {
                case "GetContextItem":
                    // These requests are passed to the parent unchanged.
                    this.Parent.RunCommand(commandname, args);
                    break;
                case "GetSCDCalibResult":
                    this.Parent.RunCommand(commandname, args);
                    break;

                case "Initialize":
                    // Each child is built up by the Unity container to receive its dependencies.
                    // Each is added to Children in the order table, property match, plot, and
                    // given this as Parent so it can forward commands upward. Running Initialize
                    // twice adds a second set.
                    var table = new TuningTableResultViewModel();
                    UnityContainer.BuildUp(table);
                    Children.Add(table);
                    table.Parent = this;
                    var propertyMatch = new PropertyMatchViewModel();
                    UnityContainer.BuildUp(propertyMatch);
                    Children.Add(propertyMatch);
                    propertyMatch.Parent = this;

                    var plot = new ResultPlotViewModel();
                    UnityContainer.BuildUp(plot);
                    Children.Add(plot);
                    plot.Parent = this;
                    break;
                case "GetAllCuts":
                    this.Parent.RunCommand(commandname, args);
                    break;
                case "SaveCurrentTower":
                    // A null tower is ignored; otherwise the tower name goes to every child's
                    // SaveCurrentTower.
                    if (args != null)
                    {
                        foreach (var child in Children)
                        {
                            child.RunCommand("SaveCurrentTower", args.ToString());
                        }
                    }
                    break;
                case "UpdateContext":
                    // A null args keeps the previous CurrentTower but still propagates it and
                    // rebuilds. Each child is built inside the loop and again by BuildData below,
                    // so every child builds twice per update.
                    if (args != null)
                    {
                        CurrentTower = args.ToString();
                        
                    }
                    foreach (var child in Children)
                    {
                        child.RunCommand("SetCurrentTower", CurrentTower);
                        child.BuildData();
                    }
                    BuildData();
                    break;
                case "GetTowers":
                    // Asks the parent's data object rather than the parent itself; if that object
                    // is not an IValvariaViewModel, args is left untouched.
                    var parent = this.Parent.GetDataObject() as IValvariaViewModel;
                    if (parent != null)
                        parent.RunCommand("GetTowers", args);
                    break;
                case "SetCurrentTower":
                    // Does the same as UpdateContext, but without rebuilding any data.
                    if (args != null)
                    {
                        CurrentTower = args.ToString();
                    }
                    foreach (var child in Children)
                    {
                        child.RunCommand("SetCurrentTower", CurrentTower);
                    }
                    break;
                case "GetCurrentTower":
                    var result = args as VALVARIACommandGeneralResult;
                    if (result != null)
                    {
                        result.Result = CurrentTower;
                    }
                    break;
            }

        }

        /// <summary>
        /// Delegates upward, so this step shares its parent's data object.
        /// </summary>
        public override object GetDataObject()
        {
            return this.Parent.GetDataObject();
        }

        public override void BuildData()
        {
            foreach (var child in Children)
            {
                child.BuildData();
            }
        }

        public ICommand TransferParameterCommand
        {
            get
            {
                if (this._transferParameterCommand == null)
                {
                    // Created once on first access; its can-execute check always returns true, so
                    // the command stays enabled.
                    this._transferParameterCommand = new DelegateCommand<object>(ExecuteTransferParameterCommand, CanExecuteTransferParameterCommand);
                }
                return this._transferParameterCommand;
            }
        }

        public IValvariaViewModel SettingViewModel
        {
            get
            {
                return Parent.GetDataObject() as IValvariaViewModel;
            }
        }

        private void ExecuteTransferParameterCommand(object args)
        {
            // The current tower travels in Parameter, and Result is cleared before the settings
            // view model handles TransferTuningParameter. The update event is published only after
            // that call returns.
            var result = new VALVARIACommandGeneralResult();
            result.Parameter = CurrentTower;
            result.Result = null;
            SettingViewModel.RunCommand("TransferTuningParameter", result);
            EventAggregator.GetEvent<VALVARIAUpdateFractionationModelEvent>().Publish(new VALVARIAUpdateFractionationModelEventArgs());


        }

        private bool CanExecuteTransferParameterCommand(object args)
        {
            return true;
        }
    }
}
