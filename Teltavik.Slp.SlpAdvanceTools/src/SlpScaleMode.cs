// Written for the build: the transfer modes ScaleProgramUpdate tags an update command with, named from its callers in 010; the value goes to the scale server with the command.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpScaleMode
	{
		FTP = 0,
		SERVICEMAN,
	}
}
