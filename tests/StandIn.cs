using System;
using System.Collections.Generic;
using SOLRINIX.Device;
using SOLRINIX.Stubs;
using Xunit;

namespace SOLRINIX.Tests
{
    /// <summary>
    /// The reader stand-in with its tags in the field, and the codes that the commands return.
    /// </summary>
    static class StandIn
    {
        /// <summary>
        /// The codes are cast to int because the commands return int, which lets Assert.Equal
        /// compare them directly.
        /// </summary>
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

    /// <summary>
    /// A control of type T connected over the network to a stand-in of its kind, for each test.
    /// </summary>
    public abstract class StandInTests<T> : IDisposable where T : LantaVex, new()
    {
        readonly string mMode;
        protected readonly ReaderStandIn mReader;
        /// <summary>
        /// The field initializer creates the control before the constructor body connects it.
        /// </summary>
        protected readonly T mControl = new T();
        protected byte[] mData;

        protected StandInTests(char mode)
        {
            // Kept as a string so it can be compared with the mode text that Information returns.
            mMode = mode.ToString();
            mReader = StandIn.New(mode);
            // ListenTcp(0) binds a free port and returns it. Connect goes through dynamic to reach
            // T's two-argument overload.
            Assert.True(((dynamic)mControl).Connect("127.0.0.1", mReader.ListenTcp(0)));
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
            Assert.Equal(StandIn.SUCCESS, mControl.Information(ref address, ref version, ref mode));
            Assert.Equal((1, "V1.00", mMode), (address, version, mode));
        }
    }
}
