/*
 * Opens a serial port by name at the given baud and returns its base stream, which ADSio then
 * reads and writes.
 */
using System.IO;
using System.IO.Ports;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 串口：按名称（或路径）与波特率打开
    /// </summary>
    public class ADCom : ADSio
    {
        protected override Stream Open(string hostOrCom, int baudOrPort)
        {
            SerialPort port = new SerialPort(hostOrCom, baudOrPort);
            port.Open();
            return port.BaseStream;
        }
    }
}
