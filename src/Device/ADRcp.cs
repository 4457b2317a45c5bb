using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 协议基类：组帧发送，接收数据分帧校验后触发 RxRspParsed
    /// 帧：0x02，地址（低字节在前），命令码，类型，长度 n，n 字节数据，异或校验
    /// </summary>
    public abstract class ADRcp
    {
        #region 常量
        const byte PKT_START = 0x02;
        public const byte TYPE_SET = 0x31;
        public const byte TYPE_GET = 0x32;
        const int HEADER_LENGTH = 6;       // start, address (2), code, type, length
        #endregion

        ADSio mSio;
        readonly List<byte> mRxBuffer = new List<byte>();

        public int Address = 0xFFFF;
        public string Mode = "";
        public string Version = "";
        public event EventHandler<ProtocolEventArg> RxRspParsed;

        /// <summary>
        /// Hooks this object's receiving onto the transport and off the one before. Setting the
        /// same transport again changes nothing, and the receive buffer is left alone, so it may
        /// be set from inside an RxRspParsed handler.
        /// </summary>
        public ADSio Sio
        {
            get { return this.mSio; }
            set
            {
                if (this.mSio == value)
                    return;
                if (this.mSio != null)
                    this.mSio.BytesReceived -= Sio_BytesReceived;
                this.mSio = value;
                if (value != null)
                    value.BytesReceived += Sio_BytesReceived;
            }
        }

        #region 发送
        public bool SendBytePkt(byte[] iData)
        {
            return this.mSio != null && this.mSio.bConnected && this.mSio.Send(iData);
        }

        public byte[] BuildCmdPacketByte(int address, byte type, byte code, byte[] payload)
        {
            int length = payload == null ? 0 : payload.Length;
            byte[] packet = new byte[HEADER_LENGTH + length + 1];
            packet[0] = PKT_START;
            packet[1] = (byte)address;
            packet[2] = (byte)(address >> 8);
            packet[3] = code;
            packet[4] = type;
            packet[5] = (byte)length;
            if (length > 0)
                Array.Copy(payload, 0, packet, HEADER_LENGTH, length);
            packet[packet.Length - 1] = CheckSum(packet, packet.Length - 1);
            return packet;
        }

        /// <summary>
        /// Sends a command to this object's address, its payload the parts one after another.
        /// </summary>
        internal bool SendCmd(byte type, byte code, params byte[][] parts)
        {
            byte[] payload = parts.Where(p => p != null).SelectMany(p => p).ToArray();
            return SendBytePkt(BuildCmdPacketByte(this.Address, type, code, payload));
        }
        #endregion

        #region 接收
        void Sio_BytesReceived(object sender, byte[] e)
        {
            lock (this.mRxBuffer)
            {
                this.mRxBuffer.AddRange(e);
                while (true)
                {
                    // Skip to the next start byte, then wait until the whole frame is there.
                    int start = this.mRxBuffer.IndexOf(PKT_START);
                    this.mRxBuffer.RemoveRange(0, start < 0 ? this.mRxBuffer.Count : start);
                    if (this.mRxBuffer.Count < HEADER_LENGTH + 1)
                        break;
                    int length = this.mRxBuffer[5];
                    if (this.mRxBuffer.Count < HEADER_LENGTH + length + 1)
                        break;
                    byte[] packet = this.mRxBuffer.GetRange(0, HEADER_LENGTH + length + 1).ToArray();
                    if (CheckSum(packet, packet.Length - 1) != packet[packet.Length - 1])
                    {
                        // A wrong check drops the frame: resync at the following start byte.
                        this.mRxBuffer.RemoveAt(0);
                        continue;
                    }
                    this.mRxBuffer.RemoveRange(0, packet.Length);
                    ProtocolStruct protocol = new ProtocolStruct();
                    protocol.Address = new byte[] { packet[1], packet[2] };
                    protocol.Code = packet[3];
                    protocol.Type = packet[4];
                    protocol.Length = length;
                    protocol.Payload = packet.Skip(HEADER_LENGTH).Take(length).ToArray();
                    RxRspParsed?.Invoke(this, new ProtocolEventArg(protocol));
                }
            }
        }
        #endregion

        static byte CheckSum(byte[] iData, int length)
        {
            byte check = 0;
            for (int i = 0; i < length; i++)
                check ^= iData[i];
            return check;
        }
    }
}
