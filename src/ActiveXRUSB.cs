using System;
using System.Runtime.InteropServices;

using SOLRINIX.Device;

namespace SOLRINIX
{
    /// <summary>
    /// ActiveX usb转串口无线传输 用户嵌入的是发送端 接收端为专用发射设备
    /// </summary>
    [ComVisible(true), Guid("A5A8346D-8A5C-4fca-9844-522677BC158A"), ProgId("ActiveXRUSB")]
    public class ActiveXRUSB : LantaVex
    {

        public ActiveXRUSB()
        {
            ADSio = new ADUsb();
            // Subscribe only after ADSio is assigned, so the handler is attached to this ADUsb.
            ADSio.StatusConnected += mStatusConnected;//跳转状态
            this.Type = 1;
        }

        /// <summary>
        /// 用户调用本方法 连接设置参数
        /// </summary>
        /// <param name="name">内部会自动寻找自已硬件上的</param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Connect(string name, int id)
        {
            // name and id are ignored. Every call passes "AD", 0 and mode 1, which matches Type.
            return base.Connect("AD", 0, 1);
        }
    }
}
