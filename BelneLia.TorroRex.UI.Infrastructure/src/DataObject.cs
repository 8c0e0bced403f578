/*
 * Declares the COM interop types for reading data out of an OLE data object: storage medium kinds,
 * the medium struct, and the IDataObject interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure {
    #region IDataObject ComObject defines
    /// <summary>
    /// Medium kinds are single bits, so they can be ORed into a mask; TYMED_NULL, zero, means no
    /// medium.
    /// </summary>
    internal enum TYMED {
        TYMED_HGLOBAL = 1,
        TYMED_FILE = 2,
        TYMED_ISTREAM = 4,
        TYMED_ISTORAGE = 8,
        TYMED_GDI = 16,
        TYMED_MFPICT = 32,
        TYMED_ENHMF = 64,
        TYMED_NULL = 0
    }

    /// <summary>
    /// tymed holds a TYMED value as an unsigned integer and names what hGlobal refers to.
    /// </summary>
    internal struct STGMEDIUM {
        public UInt32 tymed;
        public IntPtr hGlobal;
        public object pUnkForRelease;
    }

    /// <summary>
    /// With ComImport and InterfaceIsIUnknown, methods map to vtable slots in declared order, so
    /// reordering or removing one breaks every later call.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000010e-0000-0000-C000-000000000046")]
    internal interface IDataObject {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT as an int instead of throwing on failure.
        /// </summary>
        [PreserveSig]
        int GetData(ref FORMATETC pFormatEtc, ref STGMEDIUM pMedium);

        /// <summary>
        /// Without PreserveSig, a failing HRESULT from GetDataHere surfaces as an exception.
        /// </summary>
        void GetDataHere(ref FORMATETC pFormatEtc, ref STGMEDIUM pMedium);

        [PreserveSig]
        int QueryGetData(IntPtr pFormatEtc);

        [PreserveSig]
        int GetCanonicalFormatEtc(IntPtr pFormatEtcIn, IntPtr pFormatEtcOut);

        [PreserveSig]
        int SetData(IntPtr pFormatEtc, IntPtr pMedium, int fRelease);

        [PreserveSig]
        int EnumFormatEtc(UInt32 dwDirection, IntPtr ppEnumFormatEtc);

        [PreserveSig]
        int DAdvise(IntPtr pFormatEtc, UInt32 advf, IntPtr pAdvSink, ref UInt32 pdwConnection);

        [PreserveSig]
        int DUnadvise(UInt32 dwConnection);

        [PreserveSig]
        int EnumDAdvise(IntPtr ppEnumAdvise);
    }
    #endregion
}
