namespace SOLRINIX.Device.Reader.Phychips
{
    /// <summary>
    /// 芯片模块读写器协议
    /// </summary>
    public class PhychipsRcp : ADRcp
    {
    }
}
