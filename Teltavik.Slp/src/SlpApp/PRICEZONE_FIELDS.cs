/*
 * Numbers four price-zone fields 0 to 3, so ID_PRICEZONE_END is 4, their count.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum PRICEZONE_FIELDS : int
    {
        PLUNO,
        ZONE,
        FIELD_ID,
        VALUE,
        ID_PRICEZONE_END,
    }
}
