using System;
using System.Windows;
using System.Windows.Controls;

using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIAButtonCell.xaml
    /// </summary>
    public partial class VALVARIAButtonCell : UserControl
    {
        /// <summary>
        /// Cell value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(VALVARIAButtonCell), 
            new UIPropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the VALVARIAButtonCell class.
        /// </summary>
        public VALVARIAButtonCell()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Execute command for remapping.
        /// </summary>
        /// <param name="sender">
        /// Remap button.
        /// </param>
        /// <param name="e">
        /// Event variables.
        /// </param>
        private void Remap(object sender, RoutedEventArgs e)
        {
            // A click does nothing unless the data context is a grid row whose item is a crude map
            // record. Any other row shape, or no row at all, is ignored.
            BindingDataRow dataRow = this.DataContext as BindingDataRow;
            if (dataRow == null)
            {
                return;
            }

            VALVARIADataRecord crudePimsProperty = dataRow.DataItem as VALVARIADataRecord;
            if (crudePimsProperty == null)
            {
                return;
            }

            // The record is the command parameter and this cell is the command target, so the
            // remap acts on the clicked row's crude.
            VALVARIAPimsCrudeMapGridControl.RemapCommand.Execute(crudePimsProperty, this);
        }

        /// <summary>
        /// Gets or sets value of Remap button.
        /// </summary>
        public Object Value
        {
            get { return (Object)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
