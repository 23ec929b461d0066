namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Pack date, shelf life and best-before flags as a UNI scale sends them: 1 is the forced
	/// print that GetUni7DateFlag sends by default. With these values SetUni7DateFlags stores
	/// back the date flag that GetUni7DateFlag sent, for 1 to 7 (1 to 4 when the date modes are
	/// off; a flag 0 is sent through the source flag, which those branches do not all read).
	/// </summary>
	public enum UniPluDateFlag : int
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
