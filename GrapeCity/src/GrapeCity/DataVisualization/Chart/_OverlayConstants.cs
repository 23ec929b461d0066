/*
 * Holds fixed path expression strings and one four-value list of doubles as public members;
 * nothing here is computed, and the values are used exactly as written.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Runtime.CompilerServices;
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;

	public class _OverlayConstants
	{
		public const string PathBalloon = "M -0.5421 -0.8857 A 0.6 0.6 0 1 1 0.5421 -0.8857 C 0.3878 -0.5605 0 -0.42 0 0 C 0 -0.42 -0.3878 -0.5605 -0.5421 -0.8857 Z";
		/// <summary>
		/// The four values are stored in the order listed; its link to PathBalloon rests only on
		/// the name.
		/// </summary>
		public static readonly List<double> PathBalloonBBox = new List<double> { -0.6000000238418579, -1.742852807044983, 1.2000000476837158, 1.742852807044983 };

		public const string PathTriangle = "m0,100l50,-100l50,100l-100,0z";

		public const string PathGauge = "M 50,0 L 60, 100 Q 60 ,110 50, 110, T 40, 100 Z";

		public const string PathBalloon2 = "m50,0c-14.9112,0 -27.000001,12.6793 -27.000001,28.318866c0,15.643342 27.000001,68.422157 27.000001,68.422157s27.000001,-52.778815 27.000001,-68.422157c0,-15.639566 -12.0852,-28.318866 -27.000001,-28.318866z";
	}
}
