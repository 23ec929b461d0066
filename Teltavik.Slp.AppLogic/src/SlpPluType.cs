// Written for the build: the PLU kinds that HostImpZentaViaDta writes into the UsePrice field
// (PLU_FIELDS.USEPRICE). 0 is a weighed PLU priced per kg (SlpUtils.GetFormattedPrice); the
// other values are priced per item.
namespace Teltavik.Slp.AppLogic
{
    public enum SlpPluType : int
    {
        WEIGHT = 0,
        QUANTITY = 1,
        OTHER = 2,
    }
}
