using Infragistics.Windows.Ribbon;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Get the plot collection
    /// </summary>
    public interface IValvariaPlotData
    {
        /// <summary>
        /// Get data object for motify the viewmodel,usually it's the nature of view model
        /// </summary>
        object GetPlotDataObject();

        /// <summary>
        /// Show Plot Gallery
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<GalleryItem> GetPlotItems();

        /// <summary>
        /// Here get collection data , It'll show in the Graph later
        /// </summary>
        IEnumerable<object> GetPlotAttachedData();
    }
}
