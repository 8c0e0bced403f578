/*
 * Holds one entry's swatch brush, description template and description object as plain values,
 * with the same property names as the color item control so a host can bind one to the other. The
 * properties raise no change notifications, so set the values before the item is bound.
 */
using System.Windows;
using System.Windows.Media;
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// previewItem class conatins object and its presenter style e.g. {xaml as presenter, color, description}
    /// </summary>
    public class VALVARIAColorDescriptionItem
    {
        private Brush _backgroundColor;
        public Brush BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }
        private DataTemplate _descriptionDataTemplate;
        public DataTemplate DescriptionDataTemplate
        {
            get { return _descriptionDataTemplate; }
            set { _descriptionDataTemplate = value; }
        }
        private object _description;
        public object Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public VALVARIAColorDescriptionItem()
        {
          
        }
    }
}
