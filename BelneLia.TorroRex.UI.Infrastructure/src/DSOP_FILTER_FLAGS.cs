/*
 * Interop struct pairing uplevel filter words with a downlevel flag word, in fixed sequential
 * order.
 */
using System.Runtime.InteropServices;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_FILTER_FLAGS
    {
        public DSOP_UPLEVEL_FILTER_FLAGS Uplevel;
        public uint flDownlevel;
    }
}
