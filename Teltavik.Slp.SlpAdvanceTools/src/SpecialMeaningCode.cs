// Written for the build: the special meaning of a counter print id (EditLabelUnitList), named from its callers.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SpecialMeaningCode
	{
		SLP_SPECIAL_COUNTER = 0x10,
	}
}
