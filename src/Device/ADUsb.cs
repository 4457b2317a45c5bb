using System;
using System.IO;
using System.Linq;

namespace SOLRINIX.Device
{
    /// <summary>
    /// USB 转串口：使用检测到的第一个 USB 串口
    /// </summary>
    public class ADUsb : ADCom
    {
        const string USB_SERIAL_DIR = "/dev/serial/by-id";

        /// <summary>
        /// Takes the first adapter, in name order, whose name contains the name given, else the
        /// first adapter, and opens it at 9600 baud.
        /// </summary>
        protected override Stream Open(string hostOrCom, int baudOrPort)
        {
            string[] ports = Directory.GetFileSystemEntries(USB_SERIAL_DIR).OrderBy(p => p, StringComparer.Ordinal).ToArray();
            string port = ports.FirstOrDefault(p => Path.GetFileName(p).Contains(hostOrCom)) ?? ports.First();
            return base.Open(port, 9600);
        }
    }
}
