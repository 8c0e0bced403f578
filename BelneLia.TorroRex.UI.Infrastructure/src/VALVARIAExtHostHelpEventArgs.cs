/*
 * Carries a single HelpId string, which is null until the publisher sets it, as the whole payload
 * of VALVARIAExtHostHelpEvent.
 */
using System;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Event parameter for event VALVARIAExtHostHelpEvent.
    /// </summary>
    public class VALVARIAExtHostHelpEventArgs : EventArgs
    {
        public String HelpId 
        {
            get;
            set;
        }

        public VALVARIAExtHostHelpEventArgs()
            : base()
        {
        }
    }
}
