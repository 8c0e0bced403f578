namespace BelneLia.TorroRex.Utility
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using BelneLia.TorroRex.Localization;

    /// <summary>
    /// Interaction logic for VALVARIANewMethodDialog.xaml
    /// </summary>
    public partial class VALVARIANewMethodDialog : Window
    {
        private VALVARIANewMethodDialogData _ViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIANewMethodDialog"/> class.
        /// </summary>
        public VALVARIANewMethodDialog()
        {
            this.InitializeComponent();
            this.Loaded += this.VALVARIANewMethodDialog_Loaded;
        }

        /// <summary>
        /// The valvaria new method dialog_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void VALVARIANewMethodDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The shared control is switched to method mode once the window has loaded.
            this.NewMethodCommonCtrl.SetMode("Method");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIANewMethodDialog"/> class.
        /// </summary>
        /// <param name="vm">
        /// The VALVARIANewMethodDialogData.
        /// </param>
        public VALVARIANewMethodDialog(VALVARIANewMethodDialogData vm)
            : this()
        {
            this.ViewModel = vm;
            this.DataContext = this.ViewModel;
            // The shared control receives the container and the common data from the view model.
            this.NewMethodCommonCtrl.Initialize(vm.CommonControlData.UnityContainer, vm.CommonControlData);
        }

        public VALVARIANewMethodDialogData ViewModel
        {
            get
            {
                return this._ViewModel;
            }

            set
            {
                this._ViewModel = value;
            }
        }

        /// <summary>
        /// The button ok_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Both a name and formula text are required, whatever IsFormula says; otherwise a
            // message is shown and the dialog stays open. No bracket or validity check is made
            // here.
            if (string.IsNullOrEmpty(this.ViewModel.CommonControlData.MethodName) || string.IsNullOrEmpty(this.ViewModel.CommonControlData.FormulaString))
            {
                MessageBox.Show(VALVARIABasicScreensResource.MessageMethodDialogCompleteFields);
                return;
            }

            // A true result tells the ShowDialog caller that the input was accepted.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// The button cancel_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// The window_ closed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Window_Closed(object sender, EventArgs e)
        {
        }
    }
}
