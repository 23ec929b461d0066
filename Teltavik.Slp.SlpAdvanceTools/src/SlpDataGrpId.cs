// Written for the build: the data groups of a firmware update command (ScaleProgramUpdate), named from its callers in 010; the value goes to the scale server with the command.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpDataGrpId
	{
		UNSPECIFIED_DATA = 0,
		SR2000_STATUS,
		UPDATE_APPS,
	}
}
