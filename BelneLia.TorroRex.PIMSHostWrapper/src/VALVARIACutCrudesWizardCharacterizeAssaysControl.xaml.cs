/*
 * Hosts a WPF wizard step whose list view shows the DataContext's WzdAssays collection, and adds
 * two code-built buttons that the host reads through CustomerizedButtons. The constructor creates
 * the buttons, stores them in a list, and binds their Visibility and IsDefault to DataContext
 * properties. Setting ViewModel makes it the DataContext and wires its CharacterizeCommand and
 * StopCommand to the buttons. The remaining members expose localized strings and zero out layout
 * spacing around template-generated elements when they load.
 */
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIACutCrudesWizardCharacterizeAssaysControl.xaml
    /// </summary>
    public partial class VALVARIACutCrudesWizardCharacterizeAssaysControl : System.Windows.Controls.UserControl, IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// The change callback copies a non-null value into DataContext, so every path-only binding
        /// on this control resolves against the view model.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel",
                typeof(VALVARIACutCrudesWizardCharacterizeAssaysViewModel),
                typeof(VALVARIACutCrudesWizardCharacterizeAssaysControl),
                new UIPropertyMetadata(null, OnViewModelPropertyChanged));


        /// <summary>
        /// Defaults to null; the constructor replaces it with the two-button list, so the host sees
        /// a filled list once construction ends.
        /// </summary>
        public static readonly DependencyProperty CustomerizedButtonsProperty =
            DependencyProperty.Register("CustomerizedButtons",
                typeof(List<Button>),
                typeof(VALVARIACutCrudesWizardCharacterizeAssaysControl),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Set in InitializeCustomizedButtons and null before it; SetButtonCommand checks for null
        /// so it is safe to call in any order.
        /// </summary>
        private Button _characterizeButton;
        private Button _stopButton;

        #region
        /// <summary>
        /// Each getter reads the resource on every call and returns the localized text for XAML
        /// bindings; the two private ones supply only the button captions.
        /// </summary>
        public string TitleWizardCharacterizeAssays
        {
            get { return VALVARIABasicScreensResource.TitleWizardCharacterizeAssays; }
        }
        public string GuideMessageWizardCharacterizeAssays
        {
            get { return VALVARIABasicScreensResource.GuideMessageWizardCharacterizeAssays; }
        }
        public string TextWzdCharacterizeAssaysIWantTo
        {
            get { return VALVARIABasicScreensResource.TextWzdCharacterizeAssaysIWantTo; }
        }
        public string TextWzdSelectAssaysToCharacterize
        {
            get { return VALVARIABasicScreensResource.TextWzdSelectAssaysToCharacterize; }
        }
        public string ContentWzdCharacterizeAssaysMatchCut
        {
            get { return VALVARIABasicScreensResource.ContentWzdCharacterizeAssaysMatchCut; }
        }
        public string ContentWzdCharacterizeAssaysMatchCrude
        {
            get { return VALVARIABasicScreensResource.ContentWzdCharacterizeAssaysMatchCrude; }
        }
        private string ContentCharacterize
        {
            get { return VALVARIABasicScreensResource.ContentCharacterize; }
        }
        private string ContentStop
        {
            get { return VALVARIABasicScreensResource.ContentStop; }
        }
        #endregion

        // container for dynamically added buttons
        private List<Button> _customizedButtons = new List<Button>();

        public VALVARIACutCrudesWizardCharacterizeAssaysControl()
        {
            InitializeComponent();
            // The path has no source, so the list stays empty until a DataContext exposing
            // WzdAssays is set through ViewModel.
            SelectAssayListView.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("WzdAssays"));

            // Order matters: the buttons must exist before they are added to the list or bound,
            // because the binding calls dereference the fields and would throw on null.
            InitializeCustomizedButtons();
            AddToCustomizedButtons();
            SetButtonVisibilityBinding();
            SetButtonIsDefaultBinding();
        }

        public VALVARIACutCrudesWizardCharacterizeAssaysViewModel ViewModel
        {
            get { return (VALVARIACutCrudesWizardCharacterizeAssaysViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIACutCrudesWizardCharacterizeAssaysControl instance = d as VALVARIACutCrudesWizardCharacterizeAssaysControl;
            if (instance != null)
            {
                // A null new value leaves the previous DataContext and button commands in place
                // rather than clearing them.
                if (e.NewValue != null)
                {
                    instance.DataContext = e.NewValue;
                    instance.SetButtonCommand();
                }
                VALVARIACutCrudesWizardCharacterizeAssaysViewModel oldValue = e.OldValue as VALVARIACutCrudesWizardCharacterizeAssaysViewModel;
                VALVARIACutCrudesWizardCharacterizeAssaysViewModel newValue = e.NewValue as VALVARIACutCrudesWizardCharacterizeAssaysViewModel;
                // Both values are cast with as, so a null or differently typed value reaches the
                // hook as null.
                instance.OnViewModelChanged(oldValue, newValue);
            }
        }
        /// <summary>
        /// Empty hook that runs on every view model change.
        /// </summary>
        private void OnViewModelChanged(VALVARIACutCrudesWizardCharacterizeAssaysViewModel oldValue, VALVARIACutCrudesWizardCharacterizeAssaysViewModel newValue)
        {
        }

        // initialize the customized buttons
        private void InitializeCustomizedButtons()
        {
            this._characterizeButton = new Button() { Content = this.ContentCharacterize };
            this._stopButton = new Button() { Content = this.ContentStop };
        }
        // add customized buttons into container
        private void AddToCustomizedButtons()
        {
            // Clearing first keeps the list at exactly the characterize and stop buttons if this
            // runs again.
            this._customizedButtons.Clear();
            this._customizedButtons.Add(this._characterizeButton);
            this._customizedButtons.Add(this._stopButton);
            // Publishes the list through the dependency property so the host can place the buttons
            // in its own layout.
            this.CustomerizedButtons = this._customizedButtons;
        }
        // bind visibility property of buttons
        private void SetButtonVisibilityBinding()
        {
            // The buttons are not children of this control, so these source-less bindings resolve
            // against whatever DataContext they inherit where the host places them;
            // CharacterizeVisibility there should yield a Visibility value.
            System.Windows.Data.Binding bind = new System.Windows.Data.Binding("CharacterizeVisibility");
            System.Windows.Data.BindingOperations.SetBinding(this._characterizeButton, Button.VisibilityProperty, bind);

            bind = new System.Windows.Data.Binding("StopVisibility");
            System.Windows.Data.BindingOperations.SetBinding(this._stopButton, Button.VisibilityProperty, bind);
        }
        // bind isDefault property of buttons
        private void SetButtonIsDefaultBinding()
        {
            // Binding IsDefault lets the DataContext choose which button the Enter key activates;
            // IsCharacterizeDefault and IsStopDefault are read from it.
            System.Windows.Data.Binding bind = new System.Windows.Data.Binding("IsCharacterizeDefault");
            _characterizeButton.SetBinding(Button.IsDefaultProperty, bind);

            bind = new System.Windows.Data.Binding("IsStopDefault");
            _stopButton.SetBinding(Button.IsDefaultProperty, bind);
        }

        // change the command of viewmodel into button
        private void SetButtonCommand()
        {
            // Runs only from the view model change callback, and only for a non-null value, so
            // this.ViewModel is normally the new view model at that point.
            if (this.ViewModel != null && this._characterizeButton != null)
            {
                this._characterizeButton.Command = this.ViewModel.CharacterizeCommand;
            }

            if (this.ViewModel != null && this._stopButton != null)
            {
                this._stopButton.Command = this.ViewModel.StopCommand;
            }
        }

        public List<Button> CustomerizedButtons
        {
            get { return (List<Button>)GetValue(CustomerizedButtonsProperty); }
            set { SetValue(CustomerizedButtonsProperty, value); }
        }

        /// <summary>
        /// Removes the margin of the ContentPresenter that generated this combo box from a
        /// template, so the box fills its cell; it returns without change when the sender is not a
        /// ComboBox or has no such parent.
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            if (cmb == null)
            {
                return;
            }
            ContentPresenter parent = cmb.TemplatedParent as ContentPresenter;
            if (parent == null)
            {
                return;
            }
            parent.Margin = new Thickness(0, 0, 0, 0);
        }
        /// <summary>
        /// Centers the check box in its template's ContentPresenter and removes its margin, then
        /// clears the padding of an enclosing Border if there is one; each cast failing stops the
        /// work at that step.
        /// </summary>
        private void CheckAllCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox CheckAll = sender as System.Windows.Controls.CheckBox;
            if (CheckAll == null)
            {
                return;
            }
            ContentPresenter parent = CheckAll.TemplatedParent as ContentPresenter;
            if (parent == null)
            {
                return;
            }
            parent.HorizontalAlignment = HorizontalAlignment.Center;
            parent.Margin = new Thickness(0, 0, 0, 0);

            Border border = parent.Parent as Border;
            if (border == null)
            {
                return;
            }
            border.Padding = new Thickness(0, 0, 0, 0);
        }
    }
}
