/*
 * Transform that applies a list of aggregations over group-by fields, with optional concatenation
 * settings.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
	public interface IAggregateTransformOption : ITransformOption , IOption
	{
		List<IAggregateOption> aggregate { get; set; }
        List<string> groupby { get; set; }
		IConcatOption concat { get; set; }
	}
}
