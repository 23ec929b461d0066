/*
 * Unit constants for map rendering: twips per point, the earth radius in kilometers, and factors
 * from kilometers and miles to other units. For example, 2 miles times InchesPerMile gives 126720
 * inches, and 5280 feet times MilesPerFoot gives about 1 mile.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class MapUnits
	{
		public const int TwipsPerPoint = 20;

		public const float KilometersToMiles = 0.621f;

		public const float EarthRadius = 6378.137f;

		public const float MetersPerKilometer = 1000f;

		public const float CentimetersPerKilometer = 100000f;

		public const float DecimetersPerKilometer = 10000f;

		public const float InchesPerMile = 63360f;

		public const float FootsPerMile = 5280f;

		public const float KilometersPerKilometer = 1f;

		public const float MilesPerMile = 1f;

		public const float KilometersPerMeter = 0.001f;

		public const float MilesPerFoot = 0.00018939393f;
	}
}
