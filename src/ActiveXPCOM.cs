using System.Runtime.InteropServices;
using SOLRINIX.Device;
using System;

namespace SOLRINIX
{
    /// <summary>
    /// ActiveX 串口无线传输 用户嵌入的是接收端 发送端为专用发射设备
    /// </summary>
    [ComVisible(true), Guid("A5A896BE-830C-4a8f-B05D-F8EEECF25128"), ProgId("ActiveXPCOM")]
    public class ActiveXPCOM : LantaVex
    {
        public ActiveXPCOM()
        {
            // Type 0 must match the mode argument 0 that Connect passes to base.Connect.
            ADSio = new ADCom();
            // Subscribe only after ADSio is assigned, so the handler is attached to this ADCom.
            ADSio.StatusConnected += mStatusConnected;//跳转状态
            this.Type = 0;
        }

        /// <summary>
        /// 用户调用本方法 连接设置参数
        /// </summary>
        /// <param name="portname">com3</param>
        /// <param name="baudrate">串口波特率 9600</param>
        /// <returns></returns>
        public bool Connect(string portname, int baudrate)
        {
            // Any name containing "COM" in any case passes, e.g. "com3"; others return false, and
            // null throws.
            if (portname.ToUpper().Contains("COM"))
                return base.Connect(portname, baudrate, 0);
            else return false;
        }
    }
}
