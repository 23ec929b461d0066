// Written for the build: the database a scale telegram asks SlpTcpServer to open
// (OpenDataBase, GetDatabase, CloseDataBase). 0 asks for none (ReceivedDatas returns at once);
// the master database is 1, as the callers that open it by number pass.
namespace Teltavik.Slp.AppLogic
{
    public enum ScaleRequestDb
    {
        SCALE_REQUEST_DB_NONE = 0,
        SCALE_REQUEST_DB_MASTER = 1,
        SCALE_REQUEST_DB_PRODUCT = 2,
        SCALE_REQUEST_DB_STRAN = 3,
    }
}
