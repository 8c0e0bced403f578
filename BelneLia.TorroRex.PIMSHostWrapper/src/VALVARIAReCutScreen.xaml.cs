/*
 * Hosts a branch's recut view model and its step view models in one screen. InitializeScreen finds
 * the view model through the screen subject, marks it opened and builds its data, then gives each
 * tab or grid the child view model of a given type name and binds visibility. The screen listens
 * to the view model's PropertyChanged to bring the results tab forward; OnClosing removes that
 * handler and clears ScreenOpened. Any exception during setup is shown in a message box and not
 * rethrown, so the screen can stay partly set up.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Screen of a branch's recut: one tab per step (setup, cut information, fractionation,
    /// property-cut map, crude cutting results), each showing its step view model, and the
    /// buttons that recut the crudes, update the assays in PIMS and return to PIMS.
    /// </summary>
    public partial class VALVARIAReCutScreen : VALVARIABasicScreen
    {
        public VALVARIAReCutScreen()
        {
            InitializeComponent();
        }

        public static string FactoryKey
        {
            get { return VALVARIAScreenFactoryKeys.ReCutScreenFactory; }
        }

        public VALVARIAReCutViewModel ViewModel { get; set; }

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            try
            {
                base.InitializeScreen(container, screenSubjectOpaque, screenState);
                // If the subject is not a VALVARIAScreenSubject, the cast gives null and the next
                // line throws; the catch below then reports it.
                VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
                // The subject holds the recut view model, or the branch it belongs to.
                ViewModel = screenSubject.ViewModel as VALVARIAReCutViewModel
                    ?? screenSubject.ViewModel.GetChildByType("VALVARIAReCutViewModel") as VALVARIAReCutViewModel;
                // Only a ReCutScreenSubject carries a startup type; other subjects leave the view
                // model's own StartupType as it is.
                ReCutScreenSubject reCutSubject = screenSubjectOpaque as ReCutScreenSubject;
                if (reCutSubject != null)
                {
                    ViewModel.StartupType = reCutSubject.StartupType;
                }
                // A view model with a parent takes its header from the parent, the branch, so the
                // tab shows the branch name.
                Header = ViewModel.Parent == null ? ViewModel.Name : ViewModel.Parent.Name;
                ViewModel.ScreenOpened = true;
                DataContext = ViewModel;
                ViewModel.BuildData();

                SetupTab.DataContext = ViewModel.GetChildByType("VALVARIAReCutSetupViewModel");
                CutInfoGrid.ViewModel = ViewModel.GetChildByType("VALVARIAReCutCutInfoViewModel");
                // One fractionation view model serves both the tab's bindings and the grid.
                IValvariaViewModel fractionation = ViewModel.GetChildByType("VALVARIAReCutFractionationViewModel");
                FractionationTab.DataContext = fractionation;
                FractionationGrid.ViewModel = fractionation;
                TowerLossCutGrid.DataContext = ViewModel.GetChildByType("VALVARIATowerLossCutViewModel");
                PropertyCutMapGrid.ViewModel = ViewModel.GetChildByType("VALVARIARecutPropertyCutMapViewModel");
                PreviewTab.DataContext = ViewModel.GetChildByType("VALVARIAReCutPreviewViewModel");

                // Sharp separation works with the cut information, distillation with the
                // fractionation model.
                CutInfoTab.SetBinding(VisibilityProperty, new Binding("IsSharpSeparation") { Source = CutInfoGrid.ViewModel, Converter = new BooleanToVisibilityConverter() });
                // BooleanToVisibilityConverter turns false into Collapsed, so the button shows
                // only while PimsNoAssaysExist is true.
                ReturnToPimsButton.SetBinding(VisibilityProperty, new Binding("PimsNoAssaysExist") { Source = ViewModel, Converter = new BooleanToVisibilityConverter() });
                // Paired with the removal in OnClosing; without it the view model would keep a
                // reference to the closed screen and still switch its tabs.
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;

                VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
                SetContextRibbon();
                Focusable = false;
            }
            catch (Exception ex)
            {
                // The stack trace goes into the message so a setup failure can be traced from the
                // dialog alone.
                StringBuilder message = new StringBuilder();
                message.Append(ex.Message);
                message.Append(Environment.NewLine);
                message.Append(ex.StackTrace);
                MessageBox.Show(message.ToString(), VALVARIAShellResource.Shell_ProductName);
            }
        }

        /// <summary>
        /// The results tab comes to the front when the view model asks for it.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The flag's value is checked too, so resetting FocusPreviewTabItem to false leaves
            // the selected tab alone.
            if (e.PropertyName == "FocusPreviewTabItem" && ViewModel.FocusPreviewTabItem)
            {
                StepTabs.SelectedItem = PreviewTab;
            }
        }

        private void ReturnToPimsButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ReturnToPims();
        }

        protected override void OnClosing(CancelEventArgs args)
        {
            base.OnClosing(args);
            // ViewModel is null when setup failed before it was assigned, so the cleanup must be
            // skipped then.
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                ViewModel.ScreenOpened = false;
            }
        }

        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }
    }
}
