namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Stored date flag of a PLU (PLU_FIELDS.DATEFLG) as the SR conversions name it. GetSrDateFlags
	/// sends each stored value 0 to 7 as a set of pack date, best-before and shelf life flags, and
	/// SetSrDateFlags reads the same set back into these values in all three date modes.
	/// </summary>
	public enum LABEL_VALUE : int
	{
		DATE_FLG_NONE = 0,
		DATE_FLG_DATE = 1,
		DATE_FLG_PACK = 2,
		DATE_FLG_BEST_BEFORE = 3,
		DATE_FLG_PACK_BEST_BEFORE = 4,
		DATE_FLG_USE_BY = 5,
		DATE_FLG_PACK_USE_BY = 6,
		DATE_FLG_ALL = 7,
	}
}
