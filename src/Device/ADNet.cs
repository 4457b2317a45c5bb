/*
 * Opens a TCP connection to the host and port and returns its network stream, which ADSio then
 * reads on its own thread and writes to.
 */
using System.IO;
using System.Net.Sockets;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 网口：TCP 客户端连接 ip 与端口
    /// </summary>
    public class ADNet : ADSio
    {
        protected override Stream Open(string hostOrCom, int baudOrPort)
        {
            TcpClient client = new TcpClient();
            client.Connect(hostOrCom, baudOrPort);
            return client.GetStream();
        }
    }
}
