/*
 * Builds data-region descriptors by running an AI data-regions builder through
 * DataRegionsOrchestrator. The builder is either injected or located on the first build from the
 * global AI provider configuration, then kept. Each request converts the fields to AI schema
 * fields and bundles them with the region type, cancellation token and current UI culture. It adds
 * a component size and converter settings, then runs the orchestrator. Every result is raised
 * through DataRegionGenerated before an Error result is turned into an exception.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Exceptions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using System;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ComponentSizeCalculator = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders.IDataRegionSizeCalculator;
    using AiSchemaField = GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.SchemaField;
    using AiDataRegionsBuilder = GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.IDataRegionsBuilder;
    internal sealed class DataRegionBuilderService : DataRegionBuilderBase
    {
        private AiDataRegionsBuilder _dataRegionBuilder;
        private DataRegionsOrchestrator _dataRegionsOrchestrator;

        private ComponentSizeCalculator _sizeCalculator;

        internal event Action<BaseResult, DataSetSettings> DataRegionGenerated;

        /// <summary>
        /// This constructor leaves _dataRegionBuilder null, so the first BuildDataRegionsAsync call
        /// loads it.
        /// </summary>
        public DataRegionBuilderService(ComponentSizeCalculator sizeCalculator = null)
        {
            _dataRegionsOrchestrator = new DataRegionsOrchestrator();
            _sizeCalculator = sizeCalculator;
        }

        /// <summary>
        /// Chains to the other constructor so the orchestrator and size calculator are always set;
        /// a null builder is rejected.
        /// </summary>
        public DataRegionBuilderService(AiDataRegionsBuilder dataRegionsBuilder, ComponentSizeCalculator sizeCalculator = null)
            : this(sizeCalculator)
        {
            _dataRegionBuilder = dataRegionsBuilder ?? throw new ArgumentNullException(nameof(dataRegionsBuilder));
        }

        public async Task<IEnumerable<ReportItemDescriptor>> BuildDataRegionsAsync(DataRegionBuilderType dataRegionType, DataSetSettings fields, INameCreationService nameCreationService, CancellationToken? cancellationToken = null)
        {
            // Once loaded, the builder stays in the field and later calls skip the lookup. A null
            // from the loader becomes the resource "not found" error.
            if (_dataRegionBuilder == null)
            {
                _dataRegionBuilder = LoadDataRegionBuilder()
                    ?? throw new Exception(DataBindingWizardResources.AiBuilderLoadingNotFoundError);
            }

            var aiFields = ConvertToAiFields(fields);

            var buildSettings = new BuildSettings(dataRegionType, aiFields, cancellationToken, System.Globalization.CultureInfo.CurrentUICulture);

            // A supplied calculator decides the size; without one, DataRegionSizer's default size
            // for the region type is used.
            var componentSize = _sizeCalculator != null
                ? _sizeCalculator.GetComponentSize(dataRegionType)
                : DataRegionSizer.GetDefaultSize(dataRegionType);

            var dataRegionsSettings = CreateDataRegionsBuilderSettings(buildSettings, fields.DataSetName, nameCreationService, componentSize);

            var result = await _dataRegionsOrchestrator.BuildAsync(_dataRegionBuilder, dataRegionsSettings);
            // The event fires for every result, including errors, before the error check, so
            // subscribers also see failures.
            InvokeDataRegionGeneratedEvent(fields, result);

            // Only an Error result throws, carrying its message; any other result type returns its
            // items.
            if (result.ResultType == ResultType.Error)
            {
                throw new Exception(result.Message);
            }

            return result.ReportItems;
        }

        private DataRegionsBuilderSettings CreateDataRegionsBuilderSettings(BuildSettings buildSettings,
            string dataSetName, INameCreationService nameCreationService, ComponentSize componentSize)
        {
            // The global unit system is read on every build, so a change between calls takes
            // effect on the next one.
            var converterSettings = new ConverterSettings(buildSettings.Fields, dataSetName, nameCreationService, LengthUnitConverter.GetGlobalUnitSystem(), componentSize);
            return new DataRegionsBuilderSettings(buildSettings, converterSettings);
        }

        internal void InvokeDataRegionGeneratedEvent(DataSetSettings fields, BaseResult result)
        {
            DataRegionGenerated?.Invoke(result, fields);
        }

        private IEnumerable<AiSchemaField> ConvertToAiFields(DataSetSettings sourceSchemaFields)
        {
            // Only SourceFieldName and Type are carried over. The projection is lazy and runs when
            // the sequence is enumerated.
            return sourceSchemaFields.Fields.Select(x => new AiSchemaField(x.SourceFieldName, x.Type));
        }

        internal static AiDataRegionsBuilder LoadDataRegionBuilder()
        {
            AiDataRegionsBuilder aiBuilder = null;
            try
            {
                // AIDataRegionException propagates to the caller. Any other exception is swallowed
                // and returns null, which BuildDataRegionsAsync turns into the not-found error.
                aiBuilder = AiProviderLocator.FromGlobalConfiguration()
                    .GetService<AiDataRegionsBuilder>();
            }
            catch (AIDataRegionException)
            {
                throw;
            }
            catch (Exception)
            {
            }
            return aiBuilder;
        }
    }
}
