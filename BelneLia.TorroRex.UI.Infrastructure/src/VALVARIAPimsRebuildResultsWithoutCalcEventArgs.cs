/*
 * Declares nothing but a constructor, so the event carries no data; the CommonShell import is not
 * used by any member.
 */
using System;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    // <summary>
    //  Event parameter for event VALVARIAPimsRebuildResultsWithoutCalcEvent.
    // </summary>
    public class VALVARIAPimsRebuildResultsWithoutCalcEventArgs : EventArgs 
    {
        public VALVARIAPimsRebuildResultsWithoutCalcEventArgs()
            : base()
        {
        }
    }
}
