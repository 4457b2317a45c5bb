/*
 * Exposes a USB-backed LantaVex to COM in Type 2 mode; Connect ignores both arguments and always
 * hands the base class the fixed name "AD", port 0 and mode 2.
 */
using System.Runtime.InteropServices;

using SOLRINIX.Device;
using System;

namespace SOLRINIX
{
    /// <summary>
    /// ActiveX usb转串口简单发射  用户只要连接能接收USB转串口数据的设备 即可无线传输  如果有多个usb串口 只会传输检测到的第一个
    /// </summary>
    [ComVisible(true), Guid("A5A8B05D-A48D-44f0-9F00-FB356BCC3112"), ProgId("ActiveXAUSB")]
    public class ActiveXAUSB : LantaVex
    {
        public ActiveXAUSB()
        {
            ADSio = new ADUsb();
            ADSio.StatusConnected += mStatusConnected;//跳转状态
            this.Type = 2;//usb模式
        }

        public bool Connect(string name, int id)
        {
            return base.Connect("AD", 0, 2);
        }
    }
}
