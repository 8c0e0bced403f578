/*
 * Interop struct for one selected item: four wide-character strings, a raw pointer and a scope
 * flag word, in fixed sequential order.
 */
using System;
using System.Runtime.InteropServices;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DS_SELECTION
    {
        [MarshalAs(UnmanagedType.LPWStr)] public string pwzName;
        [MarshalAs(UnmanagedType.LPWStr)] public string pwzADsPath;
        [MarshalAs(UnmanagedType.LPWStr)] public string pwzClass;
        [MarshalAs(UnmanagedType.LPWStr)] public string pwzUPN;
        /// <summary>
        /// Kept as a raw pointer, so reading the fetched attributes needs manual marshaling.
        /// </summary>
        public IntPtr pvarFetchedAttributes;
        public uint flScopeType;
    }
}
