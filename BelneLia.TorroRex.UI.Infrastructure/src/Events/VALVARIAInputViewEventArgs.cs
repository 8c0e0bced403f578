using System;

namespace BelneLia.TorroRex.UI.Infrastructure.Events
{
    /// <summary>
    /// VALVARIA UI Event arguments for events raised and subscribed to by the inputs
    /// </summary>
    public class VALVARIAInputViewEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets AssayId
        /// </summary>
        public Guid AssayId { get; set; }
    }
}
