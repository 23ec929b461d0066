/*
 * Base colour option, whose read-only type is Linear, Radial, CssColor or Pattern.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IColorOption : IOption
	{
		ColorOptionType type { get; }
	}
}
