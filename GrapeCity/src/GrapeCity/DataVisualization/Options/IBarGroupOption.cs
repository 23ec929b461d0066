/*
 * Bar grouping: a value field, a key, an optional width and a cluster name.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IBarGroupOption : IOption
	{
		string valueField { get; set; }
		DataValueType key { get; set; }
		double? width { get; set; }
		string cluster { get; set; }
	}
}
