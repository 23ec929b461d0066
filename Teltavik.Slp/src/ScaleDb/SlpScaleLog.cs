/*
 * Declares two small code sets: one tags scale log entries as send, receive, error, notify or none
 * (0 to 4), the other gives a thread state.
 */
using SlpSA = System.IO;

namespace Teltavik.Slp.ScaleDb
{
    #region enum SlpScaleLog
    public enum SlpScaleLog
    {
        LogSend     = 0,
        LogReceive  = 1,
        LogError    = 2,
        LogNotify   = 3,
        LogNone     = 4
    };
    #endregion

    public enum SlpScaleThreadMode
    {
        slpScaleThreadStopped = 0,
        slpScaleThreadRunning = 1,
        slpScaleThreadNone    = 2
    };
}
