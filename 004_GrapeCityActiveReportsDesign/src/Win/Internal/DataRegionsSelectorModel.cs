/*
 * Drives AI generation of data region suggestions for one dataset and feeds the results into a
 * DataRegionItemsViewModel. The constructor picks a cached or API-backed builder once through
 * DataRegionsBuilderFactory and creates a single cancellation source shared by every build.
 * LoadDataRegionsAsync clears cached data, then requests tables, tabular charts and matrices in
 * that order, adding each batch to the selector as it arrives and stopping between steps on
 * cancellation. Errors become alerts, and the status ends at Finished. CancelGeneration cancels
 * the shared token and clears the cache if a run was in progress.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Exceptions;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.ErrorCodes;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using System.Threading;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using AiDataRegionsCache = global::GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches.IAIDataRegionsCache;
    internal class DataRegionsSelectorModel : ActiveModel
    {
        #region Fields
        private DataRegionItemsViewModel _selectorViewModel;
        /// <summary>
        /// Created once and never replaced here, so after CancelGeneration every later build on
        /// this instance receives an already-canceled token.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        private DataRegionBuilderBase _aiBuilder;
        private DataSetSettings _schemaFields;
        private GenerationStatus _currentProcessingStatus;
        private IAlertManager _alertManager;
        private AiDataRegionsCache _cache;
        private bool _useCache;
        private NameCreationService2 _reportWizardNameCreationService;
        #endregion

        #region Events
        public event Action<GenerationStatus> GenerationStatusChanged;
        #endregion
        public DataRegionsSelectorModel(
            DataSetSettings schemaFields,
            WizardServices dataWizardService,
            SelectionSettings selectionSettings,
            bool useCache,
            ComponentSizeCalculator sizeCalculator,
            global::ReportItemCloner reportItemCloner = null)
        {
            // The name creation service is checked first because the selector view model and every
            // build call depend on it.
            _reportWizardNameCreationService = dataWizardService.NameCreationService ?? throw new System.ArgumentNullException("NameCreationService");
            _selectorViewModel = new DataRegionItemsViewModel(dataWizardService.ReportColorsProvider, dataWizardService.ServiceProvider, selectionSettings,
                _reportWizardNameCreationService, reportItemCloner);
            _schemaFields = schemaFields ?? throw new ArgumentNullException(nameof(schemaFields));
            _cache = dataWizardService.AIDataRegionsCache;
            _useCache = useCache;
            _aiBuilder = DataRegionsBuilderFactory.GetAiDataRegionsBuilder(_useCache, _cache, _schemaFields, CacheHelper.UpdateCache, sizeCalculator);
            // WizardManager must also implement IAlertManager, otherwise construction fails.
            _alertManager = dataWizardService.WizardManager as IAlertManager ?? throw new ArgumentNullException(nameof(IAlertManager));
            _tokenSource = new CancellationTokenSource();
        }
        public DataRegionItemsViewModel DataRegionsSelectorViewModel => _selectorViewModel;
        #region Public methods

        public void CancelGeneration()
        {
            // Once canceled, repeated calls do nothing.
            if (!_tokenSource.IsCancellationRequested)
            {
                _tokenSource.Cancel();
                // The cache is cleared only while status is InProgress, which removes data from an
                // interrupted run; after Finished, the stored results stay.
                if (_currentProcessingStatus == GenerationStatus.InProgress)
                {
                    CacheHelper.ClearCache(_cache, _schemaFields, _useCache);
                }
            }
        }

        public async Task LoadDataRegionsAsync()
        {
            // Null or empty fields return before any status change, so subscribers see neither
            // InProgress nor Finished.
            if (_schemaFields?.Fields == null || !_schemaFields.Fields.Any())
                return;

            try
            {
                NotifyGenerationStatusChanged(GenerationStatus.InProgress);
                CacheHelper.ClearCache(_cache, _schemaFields, _useCache);

                await CreateDataRegionsAsync(DataRegionBuilderType.Table);

                // A return here still passes through finally, so a canceled run also ends with
                // Finished.
                if (_tokenSource.Token.IsCancellationRequested)
                    return;

                await CreateDataRegionsAsync(DataRegionBuilderType.TabularChart);

                if (_tokenSource.Token.IsCancellationRequested)
                    return;

                await CreateDataRegionsAsync(DataRegionBuilderType.Matrix);

                if (_tokenSource.Token.IsCancellationRequested)
                    return;
            }
            catch (AIDataRegionException aiEx)
            {
                // AIDataRegionException with any other error code is caught here without showing
                // an alert.
                if (aiEx.ErrorCode == AIDataRegionErrorCode.MissingCredentials)
                {
                    var cfm = GlobalServices.Instance.GetService(typeof(IConfigurationProvider)) as DefaultConfigurationProvider;
                    // The placeholders in the details text are filled with the exception's
                    // description and the configuration file path.
                    ShowError(DataBindingWizardResources.AIDataRegionMissingCredentialsErrorHeader,
                        DataBindingWizardResources.AIDataRegionMissingCredErrorDetails.Replace("%PROPERTY%", aiEx.Description).Replace("%PATH%", cfm.ConfigPath));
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
        #endregion

        #region Private methods

        private async Task CreateDataRegionsAsync(DataRegionBuilderType dataRegionType)
        {
            var items = await _aiBuilder.BuildDataRegionsAsync(dataRegionType, _schemaFields,
                                new NameCreationServiceAdapter(_reportWizardNameCreationService), _tokenSource.Token);
            // Null or empty results are skipped. Non-empty batches accumulate, so the selector
            // ends up holding items from every type that produced results.
            if (items != null && items.Any())
            {
                _selectorViewModel.AddItems(items);
            }
        }

        private void ShowError(string header, string details)
        {
            // Both texts must be non-blank, otherwise no alert is shown.
            if (!string.IsNullOrWhiteSpace(header) && !string.IsNullOrWhiteSpace(details))
            {
                _alertManager?.ShowError(DataBindingWizardResources.AIErrorTitle, header, details);
            }
        }

        private void NotifyGenerationStatusChanged(GenerationStatus status)
        {
            // A repeated status is suppressed, so listeners see each transition once.
            if (_currentProcessingStatus == status)
                return;

            _currentProcessingStatus = status;
            GenerationStatusChanged?.Invoke(status);
        }
        #endregion
    }
}
