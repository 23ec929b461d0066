// Written for the build: the result of a remote operation request as RemoteOperation reads it, named from its callers.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpRequestStatus
	{
		STS_REQUEST_APPLY_SUCCEED = 0,
		STS_REQUEST_APPLY_FAILED,
	}
}
