using System;
using System.Collections.Generic;
using SOLRINIX.Device;
using SOLRINIX.Stubs;

namespace SOLRINIX.Tests
{
    /// <summary>
    /// The reader stand-in with its tags in the field, and the codes that the commands return.
    /// </summary>
    static class StandIn
    {
        public const int SUCCESS = (int)CommRtn.SUCCESS;
        public const int OPERATOR = (int)CommRtn.OPERATOR;
        public const int GETSET = (int)CommRtn.GETSET;
        public const int NOREADER = (int)CommRtn.NOREADER;
        public const int SET = (int)CommRtn.SET;

        public static readonly byte[] Epc1 = Convert.FromHexString("E20034120000000000000001");
        public static readonly byte[] Epc2 = Convert.FromHexString("E20034120000000000000002");
        public static readonly byte[] Iso6b = Convert.FromHexString("E004010012345678");
        public static readonly byte[] Card1 = { 0xA1, 0xA2, 0xA3, 0xA4 };
        public static readonly byte[] Card2 = { 0xB1, 0xB2, 0xB3, 0xB4 };

        public static ReaderStandIn New(char mode)
        {
            return new ReaderStandIn(mode, 1, new List<byte[]> { Epc1, Epc2 }, new List<byte[]> { Iso6b }, new List<byte[]> { Card1, Card2 });
        }
    }
}
