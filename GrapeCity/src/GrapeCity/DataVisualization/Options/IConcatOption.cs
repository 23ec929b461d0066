/*
 * Concatenation type (Start, End, GroupStart, GroupEnd or Custom) plus a custom integer list.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
	public interface IConcatOption:IOption
    {
		ConcatType type { get; set; }

		List<int> customArray { get; set; }
	}
}
