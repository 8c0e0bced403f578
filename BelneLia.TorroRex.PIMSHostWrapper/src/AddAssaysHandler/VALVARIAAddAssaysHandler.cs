/*
 * Groups five add-assays sub-handlers under one object and injects dependencies into them from the
 * Unity container. The sub-handlers are created eagerly along with their owner, and setting
 * Container runs BuildUp on each one. VALVARIAAddAssaysHandlerBase gives a handler an empty,
 * overridable response to VALVARIAAddAssaysEvent. It moves its subscription to each newly injected
 * event aggregator, and resolves the current document, case and options from its container on
 * every read.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper.AddAssaysHandler
{
    public class VALVARIAAddAssaysHandler
    {
        private IUnityContainer _container;
        [Dependency]
        public IUnityContainer Container
        {
            get { return _container; }
            set 
            { 
                _container = value;
                // BuildUp fills the [Dependency] members of objects that already exist, so the
                // getters below keep returning these same instances. Setting the container again
                // repeats the injection on them.
                _container.BuildUp(RecutNeededHandler);
                _container.BuildUp(CrdDistlHandler);
                _container.BuildUp(BuyHandler);
                _container.BuildUp(SetupHandler);
                _container.BuildUp(CrudeMapHandler);
            }
        }

        private IEventAggregator _eventAggregator;
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set { _eventAggregator = value; }
        }

        /// <summary>
        /// Created with the owner, before any container exists, so until Container is set these
        /// handlers have had no dependencies injected.
        /// </summary>
        private VALVARIAAddAssaysCrudeMapHandler _crudeMapHandler = new VALVARIAAddAssaysCrudeMapHandler();
        public VALVARIAAddAssaysCrudeMapHandler CrudeMapHandler
        {
            get { return _crudeMapHandler; }
        }

        private VALVARIAAddAssaysSetupHandler _setupHandler = new VALVARIAAddAssaysSetupHandler();
        public VALVARIAAddAssaysSetupHandler SetupHandler
        {
            get { return _setupHandler; }
        }

        private VALVARIAAddAssaysBuyHandler _buyHandler = new VALVARIAAddAssaysBuyHandler();
        public VALVARIAAddAssaysBuyHandler BuyHandler
        {
            get { return _buyHandler; }
        }

        private VALVARIAAddAssayCrdDistlHandler _crdDistlHandler = new VALVARIAAddAssayCrdDistlHandler();
        public VALVARIAAddAssayCrdDistlHandler CrdDistlHandler
        {
            get { return _crdDistlHandler; }
        }

        private VALVARIAAddAssaysRecutNeededHandler _recutNeededHandler = new VALVARIAAddAssaysRecutNeededHandler();
        public VALVARIAAddAssaysRecutNeededHandler RecutNeededHandler
        {
            get { return _recutNeededHandler; }
        }
    }

    public class VALVARIAAddAssaysHandlerBase
    {
        private IEventAggregator _eventAggregator;
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set 
            { 
                // Unsubscribing from the previous aggregator before subscribing to the new one
                // means a repeated injection leaves a single subscription, not two. On the first
                // injection the old value is null and the helper returns at once.
                UnsubscribeEvent(_eventAggregator);
                _eventAggregator = value;
                SubscribeEvent(_eventAggregator);
            }
        }

        protected virtual void UnsubscribeEvent(IEventAggregator eventAggregator)
        {
            if (null == eventAggregator) return;
            eventAggregator.GetEvent<VALVARIAAddAssaysEvent>().Unsubscribe(AddAssaysEventHandler);
        }

        protected virtual void SubscribeEvent(IEventAggregator eventAggregator)
        {
            if (null == eventAggregator) return;
            eventAggregator.GetEvent<VALVARIAAddAssaysEvent>().Subscribe(AddAssaysEventHandler);
        }

        /// <summary>
        /// Empty by default, so the event is ignored unless a derived class overrides this.
        /// Subscribe and unsubscribe both pass this same method as the delegate.
        /// </summary>
        public virtual void AddAssaysEventHandler(VALVARIAAddAssaysEventArgs e)
        {
        }

        protected IValvariaDocument Document
        {
            get
            {
                // Nothing is cached: every read resolves again from the container and yields null
                // while no container has been injected, and ValvariaCase passes that null on too.
                var container = Container;
                if (null == container) return null;
                return container.Resolve<IValvariaDocument>();
            }
        }

        protected Infrastructure.IValvariaCase ValvariaCase
        {
            get
            {
                var document = Document;
                if (null == document) return null;
                return document.GetCurrentCase();
            }
        }

        protected IValvariaOptions ValvariaOptions
        {
            get
            {
                var container = Container;
                if (null == container) return null;
                return container.Resolve<IValvariaOptions>();
            }
        }

        [Dependency]
        public IUnityContainer Container { get; set; }
    }
}
