/*
 * Interop struct for one scope: three flag words, an embedded filter block, two wide strings and a
 * result word, in fixed sequential order.
 */
using System;
using System.Runtime.InteropServices;


namespace BelneLia.TorroRex.UI.Infrastructure
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_SCOPE_INIT_INFO
    {
        public uint cbSize;
        public uint flType;
        public uint flScope;
        /// <summary>
        /// FilterFlags is embedded by value, so its four flag words sit inline in this layout.
        /// </summary>
        [MarshalAs(UnmanagedType.Struct)] public DSOP_FILTER_FLAGS FilterFlags;
        [MarshalAs(UnmanagedType.LPWStr)] public string pwzDcName;
        [MarshalAs(UnmanagedType.LPWStr)] public string pwzADsPath;
        public uint hr;
    }
}
