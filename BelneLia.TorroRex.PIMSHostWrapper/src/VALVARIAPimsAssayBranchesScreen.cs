using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Screen for showing assay branches in PIMS
    /// </summary>
    public class VALVARIAPimsAssayBranchesScreen : VALVARIABasicScreen
    {


        /// <summary>
        /// Gets the factory key.
        /// </summary>
        public static string FactoryKey
        {
            get { return "AFAMPIMSAssaysScreenFactory"; }
        }

        /// <summary>
        /// Initializes the screen.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="screenSubjectOpaque">The screen subject opaque.</param>
        /// <param name="screenState">State of the screen.</param>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            try {
                // The base initialization runs first, so the container, subject and state are in
                // place before this screen reads the subject.
                base.InitializeScreen(container, screenSubjectOpaque, screenState);
                var subject = screenSubjectOpaque as VALVARIAScreenSubject;
                Header = subject.ViewModel.Name;
                ViewModel = subject.ViewModel as VALVARIAPimsAssayBranchesViewModel;
                // This flag stays true until OnClosing clears it.
                ViewModel.ScreenOpened = true;

                var gridContent = new VALVARIAPimsAssayBranchesGridControlViewModel();
                // The grid's view model wraps the screen's view model, so the grid and the screen
                // work on the same data.
                gridContent.DataViewModel = ViewModel;


                var centerControl = new VALVARIAPimsAssayBranchesGridControl();
                centerControl.ViewModel = gridContent;

                Content = centerControl;
                // The zoom binding needs Content to be set, because the scale transform is applied
                // to the content.
                if (Content != null)
                {
                    VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
                }
                SetContextRibbon();
                Focusable = false;
                // This sets the help topic the shell opens for this screen.
                SetValue(VALVARIAHelpProvider.HelpIdProperty, "365");
            }
            catch (System.Exception ex)
            {
                // A failure at any step skips the remaining steps, so the screen stays only partly
                // set up. The message shows the exception and only its first inner exception, not
                // deeper ones.
                var sb = new StringBuilder();
                sb.Append(ex.Message);
                sb.Append(System.Environment.NewLine);
                sb.Append(ex.StackTrace);

                if (ex.InnerException != null)
                {
                    sb.Append(System.Environment.NewLine);
                    sb.Append(ex.InnerException.Message);
                    sb.Append(ex.InnerException.StackTrace);
                }

                MessageBox.Show(sb.ToString(), VALVARIAShellResource.Shell_ProductName);
            }

        }


        /// <summary>
        /// Called when the screen is closing; marks the view model as closed.
        /// </summary>
        protected override void OnClosing(CancelEventArgs args)
        {
            base.OnClosing(args);
            // This runs after the base closing logic and clears the flag even if args.Cancel was
            // set.
            if (ViewModel != null)
                ViewModel.ScreenOpened = false;
        }



        /// <summary>
        /// Gets/sets the associated view model
        /// </summary>
        public VALVARIAPimsAssayBranchesViewModel ViewModel { get;  set; }

        /// <summary>
        /// Gets the view model for this screen
        /// </summary>
        public override BelneLia.TorroRex.UI.Infrastructure.IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }

    }
}
