namespace BelneLia.TorroRex.UI.Infrastructure
{
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// Defines object who can subscribe to core application events.
    /// </summary>
    public interface IValvariaEventSubscriber
    {
        /// <summary>
        /// Subscribes the event.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        void SubscribeEvent(IEventAggregator eventAggregator);

        /// <summary>
        /// Unsubscribes the event.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        void UnsubscribeEvent(IEventAggregator eventAggregator);
    }
}
