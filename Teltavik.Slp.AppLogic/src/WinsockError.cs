// Written for the build: the Windows socket error codes SlpTcpServer compares with
// SocketException.ErrorCode (the system's own numbers).
namespace Teltavik.Slp.AppLogic
{
    public enum WinsockError
    {
        WSAENETNAMEDELETED = 64,        // ERROR_NETNAME_DELETED: the network name is no longer available
        WSAECONNABORTED = 10053,
        WSAECONNRESET = 10054,
    }
}
