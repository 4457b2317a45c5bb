using System;
using System.Collections.Generic;
using SOLRINIX.Device;
using Xunit;
using static SOLRINIX.Tests.StandIn;

namespace SOLRINIX.Tests
{
    /// <summary>
    /// Every active job, through ActiveXANET against the stand-in.
    /// </summary>
    public class ActiveTests : StandInTests<ActiveXANET>
    {
        public ActiveTests() : base('A')
        {
        }

        [Fact]
        public void ConfigSetThenGet()
        {
            Assert.Equal(OPERATOR, mControl.aSetConfig(new byte[] { 9 }));
            Assert.Equal(SUCCESS, mControl.aGetConfig(ref mData));
            // The reply is 18 bytes, and only its first three are checked: the byte that was set,
            // followed by two fixed bytes.
            Assert.Equal(18, mData.Length);
            Assert.Equal(new byte[] { 9, 1, 1 }, mData[..3]);
        }

        [Fact]
        public void SeniorSetThenGet()
        {
            Assert.Equal(OPERATOR, mControl.aSetSenior(new byte[] { 7 }));
            Assert.Equal(SUCCESS, mControl.aGetSenior(ref mData));
            Assert.Equal(27, mData.Length);
            // The same pattern as config: the set byte 7 leads a 27-byte reply, and only the first
            // eight bytes are compared.
            Assert.Equal(new byte[] { 7, 0, 0, 0, 0, 1, 0, 115 }, mData[..8]);
        }

        [Fact]
        public void AddressSetThenGet()
        {
            int address = 0;
            Assert.Equal(OPERATOR, mControl.aSetAddress(0x0203));
            Assert.Equal(SUCCESS, mControl.aGetAddress(ref address));
            // The address round-trips as an int, so 0x0203 comes back unchanged.
            Assert.Equal(0x0203, address);
        }

        [Fact]
        public void ResetAndRemoteAreConfirmed()
        {
            List<byte> codes = new List<byte>();
            // The handler is attached before the commands, so it records the code of each reply
            // frame that is parsed.
            mControl.RxRspParsed += (s, e) => codes.Add(e.Protocol.Code);
            Assert.Equal(OPERATOR, mControl.aReset());
            Assert.Equal(OPERATOR, mControl.aRemote(3));
            // Both commands are confirmed by a frame that carries the same code, 0xB5.
            Assert.Equal(new byte[] { 0xB5, 0xB5 }, codes);
        }

        [Fact]
        public void CardsInTheFieldAreRead()
        {
            Assert.Equal(SUCCESS, mControl.aGetCardSingle(ref mData));
            Assert.Equal(Card1, mData);
            Assert.Equal(SUCCESS, mControl.aGetCardMult(5, ref mData));
            Assert.Equal([.. Card1, .. Card2], mData);
        }

        [Fact]
        public void SearchFindsOnlyACardInTheField()
        {
            Assert.Equal(OPERATOR, mControl.aSearchCard(Card2));
            // An id that matches no card in the field gives GETSET, not OPERATOR.
            Assert.Equal(GETSET, mControl.aSearchCard(new byte[] { 9, 9, 9, 9 }));
        }

        [Fact]
        public void CardParaSetThenGet()
        {
            Assert.Equal(OPERATOR, mControl.aSetCard(Card1, new byte[] { 1, 2 }));
            Assert.Equal(OPERATOR, mControl.aSetCardPara(Card2, new byte[] { 3 }));
            // The overload without a card id stores a value of its own, which the get without an
            // index returns.
            Assert.Equal(OPERATOR, mControl.aSetCardPara(new byte[] { 4, 5 }));
            Assert.Equal(SUCCESS, mControl.aGetCardPara(0, ref mData));
            // Index 0 returns the first card with the parameters set for it, here Card1 followed
            // by 1, 2.
            Assert.Equal([.. Card1, 1, 2], mData);
            Assert.Equal(SUCCESS, mControl.aGetCardPara(1, ref mData));
            Assert.Equal([.. Card2, 3], mData);
            Assert.Equal(SUCCESS, mControl.aGetCardPara(ref mData));
            Assert.Equal(new byte[] { 4, 5 }, mData);
        }

        [Fact]
        public void CardDataWriteThenRead()
        {
            Assert.Equal(OPERATOR, mControl.aSetCardData(Card1, 2, 3, new byte[] { 7, 8, 9 }));
            Assert.Equal(SUCCESS, mControl.aGetCardData(Card1, 1, 5, ref mData));
            // Three bytes are written from offset 2 and five are read from offset 1, so the read
            // covers offsets 1 to 5: 0, 7, 8, 9, 0.
            Assert.Equal(new byte[] { 0, 7, 8, 9, 0 }, mData);
        }

        [Fact]
        public void TcpipSetThenGet()
        {
            // The types set before stay wired to the line; only the active protocol parses.
            mControl.Type = 0;
            mControl.Type = 1;
            mControl.Type = 2;
            // After switching Type to 2, the set and get still succeed on the same connection.
            Assert.Equal(OPERATOR, mControl.aSetTcpip(new byte[] { 4, 3, 2, 1 }));
            Assert.Equal(SUCCESS, mControl.aGetTcpip(ref mData));
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, mData);
        }

        [Fact]
        public void SendPassesARawFrame()
        {
            Assert.Equal(SUCCESS, mControl.aSend(mControl.aRcp.BuildCmdPacketByte(0xFFFF, ADRcp.TYPE_GET, 0xA4, null)));
            Assert.Equal(Card1, mControl.RecvBytes);
        }

        [Fact]
        public void ShortCardIdIsRefusedBeforeTheConnectionCheck()
        {
            // The control has never connected, yet the call returns SET instead of NOREADER, so
            // the 3-byte card id is checked first.
            Assert.Equal(SET, new ActiveXANET().aSetCard(new byte[3], new byte[1]));
        }
    }
}
