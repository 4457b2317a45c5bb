namespace SOLRINIX.Device.Reader.Active
{
    /// <summary>
    /// 有源读写器协议
    /// </summary>
    public class ActiveRcp : ADRcp
    {
    }
}
