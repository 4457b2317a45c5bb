/*
 * Base for the COM-visible controls: a host asking about any interface is told that both option
 * bits are supported and enabled, and any request to change them succeeds.
 */
using System;
using System.Runtime.InteropServices;

namespace SOLRINIX
{
    /// <summary>
    /// ActiveX 控件基类：向宿主声明脚本调用与初始化均安全
    /// </summary>
    [ComVisible(true)]
    public abstract class ActiveXControl : IObjectSafety
    {
        const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 1;
        const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 2;
        const int S_OK = 0;

        public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            return S_OK;
        }

        /// <summary>
        /// Stores nothing, so a later Get still reports both bits.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            return S_OK;
        }
    }
}
