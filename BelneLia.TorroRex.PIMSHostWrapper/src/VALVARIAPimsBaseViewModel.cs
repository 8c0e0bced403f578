/*
 * A view model base that keeps one event aggregator, moving event registration through overridable
 * hooks whenever the aggregator is replaced. It exposes two Visibility properties that raise
 * PropertyChanged on every set. It reads the current branch name from the table model of the
 * document resolved from the Unity container, and publishes a parameterless validate-recut event
 * through the aggregator.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using System.ComponentModel;
using Infra = BelneLia.TorroRex.UI.Infrastructure;
using UIInfra = BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System.Windows;
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsBaseViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        private IEventAggregator _eventAggregator;
        private Visibility _blankMapVisibility;

        /// <summary>
        ///  This property encapsulates the event aggregator object to register/unregister to the event.
        /// </summary>
        public IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }

            set
            {
                // Unregister the old event
                if (_eventAggregator != value)
                {
                    // The equality check means assigning the same aggregator again runs neither
                    // hook, so handlers are not registered twice. A null on either side skips only
                    // the matching hook.
                    if (_eventAggregator != null)
                        UnregisterEvents(_eventAggregator);
                    _eventAggregator = value;
                    if (_eventAggregator != null)
                        RegisterEvents(_eventAggregator);
                }
            }
        }


        /// <summary>
        /// Main content starts collapsed, while the blank map field keeps default(Visibility),
        /// which is Visible.
        /// </summary>
        private Visibility _mainContentVisibility = Visibility.Collapsed;

        public VALVARIAPimsBaseViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            // The container is set first because the EventAggregator setter calls RegisterEvents.
            // That call runs a subclass override before the subclass constructor body, and the
            // container is the only state the override can rely on at that point.
            UnityContainer = container;
            EventAggregator = eventAggregator;
        }

        /// <summary>
        /// This is a no-op hook that subclasses override to detach their handlers from the outgoing
        /// aggregator.
        /// </summary>
        protected virtual void UnregisterEvents(IEventAggregator aggregator)
        {
            return;

        }

        protected virtual void RegisterEvents(IEventAggregator aggregator)
        {
            return;
        }

        protected void PublishValidateRecutEvent()
        {
            // This needs a non-null EventAggregator, since it is dereferenced directly.
            var evt = EventAggregator.GetEvent<VALVARIAPimsValidateRecutEvent>();
            evt.Publish(new VALVARIAPimsValidateRecutEventArgs());

        }

        public Visibility BlankMapVisibility
        {
            get
            {
                return _blankMapVisibility;
            }
            set
            {
                _blankMapVisibility = value;
                // The notification is raised even when the value is unchanged.
                RaisePropertyChanged("BlankMapVisibility");
            }
        }

        public Visibility MainContentVisibility
        {
            get
            {
                return _mainContentVisibility;
            }
            set
            {
                _mainContentVisibility = value;
                RaisePropertyChanged("MainContentVisibility");
            }
        }

        protected string CurrentPimsBranchName
        {
            get
            {
                // The document is resolved on every read. If the table model is not a
                // VALVARIAPimsTableViewModel, including when it is null, the branch name is empty.
                if (UnityContainer.Resolve<IValvariaDocument>().GetPimsTableModel() is VALVARIAPimsTableViewModel tableViewModel)
                {
                    return tableViewModel.CurrentPimsBranchName;
                }
                return string.Empty;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so raising is skipped.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
