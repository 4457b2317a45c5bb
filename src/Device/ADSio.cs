/*
 * Base transport: a subclass's Open supplies the stream, and Connect stores it, raises
 * StatusConnected(true) and starts a background thread that reads until the stream ends or throws.
 * Send writes on the caller's thread. DisConnect and the end of the read thread both go through
 * Close, so whichever comes first disposes the stream and reports the line down.
 */
using System;
using System.IO;
using System.Threading;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 通信接口基类：打开连接，在线程上接收数据，发送数据
    /// </summary>
    public abstract class ADSio
    {
        Stream mStream;                   // null while not connected

        public bool bConnected { get; private set; }
        public event EventHandler<ConnectEventArg> StatusConnected;
        /// <summary>
        /// Raised on the read thread with the bytes of each read.
        /// </summary>
        public event EventHandler<byte[]> BytesReceived;

        /// <summary>
        /// Opens the connection; the constructors open nothing.
        /// </summary>
        protected abstract Stream Open(string hostOrCom, int baudOrPort);

        public void Connect(string hostOrCom, int baudOrPort)
        {
            Stream stream;
            try
            {
                stream = Open(hostOrCom, baudOrPort);
            }
            catch (Exception)
            {
                SetConnected(false);
                return;
            }
            this.mStream = stream;
            SetConnected(true);
            // The thread is given this stream, not the field, so when it ends it closes only its
            // own connection.
            new Thread(() => Receive(stream)) { IsBackground = true }.Start();
        }

        public void DisConnect()
        {
            Close(this.mStream);
        }

        public bool Send(byte[] iData)
        {
            try
            {
                // Without a connection mStream is null; the resulting exception is caught and
                // gives false.
                this.mStream.Write(iData, 0, iData.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void Receive(Stream stream)
        {
            byte[] buffer = new byte[1024];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Copied because buffer is overwritten by the next read while handlers may
                    // still hold the data.
                    byte[] data = new byte[count];
                    Array.Copy(buffer, data, count);
                    BytesReceived?.Invoke(this, data);
                }
            }
            catch (Exception)
            {
            }
            // The peer closed the line, or DisConnect closed it already.
            Close(stream);
        }

        void Close(Stream stream)
        {
            // Swaps the field to null only if it still holds this stream, so a second close, or an
            // old read thread after a later Connect, does nothing.
            if (stream != null && Interlocked.CompareExchange(ref this.mStream, null, stream) == stream)
            {
                stream.Dispose();
                SetConnected(false);
            }
        }

        void SetConnected(bool connected)
        {
            this.bConnected = connected;
            StatusConnected?.Invoke(this, new ConnectEventArg(connected));
        }
    }
}
