/*
 * Hosts a VALVARIAEvaluationControl for the evaluation view model passed in the screen subject,
 * and undoes on closing what opening the evaluation did. InitializeScreen takes the view model and
 * sets the header, content, zoom binding, context ribbon and help ID. OnClosing empties the find
 * crude grid, then calls ExitEvalution, RestorePimsServiceData and RestoreBackupAssaysForCase in
 * that order.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Screen of the spot crude evaluation. Closing it drops an assay applied without accepting
    /// it, and gives the PIMS service and the case back the data they had before the evaluation.
    /// </summary>
    public class VALVARIAEvaluationScreen : VALVARIABasicScreen
    {
        public static string FactoryKey
        {
            get { return "VALVARIAEvaluationScreenFactory"; }
        }

        internal VALVARIAEvaluationViewModel ViewModel { get; set; }

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            // A failure while building the screen is shown in a message box with the exception
            // text and stack trace and does not propagate, so the screen can be left with
            // ViewModel or Content unset.
            try
            {
                base.InitializeScreen(container, screenSubjectOpaque, screenState);
                VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
                ViewModel = screenSubject.ViewModel as VALVARIAEvaluationViewModel;
                Header = ViewModel.Name;
                Content = new VALVARIAEvaluationControl { DataContext = ViewModel };
                VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
                SetContextRibbon();
                Focusable = false;
                SetValue(VALVARIAHelpProvider.HelpIdProperty, VALVARIAHelpIDs.HelpID_Spot_Crude_Evaluation);
            }
            catch (Exception e)
            {
                StringBuilder errorMessage = new StringBuilder();
                errorMessage.Append(e.Message);
                errorMessage.Append(Environment.NewLine);
                errorMessage.Append(e.StackTrace);
                MessageBox.Show(errorMessage.ToString(), VALVARIAShellResource.Shell_ProductName);
            }
        }

        protected override void OnClosing(CancelEventArgs args)
        {
            base.OnClosing(args);
            (Content as VALVARIAEvaluationControl).Closing();
            ViewModel.ExitEvalution();
            ViewModel.RestorePimsServiceData();
            // The true argument goes to the restore of the assays that VALVARIAEvaluationEntrance
            // backed up before the screen opened.
            ViewModel.RestoreBackupAssaysForCase(true);
        }

        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }
    }
}
