/*
 * Interop struct pairing item and fetched-attribute counts with an array of DS_SELECTION entries.
 */
using System.Runtime.InteropServices;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DS_SELECTION_LIST
    {
        public uint cItems;
        public uint cFetchedAttributes;
        public DS_SELECTION[] aDsSelection;
    }
}
