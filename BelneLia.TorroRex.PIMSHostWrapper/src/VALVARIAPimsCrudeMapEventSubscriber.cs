/*
 * Connects three event-aggregator events to handler delegates held in settable properties, one
 * property per event. SubscribeEvent registers whatever delegates the properties hold at that
 * moment. UnsubscribeEvent removes them by passing the same properties again. So the handlers must
 * be assigned before SubscribeEvent and left unchanged until UnsubscribeEvent, or the unsubscribe
 * call will not match the delegates that were registered.
 */
using System;
using System.Windows;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsCrudeMapEventSubscriber : IValvariaEventSubscriber
    {

        public void SubscribeEvent(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(AssayChangedEventHandler);
            eventAggregator.GetEvent<VALVARIAPimsRecutSetupAssayMapUpdatedEvent>().Subscribe(RecutSetupAssayMapUpdatedEventHandler);
            eventAggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Subscribe(OhHandleVALVARIAAssaySummaryChangeEvent);
        }

        public void UnsubscribeEvent(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(AssayChangedEventHandler);
            eventAggregator.GetEvent<VALVARIAPimsRecutSetupAssayMapUpdatedEvent>().Unsubscribe(RecutSetupAssayMapUpdatedEventHandler);
            eventAggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Unsubscribe(OhHandleVALVARIAAssaySummaryChangeEvent);
        }

        public Action<VALVARIAAssayChangeEventArgs> AssayChangedEventHandler { get; set; }

        public Action<VALVARIAPimsRecutSetupAssayMapUpdatedEventArgs> RecutSetupAssayMapUpdatedEventHandler { get; set; }

        public Action<VALVARIAAssaySummaryChangeEventArgs> OhHandleVALVARIAAssaySummaryChangeEvent { get; set; }
    }
}
