/*
 * Hosts the buy table screen. InitializeScreen subscribes to the build-buy-table event and takes
 * the view model from the screen subject. It then wraps the view model in a buy-table control as
 * the screen content, binds zoom, and sets the context ribbon and help id. Each published event
 * makes the handler rebuild the view model's data. Closing clears the view model's ScreenOpened
 * flag and unsubscribes. An exception during initialization is shown in a message box and does not
 * propagate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Practices.Unity;

using Infragistics.Windows.DataPresenter;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsBuyTableScreen : VALVARIABasicScreen
    {
        /// <summary>
        /// The new modifier hides the base static key, so code that reads FactoryKey through the
        /// base type gets the base value.
        /// </summary>
        public static new string FactoryKey
        {
            get { return "AFAMPIMSBuyTableScreenFactory"; }
        }

        #region Constructor

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            try
            {
                base.InitializeScreen(container, screenSubjectOpaque, screenState);

                // The subscription happens before ViewModel is assigned, so an event that arrives
                // early, or after a failed initialization, meets the handler's null check.
                SubscribeEvents();
                var screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
                // Throws when the subject is not a VALVARIAScreenSubject; the catch below reports
                // it.
                Header = screenSubject.ViewModel.Name;

                // The as cast yields null for a view model of another type, and the next line then
                // throws into the catch.
                ViewModel = (screenSubject.ViewModel as VALVARIAPimsBuyTableViewModel);

                ViewModel.ScreenOpened = true;

                VALVARIAPimsBuyTableControl pimsbuytableControl = new VALVARIAPimsBuyTableControl();
                pimsbuytableControl.ViewModel = ViewModel;
                Content = pimsbuytableControl;

                if (Content != null)
                {
                    VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this as ScreenContentControl);
                }

                SetContextRibbon();

                Focusable = false;

                SetValue(VALVARIAHelpProvider.HelpIdProperty, "215");
            }
            catch (System.Exception exc)
            {
                // The message holds the text and stack trace, then the inner exception's text and
                // stack trace, with no separator between those last two.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(exc.Message);
                sb.Append(System.Environment.NewLine);
                sb.Append(exc.StackTrace);
                if (exc.InnerException != null)
                {
                    sb.Append(System.Environment.NewLine);
                    sb.Append(exc.InnerException.Message);
                    sb.Append(exc.InnerException.StackTrace);
                }
                System.Windows.MessageBox.Show(sb.ToString(),
                    Localization.VALVARIAShellResource.Shell_ProductName);
            }
        }

        private void SubscribeEvents()
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<VALVARIAPimsBuildBuyTableEvent>().Subscribe(PimsBuildBuyTableEventHandler);
            }
        }

        private void UnsubscribeEvents()
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<VALVARIAPimsBuildBuyTableEvent>().Unsubscribe(PimsBuildBuyTableEventHandler);
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs args)
        {
            base.OnClosing(args);

            // Mark the ViewModel of View (Screen) is closed so this data is not set to the property grid.
            if (ViewModel != null)
                ViewModel.ScreenOpened = false;

            // Pairs with SubscribeEvents, so the closed screen stops rebuilding data on
            // build-buy-table events.
            UnsubscribeEvents();
        }
        #endregion

        #region IValvariaScreen Members
        public VALVARIAPimsBuyTableViewModel ViewModel { get; set; }
        #endregion

        #region Get ViewModel
        /// <summary>
        /// Returns null until InitializeScreen assigns the view model.
        /// </summary>
        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }
        #endregion

        #region Event Handler
   
        /// <summary>
        /// Ignores the event when no view model has been set.
        /// </summary>
        private void PimsBuildBuyTableEventHandler(VALVARIAPimsBuildBuyTableEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewModel.BuildData();
        }


        #endregion
    }
}
