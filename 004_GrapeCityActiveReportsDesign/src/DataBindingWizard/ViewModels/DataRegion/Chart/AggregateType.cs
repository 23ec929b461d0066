/*
 * Thirteen chart aggregate functions with None first at zero, so values left at their default hold
 * None.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
	internal enum AggregateType
	{
		None,
		Average,
		Count,
		CountOfAll,
		CountDistinct,
		List,
		Max,
		Min,
		PopulationStandardDeviation,
		PopulationVariance,
		StandardDeviation,
		Sum,
		Variance,
	}
}
