// Written for the build: the scale error code that makes a request fail for good (SlpScale.7.cs
// IsFatalRequestError). No file shows its number; this value is an assumption.
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpErrCodeScale
	{
		CompareDiff = 99,
	}
}
