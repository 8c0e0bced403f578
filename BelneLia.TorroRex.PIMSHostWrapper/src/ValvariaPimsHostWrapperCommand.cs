/*
 * Plug-in command that is shown only in the PIMSView navigation context.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using System;


namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class ValvariaPimsHostWrapperCommand : ValvariaBasicPlugInCommand
    {
        /// <summary>
        /// The comparison is exact and case-sensitive, so null and any other value hide the
        /// command.
        /// </summary>
        public override bool IsShowInCurrentContext(string navtype)
        {
            if (string.Equals(navtype, "PIMSView"))
            {
                return true;
            }
            return false;
        }
    }
}
