/*
 * Adds no members; the optional JSON element and strictMode are passed straight to _Option.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
	public class _ParallelOption : _Option, IParallelOption
	{
		public _ParallelOption(JsonElement? option = null, bool strictMode = false)
			: base(option, strictMode)
		{
		}
	}
}
