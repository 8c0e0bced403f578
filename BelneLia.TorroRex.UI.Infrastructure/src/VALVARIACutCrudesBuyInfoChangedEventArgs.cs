/*
 * Pairs a VmGuid with an IValvariaCutCrudesBuyTable through auto-properties, which hold Guid.Empty
 * and null until the publisher assigns them.
 */
using System;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Event parameter for event VALVARIACutCrudesBuyInfoChangedEvent.
    /// </summary>
    public class VALVARIACutCrudesBuyInfoChangedEventArgs : EventArgs 
    {
        public Guid VmGuid
        {
            get;
            set;
        }

        public IValvariaCutCrudesBuyTable BuyInfo
        {
            get;
            set;
        }

        public VALVARIACutCrudesBuyInfoChangedEventArgs()
		: base()
        {
        }
    }
}
