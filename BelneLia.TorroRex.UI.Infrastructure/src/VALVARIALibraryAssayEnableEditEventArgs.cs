/*
 * Carries only an AssayID, which is Guid.Empty until set, on top of VALVARIABasicEventArgs.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIALibraryAssayEnableEditEventArgs : VALVARIABasicEventArgs
    {
        public Guid AssayID
        {
            get;
            set;
        }

        public VALVARIALibraryAssayEnableEditEventArgs()
            : base()
        {
        }
    }
}
