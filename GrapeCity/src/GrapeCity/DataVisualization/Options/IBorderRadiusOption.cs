/*
 * Corner radii, split into a horizontal set and a vertical set of four corners each.
 */
namespace GrapeCity.DataVisualization.Options {
	public interface IBorderRadiusOption : IOption
	{
		IBorderRadiusValueOption horizontalRadius { get; set; }
		IBorderRadiusValueOption verticalRadius { get; set; }
	}
}
