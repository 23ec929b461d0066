/*
 * Runs AI generation of data-region suggestions for one set of schema fields and feeds the results
 * into a DataRegionsSelectorViewModel. The constructor picks the builder once: either a
 * cache-based one or a generating one. LoadDataRegionsAsync then asks that builder for tables,
 * charts and tablixes in that order, and adds each batch to the selector as it arrives. One
 * CancellationTokenSource is shared by all three requests and by CancelGeneration.
 * GenerationStatusChanged reports InProgress and Finished around the run, and failures are shown
 * through the wizard manager acting as IAlertManager.
 */
using GrapeCity.Viewer.Common.Model;
using System;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Exceptions;
using GrapeCity.ActiveReports.Design.AI.Reporting;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.Behavior;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.Providers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.Tools;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased
{
    internal class AIDataRegionsSelectorPageViewModel : ActiveModel
    {
        /// <summary>
        /// All dependencies come from dataWizardService. Its NameCreationService must be non-null
        /// and its WizardManager must implement IAlertManager, or construction throws
        /// ArgumentNullException.
        /// </summary>
        public AIDataRegionsSelectorPageViewModel(FieldsSettingsModel schemaFields, IDataWizardService dataWizardService, SelectionSettings selectionSettings, bool useCache, IDataRegionSizeCalculator sizeCalculator, IReportItemCloner reportItemCloner = null)
        {
            _reportWizardNameCreationService = dataWizardService.NameCreationService ?? throw new System.ArgumentNullException(nameof(dataWizardService.NameCreationService));
            _selectorViewModel = new DataRegionsSelectorViewModel(
                dataWizardService.ReportColorsProvider,
                dataWizardService.ServiceProvider,
                selectionSettings,
                _reportWizardNameCreationService,
                reportItemCloner);
            _schemaFields = schemaFields ?? throw new ArgumentNullException(nameof(schemaFields));
            _cache = dataWizardService.AIDataRegionsCache;
            _useCache = useCache;
            // The builder is chosen here, only once. CacheBehavior.UpdateCache is passed in so
            // that a generating builder hands each generated result to the cache.
            _aiBuilder = AiDataRegionBuilderProvider.GetAiDataRegionsBuilder(
                _useCache,
                _cache, 
                _schemaFields, 
                CacheBehavior.UpdateCache,
                sizeCalculator);
            _alertManager = dataWizardService.WizardManager as IAlertManager ?? throw new System.ArgumentNullException(nameof(IAlertManager));
            // The token source is created only here, so once it has been cancelled, every later
            // request made by this instance sees a cancelled token.
            _tokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// A second call does nothing. Cancelling during a run also clears the cache for these
        /// fields, because UpdateCache may already have stored part of the run's results.
        /// </summary>
        public void CancelGeneration()
        {
            if (_tokenSource.IsCancellationRequested)
            {
                return;
            }

            _tokenSource.Cancel();

            if (_currentProcessingStatus == GenerationStatus.InProgress)
            {
                CacheBehavior.ClearCache(_cache, _schemaFields, _useCache);
            }
        }

        public async Task LoadDataRegionsAsync()
        {
            // Without fields nothing is generated and no status event is raised, because this
            // return comes before the try block.
            if (_schemaFields?.Fields == null || !_schemaFields.Fields.Any())
            {
                return;
            }

            try
            {
                NotifyGenerationStatusChanged(GenerationStatus.InProgress);
                // The builder was already chosen in the constructor, so clearing the cache here
                // does not change which builder runs.
                CacheBehavior.ClearCache(_cache, _schemaFields, _useCache);

                // Each kind is awaited before the next one starts, and the token is checked
                // between them so that a cancel stops the remaining kinds. The finally block still
                // reports Finished on these returns.
                await CreateDataRegionsAsync(DataRegionBuilderType.Table);
                if (_tokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                await CreateDataRegionsAsync(DataRegionBuilderType.Chart);
                if (_tokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                await CreateDataRegionsAsync(DataRegionBuilderType.Tablix);
                if (_tokenSource.Token.IsCancellationRequested)
                {
                    return;
                }
            }
            catch (AIDataRegionException ex)
            {
                // Other AIDataRegionException codes are shown with the general generation error header.
                if (ex.ErrorCode == GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.ErrorCodes.AIDataRegionErrorCode.MissingCredentials)
                {
                    // For missing credentials, %PROPERTY% in the details text is replaced by the
                    // exception's Description, and %PATH% by the config path of the default
                    // configuration provider.
                    var defaultConfigurationProvider = GlobalServices.Instance.GetService(typeof(GrapeCity.ActiveReports.Configuration.IConfigurationProvider)) as GrapeCity.ActiveReports.Configuration.DefaultConfigurationProvider;
                    ShowError(DataBindingWizardResources.AIDataRegionMissingCredentialsErrorHeader,
                        DataBindingWizardResources.AIDataRegionMissingCredErrorDetails
                            .Replace("%PROPERTY%", ex.Description)
                            .Replace("%PATH%", defaultConfigurationProvider.ConfigPath));
                }
                else
                {
                    ShowError(DataBindingWizardResources.AIDataRegionGenerationErrorHeader, ex.Message);
                }
            }
            catch (Exception ex)
            {
                ShowError(DataBindingWizardResources.AIDataRegionGenerationErrorHeader, ex.Message);
            }
            finally
            {
                NotifyGenerationStatusChanged(GenerationStatus.Finished);
            }
        }

        private async Task CreateDataRegionsAsync(DataRegionBuilderType dataRegionType)
        {
            // A new adapter wraps the shared name service on each call. A null or empty result
            // adds nothing to the selector.
            var result = await _aiBuilder.BuildDataRegionsAsync(dataRegionType, _schemaFields, new NameCreationServiceAdapter(_reportWizardNameCreationService), _tokenSource.Token);

            if (result != null && result.Any())
            {
                _selectorViewModel.AddItems(result);
            }
        }

        private void ShowError(string header, string details)
        {
            // An error with a blank header or blank details is not shown, and the title is always
            // AIErrorTitle.
            if (!string.IsNullOrWhiteSpace(header) && !string.IsNullOrWhiteSpace(details) && _alertManager != null)
            {
                _alertManager.ShowError(DataBindingWizardResources.AIErrorTitle, header, details);
            }
        }

        private void NotifyGenerationStatusChanged(GenerationStatus status)
        {
            // The event is raised only on a real change, so listeners see each status once per
            // transition. The field starts at the enum's default value.
            if (_currentProcessingStatus == status)
            {
                return;
            }

            _currentProcessingStatus = status;
            GenerationStatusChanged?.Invoke(status);
        }

        /// <summary>
        /// It should return DataRegionSelectorViewModel
        /// </summary>
        public DataRegionsSelectorViewModel DataRegionsSelectorViewModel => _selectorViewModel;

        private DataRegionsSelectorViewModel _selectorViewModel;

        private CancellationTokenSource _tokenSource;

        private IAIDataRegionsBuilder _aiBuilder;

        private FieldsSettingsModel _schemaFields;

        /// <summary>
        /// CancelGeneration reads this to decide whether the cache must be cleared.
        /// </summary>
        private GenerationStatus _currentProcessingStatus;

        private IAlertManager _alertManager;

        private Services.Caches.IAIDataRegionsCache _cache;

        private bool _useCache;

        private IReportWizardNameCreationService _reportWizardNameCreationService;

        public event Action<GenerationStatus> GenerationStatusChanged;
    }
}
