namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Open price flag of a PLU (PLU_FIELDS.OPENPRICE). A stored 2 goes to the scales as 0 and a 0
	/// from the scale is stored as 2 (GetUni7DateFlag, Get/SetAstraXTFieldChange), so 0 is the
	/// scale's "zero price invalid" and 2 the PLU's own setting.
	/// </summary>
	public enum SlpPluOpenPriceFlag : int
	{
		ZeroPriceInvalid = 0,
		Enable = 1,
		UsePluData = 2,
	}
}
