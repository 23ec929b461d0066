// Written for the build: the font size column (KeyFont, 20) of the Net4 default layout table that
// SlpAutomatedPreset.GetDesc reads.
namespace Teltavik.Slp.Utils
{
	public enum PresetDefLayoutFieldIndex
	{
		ExtraMsgDescFontSize = 20,
	}
}
