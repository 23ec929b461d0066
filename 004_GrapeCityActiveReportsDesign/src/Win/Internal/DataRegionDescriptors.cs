/*
 * Holds, for one cached data set, its field names and a map from data region builder type to the
 * report item descriptors built for it.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DataRegionDescriptors
    {
        /// <summary>
        /// The map starts empty and the fields are stored as given.
        /// </summary>
        public DataRegionDescriptors(IEnumerable<string> fields)
        {
            DescriptorMap = new Dictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>>();
            Fields = fields;
        }

        public IDictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>> DescriptorMap { get; set; }

        public IEnumerable<string> Fields { get; set; }
    }
}
