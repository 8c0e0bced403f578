// Stand-in for the vendor's WPF ribbon (Infragistics.Windows.Ribbon), which no package registry serves.
// Plain WPF controls with only the members the code calls: the ribbon, its groups and the gallery tool.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>The ribbon: a plain items control of tabs and groups.</summary>
    public class XamRibbon : ItemsControl
    {
    }

    /// <summary>A titled group of ribbon tools.</summary>
    public class RibbonGroup : HeaderedItemsControl
    {
        public string Id { get; set; }

        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }
    }

    /// <summary>The groups of one ribbon tab.</summary>
    public class RibbonGroupCollection : ObservableCollection<RibbonGroup>
    {
    }

    /// <summary>One picture of a gallery.</summary>
    public class GalleryItem : DependencyObject
    {
        public string Key { get; set; }

        public object Tag { get; set; }

        public string Text { get; set; }

        public ImageSource Image { get; set; }
    }

    /// <summary>The list a gallery tool holds; AddRange adds several items at once.</summary>
    public class GalleryItemCollection : ObservableCollection<GalleryItem>
    {
        public void AddRange(IEnumerable<GalleryItem> items)
        {
            foreach (GalleryItem item in items)
            {
                Add(item);
            }
        }
    }

    /// <summary>A gallery of items shown in columns.</summary>
    public class GalleryTool : Control
    {
        private readonly GalleryItemCollection _items = new GalleryItemCollection();

        public GalleryItemCollection Items
        {
            get { return _items; }
        }

        public int MaxPreviewColumns { get; set; }

        public int MinPreviewColumns { get; set; }

        public int PreferredDropDownColumns { get; set; }
    }
}
