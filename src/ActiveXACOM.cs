using System.Runtime.InteropServices;
using SOLRINIX.Device;
using System;

namespace SOLRINIX
{
    /// <summary>
    /// ActiveX 串口简单发射  用户只要连接能接收串口数据的设备 即可无线传输
    /// </summary>
    [ComVisible(true), Guid("A5A87875-180C-4fe2-88E8-2483026FE846"), ProgId("ActiveXACOM")]
    public class ActiveXACOM : LantaVex
    {
        /// <summary>
        /// Type 2 must match the mode argument 2 that Connect passes to base.Connect.
        /// </summary>
        public ActiveXACOM()
        {
            ADSio = new ADCom();
            // Subscribe only after ADSio is assigned, so the handler is attached to this ADCom.
            ADSio.StatusConnected += mStatusConnected;//跳转状态
            this.Type = 2;//串口发射
        }

        /// <summary>
        /// 用户调用本方法 连接设置参数
        /// </summary>
        /// <param name="portname">com3</param>
        /// <param name="baudrate">串口波特率 9600</param>
        /// <returns></returns>
        public bool Connect(string portname, int baudrate)
        {
            // Any name containing "COM" in any case passes, e.g. "com3"; other names return false,
            // and null throws.
            if (portname.ToUpper().Contains("COM"))
                return base.Connect(portname, baudrate, 2);
            else return false;
        }
    }
}
