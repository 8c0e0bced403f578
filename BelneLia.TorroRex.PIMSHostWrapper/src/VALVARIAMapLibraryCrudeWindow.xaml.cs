/*
 * Dialog that lets the user pick an assay in a search control and returns its name and library
 * through MapAssayName and AssayLibrary. The control's selection-change and exact-match events
 * copy ImportAssay and SelectLibrary into those properties. They enable the Use button only when a
 * name is present or exactly one row or cell is selected. Clicking Use clears cancelMap before
 * closing; any other close, including Cancel, leaves it true, so the closing handler blanks both
 * properties.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIAMapLibraryCrudeWindow.xaml
    /// </summary>
    public partial class VALVARIAMapLibraryCrudeWindow : Window
    {
        public VALVARIAMapLibraryCrudeWindow()
        {
            InitializeComponent();
            SearchControl.AssaySelectionChangedChanged += SearchControl_AssaySelectionChangedChanged;
            SearchControl.ExactMapWithPIMSCodeEvent += SearchControl_ExactMapWithPIMSCodeEvent;

            // The button stays disabled until one of the search-control events supplies an assay.
            Use_Selected_Assay.IsEnabled = false;
        }
        private void SearchControl_ExactMapWithPIMSCodeEvent(object sender, System.EventArgs e)
        {
            MapAssayName = SearchControl.ImportAssay;
            AssayLibrary = SearchControl.SelectLibrary;
            if (!string.IsNullOrEmpty(MapAssayName))
            {
                Use_Selected_Assay.IsEnabled = true;
                Use_Selected_Assay.Focus();
            }
            else
            {
                Use_Selected_Assay.IsEnabled = false;
            }
        }
        private void Use_Selected_Assay_Click(object sender, RoutedEventArgs e)
        {
            cancelMap = false;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public string MapAssayName { get; set; }
        public string AssayLibrary { get; set; }
        private void SearchControl_AssaySelectionChangedChanged(object sender, SelectionChangedEventArgs e)
        {
            GridControl searchGrid = sender as GridControl;
            if (searchGrid != null)
            {
                // Exactly one selected row or one selected cell counts as a single choice. No
                // selection, or several rows or cells, falls through and resets both values to
                // null.
                if (searchGrid.SelectedRows.Count() == 1 || searchGrid.SelectedCells.Count() == 1)
                {
                    MapAssayName = SearchControl.ImportAssay;
                    AssayLibrary = SearchControl.SelectLibrary;
                    Use_Selected_Assay.IsEnabled = true;
                    Use_Selected_Assay.Focus();
                    return;
                }
            }
            MapAssayName = null;
            AssayLibrary = null;
            Use_Selected_Assay.IsEnabled = false;
        }

        private bool cancelMap = true;

        /// <summary>
        /// On a cancelled close, callers see empty strings rather than null or the last selection.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if(cancelMap)
            {
                MapAssayName = string.Empty;
                AssayLibrary = string.Empty;
            }
        }
    }
}
