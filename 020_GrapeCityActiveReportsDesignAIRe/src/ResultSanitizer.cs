/*
 * Dispatches a builder result to the sanitizer for its region kind (tablix, table or chart),
 * chosen by the runtime type of DataRegions. A null result, or one whose DataRegions matches none
 * of these types, is returned untouched.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class ResultSanitizer : IResultSanitizer
    {
        public DataRegionsResult Sanitize(DataRegionsResult value, IEnumerable<SchemaField> sourceFields)
        {
            if (value is null)
                return value;

            // Each type check ensures that the called sanitizer's own cast succeeds, so its
            // ArgumentException path is not reached from here.
            if (value.DataRegions is TablixResultDescriptor)
            {
                return TablixResultSanitizer.Sanitize(value, sourceFields);
            }

            if (value.DataRegions is TableResultDescriptor)
            {
                return TableResultSanitizer.Sanitize(value, sourceFields);
            }

            if (value.DataRegions is ChartResultDescriptor)
            {
                return ChartResultSanitizer.Sanitize(value, sourceFields);
            }

            return value;
        }
    }
}
