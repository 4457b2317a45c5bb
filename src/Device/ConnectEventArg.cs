using System;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 连接状态变化
    /// </summary>
    public class ConnectEventArg : EventArgs
    {
        /// <summary>
        /// true: the transport is now connected
        /// </summary>
        public bool Connected;

        public ConnectEventArg(bool connected)
        {
            this.Connected = connected;
        }
    }
}
