/*
 * Has no members beyond its constructor, so publishing the event is itself the whole message.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Event parameter for event VALVARIAPimsBuildBuyTableEvent.
    //
    public class VALVARIAPimsBuildBuyTableEventArgs : EventArgs 
    {
        public VALVARIAPimsBuildBuyTableEventArgs()
            : base()
        {
        }
    }
}
