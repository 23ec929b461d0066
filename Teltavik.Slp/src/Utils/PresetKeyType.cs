// Written for the build: the preset key type of a PLU key ("KeyType = 1" in the selects of
// SlpAutomatedPreset and of TextImport.AutomatedPresetKey in part 001).
namespace Teltavik.Slp.Utils
{
	public enum PresetKeyType
	{
		PLUKey = 1,
	}
}
