namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Stored best-before flag (PLU_FIELDS.BESTBEFOREFLAG) as the UNI and Net4 conversions name
	/// it. GetUni7DateFlag sends a stored 2 as a forced print and a stored 1 as the print in the
	/// name line, so the scale's forced print is stored as PrintDate (2) again.
	/// </summary>
	public enum SlpBestBeforeDateFlag : int
	{
		PrintName = 1,
		PrintDate = 2,
	}
}
