/*
 * Thin async wrapper that hands build settings to an injected IDataRegionsBuilder and returns its
 * DataRegionsResult as is, turning a missing builder into an AIReportingException at call time
 * rather than at construction.
 */
using System;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Exceptions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class DataRegionsGenerator
    {
        private readonly IDataRegionsBuilder _dataRegionsBuilder;

        public DataRegionsGenerator(IDataRegionsBuilder dataRegionsBuilder)
        {
            _dataRegionsBuilder = dataRegionsBuilder;
        }

        public async Task<DataRegionsResult> GenerateDataRegionsAsync(BuildSettings buildSettings)
        {
            // The constructor accepts null, so the check happens here; the orchestrator rejects a
            // null builder before it constructs this class.
            if (_dataRegionsBuilder is null)
            {
                throw new AIReportingException("The dataRegionsBuilder is not specified.");
            }

            return await _dataRegionsBuilder.BuildDataRegionsAsync(buildSettings);
        }
    }
}
