// Written for the build: the scale error code that makes a request fail for good (SlpScale.CompareAndStatus.cs
// IsFatalRequestError). No file shows its number; this value is an assumption.
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpErrCodeScale
	{
		CompareDiff = 99,
		// WPL-5000 busy (Slp4000Scale): the scale asks for the request to be made again later.
		Retry = 40000,
	}
}
