using System;
using System.Collections.Generic;
using SOLRINIX.Device;
using Xunit;
using static SOLRINIX.Tests.StandIn;

namespace SOLRINIX.Tests
{
    /// <summary>
    /// Every passive job, through ActiveXPNET against the stand-in.
    /// </summary>
    public class PassiveTests : StandInTests<ActiveXPNET>
    {
        public PassiveTests() : base('P')
        {
        }

        [Fact]
        public void ConnectRefusesATextThatIsNotAnAddress()
        {
            // The text is refused before any connection is tried, so the port number plays no
            // part.
            Assert.False(new ActiveXPNET().Connect("reader.local", 6000));
        }

        [Fact]
        public void ConfigSetThenGet()
        {
            Assert.Equal(OPERATOR, mControl.pSetConfig(new byte[] { 5, 6, 7 }));
            Assert.Equal(SUCCESS, mControl.pGetConfig(ref mData));
            Assert.Equal(28, mData.Length);
            // The 28-byte reply begins with the three bytes that were set, followed by one fixed
            // byte.
            Assert.Equal(new byte[] { 5, 6, 7, 84 }, mData[..4]);
        }

        [Fact]
        public void Identify6CFindsTheFirstOrEveryTag()
        {
            Assert.Equal(SUCCESS, mControl.pIdentify6C(ref mData));
            // The single identify returns only the first tag, Epc1. The multiple identify returns
            // Epc1 and Epc2 concatenated.
            Assert.Equal(Epc1, mData);
            Assert.Equal(SUCCESS, mControl.pIdentify6CMult(ref mData));
            Assert.Equal([.. Epc1, .. Epc2], mData);
        }

        [Fact]
        public void Write6CThenRead()
        {
            // Data can be given as spaced hex text or as bytes, and both forms lead to the same
            // write.
            Assert.Equal(OPERATOR, mControl.pWrite6C(3, 1, 2, "11 22 33 44"));
            Assert.Equal(OPERATOR, mControl.pWrite6C(3, 3, 1, new byte[] { 0x55, 0x66 }));
            Assert.Equal(SUCCESS, mControl.pRead6C(3, 0, 4, ref mData));
            // The position and length count two-byte words: 2 words at word 1 fill bytes 2 to 5,
            // and 1 word at word 3 fills bytes 6 and 7. Reading 4 words from 0 gives these 8
            // bytes, with bytes 0 and 1 still zero.
            Assert.Equal(new byte[] { 0, 0, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 }, mData);
        }

        [Fact]
        public void Identify6BThenWriteAndRead()
        {
            Assert.Equal(SUCCESS, mControl.pIdentify6B(ref mData));
            Assert.Equal(Iso6b, mData);
            Assert.Equal(OPERATOR, mControl.pWrite6B(4, 2, "AB CD"));
            Assert.Equal(OPERATOR, mControl.pWrite6B(6, 1, new byte[] { 0xEF }));
            Assert.Equal(SUCCESS, mControl.pRead6B(3, 5, ref mData));
            // The 6B positions count single bytes: AB and CD go to 4 and 5, and EF goes to 6.
            // Reading 5 bytes from 3 covers offsets 3 to 7.
            Assert.Equal(new byte[] { 0, 0xAB, 0xCD, 0xEF, 0 }, mData);
        }

        [Fact]
        public void TcpipSetThenGet()
        {
            Assert.Equal(OPERATOR, mControl.pSetTcpip(new byte[] { 1, 2, 3, 4 }));
            Assert.Equal(SUCCESS, mControl.pGetTcpip(ref mData));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, mData);
        }

        [Fact]
        public void TimeSetThenGet()
        {
            byte[] time = { 26, 12, 13, 10, 30, 0, 7 };
            Assert.Equal(OPERATOR, mControl.pSetTime(time));
            Assert.Equal(SUCCESS, mControl.pGetTime(ref mData));
            Assert.Equal(time, mData);
        }

        [Fact]
        public void OutCardSetThenGet()
        {
            Assert.Equal(OPERATOR, mControl.pSetOutCard(new byte[] { 1, 0, 2 }));
            Assert.Equal(SUCCESS, mControl.pGetOutCard(ref mData));
            Assert.Equal(new byte[] { 1, 0, 2 }, mData);
        }

        [Fact]
        public void SetAddressThenInformationShowsIt()
        {
            int address = 0;
            string version = "", mode = "";
            Assert.Equal(OPERATOR, mControl.pSetAddress(0x0102));
            Assert.Equal(SUCCESS, mControl.Information(ref address, ref version, ref mode));
            // The address set through pSetAddress is the one that Information reports.
            Assert.Equal(0x0102, address);
        }

        [Fact]
        public void SystemCommandsAreConfirmed()
        {
            // A control created later has a line of its own: these still go out on this one.
            new ActiveXANET();
            List<byte> codes = new List<byte>();
            mControl.RxRspParsed += (s, e) => codes.Add(e.Protocol.Code);
            Assert.Equal(OPERATOR, mControl.pReset());
            // Nine bytes are accepted here, while eight return SET in ErrorsAreReported.
            Assert.Equal(OPERATOR, mControl.pInitSyris(new byte[9]));
            Assert.Equal(OPERATOR, mControl.pRemote(1, 2));
            Assert.Equal(OPERATOR, mControl.pSetProgarm());
            Assert.Equal(OPERATOR, mControl.pSetKeyboard());
            Assert.Equal(OPERATOR, mControl.pExitProgarm());
            // The codes appear in the order the commands were sent, and the last three commands
            // share the confirmation code 0x30.
            Assert.Equal(new byte[] { 0x8F, 0x8D, 0xBB, 0x30, 0x30, 0x30 }, codes);
        }

        [Fact]
        public void SendPassesARawFrame()
        {
            // A hand-built frame with code 0x01 and no payload gets the Iso6b id back in
            // RecvBytes.
            Assert.Equal(SUCCESS, mControl.pSend(mControl.pRcp.BuildCmdPacketByte(0xFFFF, ADRcp.TYPE_GET, 0x01, null)));
            Assert.Equal(Iso6b, mControl.RecvBytes);
        }

        [Fact]
        public void ErrorsAreReported()
        {
            Assert.Equal(GETSET, mControl.pGetTime(ref mData));
            // Read right after the failure, FCount is turned by GetReturnCode into the message
            // text.
            Assert.Equal("Get or Set Error", mControl.GetReturnCode(mControl.FCount));
            Assert.Equal(SET, mControl.pInitSyris(new byte[8]));
            Assert.Equal(SET, mControl.pSetOutCard(new byte[2]));
            Assert.Equal(SET, mControl.pSetTime(new byte[6]));
            // A control that never connected answers NOREADER.
            Assert.Equal(NOREADER, new ActiveXPNET().pGetConfig(ref mData));
        }
    }
}
