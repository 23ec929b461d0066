// Written for the build: the columns of the Net4 preset key table (Net4PresetKeyTable) that
// SlpAutomatedPreset reads; PLUNo is the KeyData column of a PLU key.
namespace Teltavik.Slp.Utils
{
	public enum PresetKeyFieldIndex
	{
		KeyboardNo = 0,
		KeyId = 1,
		KeyLocation = 2,
		GroupNo = 3,
		PageNo = 4,
		KeyType = 13,
		PLUNo = 14,
		PLUKeyDesc = 16,
		LayoutKeyId = 31,
	}
}
