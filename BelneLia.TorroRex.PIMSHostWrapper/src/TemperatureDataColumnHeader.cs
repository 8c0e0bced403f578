using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Header of a data column of the calibration product grids that shows its temperature: the
    /// column's data tag (the Tag of its DataContext) with its temperature unit.
    /// </summary>
    public class TemperatureDataColumnHeader : UserControl
    {
        public static readonly DependencyProperty DataTagProperty = DependencyProperty.Register("DataTag", typeof(VALVARIADataTag), typeof(TemperatureDataColumnHeader),
            new UIPropertyMetadata(null, (d, e) => ((TemperatureDataColumnHeader)d).Content = e.NewValue == null ? null : ((TemperatureDataColumnHeader)d).Text((VALVARIADataTag)e.NewValue)));

        public TemperatureDataColumnHeader()
        {
            BindingOperations.SetBinding(this, DataTagProperty, new Binding { Path = new PropertyPath("Tag") });
        }

        public VALVARIADataTag DataTag
        {
            get { return (VALVARIADataTag)GetValue(DataTagProperty); }
            set { SetValue(DataTagProperty, value); }
        }

        /// <summary>
        /// Lets go of the column it was bound to.
        /// </summary>
        public void Closing()
        {
            BindingOperations.ClearBinding(this, DataTagProperty);
            DataContext = null;
        }

        private string Text(VALVARIADataTag tag)
        {
            if (tag.CutDescription == null)
            {
                return null;
            }
            return tag.CutDescription.TemperatureUnit == null ? tag.CutDescription.Name : tag.CutDescription.Name + " (" + tag.CutDescription.TemperatureUnit.Name + ")";
        }
    }
}
