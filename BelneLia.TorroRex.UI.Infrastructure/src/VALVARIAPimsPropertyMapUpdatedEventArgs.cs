/*
 * Has only a constructor and no data, so the event's arrival is the entire notification.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Event parameter for VALVARIAPimsPropertyMapUpdatedEvent.
    //
    public class VALVARIAPimsPropertyMapUpdatedEventArgs : EventArgs
    {
        public VALVARIAPimsPropertyMapUpdatedEventArgs()
            : base()
        {
        }
    }
}
