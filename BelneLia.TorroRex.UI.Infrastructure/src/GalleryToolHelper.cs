using Infragistics.Windows.Ribbon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Attached property that fills a GalleryTool's items from a bound collection.
    /// </summary>
    public class GalleryToolHelper
    {
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.RegisterAttached("Items", typeof(ObservableCollection<GalleryItem>), typeof(GalleryToolHelper), new UIPropertyMetadata(null, OnItemsPropertyChanged));

        public static ObservableCollection<GalleryItem> GetItems(DependencyObject obj)
        {
            return (ObservableCollection<GalleryItem>)obj.GetValue(ItemsProperty);
        }

        public static void SetItems(DependencyObject obj, ObservableCollection<GalleryItem> value)
        {
            obj.SetValue(ItemsProperty, value);
        }

        private static void OnItemsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {

            // This property may only be set on a GalleryTool; any other target throws.
            GalleryTool galleryTool = obj as GalleryTool;
            if (galleryTool == null)
                throw new ArgumentException("Items can only be set on a GalleryTool.");

            // If we have new items to add to .. enable the gallery tool .. and add them!
            ObservableCollection<GalleryItem> newItems = e.NewValue as ObservableCollection<GalleryItem>;
            // A non-empty collection replaces the current items and enables the tool.
            if (newItems != null && newItems.Count > 0)
            {
                galleryTool.Items.Clear();
                galleryTool.Items.AddRange(newItems);
                galleryTool.IsEnabled = true;
                // Columns follow the item count, capped at four. For example, 3 items give 3
                // columns and 7 items give 4.
                if (newItems.Count < 4)
                {
                    galleryTool.MaxPreviewColumns = newItems.Count;
                    galleryTool.MinPreviewColumns = newItems.Count;
                    galleryTool.PreferredDropDownColumns = newItems.Count;
                }
                else
                {
                    galleryTool.MaxPreviewColumns = 4;
                    galleryTool.MinPreviewColumns = 4;
                    galleryTool.PreferredDropDownColumns = 4;
                }
            }

                
            // If we are to clear all items .. disable the whole gallery tool

            // When the cursor moves out of the ribbon, the gallery items are cleared already, so don't
            // need to clear again.
            else if (galleryTool.Items != null && galleryTool.Items.Count > 0)
            {
                // The existing items stay in the tool; only the tool is disabled.
                galleryTool.IsEnabled = false;
            }
           
        }
    }
}
