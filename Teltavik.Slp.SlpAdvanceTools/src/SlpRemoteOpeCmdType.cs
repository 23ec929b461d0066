// Written for the build: the remote operation command RemoteOperation sends, named from its callers in 010; the value goes to the scale server with the command.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpRemoteOpeCmdType
	{
		CurrentStatus = 0,
	}
}
