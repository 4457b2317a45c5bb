/*
 * Exposes a USB-backed LantaVex to COM in Type 0 mode; Connect discards its arguments and always
 * passes "AD", port 0 and mode 0 to the base class.
 */
using System.Runtime.InteropServices;

using SOLRINIX.Device;
using System;

namespace SOLRINIX
{
    /// <summary>
    /// ActiveX usb转串口无线传输 用户嵌入的是接收端 发送端为专用发射设备
    /// </summary>
    [ComVisible(true), Guid("A5A85489-9978-4f78-8376-32471D214693"), ProgId("ActiveXPUSB")]
    public class ActiveXPUSB : LantaVex
    {
        public ActiveXPUSB()
        {
            ADSio = new ADUsb();
            ADSio.StatusConnected += mStatusConnected;//跳转状态
            this.Type = 0;
        }

        public bool Connect(string name, int id)
        {
            return base.Connect("AD", 0, 0);
        }
    }
}
