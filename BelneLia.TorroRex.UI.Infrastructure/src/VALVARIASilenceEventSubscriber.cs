using BelneLia.TorroRex.Infrastructure;

using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A subscriber that registers no events, for places that need an IValvariaEventSubscriber but
    /// should stay silent.
    /// </summary>
    public class VALVARIASilenceEventSubscriber : IValvariaEventSubscriber
    {
        public void SubscribeEvent(IEventAggregator eventAggregator)
        {
        }

        public void UnsubscribeEvent(IEventAggregator eventAggregator)
        {
        }
    }
}
