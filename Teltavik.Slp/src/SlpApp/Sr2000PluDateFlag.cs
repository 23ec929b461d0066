namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Pack date, shelf life and best-before flags as an SR2000 family (Net4) scale sends them.
	/// GetSrDateFlags sends the same numbers as the UNI scales: 0 none, 1 forced print, 2 the
	/// print in the name line.
	/// </summary>
	public enum Sr2000PluDateFlag : int
	{
		PackDate_None = 0,
		PackDate_Print = 1,
		PackDate_PrintName = 2,
		ShelfLife_None = 0,
		ShelfLife_Print = 1,
		ShelfLife_PrintName = 2,
		BestBefore_None = 0,
		BestBefore_Print = 1,
		BestBefore_PrintName = 2,
	}
}
