using System;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 字节数组与十六进制字符串互转
    /// </summary>
    public static class ByteBuilder
    {
        /// <summary>
        /// Two upper-case hex digits a byte, no separator; the end is clamped to the array.
        /// </summary>
        public static string ByteArrayToHexString(byte[] iData, int index, int length)
        {
            return Convert.ToHexString(iData, index, Math.Min(length, iData.Length - index));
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
