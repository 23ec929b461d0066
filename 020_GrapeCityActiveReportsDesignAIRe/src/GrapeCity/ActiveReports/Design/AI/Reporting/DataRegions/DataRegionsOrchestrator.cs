/*
 * Runs the whole data-region pipeline behind one call and reports the outcome as a BaseResult
 * instead of letting AIReportingException escape. BuildAsync validates the settings, asks the
 * supplied builder for regions and maps timeouts and failures to their own results. It then
 * sanitizes the output against the build fields and converts it to report items using the
 * converter settings. The sanitizer and converter are fixed at construction and shared by every
 * call.
 */
using System;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Exceptions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Resources;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions
{
    /// <summary>
    /// High-level utility class that provides simplified methods to build and convert data regions.
    /// </summary>
    public sealed class DataRegionsOrchestrator
    {
        private readonly Charts.IReportItemConverter _resultsConverter;
        private readonly Charts.IResultSanitizer _resultsSanitizer;

        public DataRegionsOrchestrator()
        {
            _resultsSanitizer = new Charts.ResultSanitizer();
            _resultsConverter = new Charts.DataRegionsReportItemConverter();
        }

        /// <summary>
        /// Lets internal callers substitute the converter or sanitizer; a null argument falls back
        /// to the same default the public constructor uses.
        /// </summary>
        internal DataRegionsOrchestrator(
            Charts.IReportItemConverter resultConverter = null,
            Charts.IResultSanitizer resultValidator = null)
        {
            _resultsSanitizer = resultValidator ?? new Charts.ResultSanitizer();
            _resultsConverter = resultConverter ?? new Charts.DataRegionsReportItemConverter();
        }

        public async Task<BaseResult> BuildAsync(IDataRegionsBuilder builder, DataRegionsBuilderSettings buildSettings)
        {
            // Validate input
            if (builder == null)
                return new ErrorResult(AIReportingResources.Error_BuilderNotSpecified);

            if (buildSettings == null)
                return new ErrorResult(AIReportingResources.Error_BuildSettingsNotSpecified);

            try
            {
                // Throws AIReportingException at the first invalid setting, which the catch below
                // reports as an ErrorResult before the builder is ever called.
                Charts.SettingsValidator.Validate(buildSettings);

                var aiBuilder = new Charts.DataRegionsGenerator(builder);
                var result = await aiBuilder.GenerateDataRegionsAsync(buildSettings.BuildSettings);

                // Timeout and failure are checked before sanitizing, so only a finished result is
                // filtered and converted.
                if (result.BuilderResult == BuilderResult.TimedOut)
                    return new TimeoutResult();

                if (result.BuilderResult == BuilderResult.Failed)
                    return new ErrorResult(result.Message);

                // Regions are filtered against BuildSettings.Fields, not against the converter's
                // SourceFields.
                result = _resultsSanitizer.Sanitize(result, buildSettings.BuildSettings.Fields);
                return new SuccessResult(_resultsConverter.ConvertToReportItems(result, buildSettings.ConverterSettings));
            }
            catch (AIReportingException ex)
            {
                return new ErrorResult(ex.Message);
            }
        }
    }
}
