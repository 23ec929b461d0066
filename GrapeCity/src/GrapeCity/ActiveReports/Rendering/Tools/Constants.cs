/*
 * Holds the twips-per-inch factor: 1440 twips make one inch.
 */
namespace GrapeCity.ActiveReports.Rendering.Tools
{
	public class Constants
	{
		public const float TWIPSPERINCH = 1440F;
	}
}
