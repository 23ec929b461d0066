namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Values of the KeyboardType column of the UNI7 preset key tables, named by use: the hard-key
	/// presets table and the self-service (TFT 7") keyboard, whose keys store ARGB colours.
	/// </summary>
	public enum KeyboardType
	{
		Uni7PresetsTableType = UNI7_KEYBOARD_TYPES.HARD_KEYBOARD,
		Tft7 = UNI7_KEYBOARD_TYPES.SELF_KEYBOARD
	}
}
