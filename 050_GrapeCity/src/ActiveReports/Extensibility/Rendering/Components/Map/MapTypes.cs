/*
 * Mutable map position and size values, each holding a MapUnit next to its two numbers.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public sealed class MapLocation
	{
		public double Left { get; set; }
		public double Top { get; set; }
		public MapUnit Unit { get; set; }
	}

	public sealed class MapSize
	{
		public double Width { get; set; }
		public double Height { get; set; }
		public MapUnit Unit { get; set; }
	}
}
