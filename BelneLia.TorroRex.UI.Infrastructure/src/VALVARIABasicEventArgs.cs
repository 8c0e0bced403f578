using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Base of the VALVARIA event arguments: the case the event is about.
    /// </summary>
    public class VALVARIABasicEventArgs : EventArgs
    {
        public Guid CaseId { get; set; }
    }
}
