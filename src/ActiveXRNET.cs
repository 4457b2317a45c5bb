using SOLRINIX.Device;
using System;
using System.Runtime.InteropServices;

namespace SOLRINIX
{
    /// <summary>
    /// ActiveX 网口无线传输 用户嵌入的是发送端 接收端为专用发射设备
    /// </summary>
    [ComVisible(true), Guid("A5A82505-7C0D-45f1-9B94-A25B46067C40"), ProgId("ActiveXRNET")]
    public class ActiveXRNET : LantaVex
    {
        public ActiveXRNET()
        {
            ADSio = new ADNet();
            // Subscribe only after ADSio is assigned, so the handler is attached to this ADNet.
            ADSio.StatusConnected += mStatusConnected;//跳转状态
            this.Type = 1;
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
            // Mode 1 matches the Type set in the constructor.
            return base.Connect(ip, ipport, 1);
        }
    }
}
