/*
 * 1440 twips per inch as both int and float, plus snapshot version 1.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public static class GlobalConstants
	{
		public const int ITwipsPerInch = 1440;

		public const float FTwipsPerInch = 1440f;

		public const int SnapshotVersion = 1;
	}
}
