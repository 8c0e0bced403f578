/*
 * Declares the COM interface of the directory object picker: Initialize configures it, then
 * InvokeDialog shows it and returns the selection as an IDataObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;


namespace BelneLia.TorroRex.UI.Infrastructure {
    #region Selct Ad user ComObject define
    [ComImport]
    [Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDsObjectPicker {
        [PreserveSig]
        int Initialize(ref DSOP_INIT_INFO pInitInfo);

        [PreserveSig]
        int InvokeDialog(IntPtr HWND, out IDataObject lpDataObject);
    }
    #endregion
}
