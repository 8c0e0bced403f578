using System.ComponentModel;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The recut template of a branch: how the cuts are separated (sharply by the cut points,
    /// or sloppily by the fractionation model) and the tables kept for export.
    /// </summary>
    public class VALVARIATemplate : IValvariaTemplate, INotifyPropertyChanged
    {
        private bool _isSharpSeparation = true;
        private bool _isSloppySeparation;

        public VALVARIATemplate(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
        }

        public IUnityContainer UnityContainer { get; private set; }

        public IEventAggregator EventAggregator { get; private set; }

        public bool IsSharpSeparation
        {
            get { return _isSharpSeparation; }
            set
            {
                _isSharpSeparation = value;
                OnPropertyChanged("IsSharpSeparation");
            }
        }

        public bool IsSloppySeparation
        {
            get { return _isSloppySeparation; }
            set
            {
                _isSloppySeparation = value;
                OnPropertyChanged("IsSloppySeparation");
            }
        }

        /// <summary>
        /// The crude cutting results kept for export.
        /// </summary>
        public BindingDataTable PreviewForExport { get; set; }

        /// <summary>
        /// The swing cut map kept for export.
        /// </summary>
        public BindingDataTable SwingCutMap { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
