/*
 * Sequential interop struct. Its string is marshaled as a wide-character pointer and its two
 * IntPtr fields refer to unmanaged memory, so field order and types must stay fixed.
 */
using System;
using System.Runtime.InteropServices;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_INIT_INFO
    {
        public uint cbSize;
        [MarshalAs(UnmanagedType.LPWStr)] public string pwzTargetComputer;
        public uint cDsScopeInfos;
        public IntPtr aDsScopeInfos;
        public uint flOptions;
        public uint cAttributesToFetch;
        public IntPtr apwzAttributeNames;
    }
}
