/*
 * Builds data regions through an AI-backed builder. BuildDataRegionsAsync resolves the builder,
 * loading it from the global AI configuration when none was injected. It then turns the wizard's
 * field settings into schema fields, works out a component size, and passes everything to the
 * orchestrator. The orchestrator's result goes to DataRegionGenerated subscribers before it is
 * checked, so listeners also see error results. An error result is turned into an exception;
 * otherwise the produced report item descriptors are returned. Once the builder is loaded, it is
 * kept in a field and reused by later calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Exceptions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Ai;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;


namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders
{
    internal sealed class AiDataRegionsBuilder : IAIDataRegionsBuilder
    {
        /// <summary>
        /// Null when the size-only constructor is used. It is filled on the first
        /// BuildDataRegionsAsync call and then kept for later calls.
        /// </summary>
        IDataRegionsBuilder _dataRegionBuilder;
        private readonly DataRegionsOrchestrator _dataRegionsOrchestrator;
        /// <summary>
        /// Optional. When null, sizes come from the static default sizes of
        /// DataRegionSizeCalculator.
        /// </summary>
        private IDataRegionSizeCalculator _sizeCalculator;

        public AiDataRegionsBuilder(IDataRegionSizeCalculator sizeCalculator = null)
        {
            _dataRegionsOrchestrator = new DataRegionsOrchestrator();
            _sizeCalculator = sizeCalculator;
        }

        /// <summary>
        /// Requires a builder, and null throws here. The other constructor instead defers loading
        /// until the first build.
        /// </summary>
        public AiDataRegionsBuilder(IDataRegionsBuilder dataRegionsBuilder, IDataRegionSizeCalculator sizeCalculator = null)
            : this(sizeCalculator)
        {
            this._dataRegionBuilder = dataRegionsBuilder ?? throw new ArgumentNullException(nameof(dataRegionsBuilder));
        }

        public async Task<IEnumerable<GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.ReportItemDescriptor>> BuildDataRegionsAsync(GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType dataRegionType, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table.FieldsSettingsModel fields, GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services.INameCreationService nameCreationService, CancellationToken? cancellationToken = null)
        {
            // Lazy load. A null from LoadDataRegionBuilder, meaning no plugin is available,
            // becomes an exception with a resource message, so the orchestrator is never called
            // with a null builder.
            if (_dataRegionBuilder == null)
            {
                var builder = LoadDataRegionBuilder();
                _dataRegionBuilder = builder ?? throw new Exception(DataBindingWizardResources.AiBuilderLoadingNotFoundError);
            }

            var aiFields = ConvertToAiFields(fields);
            // The current UI culture is read on each call, so a culture change between calls
            // affects later builds.
            var buildSettings = new BuildSettings(dataRegionType, aiFields, cancellationToken, CultureInfo.CurrentUICulture);

            var componentSize = _sizeCalculator != null
                ? _sizeCalculator.GetComponentSize(dataRegionType)
                : DataRegionSizeCalculator.GetDefaultSize(dataRegionType);

            var dataRegionsBuilderSettings = CreateDataRegionsBuilderSettings(buildSettings, fields.DataSetName, nameCreationService, componentSize);
            var result = await _dataRegionsOrchestrator.BuildAsync(_dataRegionBuilder, dataRegionsBuilderSettings);
            // The event fires before the error check, so subscribers receive failed results as
            // well as successful ones.
            InvokeDataRegionGeneratedEvent(fields, result);

            // Only ResultType.Error throws. Any other result type returns its ReportItems.
            if (result.ResultType == ResultType.Error)
            {
                throw new Exception(result.Message);
            }

            return result.ReportItems;
        }

        private DataRegionsBuilderSettings CreateDataRegionsBuilderSettings(BuildSettings buildSettings, string dataSetName, INameCreationService nameCreationService, ComponentSize componentSize)
        {
            // The unit system is read from the global setting at call time. The default calculator
            // converts sizes to global units, which matches the unit system given here.
            var converterSettings = new ConverterSettings(buildSettings.Fields, dataSetName, nameCreationService, UnitConverter.GetGlobalUnitSystem(), componentSize);
            return new DataRegionsBuilderSettings(buildSettings, converterSettings);
        }

        internal void InvokeDataRegionGeneratedEvent(FieldsSettingsModel fields, BaseResult result)
        {
            DataRegionGenerated?.Invoke(result, fields);
        }

        internal event Action<BaseResult, FieldsSettingsModel> DataRegionGenerated;

        /// <summary>
        /// This is a deferred projection that keeps only each field's source name and type. It is
        /// evaluated when the sequence is enumerated, not when this method returns.
        /// </summary>
        IEnumerable<SchemaField> ConvertToAiFields(FieldsSettingsModel sourceSchemaFields)
        {
            return sourceSchemaFields.Fields.Select(x => new SchemaField(x.SourceFieldName, x.Type));
        }
        /// <summary>
        /// Returns null when the plugin cannot be created for any reason other than
        /// AIDataRegionException, which is rethrown to the caller. BuildDataRegionsAsync treats
        /// null as "not available".
        /// </summary>
        internal static IDataRegionsBuilder LoadDataRegionBuilder()
        {
            IDataRegionsBuilder plugin = null;

            try
            {
                plugin = AiFactory.FromGlobalConfiguration().GetService<IDataRegionsBuilder>();
            }
            catch (AIDataRegionException)
            {
                throw;
            }
            catch (Exception)
            {
                // ignore other exceptions
            }

            // plugin is turned off 
            return plugin;
        }
    }
}
