using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Multiplicative conversion factors. These are floats, so ratios such as 0.621 or
	/// 0.00018939393 keep only about seven significant digits.
	/// </summary>
	internal static class UnitConversions
	{
		#region [Constants]

		/// <summary>
		/// 72 points per inch times 20 gives 1440 twips per inch, which matches
		/// GlobalConstants.ITwipsPerInch.
		/// </summary>
		public const int TwipsPerPoint = 20;
		
		/// <summary>
		/// Multiply kilometers by this to get miles, e.g. 10 km * 0.621 = 6.21 mi. The factor is
		/// rounded to three digits.
		/// </summary>
		public const float KilometersToMiles = 0.621f;
		
		/// <summary>
		/// Earth radius.Кm
		/// </summary>
		public const float EarthRadius = 6378.137f;

		/// <summary>
		/// 1 kilometer consists of X meters.
		/// </summary>
		public const float MetersPerKilometer = 1000;

		/// <summary>
		/// 1 kilometer consists of X centimeters.
		/// </summary>
		public const float CentimetersPerKilometer = 100000;

		/// <summary>
		/// 1 kilometer consists of X decimeters.
		/// </summary>
		public const float DecimetersPerKilometer = 10000;
		/// <summary>
		/// 1 mile consists of X inches.
		/// </summary>
		public const float InchesPerMile = 63360;

		/// <summary>
		/// 1 mile consists of X feet.
		/// </summary>
		public const float FootsPerMile = 5280;

		/// <summary>
		/// 1 kilometer consists of X kilometers.
		/// </summary>
		public const float KilometersPerKilometer = 1;

		/// <summary>
		/// 1 mile consists of X miles.
		/// </summary>
		public const float MilesPerMile = 1;

		/// <summary>
		/// 1 meter consists of X kilometers.
		/// </summary>
		public const float KilometersPerMeter = 0.001f;

		/// <summary>
		/// 1 foot consists of X miles.
		/// </summary>
		public const float MilesPerFoot = 0.00018939393f;
		#endregion


	}
}
