/*
 * Hosts the PIMS property map as a shell screen. InitializeScreen takes the property map view
 * model from the screen subject, wraps it in a VALVARIAPimsPropertyMapControl, binds zoom and the
 * context ribbon, and subscribes to the build-property-map event. When that event fires, the view
 * model rebuilds its data. Closing the screen clears the view model's ScreenOpened flag and drops
 * the subscription.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using System.Reflection;

using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsPropertyMapScreen : VALVARIABasicScreen
    {
        #region Properties
        public VALVARIAPimsPropertyMapViewModel ViewModel { get; set; }

        /// <summary>
        /// This key names the factory that the shell uses to create this screen type.
        /// </summary>
        public static string FactoryKey { get { return "AFAMPIMSPropertyMapScreenFactory"; } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initialize the screen.
        /// </summary>
        /// <param name="container">The Unity container.</param>
        /// <param name="screenSubjectOpaque">Screen Subject obj. Note: opaque object.</param>
        /// <param name="screenState">The state of the screen.</param>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            try
            {
                // The base class must be initialized first, because SubscribeEvents reads the
                // EventAggregator it provides.
                base.InitializeScreen(container, screenSubjectOpaque, screenState);     //Initialize screen

                // The subscription is made before the subject is inspected, so it stays in place
                // even if a later step throws into the catch.
                SubscribeEvents();

                // The subject must be a VALVARIAScreenSubject whose view model is a property map
                // view model. Otherwise a null dereference follows, and it is reported by the
                // catch below.
                var screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
                this.Header = screenSubject.ViewModel.Name;

                //Set the View Model
                ViewModel = screenSubject.ViewModel as VALVARIAPimsPropertyMapViewModel;
                // ScreenOpened stays true while the screen is shown and is set back to false in
                // OnClosing.
                ViewModel.ScreenOpened = true;

                //Set the view and data context
                VALVARIAPimsPropertyMapControl columnLayoutControl = new VALVARIAPimsPropertyMapControl();
                columnLayoutControl.ViewModel = ViewModel;
                this.Content = columnLayoutControl;

                if (this.Content != null)
                {
                    VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
                }

                SetContextRibbon();
                this.Focusable = false;
                // This sets the help topic id shown for this screen.
                SetValue(VALVARIAHelpProvider.HelpIdProperty, "206");
            }
            catch (Exception ex)
            {
                // The report joins the exception message and stack trace, then the inner
                // exception's message and stack trace, and shows them without rethrowing. A failed
                // initialization leaves the screen open, possibly with no view model.
                var sbMsg = new StringBuilder();
                sbMsg.Append(ex.Message);
                sbMsg.Append(Environment.NewLine);
                sbMsg.Append(ex.StackTrace);
                if (ex.InnerException != null)
                {
                    sbMsg.Append(Environment.NewLine);
                    sbMsg.Append(ex.InnerException.Message);
                    sbMsg.Append(ex.InnerException.StackTrace);
                }
                MessageBox.Show(sbMsg.ToString(), VALVARIAShellResource.Shell_ProductName);
            }
        }
        #endregion

        protected override void OnClosing(CancelEventArgs args)
        {
            // The null check below covers screens whose initialization failed before ViewModel was
            // assigned.
            base.OnClosing(args);
            if (ViewModel != null)
                ViewModel.ScreenOpened = false;
            // Unsubscribing removes the same handler delegate that SubscribeEvents registered.
            UnsubscribeEvents();
        }

        public override IValvariaViewModel GetViewModel()
        {
            // The result is null until InitializeScreen has assigned the view model.
            return ViewModel;
        }
        private void SubscribeEvents()
        {
            // Without an aggregator, no subscription is made, and UnsubscribeEvents skips in the
            // same way.
            if (EventAggregator == null)
                return;
            var evt = EventAggregator.GetEvent<VALVARIAPimsBuildPropertyMapEvent>();
            evt.Subscribe(PimsBuildPropertyMapEventHandler);
        }
        private void UnsubscribeEvents()
        {
            if (EventAggregator == null)
                return;
            var evt = EventAggregator.GetEvent<VALVARIAPimsBuildPropertyMapEvent>();
            evt.Unsubscribe(PimsBuildPropertyMapEventHandler);
        }
        private void PimsBuildPropertyMapEventHandler(VALVARIAPimsBuildPropertyMapEventArgs e)
        {
            // Events that arrive before the view model is set are ignored.
            if (ViewModel == null)
                return;

            ViewModel.BuildData();
        }
    }
}
