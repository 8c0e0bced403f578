/*
 * Declares no fields or properties; subscribers receive only the fact that the event was
 * published.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    //
    //  Summary:
    //      Event parameter for event VALVARIAPimsBuildCrdDistlTableEvent.
    //
    public class VALVARIAPimsBuildCrdDistlTableEventArgs : EventArgs 
    {
        public VALVARIAPimsBuildCrdDistlTableEventArgs()
            : base()
        {
        }
    }
}
