/*
 * Carries no data; the publication of the event alone forms the request.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIASaveCaseFileEventArgs : EventArgs 
    {
        public VALVARIASaveCaseFileEventArgs()
		: base()
        {
        }
    }
}
