namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Best-before flag as an SR scale sends it. GetSrDateFlags sends a stored 1 as 2 and a stored
	/// 2 as 1, and SetSrDateFlags swaps USE_BY and SELL_BY back; in the sell-by/use-by date mode a
	/// use-by that is fixed for every date is 2, like DATE_FLAG.SECOND beside it.
	/// </summary>
	public enum BEST_BEFORE_FLAG : int
	{
		NONE = 0,
		SELL_BY = 1,
		USE_BY = 2,
	}
}
