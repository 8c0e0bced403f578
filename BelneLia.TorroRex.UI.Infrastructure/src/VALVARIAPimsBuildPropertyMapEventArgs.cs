/*
 * An empty payload; handlers get no values from it beyond the event having been raised.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Event parameter for event VALVARIAPimsBuildPropertyMapEvent.
    //
    public class VALVARIAPimsBuildPropertyMapEventArgs : EventArgs 
    {
        public VALVARIAPimsBuildPropertyMapEventArgs()
            : base()
        {
        }
    }
}
