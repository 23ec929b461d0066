using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// What the data region selector asks of an AI region builder: the cached builder and the
	/// builder service both answer it.
	/// </summary>
	internal interface DataRegionBuilderBase
	{
		Task<IEnumerable<ReportItemDescriptor>> BuildDataRegionsAsync(DataRegionBuilderType dataRegionType, DataSetSettings fields, INameCreationService nameCreationService, CancellationToken? cancellationToken = null);
	}
}
