/*
 * Opens the screen of one workbook sheet node. It takes the node's view model from the subject the
 * shell passes in, marks it open, and wraps it in a grid control view model that becomes the
 * screen's content. Closing marks the view model closed again, so ScreenOpened follows whether the
 * screen is showing. A failure during set-up is not thrown: its message and stack trace are shown
 * in a message box under the product name.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using Microsoft.Practices.Unity;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Screen of one PIMS assay workbook sheet: its path, its time in the case and its last edit time.
    /// </summary>
    public class VALVARIAPimsAssayBranchExcelScreen : VALVARIABasicScreen
    {
        public static string FactoryKey
        {
            // The sheet view model's node config names this key as its main factory key. The shell
            // opens this screen for that node through it.
            get { return "AFAMPIMSAssayBranchExcelScreenFactory"; }
        }

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            try
            {
                base.InitializeScreen(container, screenSubjectOpaque, screenState);
                // The subject must be a VALVARIAScreenSubject whose ViewModel is a
                // VALVARIAPimsAssayBranchExcelViewModel. Anything else gives a null reference
                // below, which the catch reports.
                VALVARIAScreenSubject subject = screenSubjectOpaque as VALVARIAScreenSubject;
                Header = subject.ViewModel.Name;
                ViewModel = subject.ViewModel as VALVARIAPimsAssayBranchExcelViewModel;
                ViewModel.ScreenOpened = true;

                // The grid reads the sheet through DataViewModel, so the view model is attached
                // before the control gets its own view model.
                VALVARIAPimsAssayBranchExcelGridControlViewModel gridContent = new VALVARIAPimsAssayBranchExcelGridControlViewModel();
                gridContent.DataViewModel = ViewModel;
                VALVARIAPimsAssayBranchExcelGridControl centerControl = new VALVARIAPimsAssayBranchExcelGridControl();
                centerControl.ViewModel = gridContent;
                Content = centerControl;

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
            // ViewModel is still null when set-up failed before it was assigned, and then there is
            // no flag to reset.
            if (ViewModel != null)
            {
                ViewModel.ScreenOpened = false;
            }
        }

        public VALVARIAPimsAssayBranchExcelViewModel ViewModel { get; set; }

        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }
    }
}
