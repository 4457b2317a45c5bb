/*
 * Result codes with the default numbering, SUCCESS 0 through TIMEOUT_RECIVE 7.
 */
namespace SOLRINIX.Device
{
    /// <summary>
    /// 通信结果
    /// </summary>
    public enum CommRtn
    {
        SUCCESS,
        FAIL,
        OPERATOR,
        GETSET,
        NOREADER,
        GET,
        SET,
        TIMEOUT_RECIVE
    }
}
