/*
 * Colour encoding that adds an optional aggregate, a sort and a list of legend item encodings.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
    public interface IColorEncodingOption : IEncodingOption
    {
        Aggregate? aggregate { get; set; }
        ISortEncodingOption sort { get; set; }
        List<ILegendItemEncodingOption> items { get; set; }
	}
}
