/*
 * Declares an asynchronous builder that turns a data region kind and a fields settings model into
 * a sequence of report item descriptors. A name creation service is supplied for naming.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders
{
	internal interface IAIDataRegionsBuilder
	{
		/// <summary>
		/// The cancellation token is nullable and defaults to null, so an implementation sees null
		/// whenever a caller leaves it out.
		/// </summary>
		Task<IEnumerable<ReportItemDescriptor>> BuildDataRegionsAsync(DataRegionBuilderType dataRegionType, FieldsSettingsModel fields, INameCreationService nameCreationService, CancellationToken? cancellationToken = null);
	}
}
