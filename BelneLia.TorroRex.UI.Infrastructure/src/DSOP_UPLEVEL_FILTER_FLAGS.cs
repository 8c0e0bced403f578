/*
 * Three 32-bit flag words laid out in sequence for interop, embedded inside DSOP_FILTER_FLAGS.
 */
using System.Runtime.InteropServices;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_UPLEVEL_FILTER_FLAGS
    {
        public uint flBothModes;
        public uint flMixedModeOnly;
        public uint flNativeModeOnly;
    }
}
