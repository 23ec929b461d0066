/*
 * Binning, given as a list of numeric steps.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
	public interface IBinOption : IOption
	{
		List<double> steps { get; set; }
	}
}
