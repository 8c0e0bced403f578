/*
 * Contains nothing but a constructor, so the event carries no data to its handlers.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Event parameter for event VALVARIAPimsBuildCrudeMapEvent.
    //
    public class VALVARIAPimsBuildCrudeMapEventArgs : EventArgs 
    {
        public VALVARIAPimsBuildCrudeMapEventArgs()
            : base()
        {
        }
    }
}
