// Stand-in for Prism 2 (Microsoft.Practices.Composite), which no package registry serves.
// A small working replacement of the types the code names: the event aggregator with
// subscribe, publish, unsubscribe and filters, the presentation event, DelegateCommand<T>,
// IModule/ModuleAttribute and the logger facade. Written from its callers.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;

namespace Microsoft.Practices.Composite.Events
{
    /// <summary>Hands out one event object per event type.</summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>The thread a subscriber is called on.</summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    /// <summary>Identifies one subscription.</summary>
    public class SubscriptionToken
    {
    }

    /// <summary>Keeps the subscriptions of one event.</summary>
    public abstract class EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, object>> _subscriptions = new List<KeyValuePair<SubscriptionToken, object>>();

        protected SubscriptionToken InternalSubscribe(object subscription)
        {
            var token = new SubscriptionToken();
            lock (_subscriptions)
            {
                _subscriptions.Add(new KeyValuePair<SubscriptionToken, object>(token, subscription));
            }
            return token;
        }

        protected List<object> GetSubscriptions()
        {
            lock (_subscriptions)
            {
                return _subscriptions.ConvertAll(s => s.Value);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Key == token);
            }
        }

        protected void RemoveWhere(Predicate<object> match)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => match(s.Value));
            }
        }
    }

    /// <summary>Creates each event type once and hands the same object to every caller.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (!_events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}

namespace Microsoft.Practices.Composite.Presentation.Events
{
    using Microsoft.Practices.Composite.Events;

    /// <summary>An event whose payload is a TPayload; subscribers may filter what they receive.</summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private sealed class Subscription
        {
            public Action<TPayload> Action;
            public Predicate<TPayload> Filter;
            public ThreadOption Option;
        }

        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// keepSubscriberReferenceAlive is ignored, so every subscription keeps a strong reference
        /// to its action. In Prism, false keeps only a weak reference, so the subscriber can be
        /// collected without unsubscribing.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            return InternalSubscribe(new Subscription { Action = action, Filter = filter, Option = threadOption });
        }

        public virtual void Publish(TPayload payload)
        {
            foreach (Subscription s in GetSubscriptions())
            {
                if (s.Filter != null && !s.Filter(payload))
                {
                    continue;
                }
                if (s.Option == ThreadOption.BackgroundThread)
                {
                    ThreadPool.QueueUserWorkItem(_ => s.Action(payload));
                }
                else if (s.Option == ThreadOption.UIThread && _context != null)
                {
                    _context.Post(_ => s.Action(payload), null);
                }
                else
                {
                    s.Action(payload);
                }
            }
        }

        /// <summary>
        /// Every subscription whose action equals the given delegate is removed. Prism removes only
        /// the first match.
        /// </summary>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            RemoveWhere(s => Equals(((Subscription)s).Action, subscriber));
        }
    }
}

namespace Microsoft.Practices.Composite.Presentation.Commands
{
    /// <summary>A command that calls its execute and can-execute delegates with a typed parameter.</summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null)
            {
                throw new ArgumentNullException("executeMethod");
            }
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter == null ? default(T) : (T)parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter == null ? default(T) : (T)parameter);
        }
    }
}

namespace Microsoft.Practices.Composite.Modularity
{
    /// <summary>A module that the shell creates through the container and initializes.</summary>
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>Names a module class.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }
}

namespace Microsoft.Practices.Composite.Logging
{
    /// <summary>Kind of a log entry.</summary>
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    /// <summary>Priority of a log entry.</summary>
    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    /// <summary>Writes log entries.</summary>
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }
}
