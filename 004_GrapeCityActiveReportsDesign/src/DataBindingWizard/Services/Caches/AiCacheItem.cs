/*
 * Holds, for one data set, the field names the cached results were built from and the descriptors
 * cached per data region builder type, starting with an empty type map.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;

using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;

internal sealed class AiCacheItem
{
    public AiCacheItem(IEnumerable<string> fields)
    {
        DescriptorMap = new Dictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>>();
        Fields = fields;
    }

    public IDictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>> DescriptorMap { get; set; }

    public IEnumerable<string> Fields { get; set; }
}
