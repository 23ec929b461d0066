namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Implicit 0-based numbering, from RECORD_NO at 0 to PRICE at 6. RETURNEDPLUTOTAL_END is the
    /// count, 7.
    /// </summary>
    public enum RETURNEDPLUTOTAL_FIELD : int
    {
        RECORD_NO,      // INT64
        DATE,           // ACCCESS TEXT
        SCALE_ID,       // INT32
        PLUNO,          // INT32
        QUANTITY,       // INT64
        WEIGHT,         // INT32
        PRICE,          // INT32
        RETURNEDPLUTOTAL_END,
        // Report-setup items with no column, numbered from 200, clear of the columns
        DIVISIONSTATUS = 200,
        ITEMNO,
        COUNT,
        TOTALID,
    }
}
