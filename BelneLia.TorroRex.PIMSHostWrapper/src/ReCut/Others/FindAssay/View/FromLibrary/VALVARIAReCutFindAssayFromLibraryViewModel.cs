/*
 * Holds the Unity container and event aggregator handed to the constructor, exposes them as
 * read/write properties, and offers change notification through PropertyChanged.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper.ReCut.Others.FindAssay.View.FromLibrary
{
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Unity;
    using System.ComponentModel;

    class VALVARIAReCutFindAssayFromLibraryViewModel : INotifyPropertyChanged
    {
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Initializes a new instance of VALVARIAReCutFindAssayFromLibraryViewModel 
        /// </summary>
        public VALVARIAReCutFindAssayFromLibraryViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {            
            // Assigns through the properties rather than the fields, so setter logic also runs at
            // construction; null arguments are stored unchecked.
            UnityContainer = container;
            EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Unity container type.
        /// </summary>
        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }

        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set { _eventAggregator = value; }
        }

        #region Notify Property Changed

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when nothing is subscribed, since invoking a null event delegate
            // throws NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
