/*
 * Numbers the store fields 0 to 20, so STORE_FIELDS_END, at 21, is the count. The trailing
 * comments give an alternate name for some fields.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum STORE_FIELDS : int
    {
        STORE_NO,			// STORENO
        STORE_NAME,			// STORENAME1
        STORE_ADDR,			// STORENAME2
        PRICEID,
        PRINT_FLAG,			// _PRINTON
        BOTTOM_PRINT_FLAG,	// BOTTOM_PRINTON
        TOP_FORMAT,
        BOTTOM_FORMAT,
        PRINTERSEL,
        POSFLAGSEL,
        /// <summary>
        /// The four POSFLAG fields sit together at 10 to 13, right after POSFLAGSEL at 9.
        /// </summary>
        POSFLAG_NON13,
        POSFLAG_NON8,
        POSFLAG_PLU13,
        POSFLAG_PLU8,
        REGCODE,			// REGCODETYPE
        POSCODE_TYPE,		// POSCODELEN
        BOTTOM_TYPE,		// BOTTOM_PTYPE
        TOPBAR,
        PRICEMASTER,
        STORENAMEPRINTSEL,
        UNDERLABELPRINTSEL,	// UNDERPRINTSEL
        STORE_FIELDS_END
    }
}
