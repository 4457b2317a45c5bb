using System;
using System.Threading;
using SOLRINIX.Device;
using Xunit;
using static SOLRINIX.Tests.StandIn;

namespace SOLRINIX.Tests
{
    /// <summary>
    /// Every chip-module job, through ActiveXRNET against the stand-in.
    /// </summary>
    public class ChipTests : StandInTests<ActiveXRNET>
    {
        public ChipTests() : base('R')
        {
        }

        [Fact]
        public void ConfigSetThenGet()
        {
            Assert.Equal(OPERATOR, mControl.rSetConfig(new byte[] { 3 }));
            Assert.Equal(SUCCESS, mControl.rGetConfig(ref mData));
            Assert.Equal(20, mData.Length);
            Assert.Equal(new byte[] { 3, 0, 2, 30 }, mData[..4]);
        }

        [Fact]
        public void InventoryCollectsEveryTag()
        {
            // Each inventory's reply replaces the one before.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(SUCCESS, mControl.rSend(mControl.rRcp.BuildCmdPacketByte(0xFFFF, ADRcp.TYPE_GET, 0x22, null)));
                // One frame a tag: the wait ends with the first, the rest follow at once.
                Thread.Sleep(100);
                Assert.Equal([.. Epc1, .. Epc2], mControl.RecvBytes);
                Assert.Equal(Convert.ToHexString([.. Epc1, .. Epc2]), mControl.RecvString);
            }
        }
    }
}
