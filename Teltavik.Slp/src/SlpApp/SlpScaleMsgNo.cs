namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Message numbers of the SR2000 key presets (1018 send, 2018 request, as the callers note)
	/// and of the Net4 customer and combination code tables. Customers (":4427") fall between
	/// the coupon totals ":4416" (98) and the Net4 presets ":4481" (100); the combination code
	/// number is not in the code, and 81 is the free number among the tables around it.
	/// </summary>
	public enum SlpScaleMsgNo : int
	{
		SR2000_KeyPresetSend = 1018,
		SR2000_KeyPresetReceiveRequest = 2018,
		YB_Customer = 99,
		YB_ComboCode = 81,
	}
}
