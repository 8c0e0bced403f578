/*
 * A grid cell editor that lets the user tick items in a list and writes the ticked names back into
 * the cell as one comma-separated string. Setting AdorningCell hooks the cell's preview keyboard
 * events, so typed text and Delete, Backspace and Space are swallowed while this control is
 * attached. The host passes the list through InitializeControl. Every way of closing raises
 * HideControl with the cell and a commit flag, which is true only from Apply or from Hide(true).
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.Utility {
    /// <summary>
    /// VALVARIAMultipleSelectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class VALVARIAMultipleSelectionControl : UserControl, IValvariaCompositeControl {

        public VALVARIAMultipleSelectionControl() {
            this.InitializeComponent();
        }
        public GridControlCell AdorningCell {
            get { return (GridControlCell)GetValue(AdorningCellProperty); }
            set { SetValue(AdorningCellProperty, value); }
        }

        public static readonly DependencyProperty AdorningCellProperty =
            DependencyProperty.Register("AdorningCell", typeof(GridControlCell),
            typeof(VALVARIAMultipleSelectionControl),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnAdorningCellChanged)));

        /// <summary>
        /// Static change callback required by the dependency property; it forwards the old and new
        /// cells to the instance method.
        /// </summary>
        private static void OnAdorningCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs args) {
            (d as VALVARIAMultipleSelectionControl).OnAdorningCellChanged(args.OldValue as GridControlCell, args.NewValue as GridControlCell);
        }

        /// <summary>
        /// Unhooking the old cell first means a replaced cell accepts keyboard input again, and
        /// re-attaching never stacks duplicate handlers.
        /// </summary>
        public void OnAdorningCellChanged(GridControlCell oldcell, GridControlCell newcell) {
            if (oldcell != null) {
                oldcell.PreviewTextInput -= AdorningCell_PreviewTextInput;
                oldcell.PreviewKeyDown -= AdorningCell_PreviewKeyDown;
            }
            if (newcell != null) {
                newcell.PreviewTextInput += AdorningCell_PreviewTextInput;
                newcell.PreviewKeyDown += AdorningCell_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Marking text input handled keeps typed characters out of the cell, so its value only
        /// changes through Apply.
        /// </summary>
        private void AdorningCell_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            e.Handled = true;
        }

        /// <summary>
        /// Only these three keys are blocked; arrows, Enter and other keys still reach the cell.
        /// </summary>
        private void AdorningCell_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Space) {
                e.Handled = true;
            }
        }
        public event System.EventHandler<VALVARIAHideControlEventArgs> HideControl;

        /// <summary>
        /// Raises HideControl with the clicked button as sender and asks the host to discard
        /// changes.
        /// </summary>
        private void HideButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (HideControl != null) {
                HideControl(sender, new VALVARIAHideControlEventArgs() { AdorningCell = this.AdorningCell, isCommitChange = false });
            }
        }

        /// <summary>
        /// Apply later reads this as VALVARIAPimsUnits; any other type leaves the cell value
        /// untouched.
        /// </summary>
        public void InitializeControl(object datacontext) {
            this.DataContext = datacontext;
        }

        public void Hide(bool isAcceptChange) {
            if (HideControl != null) {
                HideControl(this, new VALVARIAHideControlEventArgs() { AdorningCell = AdorningCell, isCommitChange = isAcceptChange });
            }
        }

        /// <summary>
        /// Checked items are joined in list order: with A and C checked and B unchecked, the result
        /// is "A,C". If nothing is checked, the result is an empty string.
        /// </summary>
        private void ApplyButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            VALVARIAPimsUnits pimslists = this.DataContext as VALVARIAPimsUnits;
            if (pimslists != null && pimslists.CurrentList != null) {
                string str = string.Empty;
                pimslists.CurrentList.ForEach(u => {
                    if (u.IsChecked) {
                        if (string.IsNullOrEmpty(str)) {
                            str = u.Name;
                        } else {
                            str += ("," + u.Name);
                        }
                    }
                });
                // Replaces the whole cell value rather than appending to it.
                AdorningCell.Cell.Value = str;
            }
            // Raised with commit true even when the DataContext had no list and nothing was
            // written.
            if (HideControl != null) {
                HideControl(sender, new VALVARIAHideControlEventArgs() { AdorningCell = AdorningCell, isCommitChange = true });
            }
        }

        private void HelpButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            ApplicationCommands.Help.Execute(null, this);
        }

        public void EnableElement(bool isEnable, string name) {
        }
    }
}
