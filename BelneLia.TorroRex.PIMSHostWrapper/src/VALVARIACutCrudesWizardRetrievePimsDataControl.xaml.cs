/*
 * A wizard step control that retrieves PIMS data. The constructor builds a read-only warning note
 * and binds two attached properties to the data context: WizardWindow one way to the source and
 * TurnOnWizardWindow two ways. It also moves focus to the unit combo box once the control is
 * loaded. Setting ViewModel makes the model the DataContext and calls its BuildData. It then
 * rebuilds four step buttons (retrieve, skip, start over, refresh) wired to the model, and
 * publishes them through CustomerizedButtons. When TurnOnWizardWindow becomes true, the extension
 * methods climb the visual tree to the enclosing VALVARIAWizardWindow and store it in
 * WizardWindow, which the OneWayToSource binding pushes back to the data context.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// VALVARIACutCrudesWizardRetrievePimsDataControl.xaml 的交互逻辑
    /// </summary>
    public partial class VALVARIACutCrudesWizardRetrievePimsDataControl : IValvariaWizardWorkspaceControl
    {
        #region Property

        /// <summary>
        /// The change callback does all the setup that follows an assignment: data context,
        /// BuildData and button rebuild. The default is null, so nothing is built until a model is
        /// set.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(VALVARIACutCrudesWizardRetrievePimsDataViewModel), typeof(VALVARIACutCrudesWizardRetrievePimsDataControl), new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        #endregion

        #region Ctor

        public VALVARIACutCrudesWizardRetrievePimsDataControl()
        {
            InitializeComponent();
            SetAdditionalMessage();
            // OneWayToSource means the control only writes the found window into the data
            // context's WizardWindow and never reads it. Both bindings resolve against
            // DataContext, so they take effect once a ViewModel has been assigned.
            BindingOperations.SetBinding(this, VALVARIACutCrudesWizardRetrievePimsDataBehavior.WizardWindowProperty, new Binding("WizardWindow") { Mode = BindingMode.OneWayToSource });
            // TwoWay lets the data context set TurnOnWizardWindow to true and ask the control to
            // find its window. The behavior class's change callback reacts to that value.
            BindingOperations.SetBinding(this, VALVARIACutCrudesWizardRetrievePimsDataBehavior.TurnOnWizardWindowProperty, new Binding("TurnOnWizardWindow") { Mode = BindingMode.TwoWay });
            this.Loaded += VALVARIACutCrudesWizardRetrievePimsDataControl_Loaded;
        }

        void VALVARIACutCrudesWizardRetrievePimsDataControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusable is forced on so that Focus can succeed. This runs in Loaded because an
            // element has to be in a displayed tree before it can take focus.
            UnitComboBox.Focusable = true;
            UnitComboBox.Focus();
        }


        /// <summary>
        /// The paragraph has three runs: a prefix and suffix at size 14, and a bold middle part at
        /// 18 that stands out. The new document replaces the box's content, and the box is made
        /// read-only.
        /// </summary>
        private void SetAdditionalMessage()
        {
            FlowDocument flowDoc = new FlowDocument();
            Paragraph p = new Paragraph();
            Run runPrefix = new Run(VALVARIAPimsWrapperResource.WizardRetrievePimsDataWarningNotes_Prefix);
            runPrefix.FontSize = 14;
            p.Inlines.Add(runPrefix);
            Run runMid = new Run(VALVARIAPimsWrapperResource.WizardRetrievePimsDataWarningNotes_Mid);
            runMid.FontSize = 18;
            runMid.FontWeight = FontWeights.Bold;
            p.Inlines.Add(runMid);
            Run runSuffix = new Run(VALVARIAPimsWrapperResource.WizardRetrievePimsDataWarningNotes_Suffix);
            runSuffix.FontSize = 14;
            p.Inlines.Add(runSuffix);
            flowDoc.Blocks.Add(p);
            AdditionalMessageRichTextBox.Document = flowDoc;
            AdditionalMessageRichTextBox.IsReadOnly = true;
        }

        //Some Display
        public string TextWizardWelcome
        {
            // These are fixed localized strings on plain CLR properties without change
            // notification, so a binding reads each one once.
            get 
            {
                return VALVARIAPimsWrapperResource.WizardWelcome;
            }
        }

        public string WizardIntroduction
        {
            get
            {
                return VALVARIAPimsWrapperResource.WizardIntroduction;
            }
        }

        public string TextDefaultUnitSystem
        {
            get 
            {
                return VALVARIAPimsWrapperResource.WizardRetrievePimsDataDefaultUnitSystem;
            }
        }

        public string TextNotes
        {
            get 
            {
                return VALVARIAPimsWrapperResource.WizardRetrievePimsDataNotes;
            }
        }

        public VALVARIACutCrudesWizardRetrievePimsDataViewModel ViewModel
        {
            get { return (VALVARIACutCrudesWizardRetrievePimsDataViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Objects other than this control are ignored. A null new value leaves the previous
        /// DataContext in place. The buttons are rebuilt on every change, including when ViewModel
        /// is cleared.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as VALVARIACutCrudesWizardRetrievePimsDataControl;
            if (view == null)
            {
                return;
            }

            if (e.NewValue != null)
            {
                view.DataContext = e.NewValue;
            }

            var oldValue = e.OldValue as VALVARIACutCrudesWizardRetrievePimsDataViewModel;
            var newValue = e.NewValue as VALVARIACutCrudesWizardRetrievePimsDataViewModel;

            // The model's data is built before the buttons are created and bound to it.
            view.OnViewModelChanged(oldValue, newValue);
            view.InitializeCustomizedButtons();
        }


        /// <summary>
        /// Dependency property callbacks fire only when the value actually changes, so assigning
        /// the same model instance again does not call BuildData a second time.
        /// </summary>
        private void OnViewModelChanged(VALVARIACutCrudesWizardRetrievePimsDataViewModel oldValue, VALVARIACutCrudesWizardRetrievePimsDataViewModel newValue)
        {
            if (newValue != null)
            {
                DataContext = newValue;
                newValue.BuildData();
            }
        }


        #endregion

        #region Customizing WizardSteps
        /// <summary>
        /// One list instance is reused and cleared on each rebuild, so it never holds buttons from
        /// an earlier model.
        /// </summary>
        private List<Button> _customizedButtons = new List<Button>();
        private string RetrieveContent
        {
            get
            {
                return VALVARIABasicScreensResource.TextWzdRetrieveStep;
            }
        }

        private string SkipContent
        {
            get
            {
                return VALVARIABasicScreensResource.ButtonTextSkipStep;
            }
        }
        
        /// <summary>
        /// The buttons are built in a fixed order: retrieve, skip, start over, refresh. The
        /// visibility of retrieve, start over and refresh is bound with ViewModel as an explicit
        /// Source rather than through DataContext, while skip has no visibility binding. Retrieve
        /// gets its command through a binding. The other three commands are assigned directly, and
        /// only when ViewModel is not null.
        /// </summary>
        private void InitializeCustomizedButtons()
        {
            _customizedButtons.Clear();

            var retrieveButton = new Button { Content = RetrieveContent };
            BindingOperations.SetBinding(retrieveButton, VisibilityProperty, new Binding("RetrievePimsDataVisibility") { Source = ViewModel});
            BindingOperations.SetBinding(retrieveButton, Button.CommandProperty, new Binding("RetrievePimsDataCommand") { Source = ViewModel });
            
            var skipButton = new Button { Content = SkipContent };
            
            var startOverButton = new Button { Content = VALVARIAPimsWrapperResource.StartOverButton };
            BindingOperations.SetBinding(startOverButton, VisibilityProperty, new Binding("StartOverVisibility") { Source = ViewModel });
            

            var refreshPimsDataButton = new Button { Content = VALVARIAPimsWrapperResource.RefreshPimsDataButton };
            BindingOperations.SetBinding(refreshPimsDataButton, VisibilityProperty, new Binding("RefreshPimsDataVisibility") { Source = ViewModel });

            if (ViewModel != null)
            {
                skipButton.Command = ViewModel.SkipCommand;
                startOverButton.Command = ViewModel.StartOverCommand;
                refreshPimsDataButton.Command = ViewModel.RefreshPimsDataCommand;
            }


            _customizedButtons.Add(retrieveButton);
            _customizedButtons.Add(skipButton);
            _customizedButtons.Add(startOverButton);
            _customizedButtons.Add(refreshPimsDataButton);

            // Consumers receive the buttons in the order they were added above.
            CustomerizedButtons = _customizedButtons;
        }


        /// <summary>
        /// The value stays null until a ViewModel has been assigned at least once.
        /// </summary>
        public static readonly DependencyProperty CustomerizedButtonsProperty = DependencyProperty.Register("CustomerizedButtons", typeof(List<Button>), typeof(VALVARIACutCrudesWizardRetrievePimsDataControl), new UIPropertyMetadata(null));
        public List<Button> CustomerizedButtons
        {
            get { return (List<Button>)GetValue(CustomerizedButtonsProperty); }
            set { SetValue(CustomerizedButtonsProperty, value); }   
        }
        #endregion
    }
    /// <summary>
    /// Two attached properties registered with the retrieve control as owner type. The control sets
    /// both on itself through bindings in its constructor.
    /// </summary>
    public static class VALVARIACutCrudesWizardRetrievePimsDataBehavior
    {
        /// <summary>
        /// The default is null. The value is written by OnTurnOnWizardWindowChanged, and null is
        /// stored when no enclosing window is found.
        /// </summary>
        public static readonly DependencyProperty WizardWindowProperty = DependencyProperty.RegisterAttached("WizardWindow", typeof (VALVARIAWizardWindow),typeof (VALVARIACutCrudesWizardRetrievePimsDataControl), new PropertyMetadata(default(VALVARIAWizardWindow)));

        public static VALVARIAWizardWindow GetWizardWindow(DependencyObject obj)
        {
            return (VALVARIAWizardWindow)obj.GetValue(WizardWindowProperty);
        }

        public static void SetWizardWindow(DependencyObject obj, VALVARIAWizardWindow value)
        {
            obj.SetValue(WizardWindowProperty, value);
        }


        /// <summary>
        /// The callback fires only when the value changes, so setting true while it is already true
        /// does not search again. Going false and then true repeats the search.
        /// </summary>
        public static readonly DependencyProperty TurnOnWizardWindowProperty = DependencyProperty.RegisterAttached("TurnOnWizardWindow", typeof (bool), typeof (VALVARIACutCrudesWizardRetrievePimsDataControl), new PropertyMetadata(false, OnTurnOnWizardWindowPropertyChanged));

        public static bool GetTurnOnWizardWindow(DependencyObject obj)
        {
            return (bool)obj.GetValue(TurnOnWizardWindowProperty);
        }

        public static void SetTurnOnWizardWindow(DependencyObject obj, bool value)
        {
            obj.SetValue(TurnOnWizardWindowProperty, value);
        }

        /// <summary>
        /// Non-boolean values are treated as false before the change is passed to the extension
        /// method on the control.
        /// </summary>
        private static void OnTurnOnWizardWindowPropertyChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            var view = d as VALVARIACutCrudesWizardRetrievePimsDataControl;
            if (view == null)
            {
                return;
            }
            var oldValue = false;
            var newValue = false;
            if (e.OldValue is Boolean)
            {
                oldValue = (Boolean) e.OldValue;
            }
            if (e.NewValue is Boolean)
            {
                newValue = (Boolean) e.NewValue;
            }
            view.OnTurnOnWizardWindowChanged(oldValue, newValue);
        }
       
    }
    public static class VALVARIACutCrudesRetrievePimsDataControlExtensions
    {
        /// <summary>
        /// Only a new value of true starts the search. Turning the flag off leaves the stored
        /// window unchanged.
        /// </summary>
        public static void OnTurnOnWizardWindowChanged(this VALVARIACutCrudesWizardRetrievePimsDataControl ctrl,bool oldValue,bool newValue)
        {
            if (newValue)
            {
                VALVARIACutCrudesWizardRetrievePimsDataBehavior.SetWizardWindow(ctrl,ctrl.FindWizardWindow());
            }
        }

        private static VALVARIAWizardWindow FindWizardWindow(this VALVARIACutCrudesWizardRetrievePimsDataControl ctrl)
        {
            return ctrl.FindParent<VALVARIAWizardWindow>();
        }

        /// <summary>
        /// The method walks up the visual tree recursively and returns the nearest ancestor of type
        /// T, or null once the root is passed. For example, with control → Grid → ContentPresenter
        /// → VALVARIAWizardWindow, the Grid and presenter fail the type test, so recursion
        /// continues until the window is returned. At the root the parent is null, and the
        /// recursive call on it stops at the null check. Only visual ancestors count, not logical
        /// ones.
        /// </summary>
        private static T FindParent<T>(this DependencyObject d) where T:DependencyObject
        {
            if (d == null)
            {
                return null;
            }
            var parent = VisualTreeHelper.GetParent(d);
            if (parent != null && parent is T)
            {
                return (T) parent;
            }
            // The recursive result is already either a T or null, so the test below passes it
            // through unchanged.
            var ret = parent.FindParent<T>() as DependencyObject;
            if (ret != null && ret is T)
            {
                return (T) ret;
            }
            return null;
        }
    }

}
