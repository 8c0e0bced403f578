using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure.Events
{
    /// <summary>
    /// VALVARIA UI Event to save back up grid width.
    /// </summary>
    public class VALVARIAGridBackUpColumnWidthEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the VmId.
        /// </summary>
        public Guid VmId { get; set; }

        /// <summary>
        /// Gets or sets the grid column widths.
        /// </summary>
        public Dictionary<int, double> ColumnWidths { get; set; }
    }
}
