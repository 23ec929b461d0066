/*
 * Value encoding with a field, a label, an optional aggregate, null exclusion and a list of sorts,
 * unlike the single sort of the category encoding.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options {
    public interface IFieldsValueEncodingOption : IValueEncodingOption {
        string field { get; set; }
        string label { get; set; }
        Aggregate? aggregate { get; set; }
        bool excludeNulls { get; set; }
        List<ISortEncodingOption> sort { get; set; }
	}
}
