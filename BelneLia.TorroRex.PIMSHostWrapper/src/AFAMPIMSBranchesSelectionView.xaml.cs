using System;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for AFAMPIMSBranchesSelectionView.xaml: the branches to update in PIMS, ticked
    /// in the grid, with Go, Stop and Close. Go runs on a worker thread that reports through
    /// VALVARIAUpdateAllPIMSTablesEvent; each report is handed to the view model on the UI thread, and
    /// the worker waits for it (a message box holds it until the user answers).
    /// </summary>
    public partial class AFAMPIMSBranchesSelectionView : UserControl
    {
        private AFAMPIMSBranchesSelectionViewModel _viewModel;

        public AFAMPIMSBranchesSelectionView()
        {
            InitializeComponent();
        }

        public AFAMPIMSBranchesSelectionViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                DataContext = value;
                value.EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Subscribe(OnUpdateAllPIMSTables);
            }
        }

        private void OnUpdateAllPIMSTables(VALVARIAUpdateAllPIMSTablesEventArgs args)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                var branchAndText = new VALVARIACommandComplexResult();
                branchAndText.Parameters.Add(args.BranchName);
                branchAndText.Parameters.Add(args.Status);
                switch (args.Operation)
                {
                    case OperationType.NextStep:
                        // A step names the view model's command for the branch; "AllFinished" ends the run.
                        ViewModel.RunCommand(args.Status == "AllFinished" ? "AllUpdateSuccessfully" : args.Status, args.BranchName);
                        break;
                    case OperationType.UpdateBranchStatus:
                        ViewModel.RunCommand("ChangeBranchStatus", branchAndText);
                        break;
                    case OperationType.BranchError:
                        ViewModel.RunCommand("BranchError", branchAndText);
                        break;
                    case OperationType.UpdateStatus:
                        StatusText.Text = args.Status;
                        break;
                    case OperationType.MessageBox:
                        VALVARIAMessageService.HandleMessageWithVALVARIAStyle(args.Status, VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Warning);
                        break;
                }
            }));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void View_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Unsubscribe(OnUpdateAllPIMSTables);
        }
    }
}
