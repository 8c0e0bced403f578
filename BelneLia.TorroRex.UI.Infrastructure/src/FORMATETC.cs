/*
 * Plain struct with default sequential layout, so field order matters to native callers.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    internal struct FORMATETC
    {
        public int cfFormat;
        public IntPtr ptd;
        public uint dwAspect;
        public int lindex;
        public uint tymed;
    }
}
