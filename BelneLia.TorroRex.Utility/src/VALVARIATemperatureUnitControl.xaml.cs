/*
 * A WPF user control lets a user pick a temperature unit from a combo box that is shown as an
 * adorner over a data grid. When the selection changes or the drop-down closes, it looks for the
 * enclosing TemperatureColumnHeader, starting from AdorningControl, and passes it the chosen unit.
 * It then raises HideControl with a commit flag so the owner can remove the adorner. Placement is
 * delegated to HorizontalAdorning, and PropertyUnits holds the list of units offered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for VALVARIATemperatureUnitControl.xaml
    /// </summary>
    public partial class VALVARIATemperatureUnitControl : UserControl, ICalculatePosition, IValvariaCompositeControl
    {
        /// <summary>
        /// The Units DependencyProperty. The Units is holding the valid units.
        /// </summary>
        public static readonly DependencyProperty PropertyUnitsProperty = DependencyProperty.Register(
            "PropertyUnits", typeof(System.Collections.Generic.IEnumerable<IValvariaUnitValue>), typeof(VALVARIATemperatureUnitControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIATemperatureUnitControl "/> class.
        /// </summary>
        public VALVARIATemperatureUnitControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the valid units of property.
        /// </summary>
        /// <value>The units.</value>
        public System.Collections.Generic.IEnumerable<IValvariaUnitValue> PropertyUnits
        {
            // The value is stored in the registered dependency property, so it can be bound. It
            // defaults to null until a list of units is supplied.
            get { return (System.Collections.Generic.IEnumerable<IValvariaUnitValue>)GetValue(VALVARIATemperatureUnitControl.PropertyUnitsProperty); }
            set { SetValue(VALVARIATemperatureUnitControl.PropertyUnitsProperty, value); }
        }

        #region ICalculatePosition Members

        /// <summary>
        /// A new HorizontalAdorning is created on every call, and the point it computes from the
        /// adorner, grid and cell control is returned unchanged.
        /// </summary>
        public System.Windows.Point CalculateAdornerLocation(BelneLia.TorroRex.UI.Infrastructure.AFAMUIElementAdorner<Control> adorner,
                                                    System.Windows.Controls.DataGrid xamDataGrid,
                                                    System.Windows.Controls.Control cvp)
        {
            HorizontalAdorning adorning = new HorizontalAdorning();
            return adorning.CalculateAdornerLocation(adorner, xamDataGrid, cvp);
        }
        private void EnumBox_SelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboEditor = sender as ComboBox;
            IValvariaUnitValue currentselunit;           
            // Null when nothing is selected or the item is not an IValvariaUnitValue, and that
            // null is passed to the header.
            currentselunit = comboEditor.SelectedValue as IValvariaUnitValue;
            DoHide(comboEditor, currentselunit);
        }
       
        /// <summary>
        /// The header is updated before HideControl is raised. The event always carries
        /// isCommitChange true and a null AdorningCell.
        /// </summary>
        void DoHide(ComboBox sender, IValvariaUnitValue currentselunit)
        {
            // The search starts from AdorningControl, not from this control, so the header must
            // sit above the adorned control.
            TemperatureColumnHeader temperatureHeader = VALVARIAUtility.GetParentByType(this.AdorningControl, typeof(TemperatureColumnHeader)) as TemperatureColumnHeader;

            // If no header is found, the unit is not applied anywhere, but the hide event below is
            // still raised.
            if (temperatureHeader != null)
            {
                temperatureHeader.UpdateLUTempUnit(currentselunit);
            }

            // If no handler is attached, the control stays shown.
            if (this.HideControl != null)
                this.HideControl(sender, new VALVARIAHideControlEventArgs() { AdorningCell = null, isCommitChange = true, AdorningControl = this.AdorningControl });      
        }
   
        /// <summary>
        /// Unlike DoHide, this leaves the header alone. The caller's isAcceptChange becomes the
        /// event's commit flag.
        /// </summary>
        public void Hide(bool isAcceptChange)
        {
            object currentselunit = this.EnumBox.SelectedValue;

            if (this.HideControl != null)
                this.HideControl(this, new VALVARIAHideControlEventArgs() { AdorningCell = null, isCommitChange = isAcceptChange, AdorningControl = this.AdorningControl });
        }

        #endregion

        #region IValvariaCompositeControl Members

        /// <summary>
        /// The hide events raised here set AdorningCell to null rather than this property's value.
        /// </summary>
        public GridControlCell AdorningCell { get; set; }

        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;

        #endregion

        public void InitializeControl(object datacontext)
        {
        }

        public void EnableElement(bool isEnable,string name)
        {
         
        }

        public System.Windows.Controls.Control AdorningControl
        {
            get;
            set;
        }

        
        /// <summary>
        /// This takes the same path as a selection change. Closing the drop-down without picking a
        /// new item still sends the current SelectedValue to the header and commits it.
        /// </summary>
        private void EnumBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox comboEditor = sender as ComboBox;
            IValvariaUnitValue currentselunit;
            currentselunit = comboEditor.SelectedValue as IValvariaUnitValue;
            DoHide(comboEditor, currentselunit);
        }
    }
}
