// Written for the build: result of SlpTcpServer.ProcessReceivedDatas, as its callers read it.
namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// OK: the message was handled and the loop reads the next one. NG: the message was refused
    /// and the loop stops, leaving the socket open. NeedClose: the socket is closed.
    /// </summary>
    public enum SlpTcpSvrErrCode
    {
        OK = 0,
        NG,
        NeedClose
    }
}
