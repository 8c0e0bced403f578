/*
 * A WPF user control for editing a property or method definition whose formula is built in
 * FormulaTextBox with the help of a FormulaEditor panel. Initialize binds the control to its view
 * model. Edits to the formula, text boxes, group list and radio buttons raise the bubbling
 * InputChanged event, and formula edits are also copied into the view model. Double-clicking a
 * qualified property reference in the formula starts an update state, held in
 * TempUpdatePropertyString. In that state the editor's Update button swaps the selected reference
 * for the editor's current property. Apply instead inserts the editor's property as a new
 * bracketed reference, and several actions end the update state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for VALVARIANewPropertyMethodCommonControl.xaml
    /// </summary>
    public partial class VALVARIANewPropertyMethodCommonControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing field for ViewModel; it stays null until Initialize assigns it.
        /// </summary>
        private VALVARIANewPropertyMethodCommonControlData _ViewModel;
        /// <summary>
        /// Registered with bubbling routing, so ancestor elements can handle it through AddHandler
        /// without subscribing to this control directly.
        /// </summary>
        public static readonly System.Windows.RoutedEvent InputChangedEvent = System.Windows.EventManager.RegisterRoutedEvent("InputChangedEvent", System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(VALVARIANewPropertyMethodCommonControl));

        /// <summary>
        /// The property reference chosen by a double-click while the control is in update state;
        /// null means no update is pending, and the Update button then only ends the state.
        /// </summary>
        private string TempUpdatePropertyString;
        public VALVARIANewPropertyMethodCommonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DataContext to the view model lets the XAML bindings resolve against it. The
        /// formula editor is set up from the view model's own UnityContainer and Name.
        /// </summary>
        public void Initialize(IUnityContainer container, VALVARIANewPropertyMethodCommonControlData vm)
        {
            this.ViewModel = vm;
            this.DataContext = this.ViewModel;
            FormulaEditor.Initialize(ViewModel.UnityContainer, null,vm.Name);
            FormulaEditor.PropertyParaControl.ShowCutDefine = System.Windows.Visibility.Visible;

        }

        public VALVARIANewPropertyMethodCommonControlData ViewModel
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("ViewModel");

            }

        }
        public string PropertyName
        {
            get
            {
                return FormulaEditor.PropertyParaControl.GetPropertyName();
            }
        }
        public string PropertyUnit
        {
            get
            {
                return FormulaEditor.PropertyParaControl.GetPropertyUnit();
            }
        }
        public string PropertyParaUnit
        {
            get
            {
                return FormulaEditor.PropertyParaControl.GetPropertyParaUnit();
            }
        }
        
        public string PropertyParaValue
        {
            get
            {
                return FormulaEditor.PropertyParaControl.GetPropertyParaValue();
            }
        }
        /// <summary>
        /// Falls back to the curve type only when the method is null; an empty method string is
        /// returned as it is.
        /// </summary>
        public string PropertyMethod
        {
            get
            {
                if (FormulaEditor.PropertyParaControl.GetPropertyMethod() != null)
                {
                    return FormulaEditor.PropertyParaControl.GetPropertyMethod();
                }
                return FormulaEditor.PropertyParaControl.GetPropertyCurveType();
            }
        }
        private string PropertyCurveType
        {
            get
            {
                return FormulaEditor.PropertyParaControl.GetPropertyCurveType();
            }
        }

        public string PropertyComponent
        {
            get
            {
                return FormulaEditor.PropertyParaControl.GetPropertyComponent();
            }
        }

        /// <summary>
        /// Validation consists only of the view model's PIMS code check.
        /// </summary>
        public bool Validate()
        {
            return ViewModel.IsValidPimsCode();
        }

        private void PIMSTagTextBox_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// FormulaString is updated before the event is raised, so InputChanged handlers see the
        /// new formula; the independent property instances are refreshed after that. The null
        /// checks let this handler run before Initialize has set ViewModel.
        /// </summary>
        private void FormulaTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.FormulaString = FormulaTextBox.Text;
            }
            this.RaiseInputChangedEvent();
            if (ViewModel != null)
            {
                ViewModel.UpdateIndependentPropertyInstance();
            }
        }

        public event System.Windows.RoutedEventHandler InputChanged
        {
            add
            {
                this.AddHandler(InputChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(InputChangedEvent, value);
            }

        }

        private void RaiseInputChangedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(InputChangedEvent, this);
            this.RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Only "Method" changes anything: it turns off property mode and the group, name and PIMS
        /// tag editing. Any other value leaves the flags alone, and a null mode throws.
        /// </summary>
        public void SetMode(string mode)
        {
            if (mode.Equals("Method"))
            {
                ViewModel.IsPropertyMode = false;
                ViewModel.IsGroupEditable = false;
                ViewModel.IsNameEditable = false;
                ViewModel.IsPIMSTagEditable = false;
            }
        }

        /// <summary>
        /// InputChanged is raised for every change, including those in disabled boxes. A disabled
        /// box is reset to plain black text instead of the user-modified style.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.RaiseInputChangedEvent();
            TextBox tb = sender as TextBox;
            if (tb != null && !tb.IsEnabled)
            {
                tb.FontStyle = FontStyles.Normal;
                tb.FontWeight = FontWeights.Normal;
                tb.Foreground = Brushes.Black;
                return;
            }

            if (tb == null || e.Changes == null)
            {
                return;
            }

            // Only the first change in the batch is examined.
            if(e.Changes.Count > 0)
            {
                TextChange change = e.Changes.FirstOrDefault();
                if (change == null)
                {
                    return;
                }

                // A change that fills the whole text from offset 0 without removing anything is
                // treated as a full load, not a user edit, so no styling is applied. For example,
                // setting an empty box to "ABC" gives offset 0, added 3, removed 0 and length 3,
                // so the method returns. Typing "D" afterwards gives offset 3, so the box gets the
                // user-modifiable style.
                if (((tb.Text == null) ? 0 : tb.Text.Length) == change.AddedLength && change.Offset == 0 && change.RemovedLength == 0 )
                {
                    return;
                }
                VALVARIAUtility.SetUserModifiableFontStyle(tb);
            }
        }

        /// <summary>
        /// Clicking a number or operator ends any pending update before the button's Tag is
        /// inserted into the formula.
        /// </summary>
        private void FormulaEditor_NumberAndOperatorPadClick(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;
            if (button == null)
            {
                return;
            }
            this.EndupUpdatePropertyMode();
            this.FormulaTextBox.InsertNumberOrOperator(button.Tag);
            
        }
 
        /// <summary>
        /// The stored string and the editor's update status are cleared only when an update is
        /// pending, but the selection highlight is always switched off.
        /// </summary>
        private void EndupUpdatePropertyMode()
        {
            if (TempUpdatePropertyString != null)
            {
                this.TempUpdatePropertyString = null;
                this.FormulaEditor.SetUpdateStatus(null);
 
            }
            this.FormulaTextBox.IsShowHightlightSelection = false;
        }

        /// <summary>
        /// Double-clicking a qualified property reference stores it, highlights it and puts the
        /// editor into update status for it. Any other selection just expands the editor and ends
        /// the update state.
        /// </summary>
        private void FormulaTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CustomTextBox.IsQualifiedPropertyString(FormulaTextBox.SelectedText))
            {
                TempUpdatePropertyString = FormulaTextBox.SelectedText;
                FormulaTextBox.IsShowHightlightSelection = true;
                FormulaEditor.IsExpanded = true;
                FormulaEditor.SetUpdateStatus(FormulaTextBox.SelectedText);
            }
            else
            {
                FormulaEditor.IsExpanded = true;
                EndupUpdatePropertyMode();
            }
        }

        /// <summary>
        /// The editor's PropertyString is wrapped in brackets, so "X" becomes "[X]". Only when an
        /// update is pending is the instance registered and the stored reference replaced. An empty
        /// parameter value falls back to the component.
        /// </summary>
        private void FormulaEditor_UpdateButtonClick(object sender, RoutedEventArgs e)
        {
            string newProperty = "[" + this.FormulaEditor.PropertyParaControl.PropertyString + "]";
            if (TempUpdatePropertyString != null)
            {
                string propertyParaValue = this.PropertyParaValue;
                if (string.IsNullOrEmpty(propertyParaValue))
                {
                    propertyParaValue = this.PropertyComponent;
                }
                ViewModel.AddIndependentPropertyInstance(this.PropertyName, this.PropertyUnit, propertyParaValue, this.PropertyParaUnit, this.PropertyMethod, newProperty);
                FormulaTextBox.ReplacePropertyString(TempUpdatePropertyString, newProperty);
 
            }
            EndupUpdatePropertyMode();
        }
 
        /// <summary>
        /// Unlike Update, Apply always registers the instance and inserts the reference. It uses
        /// the same empty-value fallback to the component.
        /// </summary>
        private void FormulaEditor_ApplyButtonClick(object sender, RoutedEventArgs e)
        {
            string newProperty = "[" + this.FormulaEditor.PropertyParaControl.PropertyString + "]";
            string propertyParaValue = this.PropertyParaValue;
            if (string.IsNullOrEmpty(propertyParaValue))
            {
                propertyParaValue = this.PropertyComponent;
            }
            ViewModel.AddIndependentPropertyInstance(this.PropertyName, this.PropertyUnit, propertyParaValue, this.PropertyParaUnit, this.PropertyMethod, newProperty);
            this.AddNewProperty2FormulaString();
        }

        /// <summary>
        /// The bracketed string is rebuilt here from the same PropertyString used by the caller.
        /// </summary>
        private void AddNewProperty2FormulaString()
        {
            string newProperty = "[" + this.FormulaEditor.PropertyParaControl.PropertyString + "]";
            FormulaTextBox.InsertPropertyString(newProperty);
        }

        /// <summary>
        /// Expanding the editor makes the formula editable and moves keyboard focus to it.
        /// Collapsing the editor ends any pending update and makes the formula read-only again.
        /// </summary>
        private void FormulaEditor_IsExpandedChanged(object sender, RoutedEventArgs e)
        {
            if (FormulaEditor.IsExpanded)
            {
                FormulaTextBox.IsReadOnly = false;
                FormulaTextBox.Focus();
                Keyboard.Focus(FormulaTextBox);
                FormulaTextBox.CaretIndex = FormulaTextBox.CaretIndex;
            }
            else
            {
                EndupUpdatePropertyMode();
                FormulaTextBox.IsReadOnly = true;
            }
        }

        /// <summary>
        /// A status update from the formula box ends any pending update.
        /// </summary>
        private void FormulaTextBox_StatusUpdate(object sender, RoutedEventArgs e)
        {
            EndupUpdatePropertyMode();
        }

        private void lb_Group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.RaiseInputChangedEvent();
        }

        /// <summary>
        /// The method box is only adjusted when the selected group is "Index". In formula mode it
        /// is enabled; otherwise it is emptied and disabled.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.RaiseInputChangedEvent();
            if ("Index".Equals(lb_Group.SelectedValue))
            {
                if (this.ViewModel.IsFormula)
                {
                    tb_Method.IsEnabled = true;
                }
                else
                {
                    tb_Method.Text = "";
                    tb_Method.IsEnabled = false;
                }
            }
        }

        private void tb_Name_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void tb_Method_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
