/*
 * Ribbon command for the library add-ins, shown only when the navigation type is exactly
 * "CaseView" or "Context".
 */
using System;

namespace BelneLia.TorroRex.LibraryMigration
{
    using UI.Infrastructure;

    public class ValvariaLMPlugInCommand : ValvariaBasicPlugInCommand
    {
        public override bool IsShowInCurrentContext(string navtype)
        {
            if (string.Equals(navtype, "CaseView")
                || string.Equals(navtype, "Context"))
                return true;
            else
                return false;
        }


    }
}
