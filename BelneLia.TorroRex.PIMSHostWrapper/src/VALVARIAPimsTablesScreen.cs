using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using System.Text;
using System.ComponentModel;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// This screen shows the planning tables view model and tells that view model whether it is
    /// open, so the view model can tell when the tab is showing.
    /// </summary>
    public class VALVARIAPimsTablesScreen : VALVARIABasicScreen
    {
        public static string FactoryKey
        {
            // This must match the key used when the screen factory is registered and when this
            // screen is requested from the catalog.
            get { return "AFAMPIMSTablesScreenFactory"; }
        }

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            try
            {
                // The base initialization runs first, because Content, which is tested below, may
                // be set there.
                base.InitializeScreen(container, screenSubjectOpaque, screenState);

                //initialize the screen with the view model
                VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;

                // This assumes the subject is an VALVARIAScreenSubject holding an
                // VALVARIAPimsTableViewModel; if it is not, the cast gives null and the
                // NullReferenceException lands in the catch below.
                this.Header = screenSubject.ViewModel.Name;
                ViewModel = screenSubject.ViewModel as VALVARIAPimsTableViewModel;

                // This flag is reset in OnClosing, so every successful open needs a matching close
                // to keep it accurate.
                ViewModel.ScreenOpened = true;
                // Zoom binding needs content to scale, so it is skipped when there is none.
                if (this.Content != null)
                {
                    VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
                }

                SetContextRibbon();
                // Set Focusable to false since this is TabableScreen
                Focusable = false;

                // The help id is a string key that the help provider looks up.
                this.SetValue(VALVARIAHelpProvider.HelpIdProperty, "365");
            }
            catch (Exception e)
            {
                // Any failure during setup is shown to the user rather than thrown, so the screen
                // may stay open only partly initialized.
                StringBuilder errorMessage = new StringBuilder();
                errorMessage.Append(e.Message);
                errorMessage.Append(Environment.NewLine);
                errorMessage.Append(e.StackTrace);

                // Only one level of inner exception is added to the message; deeper causes are
                // left out.
                if (e.InnerException != null)
                {
                    errorMessage.Append(Environment.NewLine);
                    errorMessage.Append(e.InnerException.Message);
                    errorMessage.Append(e.InnerException.StackTrace);
                }

                MessageBox.Show(errorMessage.ToString(), VALVARIAShellResource.Shell_ProductName);
            }
        }

        protected override void OnClosing(CancelEventArgs args)
        {
            base.OnClosing(args);

            // If initialization failed before the view model was assigned, ViewModel is null here.
            if (ViewModel != null)
                ViewModel.ScreenOpened = false;
        }

        public VALVARIAPimsTableViewModel ViewModel { get; set; }

        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }
    }
}
