namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Keyboard message numbers. A keyboard request is KeyboardViewsAc4000 plus the command code
	/// 1000, so KeyboardViewsAc4000 is a send number (1000+n) with delete n; 19 is taken for n
	/// because 2019 is one of the whole-item requests the scale answers at once (Slp4000Scale),
	/// as a keyboard is. AstraXT: the request is 56, and by the AstraXT pattern (delete d, send
	/// d+30, request d+50) delete is 6 and send 36. AC3000 and MSCU4 use the numbers the
	/// keyboard code itself writes: delete header "15", send 38, and 70 for the NO-NUTR MSCU4.
	/// </summary>
	public enum SlpMsgDef : int
	{
		KeyboardViewsAc4000 = 1019,
		DeleteLevel = 19,
		KeyboardViewsAstra = 36,
		DeleteLevelInt = 6,
		KeyboardViewsAc3000 = 38,
		DeleteLevelAc3000 = 15,
		CountryExtraViewsMscu4 = 70,
	}
}
