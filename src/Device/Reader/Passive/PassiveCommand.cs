/*
 * Builds each passive-reader command the way ActiveCommand does: a type byte, a command code and a
 * payload of the given parts in order, returning only whether the frame was written. All commands
 * but GetInformation go to rcp.Address. Codes here differ from the active set except 0xB9, and
 * several commands share one code with a leading selector byte.
 */
namespace SOLRINIX.Device.Reader.Passive
{
    /// <summary>
    /// 无源读写器命令：每个命令经给定的协议对象发送，返回是否已发出
    /// </summary>
    public static class PassiveCommand
    {
        const byte SET = ADRcp.TYPE_SET;
        const byte GET = ADRcp.TYPE_GET;

        #region 系统
        /// <summary>
        /// Sends a prebuilt frame addressed to 0xFFFF with code 0x82 and no payload, not to
        /// rcp.Address; only rcp's transport is used.
        /// </summary>
        public static bool GetInformation(ADRcp rcp)
        {
            return rcp.SendBytePkt(PassiveRcp.GetInformation());
        }
        /// <summary>
        /// Code 0x81 carries a selector as the first payload byte: 0x00 for the configuration, 0x01
        /// for the OutCard data and 0x02 for the address.
        /// </summary>
        public static bool GetConfig(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0x81, new byte[] { 0x00 });
        }
        public static bool SetConfig(ADRcp rcp, byte[] iConfig)
        {
            return rcp.SendCmd(SET, 0x81, new byte[] { 0x00 }, iConfig);
        }
        public static bool GetOutCard(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0x81, new byte[] { 0x01 });
        }
        public static bool SetOutCard(ADRcp rcp, byte[] iData)
        {
            return rcp.SendCmd(SET, 0x81, new byte[] { 0x01 }, iData);
        }
        /// <summary>
        /// Selector 0x02, then the address low byte first, so 300 (0x012C) gives payload 02 2C 01;
        /// rcp.Address is not changed.
        /// </summary>
        public static bool SetAddress(ADRcp rcp, int iAddress)
        {
            return rcp.SendCmd(SET, 0x81, new byte[] { 0x02, (byte)iAddress, (byte)(iAddress >> 8) });
        }
        public static bool GetTime(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0x83);
        }
        public static bool SetTime(ADRcp rcp, byte[] iTime)
        {
            return rcp.SendCmd(SET, 0x83, iTime);
        }
        public static bool GetTcpip(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0xB9);
        }
        public static bool SetTcpip(ADRcp rcp, byte[] iData)
        {
            return rcp.SendCmd(SET, 0xB9, iData);
        }
        public static bool InitSyris(ADRcp rcp, byte[] iData)
        {
            return rcp.SendCmd(SET, 0x8D, iData);
        }
        /// <summary>
        /// Code 0x8F with no payload, unlike ActiveCommand.Reset.
        /// </summary>
        public static bool Reset(ADRcp rcp)
        {
            return rcp.SendCmd(SET, 0x8F);
        }
        public static bool Remote(ADRcp rcp, byte iPosition, byte iAction)
        {
            return rcp.SendCmd(SET, 0xBB, new byte[] { iPosition, iAction });
        }
        /// <summary>
        /// Code 0x30 with selector 0x00; SetProgarm and SetKeyboard send 0x01 and 0x02.
        /// </summary>
        public static bool ExitProgarm(ADRcp rcp)
        {
            return rcp.SendCmd(SET, 0x30, new byte[] { 0x00 });
        }
        public static bool SetProgarm(ADRcp rcp)
        {
            return rcp.SendCmd(SET, 0x30, new byte[] { 0x01 });
        }
        public static bool SetKeyboard(ADRcp rcp)
        {
            return rcp.SendCmd(SET, 0x30, new byte[] { 0x02 });
        }
        #endregion

        #region 6C
        public static bool Identify6C(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0x10);
        }
        public static bool Identify6CMult(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0x10, new byte[] { 0x01 });
        }
        /// <summary>
        /// The payload is iMem, iStartWord and iLengthWord, one byte each; Write6C appends iData,
        /// whose length is not checked against iLengthWord.
        /// </summary>
        public static bool Read6C(ADRcp rcp, byte iMem, byte iStartWord, byte iLengthWord)
        {
            return rcp.SendCmd(GET, 0x12, new byte[] { iMem, iStartWord, iLengthWord });
        }
        public static bool Write6C(ADRcp rcp, byte iMem, byte iStartWord, byte iLengthWord, byte[] iData)
        {
            return rcp.SendCmd(SET, 0x12, new byte[] { iMem, iStartWord, iLengthWord }, iData);
        }
        #endregion

        #region 6B
        /// <summary>
        /// The 6B commands use codes 0x01 and 0x02, told apart from set and get by type as the 6C
        /// ones are.
        /// </summary>
        public static bool Identify6B(ADRcp rcp)
        {
            return rcp.SendCmd(GET, 0x01);
        }
        public static bool Read6B(ADRcp rcp, byte iStart, byte iLength)
        {
            return rcp.SendCmd(GET, 0x02, new byte[] { iStart, iLength });
        }
        public static bool Write6B(ADRcp rcp, byte iStart, byte iLength, byte[] iData)
        {
            return rcp.SendCmd(SET, 0x02, new byte[] { iStart, iLength }, iData);
        }
        #endregion
    }
}
