using System;
using System.Collections.Generic;
using SOLRINIX.Stubs;
using Xunit;
using static SOLRINIX.Tests.StandIn;

namespace SOLRINIX.Tests
{
    /// <summary>
    /// LantaVex as a host uses it directly, against a passive stand-in.
    /// </summary>
    public class LantaVexTests : IDisposable
    {
        readonly ReaderStandIn mReader = New('P');
        readonly LantaVex mControl = new LantaVex();
        readonly int mPort;

        public LantaVexTests()
        {
            // ListenTcp(0) returns the port that was actually bound, and each Connect uses it.
            mPort = mReader.ListenTcp(0);
        }

        public void Dispose()
        {
            mReader.Stop();
        }

        [Fact]
        public void ConnectPicksTheLineFromItsText()
        {
            List<bool> status = new List<bool>();
            mControl.StatusConnected += (s, e) => status.Add(e.Connected);
            Assert.True(mControl.Connect("127.0.0.1", mPort, 0));
            Assert.True(mControl.IsConnected);
            // A connection made over TCP sets Mode to 1.
            Assert.Equal(1, mControl.Mode);
            mControl.DisConnect();
            Assert.False(mControl.IsConnected);
            // StatusConnected is raised once on connect, with true, and once on disconnect, with
            // false.
            Assert.Equal(new[] { true, false }, status);
            // A host name is not an IPv4 text, so Connect fails. The next line shows the refusal
            // leaves the control able to connect again.
            Assert.False(mControl.Connect("reader.local", mPort, 0));
            Assert.True(mControl.Connect("127.0.0.1", mPort, 0));
            mControl.DisConnect();
        }

        [Fact]
        public void EventsFollowTheTypeThatInformationSwitches()
        {
            List<object> senders = new List<object>();
            mControl.RxRspParsed += (s, e) => senders.Add(s);
            Assert.True(mControl.Connect("127.0.0.1", mPort, 2));
            int address = 0;
            string version = "", mode = "";
            byte[] data = null;
            Assert.Equal(SUCCESS, mControl.Information(ref address, ref version, ref mode));
            Assert.Equal(0, mControl.Type);
            // Both protocols now receive; only the passive one raises the event and parses.
            Assert.Equal(GETSET, mControl.pGetConfig(ref data));
            // The senders are the protocol objects themselves and are compared by reference in the
            // order their frames were parsed.
            Assert.Equal(new object[] { mControl.aRcp, mControl.pRcp }, senders);
            Assert.Equal(OPERATOR, mControl.pSetTcpip(new byte[] { 1, 2 }));
            Assert.Equal(SUCCESS, mControl.pGetTcpip(ref data));
            Assert.Equal(new byte[] { 1, 2 }, data);
            mControl.DisConnect();
        }

        [Fact]
        public void IsIPv4TakesOnlyAnAddress()
        {
            Assert.True(mControl.IsIPv4("127.0.0.1"));
            Assert.False(mControl.IsIPv4("1.2.3"));
            // Each of the four parts must be a number up to 255, with no extra characters and
            // exactly four parts.
            Assert.False(mControl.IsIPv4("1.2.3.256"));
            Assert.False(mControl.IsIPv4("999.1.2.3"));
            Assert.False(mControl.IsIPv4("x1.2.3.4"));
        }

        [Fact]
        public void ControlsAreSafeForScripting()
        {
            IObjectSafety safety = new ActiveXPNET();
            Guid iid = Guid.Empty;
            int supported = 0, enabled = 0;
            // An unconnected control answers an empty interface id with 0, reporting 3 for both
            // supported and enabled.
            Assert.Equal(0, safety.GetInterfaceSafetyOptions(ref iid, ref supported, ref enabled));
            Assert.Equal((3, 3), (supported, enabled));
            Assert.Equal(0, safety.SetInterfaceSafetyOptions(ref iid, 3, 3));
        }
    }
}
