// Written for the build: the flag groups of the UNI7 scale config fields (ScaleUni7ConfigDialog), named from its callers.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum FieldFlags
	{
		FLAGSETUP = 0,
		FLAGMISC,
		FLAGPLUOVERWRITE,
		FLAGKEYLOCKDISPLAY,
		FLAGKEYLOCKFUNC,
		FLAGKEYLOCKSTROKE,
		FLAGDATADISTIBUTION,
		FLAGCUMPRT,
		FLAGDAILYPRT,
		FLAGWEEKLYPRT,
	}
}
