/*
 * Turns a reporting request into data region descriptors for one kind of report item.
 * CreateDataRegions maps the item type to a builder type and has a DataRegionsSettingsFactory
 * combine the request's fields, data set, culture and unit with the cancellation token. It then
 * hands those settings and the given builder to a new DataRegionsOrchestrator. Cancellation,
 * timeouts and build errors all surface as AIReportingException, each with its own error code.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.AI.Web.Configuration;
using GrapeCity.ActiveReports.AI.Web.Exceptions;
using GrapeCity.ActiveReports.AI.Web.Models;
using GrapeCity.ActiveReports.AI.Web.Resources;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal static class DataRegionsService
    {
        public static async Task<IEnumerable<Design.AI.Reporting.DataRegions.Converters.ReportItemDescriptor>> CreateDataRegions(
            ReportItemType reportItemType,
            ReportingRequest aIReportingRequest,
            IDataRegionsBuilder dataRegionsBuilder,
            CancellationToken cancellationToken)
        {
            var aiDataRegionsOrchestrator = new DataRegionsOrchestrator();

            // The factory throws ArgumentNullException when the request has no Fields list, so a
            // null list fails here, before the item type is checked.
            var dataRegionsSettingsFactory = new DataRegionsSettingsFactory(aIReportingRequest);

            // Only Table, Tablix and Chart are accepted; any other value throws here, before the
            // orchestrator is called.
            DataRegionBuilderType dataRegionBuilderType = reportItemType switch
            {
                ReportItemType.Table => DataRegionBuilderType.Table,
                ReportItemType.Tablix => DataRegionBuilderType.Tablix,
                ReportItemType.Chart => DataRegionBuilderType.Chart,
                _ => throw new AIReportingException(AIReportingErrorCode.InvalidReportItemType, string.Format(AIReportingErrorMessages.UnsupportedReportItemType, reportItemType))
            };

            var reportItems = await CreateReportItemBasedOnType(dataRegionsSettingsFactory.Create(dataRegionBuilderType, cancellationToken), aiDataRegionsOrchestrator, dataRegionsBuilder);

            return reportItems;
        }

        private static async Task<IEnumerable<Design.AI.Reporting.DataRegions.Converters.ReportItemDescriptor>> CreateReportItemBasedOnType(
            DataRegionsBuilderSettings settings, DataRegionsOrchestrator aiDataRegionsOrchestrator, IDataRegionsBuilder dataRegionsBuilder)
        {
            // A token that is already cancelled before building is reported with the same timeout
            // code as a Timeout result, so callers cannot tell the two apart.
            if (settings.BuildSettings.CancellationToken is { IsCancellationRequested: true })
            {
                throw new AIReportingException(AIReportingErrorCode.RequestTimedOut, AIReportingErrorMessages.RequestTimedOut);
            }

            var buildingResult = await aiDataRegionsOrchestrator.BuildAsync(dataRegionsBuilder, settings);

            if (buildingResult.ResultType == ResultType.Timeout)
            {
                throw new AIReportingException(AIReportingErrorCode.RequestTimedOut, AIReportingErrorMessages.RequestTimedOut);
            }

            // A build error carries the orchestrator's own message text into the exception.
            if (buildingResult.ResultType == ResultType.Error)
            {
                throw new AIReportingException(AIReportingErrorCode.DataRegionsBuildingError, buildingResult.Message);
            }

            // Reaching this line means the result was neither Timeout nor Error, and the
            // null-forgiving operator assumes ReportItems is set for every other result type.
            return buildingResult.ReportItems!;
        }
    }
}
