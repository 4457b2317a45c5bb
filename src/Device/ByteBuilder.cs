using System;
using System.Text;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 字节数组与十六进制字符串互转
    /// </summary>
    public static class ByteBuilder
    {
        /// <summary>
        /// Two upper-case hex digits a byte, no separator; the end is clamped to the array. A plain
        /// loop, quick to compile: the parsers store a reply's data just after setting its status.
        /// </summary>
        public static string ByteArrayToHexString(byte[] iData, int index, int length)
        {
            StringBuilder hex = new StringBuilder();
            for (int i = index; i < index + length && i < iData.Length; i++)
                hex.Append(iData[i].ToString("X2"));
            return hex.ToString();
        }

        /// <summary>
        /// Spaces are ignored: "0A 1B" gives { 0x0A, 0x1B }.
        /// </summary>
        public static byte[] HexStringToByteArray(string iHex)
        {
            return Convert.FromHexString(iHex.Replace(" ", ""));
        }
    }
}
