/*
 * Modal dialog that lets the user pick a unit set from a combo box and confirm it with OK. The
 * window is its own DataContext and starts with the SI unit set text resource selected. The OK
 * button is enabled only while SelectedUnitSet is non-empty. The caller supplies the choices
 * through SetUnitSetList and reads SelectedUnitSet after the dialog returns true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility
{
    public partial class SelectGlobalUnitSetWnd : Window
    {
        private string _SelectedUnitSet = string.Empty;

        public SelectGlobalUnitSetWnd()
        {
            InitializeComponent();
            // Bindings in the window's markup resolve against this window's own properties, such
            // as SelectedUnitSet.
            DataContext = this;
            SetDefaultUnitSet();
        }

        public string SelectedUnitSet
        {
            set { _SelectedUnitSet = value; }
            get { return _SelectedUnitSet; }
        }

        #region ==============  Event handler  ==============
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true to the caller.
            DialogResult = true;
            Close();
        }
        #endregion

        #region ============== public functions ==============
        public void SetUnitSetList(List<string> unitSets)
        {
            cbUnitSet.ItemsSource = unitSets;
        }
        #endregion


        private void cbUnitSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tests the SelectedUnitSet property, not the combo box's current item. In this code
            // the property changes only through SetDefaultUnitSet and the public setter.
            if (string.IsNullOrEmpty(SelectedUnitSet))
            {
                OkButton.IsEnabled = false;
            }
            else
            {
                OkButton.IsEnabled = true;
            }
        }


        /// <summary>
        /// Sets both the combo selection and the property, so the property is already non-empty
        /// before the user picks anything.
        /// </summary>
        private void SetDefaultUnitSet()
        {            
            cbUnitSet.SelectedItem = VALVARIABasicScreensResource.TextUnitSetSI;
            SelectedUnitSet = VALVARIABasicScreensResource.TextUnitSetSI;
        }
    }
}
