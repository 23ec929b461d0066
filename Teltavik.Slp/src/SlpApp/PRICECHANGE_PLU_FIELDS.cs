/*
 * Numbers the fields of a per-PLU price-change row from 0 to 8, so the END member, at 9, counts
 * them.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum PRICECHANGE_PLU_FIELDS : int
    {
        PRICECHANGE_NO,
        PLUNO,
        PRICEZONE,
        PRICE,
        SALEMODE,
        OLDPRICE,
        OLDSALEMODE,
        MKDFLAG,
        MKDAMOUNT,
        PRICECHANGE_PLU_FIELDS_END
    }
}
