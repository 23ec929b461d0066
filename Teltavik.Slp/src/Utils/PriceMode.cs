// Written for the build: the sales modes of a transaction that TWCSTC_MeatCutTest tells apart; the
// values follow the order the code lists them in.
namespace Teltavik.Slp.Utils
{
	public enum PriceMode
	{
		WEIGHT = 0,
		PRICE = 1,
		COUNT_BY_WGT = 2,
		COUNT_BY_PRC = 3,
	}
}
