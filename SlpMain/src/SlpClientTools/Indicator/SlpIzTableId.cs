// Written for the build: the indicator tables whose pick list the main window shows
// (MainForm.ShowRefDialog).
namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Indicator table to pick a record from.
	/// </summary>
	public enum SlpIzTableId
	{
		ITEM_IZ_ID,
		BLEND_IZ_ID,
		MANUFACTURER_IZ_ID,
		MESSAGE1_IZ_ID,
		MESSAGE2_IZ_ID,
		MESSAGE3_IZ_ID,
		MESSAGE4_IZ_ID,
		MESSAGE5_IZ_ID,
		TARE_IZ_ID,
		OPERATOR_IZ_ID,
		INSTRUCTION_IZ_ID
	}
}
