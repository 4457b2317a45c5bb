/*
 * Exposes a serial-port LantaVex to COM in Type 1 mode; Connect forwards the port name and baud
 * rate to the base class with mode 1.
 */
using System;
using System.Runtime.InteropServices;
using SOLRINIX.Device;

namespace SOLRINIX
{
    /// <summary>
    /// ActiveX 串口无线传输 用户嵌入的是发送端 接收端为专用发射设备
    /// </summary>
    [ComVisible(true), Guid("A5A8962F-9A87-4cc8-8740-ADFB98794356"), ProgId("ActiveXRCOM")]
    public class ActiveXRCOM : LantaVex
    {
        #region public 

        public ActiveXRCOM()
        {
            ADSio = new ADCom();
            ADSio.StatusConnected += mStatusConnected;//跳转状态
            this.Type = 1;
        }

        /// <summary>
        /// 用户调用本方法 连接设置参数
        /// </summary>
        /// <param name="portname">com3</param>
        /// <param name="baudrate">串口波特率 9600</param>
        /// <returns></returns>
        public bool Connect(string portname, int baudrate)
        {
            // Case-insensitive substring check: "com3" passes, while a name without "COM" returns
            // false before the base class is reached.
            if (portname.ToUpper().Contains("COM"))
                return base.Connect(portname, baudrate, 1);
            else return false;
        }
        #endregion
    }
}
