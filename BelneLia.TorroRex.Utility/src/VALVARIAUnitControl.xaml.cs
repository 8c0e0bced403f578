/*
 * A drop-down editor that lets a user pick the unit of a grid cell or a column header and has the
 * value converted. When the data context changes, the unit list and the initial selection are
 * rebuilt through DataHandler from the tag and GroupList. Closing the drop-down hands the chosen
 * unit to a handler matched to the target: a plain unit handler for AdorningCell, a column-header
 * handler for AdorningControl. The result is reported through HideControl, whose isCommitChange
 * tells the host whether the value was rewritten. GroupList must be set before the data context,
 * since without it no units are loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for VALVARIAUnitControl.xaml
    /// </summary>
    public partial class VALVARIAUnitControl : UserControl, ICalculatePosition, IValvariaCompositeControl
    {
        /// <summary>
        /// Units offered in EnumBox; null or empty means the control has nothing to show, as
        /// CanShow checks.
        /// </summary>
        public static readonly DependencyProperty PropertyUnitsProperty = DependencyProperty.Register(
       "PropertyUnits",
       typeof(IEnumerable<IValvariaUnitValue>),
       typeof(VALVARIAUnitControl),
       new UIPropertyMetadata(null));

        /// <summary>
        /// The cell being edited; a change runs OnAdorningCellChanged to end the old cell's edit
        /// mode.
        /// </summary>
        public static readonly DependencyProperty AdorningCellProperty = DependencyProperty.Register(
       "AdorningCell",
       typeof(GridControlCell),
       typeof(VALVARIAUnitControl),
       new UIPropertyMetadata(null, OnAdorningCellChanged));

        /// <summary>
        /// Property groups the handler searches to find the tag's property and its units.
        /// </summary>
        public static readonly DependencyProperty GroupListProperty = DependencyProperty.Register(
        "GroupList",
        typeof(IEnumerable<IValvariaPropertyGroup>),
        typeof(VALVARIAUnitControl),
        new UIPropertyMetadata(null));


        public VALVARIAUnitControl()
        {
            this.InitializeComponent();

            // Both handlers are wired here, after InitializeComponent has created EnumBox.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(VALVARIAUnitControl_DataContextChanged);
            this.EnumBox.DropDownClosed += new EventHandler(EnumBox_DropDownClosed);

        }

        private void EnumBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox b = sender as ComboBox;
            // SelectedValue is null when nothing is picked, and DoHide then does nothing and
            // raises no event.
            IValvariaUnitValue tvalue = b.SelectedValue as IValvariaUnitValue;
            DoHide(b, tvalue);
        }

        private void DoHide(ComboBox sender, IValvariaUnitValue currentselunit)
        {
            // A cell target is checked first, so when both AdorningCell and AdorningControl are
            // set, the cell wins.
            if (currentselunit != null && AdorningCell != null)
            {
                // A handler left over from a header edit is swapped for a cell handler, so a cell
                // is never passed to a header handler.
                if (DataHandler == null || DataHandler is VALVARIAColumnHeaderUnitDataHandler)
                {
                    DataHandler = new VALVARIAUnitDataHandler();
                }

                // True means the cell value was rewritten in the chosen unit.
                bool isCommitChange = DataHandler.DoConvert(currentselunit, PropertyUnits, AdorningCell, this.DataContext as VALVARIADataTag);

                if (this.HideControl != null)
                {
                    this.HideControl(sender, new VALVARIAHideControlEventArgs()
                    {
                        AdorningCell = this.AdorningCell,
                        isCommitChange = isCommitChange
                    });
                }
            }
            else if (currentselunit != null && this.AdorningControl != null)
            {
                // DataHandler is typed as VALVARIAUnitDataHandler, so a header handler is created
                // here whenever the current handler is not already one.
                if (!(DataHandler is VALVARIAColumnHeaderUnitDataHandler))
                {
                    DataHandler = new VALVARIAColumnHeaderUnitDataHandler();
                }

                bool isCommitChange = DataHandler.DoConvert(currentselunit, PropertyUnits, AdorningControl, this.DataContext as VALVARIADataTag);

                if (this.HideControl != null)
                {
                    // No cell is reported here because the target was a header control.
                    this.HideControl(sender, new VALVARIAHideControlEventArgs()
                    {
                        AdorningCell = null,
                        isCommitChange = isCommitChange
                    });
                }
            }
        }

        /// <summary>
        /// Units and selection are reset first so a stale list never survives a data context that
        /// is null or not a VALVARIADataTag.
        /// </summary>
        private void VALVARIAUnitControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PropertyUnits = null;
            this.EnumBox.SelectedValue = null;

            // With a null context the list stays cleared and no handler is created.
            if (e.NewValue != null)
            {
                VALVARIADataTag tag = e.NewValue as VALVARIADataTag;

                if (this.GroupList == null)
                {
                    return;
                }

                if (tag == null)
                {
                    return;
                }

                if (DataHandler == null)
                {
                    DataHandler = new VALVARIAUnitDataHandler();
                }

                // The handler may return null, for example when the tag's property is not found in
                // GroupList; the selection then stays null.
                PropertyUnits = DataHandler.GetInitializedUnitList(tag, this.GroupList);

                if (PropertyUnits != null)
                {
                    this.EnumBox.SelectedValue = DataHandler.GetInitializedUnit(tag, PropertyUnits);
                }
            }
        }

        public bool CanShow()
        {
            // Count() enumerates the whole sequence; any unit at all makes the control showable.
            if (this.PropertyUnits == null ||
                this.PropertyUnits.Count() <= 0)
            {
                return false;
            }
            return true;
        }

        public Point CalculateAdornerLocation(AFAMUIElementAdorner<Control> adorner, System.Windows.Controls.DataGrid xamDataGrid, Control cvp)
        {
            ICalculatePosition calculate = new HorizontalAdorning();
            return calculate.CalculateAdornerLocation(adorner, xamDataGrid, cvp);
        }

        public IEnumerable<IValvariaUnitValue> PropertyUnits
        {
            get { return (IEnumerable<IValvariaUnitValue>)GetValue(PropertyUnitsProperty); }
            set { SetValue(PropertyUnitsProperty, value); }
        }

        public GridControlCell AdorningCell
        {
            get { return (GridControlCell)GetValue(AdorningCellProperty); }
            set { SetValue(AdorningCellProperty, value); }
        }

        static private void OnAdorningCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as VALVARIAUnitControl).OnAdorningCellChanged(args.OldValue as GridControlCell, args.NewValue as GridControlCell);
        }

        public void OnAdorningCellChanged(GridControlCell oldcell, GridControlCell newcell)
        {
            // Leaving a cell that is still editing ends its edit, but only when this control has
            // units to offer.
            if (oldcell != null && oldcell.IsInEditMode && this.CanShow())
            {
                oldcell.EndEditModeIfPossible(true);
            }
        }

        public IEnumerable<IValvariaPropertyGroup> GroupList
        {
            get { return (IEnumerable<IValvariaPropertyGroup>)GetValue(GroupListProperty); }
            set { SetValue(GroupListProperty, value); }
        }

        public System.Windows.Controls.Control AdorningControl { get; set; }

        private void EnumBox_SelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public void Hide(bool isAcceptChange)
        {
            if (this.HideControl != null)
            {
                // Hide reports no cell and lets the caller decide whether changes count as
                // committed.
                this.HideControl(this, new VALVARIAHideControlEventArgs()
                {
                    AdorningCell = null,
                    isCommitChange = isAcceptChange
                });
            }
        }

        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;

        public void InitializeControl(object datacontext)
        {
            // Units are cleared first; assigning a different DataContext then raises
            // DataContextChanged, which rebuilds them, while the same object raises no change and
            // leaves them empty.
            this.PropertyUnits = null;
            this.DataContext = datacontext;
        }

        public void EnableElement(bool isEnable, string name)
        {

        }

        /// <summary>
        /// Created on demand in DataContextChanged or DoHide when null; DoHide also swaps its kind
        /// to match the target.
        /// </summary>
        public VALVARIAUnitDataHandler DataHandler
        {
            get;
            set;
        }
    }
}
