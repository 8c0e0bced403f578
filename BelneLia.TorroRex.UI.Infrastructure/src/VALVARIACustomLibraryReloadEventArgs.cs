/*
 * Carries one string, DataType, which stays null until the publisher assigns it.
 */
using System;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIACustomLibraryReloadEventArgs : EventArgs
    {
        public String DataType { get; set; }

        public VALVARIACustomLibraryReloadEventArgs()
            : base()
        {
           
        }
    }
}
