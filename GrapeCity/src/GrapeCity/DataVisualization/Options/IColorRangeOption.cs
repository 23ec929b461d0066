/*
 * A colour paired with an optional upper value named To.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IColorRangeOption: IOption
	{
		double? To { get; set; }
		IColorOption color { get; set; }
	}
}
