namespace SOLRINIX.Device.Reader.Passive
{
    /// <summary>
    /// 无源读写器协议
    /// </summary>
    public class PassiveRcp : ADRcp
    {
        /// <summary>
        /// The information request, to any reader (address 0xFFFF).
        /// </summary>
        public static byte[] GetInformation()
        {
            return new PassiveRcp().BuildCmdPacketByte(0xFFFF, TYPE_GET, 0x82, null);
        }
    }
}
