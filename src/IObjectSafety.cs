/*
 * Declares the COM IObjectSafety interface under its well-known IID, through which a host queries
 * and sets an object's scripting-safety options.
 */
using System;
using System.Runtime.InteropServices;

namespace SOLRINIX
{
    [ComImport, Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {

        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing.
        /// </summary>
        [PreserveSig]
        int GetInterfaceSafetyOptions([In]  ref Guid riid,
              [MarshalAs(UnmanagedType.U4)]  ref int pdwSupportedOptions,
              [MarshalAs(UnmanagedType.U4)]  ref int pdwEnabledOptions);

        [PreserveSig]
        int SetInterfaceSafetyOptions([In]  ref Guid riid,
              [MarshalAs(UnmanagedType.U4)]  int dwOptionSetMask,
              [MarshalAs(UnmanagedType.U4)]  int dwEnabledOptions);
    }
}
