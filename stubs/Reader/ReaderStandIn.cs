// Stand-in for the RFID reader device: it is not part of the library. It answers the frames
// of shared/PROTOCOL.md over TCP on 127.0.0.1, or on the device end of a serial line, so that
// the controls can run on a machine without a reader.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SOLRINIX.Stubs
{
    /// <summary>
    /// A reader of one mode (P passive, A active, R chip) with its tags in the field; what is set
    /// is kept across connections.
    /// </summary>
    public class ReaderStandIn
    {
        const byte TYPE_SET = 0x31;
        const byte REPLY_DONE = 0x00;
        const byte REPLY_REFUSED = 0x01;

        readonly char mMode;
        int mAddress;
        readonly List<byte[]> mEpcs, mIso6bs, mCards;
        readonly Dictionary<string, byte[]> mStored = new Dictionary<string, byte[]>();
        readonly Dictionary<string, byte[]> mMemories = new Dictionary<string, byte[]>();
        readonly List<Stream> mStreams = new List<Stream>();
        TcpListener mListener;

        public ReaderStandIn(char mode, int address, List<byte[]> epcs, List<byte[]> iso6bs, List<byte[]> cards)
        {
            this.mMode = mode;
            this.mAddress = address;
            this.mEpcs = epcs;
            this.mIso6bs = iso6bs;
            this.mCards = cards;
        }

        /// <summary>
        /// Listens on 127.0.0.1 (port 0: a free one) and returns the port.
        /// </summary>
        public int ListenTcp(int port)
        {
            this.mListener = new TcpListener(IPAddress.Loopback, port);
            this.mListener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                        Serve(this.mListener.AcceptTcpClient().GetStream());
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)this.mListener.LocalEndpoint).Port;
        }

        public void ServeSerial(string path)
        {
            SerialPort port = new SerialPort(path, 9600);
            port.Open();
            Serve(port.BaseStream);
        }

        public void Stop()
        {
            this.mListener?.Stop();
            lock (this.mStreams)
                this.mStreams.ForEach(s => s.Dispose());
        }

        void Serve(Stream stream)
        {
            lock (this.mStreams)
                this.mStreams.Add(stream);
            new Thread(() =>
            {
                try
                {
                    byte[] frame;
                    while ((frame = ReadFrame(stream)) != null)
                    {
                        byte[] reply;
                        lock (this.mStored)
                            reply = Answer(frame);
                        if (reply != null)
                            stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (Exception)
                {
                }
                stream.Dispose();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The next frame with a good check, or null at the end of the stream.
        /// </summary>
        static byte[] ReadFrame(Stream stream)
        {
            while (true)
            {
                int start;
                while ((start = stream.ReadByte()) != 0x02)
                {
                    if (start < 0)
                        return null;
                }
                byte[] header = new byte[6];
                header[0] = 0x02;
                stream.ReadExactly(header, 1, 5);
                byte[] frame = new byte[header.Length + header[5] + 1];
                header.CopyTo(frame, 0);
                stream.ReadExactly(frame, header.Length, header[5] + 1);
                if (CheckSum(frame) == frame[frame.Length - 1])
                    return frame;
            }
        }

        /// <summary>
        /// The reply frames to a request, or null when it is for another reader.
        /// </summary>
        byte[] Answer(byte[] frame)
        {
            int address = frame[1] | frame[2] << 8;
            if (address != 0xFFFF && address != this.mAddress)
                return null;
            byte code = frame[3];
            bool set = frame[4] == TYPE_SET;
            byte[] payload = frame.Skip(6).Take(frame[5]).ToArray();
            // The inventory: one frame a tag, all written at once.
            if (code == 0x22 && !set && payload.Length == 0 && this.mEpcs.Count > 0)
                return this.mEpcs.SelectMany(epc => Frame(code, REPLY_DONE, epc)).ToArray();
            byte[] data;
            try
            {
                data = Handle(code, set, payload);
            }
            catch (Exception)
            {
                data = null;
            }
            return data == null ? Frame(code, REPLY_REFUSED, new byte[0]) : Frame(code, REPLY_DONE, data);
        }

        /// <summary>
        /// The reply data (empty: done), or null (or a throw) when refused.
        /// </summary>
        byte[] Handle(byte code, bool set, byte[] p)
        {
            switch (code)
            {
                case 0x82:
                case 0xB0:
                    if (set)
                        return null;
                    return Encoding.ASCII.GetBytes(string.Format("{0,-17} {1}V1.00 TEST{2:D5}", "RFID READER", this.mMode, this.mAddress));
                case 0x81 when set && p[0] == 0x02:
                    this.mAddress = p[1] | p[2] << 8;
                    return new byte[0];
                case 0xB3 when set:
                    this.mAddress = p[0] | p[1] << 8;
                    return new byte[0];
                case 0x10 when !set:
                    return Ids(this.mEpcs, p.Length == 0 ? 1 : this.mEpcs.Count);
                case 0x01 when !set:
                    return Ids(this.mIso6bs, 1);
                case 0xA4:
                    if (!set)
                        return Ids(this.mCards, p.Length == 0 ? 1 : p[0]);
                    return InField(this.mCards, p) ? new byte[0] : null;
                case 0x12:
                    return Memory("12-" + p[0], set, p[1] * 2, p[2] * 2, p.Skip(3).ToArray());
                case 0x02:
                    return Memory("02", set, p[0], p[1], p.Skip(2).ToArray());
                case 0xB4:
                    if (!InField(this.mCards, p))
                        return null;
                    return Memory("B4-" + Convert.ToHexString(p, 0, 4), set, p[4], p[5], p.Skip(6).ToArray());
                default:
                    // Stored settings, under the code and its K key bytes.
                    int k = (code == 0x81 || code == 0xB2 || code == 0xB5) ? 1 : 0;
                    string key = code.ToString("X2") + "-" + Convert.ToHexString(p, 0, k);
                    if (set)
                    {
                        this.mStored[key] = p.Skip(k).ToArray();
                        return new byte[0];
                    }
                    return this.mStored.TryGetValue(key, out byte[] stored) ? stored : null;
            }
        }

        static byte[] Ids(List<byte[]> ids, int max)
        {
            return ids.Count == 0 ? null : ids.Take(max).SelectMany(id => id).ToArray();
        }

        static bool InField(List<byte[]> ids, byte[] p)
        {
            return ids.Any(id => p.Take(id.Length).SequenceEqual(id));
        }

        /// <summary>
        /// Reads or writes 256 zeroed bytes kept under the key; past the end is refused.
        /// </summary>
        byte[] Memory(string key, bool set, int start, int length, byte[] data)
        {
            if (!this.mMemories.TryGetValue(key, out byte[] memory))
                this.mMemories[key] = memory = new byte[256];
            if (!set)
                return new ArraySegment<byte>(memory, start, length).ToArray();
            Array.Copy(data, 0, memory, start, length);
            return new byte[0];
        }

        byte[] Frame(byte code, byte type, byte[] data)
        {
            byte[] frame = new byte[7 + data.Length];
            frame[0] = 0x02;
            frame[1] = (byte)this.mAddress;
            frame[2] = (byte)(this.mAddress >> 8);
            frame[3] = code;
            frame[4] = type;
            frame[5] = (byte)data.Length;
            data.CopyTo(frame, 6);
            frame[frame.Length - 1] = CheckSum(frame);
            return frame;
        }

        /// <summary>
        /// XOR of every byte but the last.
        /// </summary>
        static byte CheckSum(byte[] frame)
        {
            byte check = 0;
            for (int i = 0; i < frame.Length - 1; i++)
                check ^= frame[i];
            return check;
        }
    }
}
