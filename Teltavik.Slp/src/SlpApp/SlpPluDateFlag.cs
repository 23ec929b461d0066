namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Stored date flag of a PLU (PLU_FIELDS.DATEFLG) as the UNI and Net4 conversions name it:
	/// the same numbers as LABEL_VALUE, in the same order of the flag pairs ("Default" without
	/// and "Constant" with the pack date). With these values the date flags that GetUni7DateFlag
	/// sends for 1 to 7 are stored back as the same number.
	/// </summary>
	public enum SlpPluDateFlag : int
	{
		NoPrint = 0,
		PackDateDefault = 1,
		PackDateConstant = 2,
		BestBeforeDefault = 3,
		BestBeforeConstant = 4,
		ShelfLifeDefault = 5,
		ShelfLifeConstant = 6,
		Constant = 7,
	}
}
