/*
 * Numbers the database engines None 0, Jet 1 and SqlServer 2, with the end marker at 3 and
 * Firebird past it at 4.
 */
using SlpSA = System.IO;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.Setup
{
    #region enum SlpDbEngine
    public enum SlpDbEngine
    {
        None        = 0,
        Jet,
        SqlServer,
        SlpDbEngine_End,
        // Named by Teltavik.Slp.AppLogic (001)
        Firebird,
    };
    #endregion
}
