using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Event.Metadata;
using BelneLia.TorroRex.UI.Infrastructure.Event.Database;
using BelneLia.TorroRex.UI.Infrastructure.Event.AssayImport;
using BelneLia.TorroRex.UI.Infrastructure.Event.AssayExport;
using BelneLia.TorroRex.UI.Infrastructure.Event.Calculator;
using BelneLia.TorroRex.UI.Infrastructure.Event.Utility;
using BelneLia.TorroRex.UI.Infrastructure.Event.Misc;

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
