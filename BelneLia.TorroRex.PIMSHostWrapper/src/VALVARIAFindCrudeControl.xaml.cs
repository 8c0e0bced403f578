using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIAFindCrudeControl.xaml
    /// </summary>
    public partial class VALVARIAFindCrudeControl : UserControl
    {
        /// <summary>
        /// Set once the search control has been set up for a view model, so a later DataContext
        /// change never builds up or re-initializes it again.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public VALVARIAFindCrudeControl()
        {
            InitializeComponent();
            SearchControl.AssaySelectionChangedChanged += this.SearchControl_AssaySelectionChangedChanged;
            this.DataContextChanged += VALVARIAFindCrudeControl_DataContextChanged;
        }
        
        /// <summary>
        /// Runs on every DataContext change; each change that brings a VALVARIAFindCrudeViewModel
        /// does the setup until it has once succeeded.
        /// </summary>
        private void VALVARIAFindCrudeControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VALVARIAFindCrudeViewModel findCrudeViewModel = this.DataContext as VALVARIAFindCrudeViewModel;
            if (findCrudeViewModel == null) { return ; }
            if (!_isInitialized && findCrudeViewModel != null)
            {
                try
                {
                    VALVARIAFindCrudeViewModel viewmodel = findCrudeViewModel as VALVARIAFindCrudeViewModel;
                    // inject the dependencies
                    if (viewmodel != null)
                    {
                        // The search control is created by XAML, not by Unity, so its dependencies
                        // are injected here from the view model's container before the library is
                        // loaded.
                        viewmodel.UnityContainer.BuildUp(this.SearchControl);
                        SearchControl.SetSelectionMode(DataGridSelectionMode.Single);
                    }
                    // Any exception from build-up or library loading is swallowed; the control is
                    // marked initialized only when setup succeeded, so a later change retries it.
                    SearchControl.InitializeLibrary();
                    _isInitialized = true;
                }
                catch
                {
                }
            }
        }

        private void SearchControl_AssaySelectionChangedChanged(object sender, SelectionChangedEventArgs e)
        {
            VALVARIAFindCrudeViewModel findCrudeViewModel = this.DataContext as VALVARIAFindCrudeViewModel;
            if (findCrudeViewModel == null) { return; }

            GridControl grid = sender as GridControl;
            // With no assay picked there is nothing to pass on, so the view model and the rest of
            // the screen keep the previous selection.
            if (SearchControl.ImportAssay == null) { return; }
            // The view model is updated only when the event comes from a GridControl.
            if (grid != null)
            {
                string assayName = SearchControl.ImportAssay;
                string libraryName = SearchControl.SelectLibrary;
                (findCrudeViewModel as VALVARIAFindCrudeViewModel).SetSeletedAssayPimsCode(assayName, libraryName);

                (findCrudeViewModel as VALVARIAFindCrudeViewModel).FilterTable = SearchControl.GetFilterTable();
                (findCrudeViewModel as VALVARIAFindCrudeViewModel).RaiseSelectedCrudeChangedEvent();
            }
            
        }

        /// <summary>
        /// Clear the find crude gridcontrol
        /// </summary>
        public void Closing()
        {
            // Called when the tab closes, to empty the search grid.
            SearchControl.Clear();
        }
    }
}
