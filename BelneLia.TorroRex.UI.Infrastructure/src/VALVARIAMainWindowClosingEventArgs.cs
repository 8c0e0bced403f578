/*
 * Holds no data, so the event's publication alone serves as the signal.
 */
using System;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAMainWindowClosingEventArgs : EventArgs
    {
       

        public VALVARIAMainWindowClosingEventArgs()
            : base()
        {
           
        }
    }
}
