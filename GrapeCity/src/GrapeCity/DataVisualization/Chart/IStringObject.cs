/*
 * A string value paired with a settable type name.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IStringObject
    {
        string Type { get; set; }
        string value { get; set; }
    }
}
