/*
 * One aggregation: the operation applied to a field, and the name of its output.
 */
namespace GrapeCity.DataVisualization.Options {
	public interface IAggregateOption : IOption
	{
		Aggregate operation { get; set; }
		string field { get; set; }
		string outputAs { get; set; }
	}
}
