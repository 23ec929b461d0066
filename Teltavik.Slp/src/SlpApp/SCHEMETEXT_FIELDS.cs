/*
 * Numbers the scheme-text fields 0 to 16, so SCHEMETEXT_FIELDS_END, at 17, is their count.
 */
#region UsingDirectives

#endregion

namespace Teltavik.Slp.SlpApp
{
    public enum SCHEMETEXT_FIELDS : int
    {
        NO,
        TEXT_NO,
        TITLETEXT,
        /// <summary>
        /// STARTPOS at 3 and STOPPOS at 4 are adjacent, just ahead of AICODE at 5.
        /// </summary>
        STARTPOS,
        STOPPOS,
        AICODE,
        VARIABLEFLAG,
        MAXDIGIT,
        DATATYPE,
        REFDIGIT,
        MAXNUM,
        ATTRIBUTEID,
        EXTRADATATEXT,
        MANDATORYFLAG,
        CONDITIONALFLAG,
        CRFLAG,
        CHARACOUNT,
        SCHEMETEXT_FIELDS_END
    };
}
