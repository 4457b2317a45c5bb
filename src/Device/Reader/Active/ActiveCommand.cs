/*
 * Builds each active-reader command as a type byte (set or get), a command code and a payload, and
 * sends it through ADRcp.SendCmd to that object's Address. The payload is the given parts joined
 * in order, with null parts left out. True means only that the frame was written to a connected
 * transport; any reply comes later through RxRspParsed. Several commands share a code and differ
 * by type or by a leading selector byte.
 */
namespace SOLRINIX.Device.Reader.Active
{
    /// <summary>
    /// 有源读写器命令：每个命令经给定的协议对象发送，返回是否已发出
    /// </summary>
    public static class ActiveCommand
    {
        const byte SET = ADRcp.TYPE_SET;
        const byte GET = ADRcp.TYPE_GET;

        #region 系统
        public static bool GetConfig(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0x80);
        }
        public static bool SetConfig(ADRcp rcp, byte[] iConfig)
        {
            return rcp.SendCmd(SET, 0x80, iConfig);
        }
        public static bool GetSenior(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0xB1);
        }
        public static bool SetSenior(ADRcp rcp, byte[] iSenior)
        {
            return rcp.SendCmd(SET, 0xB1, iSenior);
        }
        public static bool GetAddress(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0xB0);
        }
        /// <summary>
        /// Writes with code 0xB3, though GetAddress reads with 0xB0. The new address goes low byte
        /// first, so 0x1234 gives payload 34 12. The frame itself still goes to rcp.Address, which
        /// this does not change.
        /// </summary>
        public static bool SetAddress(ADRcp rcp, int iAddress)
        {
            return rcp.SendCmd(SET, 0xB3, new byte[] { (byte)iAddress, (byte)(iAddress >> 8) });
        }
        /// <summary>
        /// Code 0xB5 with selector 0x00; Remote uses the same code with selector 0x01 followed by
        /// its data byte.
        /// </summary>
        public static bool Reset(ADRcp rcp)
        {
            return rcp.SendCmd(SET, 0xB5, new byte[] { 0x00 });
        }
        public static bool Remote(ADRcp rcp, byte iData)
        {
            return rcp.SendCmd(SET, 0xB5, new byte[] { 0x01, iData });
        }
        public static bool GetTcpip(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0xB9);
        }
        public static bool SetTcpip(ADRcp rcp, byte[] iData)
        {
            return rcp.SendCmd(SET, 0xB9, iData);
        }
        #endregion

        #region 卡
        public static bool GetCardSingle(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0xA4);
        }
        public static bool GetCardMult(ADRcp rcp, byte iMaxCount)
        {
            return rcp.SendCmd(GET, 0xA4, new byte[] { iMaxCount });
        }
        public static bool SearchCard(ADRcp rcp, byte[] iCard)
        {
            return rcp.SendCmd(SET, 0xA4, iCard);
        }
        /// <summary>
        /// Code 0xB2 with selector 0x00, then the card id and parameters; the overloads below use
        /// 0x01 with a card and 0x02 without one.
        /// </summary>
        public static bool SetCard(ADRcp rcp, byte[] iCard, byte[] iPara)
        {
            return rcp.SendCmd(SET, 0xB2, new byte[] { 0x00 }, iCard, iPara);
        }
        public static bool SetCardPara(ADRcp rcp, byte[] iCard, byte[] iPara)
        {
            return rcp.SendCmd(SET, 0xB2, new byte[] { 0x01 }, iCard, iPara);
        }
        public static bool SetCardPara(ADRcp rcp, byte[] iPara)
        {
            return rcp.SendCmd(SET, 0xB2, new byte[] { 0x02 }, iPara);
        }
        public static bool GetCardPara(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0xB2, new byte[] { 0x02 });
        }
        /// <summary>
        /// The block number is sent as the selector byte, so block 2 sends the same frame as
        /// GetCardPara(rcp).
        /// </summary>
        public static bool GetCardPara(ADRcp rcp, byte iBlock)
        {
            return rcp.SendCmd(GET, 0xB2, new byte[] { iBlock });
        }
        /// <summary>
        /// The payload is the card id, start, length, then the data; iLength is sent as given, not
        /// taken from iData.
        /// </summary>
        public static bool SetCardData(ADRcp rcp, byte[] iCard, byte iStart, byte iLength, byte[] iData)
        {
            return rcp.SendCmd(SET, 0xB4, iCard, new byte[] { iStart, iLength }, iData);
        }
        public static bool GetCardData(ADRcp rcp, byte[] iCard, byte iStart, byte iLength)
        {
            return rcp.SendCmd(GET, 0xB4, iCard, new byte[] { iStart, iLength });
        }
        #endregion
    }
}
