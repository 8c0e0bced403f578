/*
 * Screen that hosts a table control bound to a view model taken from the screen subject.
 * Initialization marks the view model as opened and subscribes to a build event, and each time
 * that event is published the view model rebuilds its data. Closing clears the opened flag and
 * removes the subscription. Any exception during initialization is shown in a message box, and the
 * screen is left partly set up.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsCrdDistlTableScreen : VALVARIABasicScreen
    {
        public static string FactoryKey { get { return "AFAMPIMSCrdDistlTableScreenFactory"; } }

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            try
            {
                // The base call runs before SubscribeEvents. If EventAggregator is still null
                // after it, no subscription is made and the screen will not rebuild when the event
                // is published.
                base.InitializeScreen(container, screenSubjectOpaque, screenState);

                SubscribeEvents();

                // The as cast gives null for any other subject type. The next line then throws,
                // and the catch below reports the error.
                VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;

                Header = screenSubject.ViewModel.Name;
                // A view model of another type leaves ViewModel null, so the next line throws
                // after the subscription already exists. The handler's null check covers that
                // case.
                ViewModel = screenSubject.ViewModel as VALVARIAPimsCrdDistlTableViewModel;
                ViewModel.ScreenOpened = true;
                VALVARIAPimsCrdDistlTableControl control = new VALVARIAPimsCrdDistlTableControl();
                control.ViewModel = ViewModel;
                Content = control;

                if (Content != null)
                {
                    VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
                }

                SetContextRibbon();

                Focusable = false;
                SetValue(VALVARIAHelpProvider.HelpIdProperty, "216");
            }
            catch (Exception ex)
            {
                // The report holds the message and stack trace, plus one level of inner exception
                // with its message and trace joined without a separator.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(ex.Message);
                sb.Append(Environment.NewLine);
                sb.Append(ex.StackTrace);
                if (ex.InnerException != null)
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(ex.InnerException.Message);
                    sb.Append(ex.InnerException.StackTrace);
                }
                MessageBox.Show(sb.ToString(), VALVARIAShellResource.Shell_ProductName);
            }
        }

        public override void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e)
        {
            base.VALVARIAScreen_Loaded(sender, e);
        }

        /// <summary>
        /// Clears the open flag and unsubscribes so a closed screen no longer rebuilds on the
        /// event; the flag is cleared only when a view model was set during initialization.
        /// </summary>
        protected override void OnClosing(CancelEventArgs args)
        {
            base.OnClosing(args);

            if (ViewModel != null)
            {
                ViewModel.ScreenOpened = false;
            }

            UnsubscribeEvents();
        }

        /// <summary>
        /// This stays null if initialization failed before the assignment, which OnClosing and the
        /// event handler both check.
        /// </summary>
        public VALVARIAPimsCrdDistlTableViewModel ViewModel { get; set; }

        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }

        #region Events

        private void SubscribeEvents()
        {
            if (EventAggregator == null)
            {
                return;
            }

            EventAggregator.GetEvent<VALVARIAPimsBuildCrdDistlTableEvent>().Subscribe(PimsBuildCrdDistlTableEventHandler);
        }

        private void UnsubscribeEvents()
        {
            if (EventAggregator == null)
            {
                return;
            }

            // Passes the same handler method on this instance, so it removes the subscription made
            // in SubscribeEvents.
            EventAggregator.GetEvent<VALVARIAPimsBuildCrdDistlTableEvent>().Unsubscribe(PimsBuildCrdDistlTableEventHandler);
        }

        /// <summary>
        /// The event arguments are ignored. Every publication triggers a full BuildData on the
        /// current view model.
        /// </summary>
        private void PimsBuildCrdDistlTableEventHandler(VALVARIAPimsBuildCrdDistlTableEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel.BuildData();
        }

        #endregion
    }
}
