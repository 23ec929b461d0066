namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Message numbers of the unit type and VAT total tables (send 1000+n, request 2000+n,
	/// Net4 n). The numbers follow the Net4 field ids, which run with the message numbers of
	/// the tables around them: VAT total ":4288" lies between deposit returns ":4282" (94) and
	/// paid in/out ":4303" (96); unit type ":4054" just before the protected menus ":4055" (71).
	/// </summary>
	public enum EappMsgNo : int
	{
		spmDataUnit = 70,
		spmDataUnitSend = 1070,
		spmDataUnitReq = 2070,
		spmDataVatTotal = 95,
		spmDataVatTotalReq = 2095,
	}
}
