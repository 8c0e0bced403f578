/*
 * Hosts the crude map screen. It shows a retrieve button and the map grid stacked in one panel,
 * and the view model decides which of the two is visible through its BlankMapVisibility and
 * MainContentVisibility properties. InitializeScreen takes the view model from the screen subject,
 * shares it with the grid, and marks the screen as open; OnClosing clears that flag again. Any
 * exception thrown during setup is reported in a message box with its stack trace instead of being
 * passed on.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Practices.Unity;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Screen of the crude map: the map grid, or, while no crude is mapped, a button that
    /// retrieves the PIMS data.
    /// </summary>
    public class VALVARIAPimsCrudeMapScreen : VALVARIABasicScreen
    {
        public static string FactoryKey
        {
            // Key under which the factory for this screen is identified.
            get { return "AFAMPIMSCrudeMapScreenFactory"; }
        }

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            try
            {
                base.InitializeScreen(container, screenSubjectOpaque, screenState);
                VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
                Header = screenSubject.ViewModel.Name;
                ViewModel = screenSubject.ViewModel as VALVARIAPimsCrudeMapViewModel;
                // Stays true until OnClosing resets it, so the view model can tell whether this
                // screen is showing.
                ViewModel.ScreenOpened = true;

                Button retrieveButton = new Button
                {
                    Content = VALVARIAPimsWrapperResource.TextRetrievePimsData,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(10),
                    Command = ViewModel.RetrievePimsDataCommand
                };
                retrieveButton.SetBinding(VisibilityProperty, new Binding("BlankMapVisibility") { Source = ViewModel });
                VALVARIAPimsCrudeMapGridControl gridControl = new VALVARIAPimsCrudeMapGridControl();
                gridControl.SetBinding(VisibilityProperty, new Binding("MainContentVisibility") { Source = ViewModel });
                // The grid shares the screen's view model, so both react to the same visibility
                // properties.
                gridControl.ViewModel = ViewModel;

                DockPanel content = new DockPanel();
                // The button is docked at the top. The grid, added last, fills the rest of the
                // panel.
                DockPanel.SetDock(retrieveButton, Dock.Top);
                content.Children.Add(retrieveButton);
                content.Children.Add(gridControl);
                Content = content;

                VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
                SetContextRibbon();
                Focusable = false;
            }
            catch (Exception ex)
            {
                StringBuilder message = new StringBuilder();
                message.Append(ex.Message);
                message.Append(Environment.NewLine);
                message.Append(ex.StackTrace);
                MessageBox.Show(message.ToString(), VALVARIAShellResource.Shell_ProductName);
            }
        }

        protected override void OnClosing(CancelEventArgs args)
        {
            base.OnClosing(args);
            if (ViewModel != null)
            {
                // ViewModel is still null when initialization failed before it was assigned, hence
                // the check.
                ViewModel.ScreenOpened = false;
            }
        }

        public VALVARIAPimsCrudeMapViewModel ViewModel { get; set; }

        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }
    }
}
