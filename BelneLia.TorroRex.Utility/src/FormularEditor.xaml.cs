/*
 * A WPF user control for composing a formula string out of typed text, number and operator pads,
 * and bracketed property references. Initialize builds a view model from the injected Unity
 * container, registers the given independent properties with it, seeds it with Formular and makes
 * it the DataContext. Every text change is pushed into ViewModel.FormulaString, and the view
 * model's isFormulaOK result drives TagButtomState and so whether ValidateModifyCommand can run.
 * Double-clicking a qualified property in the text enters an update mode, tracked by
 * TempUpdatePropertyString, in which the editor's Update button replaces that property. CanClose
 * copies the view model formula back into Formular for the host.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    public partial class FormularEditor : UserControl, IValvariaGenericWindowContent
    {
        /// <summary>
        /// Holds the property text picked by double-click while in update mode; null means not
        /// updating, and UpdateButtonClick only replaces text when it is non-null.
        /// </summary>
        private string TempUpdatePropertyString;
        /// <summary>
        /// Starts false, so the validate command stays disabled until a text change finds the
        /// formula valid.
        /// </summary>
        private bool tagButtonState = false;
        protected IUnityContainer _container;

        public FormularEditor()
        {
            InitializeComponent();

            // Creates ValidateModifyCommand up front, because the TagButtomState setter casts it
            // and calls RaiseCanExecuteChanged on every text change.
            InitializeCommands();
        }

        /// <summary>
        /// Requires UnityContainer to be set first; a null or empty dictionary just registers no
        /// independent properties.
        /// </summary>
        public void Initialize(Dictionary<string, string> independentPropInfo)
        {
            if (UnityContainer != null)
            {
                this.ViewModel = new VALVARIANewPropertyMethodCommonControlData(this.UnityContainer);
                this.ViewModel.AllowConstantValueAsFormular = true;
                if (independentPropInfo != null && independentPropInfo.Count > 0)
                {
                    foreach(KeyValuePair<string, string> kvPair in independentPropInfo)
                    {
                        string propertyName;
                        string propertyUnit;
                        string compString;
                        string paraUnit;
                        string paraMethod;
                        // Splits each dictionary value into name, unit, component, parameter unit
                        // and method parts.
                        VALVARIAUtility.GetIndependentPropertyDetailInfo(kvPair.Value, out propertyName, out propertyUnit, out compString, out paraUnit, out paraMethod);
                        // The dictionary key is passed in the slot where the Update and Apply
                        // handlers pass the bracketed property string such as "[A]".
                        this.ViewModel.AddIndependentPropertyInstance(propertyName, propertyUnit, compString, paraUnit, paraMethod, kvPair.Key);
                    }
                }
                // Seeds the view model with whatever Formular held before Initialize, so an
                // existing formula can be edited.
                this.ViewModel.FormulaString = this.Formular;
                
                this.DataContext = this.ViewModel;

                this.FormulaEditor.Initialize(this.ViewModel.UnityContainer, null, string.Empty);
            }
            else
            { 
                // In this branch no view model is created and ViewModel keeps its registered
                // default of null.
                MessageBox.Show("buildup container at first", Localization.VALVARIAShellResource.Shell_ProductName); 
            }
        }

        public void ShowCutSetting(bool isshow)
        {
            if (isshow)
            {
                // Visible shows the cut definition part of the parameter control; Collapsed also
                // removes it from layout.
                this.FormulaEditor.PropertyParaControl.ShowCutDefine = Visibility.Visible;
            }
            else
            {
                this.FormulaEditor.PropertyParaControl.ShowCutDefine = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Defaults: ViewModel null, IsExpanded true, Formular an empty string.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(VALVARIANewPropertyMethodCommonControlData), typeof(FormularEditor), new UIPropertyMetadata(null));
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(FormularEditor), new UIPropertyMetadata(true));
        public static readonly DependencyProperty FormularProperty = DependencyProperty.Register("Formular", typeof(string), typeof(FormularEditor), new UIPropertyMetadata(string.Empty));

        public VALVARIANewPropertyMethodCommonControlData ViewModel
        {
            get { return (VALVARIANewPropertyMethodCommonControlData)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// The formula exchanged with the host: read by Initialize and written back by CanClose.
        /// </summary>
        public string Formular
        {
            get { return (string)GetValue(FormularProperty); }
            set { SetValue(FormularProperty, value); }
        }

        #region handle editor pad

        /// <summary>
        /// Both branches expand the editor; only a qualified property selection enters update mode,
        /// while any other selection leaves it.
        /// </summary>
        private void FormulaTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CustomTextBox.IsQualifiedPropertyString(this.FormulaTextBox.SelectedText))
            {
                this.TempUpdatePropertyString = this.FormulaTextBox.SelectedText;
                this.FormulaTextBox.IsShowHightlightSelection = true;
                this.FormulaEditor.IsExpanded = true;
                this.FormulaEditor.SetUpdateStatus(this.FormulaTextBox.SelectedText);
            }
            else
            {
                this.FormulaEditor.IsExpanded = true; 
                EndupUpdatePropertyMode();
            }
        }

        /// <summary>
        /// Can be called repeatedly: the editor status is reset only when update mode was active,
        /// but the highlight is always cleared.
        /// </summary>
        private void EndupUpdatePropertyMode()
        {
            if (this.TempUpdatePropertyString != null)
            {
                this.TempUpdatePropertyString = null;
                this.FormulaEditor.SetUpdateStatus(null);
            }
            this.FormulaTextBox.IsShowHightlightSelection = false;
        }

        private void FormulaEditor_UpdateButtonClick(object sender, RoutedEventArgs e)
        {
            // Wraps the editor's property string in brackets, so "A" becomes "[A]".
            string newPropertyString = "[" + this.FormulaEditor.PropertyParaControl.PropertyString + "]";
            // Outside update mode the click only ends the mode and changes no text.
            if (this.TempUpdatePropertyString != null)
            {
                // The parameter value is preferred as the component string; the component is used
                // when it is null or empty.
                string compoString = this.PropertyParaValue;
                if(string.IsNullOrEmpty(compoString))
                {
                    compoString = this.PropertyComponent;
                }
                this.ViewModel.AddIndependentPropertyInstance(this.PropertyName,this.PropertyUnit,compoString,this.PropertyParaUnit,this.PropertyMethod,newPropertyString);
                this.FormulaTextBox.ReplacePropertyString(this.TempUpdatePropertyString, newPropertyString);
            }
            EndupUpdatePropertyMode();
        }
        
        /// <summary>
        /// Unlike Update, Apply always registers and inserts a new property, whatever the update
        /// mode.
        /// </summary>
        private void FormulaEditor_ApplyButtonClick(object sender, RoutedEventArgs e)
        {
            object obj = e.OriginalSource;

            string compoString = this.PropertyParaValue;
            if(string.IsNullOrEmpty(compoString))
            {
                compoString = this.PropertyComponent;
            }

            string newPropertyString = "[" + this.FormulaEditor.PropertyParaControl.PropertyString + "]";
            this.ViewModel.AddIndependentPropertyInstance(this.PropertyName,this.PropertyUnit,compoString,this.PropertyParaUnit,this.PropertyMethod,newPropertyString);
            AddNewProperty2FormulaString();
        }

        /// <summary>
        /// Builds the same bracketed string from the current parameter control state and inserts it
        /// into the text box.
        /// </summary>
        private void AddNewProperty2FormulaString()
        {
            string newPropertyString = "["+this.FormulaEditor.PropertyParaControl.PropertyString+"]";
            this.FormulaTextBox.InsertPropertyString(newPropertyString);
        }

        private void FormulaEditor_NumberAndOperatorPadClick(object sender, RoutedEventArgs e)
        {
            // Clicks whose original source is not a Button are ignored.
            Button button = e.OriginalSource as Button;
            if (button == null)
            {
                return;
            }
            else
            {
                // Update mode ends before the button's Tag is inserted into the text.
                EndupUpdatePropertyMode();
                this.FormulaTextBox.InsertNumberOrOperator(button.Tag);
            }
        }

        #endregion

        #region public read only properties

        /// <summary>
        /// Each of these properties reads the parameter control when called, so it reflects the
        /// current selection, not a stored copy.
        /// </summary>
        public string PropertyName
        {
            get
            {
                return this.FormulaEditor.PropertyParaControl.GetPropertyName();
            }
        }

        public string PropertyUnit
        {
            get
            {
                return this.FormulaEditor.PropertyParaControl.GetPropertyUnit();
            }
        }

        public string PropertyParaUnit
        {
            get
            {
                return this.FormulaEditor.PropertyParaControl.GetPropertyParaUnit();
            }
        }

        public string PropertyParaValue
        {
            get
            {
                return this.FormulaEditor.PropertyParaControl.GetPropertyParaValue();
            }
        }

        public string PropertyMethod
        {
            get
            {
                // Falls back to the curve type only when the method is null; an empty method
                // string is returned as is.
                if (this.FormulaEditor.PropertyParaControl.GetPropertyMethod() != null)
                {
                    return this.FormulaEditor.PropertyParaControl.GetPropertyMethod();
                }
                else
                {
                    return this.FormulaEditor.PropertyParaControl.GetPropertyCurveType();
                }
            }
        }

        private string PropertyCurveType
        {
            get
            {
                return this.FormulaEditor.PropertyParaControl.GetPropertyCurveType();
            }
        }

        public string PropertyComponent
        {
            get
            {
                return this.FormulaEditor.PropertyParaControl.GetPropertyComponent();
            }
        }

        #endregion
        public ICommand ValidateModifyCommand { get; set; }
        /// <summary>
        /// Setting it raises CanExecuteChanged so controls bound to ValidateModifyCommand query
        /// CanExecuteValidateModifyCommand again.
        /// </summary>
        public bool TagButtomState 
        { 
            get 
            { 
                return tagButtonState; 
            }
            set
            {
                tagButtonState = value;
                (ValidateModifyCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            }
        }
        
        #region IValvariaGenericWindowContent interfaces

        /// <summary>
        /// Always returns true, so closing is never blocked; it first stores the view model formula
        /// into Formular.
        /// </summary>
        public bool CanClose()
        {
            this.Formular = this.ViewModel.FormulaString;
            return true;
        }

        public System.Windows.Controls.Control GetUI()
        {
            return this;
        }
        #endregion

        #region IValvariaGenericWindowContent interfaces

        /// <summary>
        /// The Dependency attribute lets Unity set this property when the control is built up
        /// through the container; Initialize checks it.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }

        #endregion

        #region Formula changes
        /// <summary>
        /// Pushes the text into the view model, then reads isFormulaOK: 0 sets TagButtomState true,
        /// any other value or a null view model sets it false.
        /// </summary>
        public void FormulaTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(this.ViewModel != null)
            {
                this.ViewModel.FormulaString = this.FormulaTextBox.Text;
            }
            if (this.ViewModel != null && this.ViewModel.isFormulaOK == 0)
            {
                TagButtomState = true;
            }
            else
            {
                TagButtomState = false;
            };
        }
       
        
        /// <summary>
        /// if in updating property mode catched by [x] property in formular string
        /// TempUpdatePropertyString == null not in update
        /// TempUpdatePropertyString != null update the property : old -> TempUpdatePropertt Update new -> Property wrap by [] in formula guider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void FormulaTextBox_StatusUpdate(object sender, RoutedEventArgs e)
        {
            // Any status update from the text box ends update mode.
            EndupUpdatePropertyMode();
        }

        #endregion

        #region Formula Editor Event
        /// <summary>
        /// Expanding makes the text box editable and gives it keyboard focus; collapsing ends
        /// update mode and makes it read-only.
        /// </summary>
        public void FormulaEditor_IsExpandedChanged(object sender, RoutedEventArgs e)
        {
            if (this.FormulaEditor.IsExpanded)
            {
                this.FormulaTextBox.IsReadOnly = false;
                this.FormulaTextBox.Focus();
                Keyboard.Focus(this.FormulaTextBox);
                this.FormulaTextBox.CaretIndex = this.FormulaTextBox.CaretIndex;
            }
            else
            {
                EndupUpdatePropertyMode();
                this.FormulaTextBox.IsReadOnly = true;
            }
        }
        

        public void InitializeCommands()
        {
            // Uses CanExecuteValidateModifyCommand as the can-execute test, which TagButtomState
            // re-triggers.
            this.ValidateModifyCommand = new DelegateCommand<object>(this.ExecuteValidateModifyCommand, this.CanExecuteValidateModifyCommand);
        }

        private void ExecuteValidateModifyCommand(object obj)
        {
        }

        /// <summary>
        /// Determines whether this instance [can execute validate modify command] the specified arg.
        /// </summary>
        /// <param name="arg">The arg.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute validate modify command] the specified arg; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteValidateModifyCommand(object arg)
        {
            // The argument is ignored; the answer depends only on TagButtomState.
            if(this.TagButtomState == true)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
