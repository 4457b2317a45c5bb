/*
 * One parsed reply frame, filled by ADRcp's receiver and passed to RxRspParsed handlers inside a
 * ProtocolEventArg; Length always equals Payload's length.
 */
using System;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 一帧应答：地址（低字节在前）、命令码、类型、数据
    /// </summary>
    public struct ProtocolStruct
    {
        public byte[] Address;
        public byte Code;
        public byte Type;
        public int Length;
        public byte[] Payload;
    }

    public class ProtocolEventArg : EventArgs
    {
        public ProtocolStruct Protocol;

        public ProtocolEventArg(ProtocolStruct protocol)
        {
            this.Protocol = protocol;
        }
    }
}
