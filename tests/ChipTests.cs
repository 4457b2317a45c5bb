using System;
using System.Threading;
using SOLRINIX.Stubs;
using Xunit;
using static SOLRINIX.Tests.StandIn;

namespace SOLRINIX.Tests
{
    /// <summary>
    /// Every chip-module job, through ActiveXRNET against the stand-in.
    /// </summary>
    public class ChipTests : IDisposable
    {
        readonly ReaderStandIn mReader = New('R');
        readonly ActiveXRNET mControl = new ActiveXRNET();

        public ChipTests()
        {
            Assert.True(mControl.Connect("127.0.0.1", mReader.ListenTcp(0)));
        }

        public void Dispose()
        {
            mControl.DisConnect();
            mReader.Stop();
        }

        [Fact]
        public void InformationReportsTheReader()
        {
            int address = 0;
            string version = "", mode = "";
            Assert.Equal(SUCCESS, mControl.Information(ref address, ref version, ref mode));
            Assert.Equal((1, "V1.00", "R"), (address, version, mode));
        }

        [Fact]
        public void ConfigSetThenGet()
        {
            byte[] data = null;
            Assert.Equal(OPERATOR, mControl.rSetConfig(new byte[] { 3 }));
            Assert.Equal(SUCCESS, mControl.rGetConfig(ref data));
            Assert.Equal(20, data.Length);
            Assert.Equal(new byte[] { 3, 0, 2, 30 }, data[..4]);
        }

        [Fact]
        public void InventoryCollectsEveryTag()
        {
            // Each inventory's reply replaces the one before.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(SUCCESS, mControl.rSend(mControl.rRcp.BuildCmdPacketByte(0xFFFF, 0x32, 0x22, null)));
                // One frame a tag: the wait ends with the first, the rest follow at once.
                Thread.Sleep(100);
                Assert.Equal([.. Epc1, .. Epc2], mControl.RecvBytes);
                Assert.Equal(Convert.ToHexString([.. Epc1, .. Epc2]), mControl.RecvString);
            }
        }
    }
}
