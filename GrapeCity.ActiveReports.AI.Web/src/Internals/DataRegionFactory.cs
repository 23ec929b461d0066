/*
 * Turns a parsed request into control responses: it resolves the registered IDataRegionsBuilder,
 * lets DataRegionsService create report item descriptors for the requested type, and converts
 * those descriptors with ReportItemConverter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using GrapeCity.ActiveReports.AI.Web.Exceptions;
using GrapeCity.ActiveReports.AI.Web.Models;
using GrapeCity.ActiveReports.AI.Web.Resources;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.ActiveReports.AI.Web.Internals;

internal static class DataRegionFactory
{
    public static async Task<IEnumerable<ControlResponse>> BuildDataRegions(
        ReportItemType reportItemType,
        ReportingRequest request,
        HttpContext context,
        IServiceProvider serviceProvider)
    {
        IDataRegionsBuilder dataRegionsBuilder;
        try
        {
            dataRegionsBuilder = serviceProvider.GetRequiredService<IDataRegionsBuilder>();
        }
        catch (InvalidOperationException)
        {
            throw new AIReportingException(
                AIReportingErrorCode.DataRegionsBuilderNotFound,
                AIReportingErrorMessages.DataRegionsBuilderNotFound);
        }

        // Passing RequestAborted lets a client disconnect cancel descriptor creation.
        IEnumerable<ReportItemDescriptor> reportItemDescriptors = await DataRegionsService.CreateDataRegions(reportItemType, request, dataRegionsBuilder, context.RequestAborted);

        // The item type is passed again so the converter can shape the output for that type.
        return ReportItemConverter.Convert(reportItemType, reportItemDescriptors);
    }
}
