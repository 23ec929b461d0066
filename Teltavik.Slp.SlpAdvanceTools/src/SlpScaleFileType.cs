// Written for the build: the file kind ScaleProgramUpdate fetches from a scale, named from its callers in 010; the value goes to the scale server with the command.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpScaleFileType
	{
		GENERAL_FILE = 0,
	}
}
