using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SOLRINIX.Device;
using Xunit;

// The serial tests share their paths, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLRINIX.Tests
{
    /// <summary>
    /// The framing that every job rests on, driven through a control connected to a loopback
    /// socket that the test writes raw bytes to.
    /// </summary>
    public class FramingTests
    {
        [Fact]
        public void SplitJoinedAndBadFramesAreParsedAsTheyCome()
        {
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            ActiveXPNET control = new ActiveXPNET();
            List<ProtocolStruct> frames = new List<ProtocolStruct>();
            control.RxRspParsed += (s, e) => frames.Add(e.Protocol);
            Assert.True(control.Connect("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port));
            using Socket socket = peer.AcceptSocket();

            // No reply at all.
            byte[] data = null;
            Assert.Equal((int)CommRtn.TIMEOUT_RECIVE, control.pGetConfig(ref data));

            byte[] first = { 0x02, 0x01, 0x00, 0x81, 0x00, 0x03, 0x01, 0x02, 0x03, 0x81 };
            byte[] badCheck = { 0x02, 0x01, 0x00, 0x81, 0x00, 0x02, 0x09, 0x09, 0x7F };
            byte[] second = { 0x02, 0x01, 0x00, 0x83, 0x00, 0x01, 0x04, 0x85 };
            socket.Send(new byte[] { 0xFF, 0x00 });
            socket.Send(first[..4]);
            Thread.Sleep(100);
            Assert.Empty(frames);
            socket.Send([.. first[4..], .. badCheck, .. second]);
            Thread.Sleep(200);

            Assert.Equal(2, frames.Count);
            Assert.Equal(new byte[] { 0x01, 0x00 }, frames[0].Address);
            Assert.Equal(0x81, frames[0].Code);
            Assert.Equal(0x00, frames[0].Type);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03 }, frames[0].Payload);
            Assert.Equal(0x83, frames[1].Code);
            Assert.Equal(new byte[] { 0x04 }, frames[1].Payload);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03, 0x04 }, control.RecvBytes);
            control.DisConnect();
            peer.Stop();
        }
    }
}
