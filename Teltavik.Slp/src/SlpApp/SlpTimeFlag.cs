namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Stored pack time (PLU_FIELDS.TFLAG) and use-by time (PLU_FIELDS.EXPTIMEFLAG) flags as the
	/// UNI and Net4 conversions name them: 0 no print, then the positions 1 to 3 that
	/// GetUni7DateFlag sends as the scale's time flags, so that SetUni7DateFlags stores the same
	/// number again. The run time of a Net4 scale is its flag 0, which GetUni7DateFlag sends for
	/// a stored 1.
	/// </summary>
	public enum SlpTimeFlag : int
	{
		PackTimeNoPrint = 0,
		PackTimePluTableType_A = 1,
		PackTimeRunTime = 1,
		PackTimePluTableType_C = 2,
		PackTimeClockTime = 3,
		ExpiryTimeNoPrint = 0,
		ExpiryTimePluTableType_A = 1,
		ExpiryTimeRunTime = 1,
		ExpiryTimePluTableType_B = 2,
		ExpiryTimeClockTime = 3,
	}
}
