/*
 * Carries a single AssayName string, which is null until the publisher assigns it.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAPimsAddAssayToAllBranchesEventArgs : EventArgs
    {
        public String AssayName
        {
            get;
            set;
        }

        public VALVARIAPimsAddAssayToAllBranchesEventArgs()
            : base()
        {
        }
    }
}
