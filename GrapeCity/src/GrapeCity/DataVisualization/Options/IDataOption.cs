/*
 * A named data set: raw values as objects, plus date format strings.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
	public interface IDataOption : IOption
	{
		string name { get; set; }
		List<object> values { get; set; }
		List<string> dateFormats { get; set; }
	}
}
