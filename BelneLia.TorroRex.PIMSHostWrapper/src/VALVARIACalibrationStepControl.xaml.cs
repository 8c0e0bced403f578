/*
 * Hosts a calibration step screen whose view model comes in through a dependency property and
 * becomes the DataContext. When a view model arrives, the tower list is loaded into the selector,
 * the first tower is set on the main and initial-parameters view models, and both child grids get
 * their view models. Picking a tower sends UpdateContext; the calibration button runs the
 * calibration command on a worker thread behind a progress window and then rebuilds the result
 * step. Closing resets the validation rules of three text boxes, and the other interface members
 * do nothing.
 */
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIACalibrationStepControl.xaml
    /// This control page shows the calibration step for the SCD calibration
    /// </summary>
    public partial class VALVARIACalibrationStepControl : System.Windows.Controls.UserControl, IValvariaCommonControlExtension
    {
        public VALVARIACalibrationStepControl()
        {
            InitializeComponent();

           // The switch combo box offers two localized strings, on first and off second.
           SwitchComboBox.ItemsSource = new List<string> { VALVARIAPimsWrapperResource.StringOn, VALVARIAPimsWrapperResource.StringOff };
            // Subscribed after InitializeComponent, because the named combo box exists only once
            // the XAML is loaded.
            SelectorCombobox.SelectionChanged += SelectorCombobox_SelectionChanged;
        }

        void SelectorCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedValue is null when the selection is cleared, so no UpdateContext command is
            // sent then.
            if (this.SelectorCombobox.SelectedValue != null)
            {
                this.ViewModel.RunCommand("UpdateContext", this.SelectorCombobox.SelectedValue.ToString());
            }
        }

        #region The supported properties
        // The view model/or business logic object
        // IValvariaViewModel is the interface definition for the logic object,
        //  any logic object implements a set of methods/properties defined under this interface
        //  Any Host(Excel or other host system) will communication with UI screens through this interface
        // The UI screens should be designed to work with ANY host systems,
        //  so this interface design is very important
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIACalibrationStepControl), new PropertyMetadata(null, OnViewModelPropertyChanged));

        public IValvariaViewModel ViewModel
        {
            get
            {
                return (IValvariaViewModel)GetValue(ViewModelProperty);
            }
            set
            {
                SetValue(ViewModelProperty, value);
            }
        }

        /// <summary>
        /// Runs on every assignment of ViewModel. DataContext is set only for a non-null value, so
        /// assigning null keeps the previous DataContext while OnViewModelChanged then does
        /// nothing.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIACalibrationStepControl customControl = d as VALVARIACalibrationStepControl;
            if (customControl != null)
            {
                if (e.NewValue != null)
                    customControl.DataContext = e.NewValue;
                IValvariaViewModel oldValue = e.OldValue as IValvariaViewModel;
                IValvariaViewModel newValue = e.NewValue as IValvariaViewModel;
                customControl.OnViewModelChanged(oldValue, newValue);
                customControl.InitializeCustomizedButtons();
            }
        }

        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                this.DataContext = newValue;

                //Run the command in the View model side
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                // The command writes its answer into result.Result; anything other than a
                // List<string> becomes null through the cast, leaving the selector empty and
                // skipping tower setup.
                newValue.RunCommand("GetTowers", result);
                var towerlist = result.Result as List<string>;

                //Set UI item source
                this.SelectorCombobox.ItemsSource = towerlist;
                // With towers ["T1","T2"], T1 is made current before BuildData, so the data is
                // built for the tower listed first in the selector.
                if (towerlist != null && towerlist.Count > 0)
                {
                    newValue.RunCommand("SetCurrentTower", towerlist.First());
                    newValue.BuildData();
                }

                //fill up grid data for Input weight check
                InputWeightGrid.ViewModel = newValue;

                // The child view model is found by its type name. When none is found, the initial
                // parameters grid receives a null view model.
                var initialParametersViewModel = newValue.GetChildByType("VALVARIAInitialParametersViewModel");
                if (initialParametersViewModel != null)
                {
                   if (towerlist != null && towerlist.Count > 0)
                       initialParametersViewModel.RunCommand("SetCurrentTower", towerlist.First());
                   // BuildData runs even when there are no towers, only the SetCurrentTower step
                   // is skipped.
                   initialParametersViewModel.BuildData();
                }
                InititalParameterGrid.ViewModel = initialParametersViewModel;
            }
        }

        private void InitializeCustomizedButtons()
        {
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The view model is read here on the UI thread, because a dependency property may only
            // be read on its owning thread; the worker receives it as an argument.
            var vm = ViewModel;
            string taskinfo = VALVARIABasicScreensResource.TextHeaderAAMDoCalibration;
            // The helper calls run in this order: initialize, set the task text, start the worker,
            // hide the stop button, then show the window.
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(taskinfo);
            VALVARIAProgressWindowHelp.StartWorkThread(this.RunSCDCalibration, vm);
            VALVARIAProgressWindowHelp.ShowStopButton(false);
            VALVARIAProgressWindowHelp.ShowProgressWindow();

            // Runs after ShowProgressWindow returns, rebuilding the result step through the parent
            // view model.
            ViewModel.Parent.GetChildByType("VALVARIAResultStepViewModel").BuildData();
        }

        /// <summary>
        /// Runs on the worker thread. The progress window is closed even when the argument is not a
        /// view model.
        /// </summary>
        private void RunSCDCalibration(Object viewmodel)
        {
            var model = viewmodel as IValvariaViewModel;
            if (model != null)
            {
                model.RunCommand("RunSCDCalibration", null);
            }

            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        private void InitialValuesButton_Click(object sender, RoutedEventArgs e)
        {
            VALVARIACommandGeneralResult args = new VALVARIACommandGeneralResult();
            // Initial values are generated on the main view model, then the child is rebuilt so
            // its grid shows them.
            ViewModel.RunCommand("GenerateInitialValues", null);

            var initialParametersViewModel = ViewModel.GetChildByType("VALVARIAInitialParametersViewModel");
            if (initialParametersViewModel != null)
            {
                initialParametersViewModel.BuildData();
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void TextBox_Error(object sender, ValidationErrorEventArgs e)
        {
            // Focus is deferred through the dispatcher until the validation event has finished,
            // and is moved back to the failing box only while the control is visible.
            Dispatcher.BeginInvoke(
        new Action(() =>
        {
            if (IsVisible)
            {
                IInputElement input = sender as IInputElement;
                if (input != null)
                {
                    input.Focus();
                }
            }
        }));
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        #region IValvariaCommonControlExtension interface methods

        public void Closing()
        {
            // Each of the three boxes gets the same treatment: existing rules are cleared and a
            // single SlicenceNonNegativeRule is added; a box without a Text binding is skipped.
            Binding binding = BindingOperations.GetBinding(ConvTolTextBox, TextBox.TextProperty);

            if (binding != null)
            {
                binding.ValidationRules.Clear();
                binding.ValidationRules.Add(new SlicenceNonNegativeRule());
            }

            binding = BindingOperations.GetBinding(MaxIterationTextBox, TextBox.TextProperty);

            if (binding != null)
            {
                binding.ValidationRules.Clear();
                binding.ValidationRules.Add(new SlicenceNonNegativeRule());
            }

            binding = BindingOperations.GetBinding(CreepStepSizeTextBox, TextBox.TextProperty);

            if (binding != null)
            {
                binding.ValidationRules.Clear();
                binding.ValidationRules.Add(new SlicenceNonNegativeRule());
            }
        }

        public void RunCommand(string commandname, object args)
        {

        }

        public void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel = null)
        {

        }

        public void ClearViewModelBindings()
        {

        }

        public void AddTabItem(object ItemControl)
        {

        }
        public void RemoveTabItem(object TabItemTag)
        {

        }

        public void UpdateViews()
        {

        }

        public bool IsTabItemSelected(object TabItemTag)
        {
            // Always reports that no tab item is selected.
            return false;
        }

        public bool CanAcceptTabItem(object TabItemTag)
        {
            // Always accepts any tab item.
            return true;
        }

        public void SetKeyboardFocus()
        {

        }

        public void SelectTab(object TabItemTag)
        {

        }
        #endregion
    }
}
