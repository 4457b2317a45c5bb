using SOLRINIX.Device;
using System;
using System.Runtime.InteropServices;

namespace SOLRINIX
{
    /// <summary>
    /// ActiveX 网口简单发射  用户只要连接 服务端的ip 端口号
    /// </summary>
    [ComVisible(true), Guid("A5A8B850-2291-41a1-B7A9-A7C325906DEB"), ProgId("ActiveXANET")]
    public class ActiveXANET : LantaVex
    {

        public ActiveXANET()
        {
            ADSio = new ADNet();
            // Subscribe only after ADSio is assigned, so the handler is attached to this ADNet.
            ADSio.StatusConnected += mStatusConnected;//跳转状态
            this.Type = 2;//网口发射
        }

        /// <summary>
        /// 用户调用本方法 连接设置参数
        /// </summary>
        /// <param name="ip">ip地址</param>
        /// <param name="ipport">端口号</param>
        /// <returns></returns>
        public bool Connect(string ip, int ipport)
        {
            // A string that IsIPv4 rejects returns false without calling base.Connect.
            if (!IsIPv4(ip))
                return false;
            // Mode 2 matches the Type set in the constructor.
            return base.Connect(ip, ipport, 2);
        }
    }
}
