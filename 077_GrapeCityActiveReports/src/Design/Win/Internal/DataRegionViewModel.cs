/*
 * Runs the first step of a wizard that adds a data region. The user picks Table, Tablix or Chart
 * in that step, and the matching sub-wizard is then registered with the shared wizard manager.
 * BeforeNextAsync first lets the manager validate. It then reloads dataset fields if the settings
 * are flagged as stale, and stores the chosen type in Model. TryGetNextStep then builds the
 * sub-wizard from the same cached fields. Field lists are fetched per dataset from one of two
 * schema providers, chosen by the data source's provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataRegionViewModel : IStepViewModel
        
    {
        private readonly DataRegionWizardSettings _settings;
        private readonly WizardManager _wizardManager;
        private readonly IWizardContext _services;
        /// <summary>
        /// Passed only to DataSetSchemaProvider when fields are fetched for non-object data
        /// sources.
        /// </summary>
        private readonly IEnumerable<ParameterViewModel2> _parameters;

        IReportWizardModel IStepViewModel.Model => Model;

        /// <inheritdoc />
        public WizardModel2.IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }

        public DataRegionModel Model { get; }

        public DataRegionViewModel(IWizardContext services, DataRegionWizardSettings settings, IEnumerable<ParameterViewModel2> parameters)
        {
            _parameters = parameters;
            _services = services;
            _settings = settings;
            _wizardManager = _services.WizardManager;
            Model = new DataRegionModel();
            // The first step is built from the fields held in settings at construction time;
            // BeforeNextAsync may replace them in settings later.
            FirstStep = new WizardModel2.WizardSteps.AddDataRegion(_settings.DataSetFields, _wizardManager.NextCmd);
        }

        public string GetFormTitle()
        {
            return GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.DataRegionWizardTitle;
        }

        /// <inheritdoc />
        public void BeforeGoBack(WizardModel2.IWizardStep<INotifyPropertyChanged> previous)
        {
            Model.SubModel = null;
        }

        /// <inheritdoc />
        public async Task<bool> BeforeNextAsync()
        {
            // The manager's own check runs first; if it returns false, navigation stops before any
            // field reload or result saving.
            if (!await _wizardManager.BeforeNextAsync())
            {
                return false;
            }

            // Fields are reloaded only when the settings are flagged. The flag is cleared
            // afterwards, so later Next presses reuse the cached fields.
            if (_settings.NeedUpdate)
            {
                _settings.DataSetFields = await GetDataSetFieldsAsync();
                _settings.NeedUpdate = false;
            }
            // SaveStepResult always returns true, so once the manager's check passes this method
            // reports success.
            return SaveStepResult();
        }

        /// <inheritdoc />
        public bool TryGetNextStep(out WizardModel2.IWizardStep<INotifyPropertyChanged> next)
        {
            // A sub-wizard is created only while the current step is AddDataRegion. For any other
            // step, next is null and the method returns false.
            next = (_wizardManager.CurrentStep as WizardModel2.WizardSteps.AddDataRegion) is { } step
                ? SetSubWizard(step.SelectedDataRegion)
                : null;

            return next != null;
        }

        private bool SaveStepResult()
        {
            if ((_wizardManager.CurrentStep as WizardModel2.WizardSteps.AddDataRegion) is { } step)
            {
                Model.SelectedDataRegionType = step.SelectedDataRegion;
            }

            return true;
        }

        private WizardModel2.IWizardStep<INotifyPropertyChanged> SetSubWizard(DataRegionType dataRegionType)
        {
            IStepViewModel viewModel;
            switch (dataRegionType)
            {
                case DataRegionType.Table:
                    // Each sub-wizard gets the wizard context and the same cached dataset fields
                    // that the first step used.
                    viewModel = WizardViewModelFactory.CreateTableWizardViewModel(_services, _settings.DataSetFields);
                    break;
                case DataRegionType.Tablix:
                    viewModel = WizardViewModelFactory.CreateTablixWizardViewModel(_services, _settings.DataSetFields);
                    break;
                case DataRegionType.Chart:
                    viewModel = WizardViewModelFactory.CreateChartWizardViewModel(_services, _settings.DataSetFields);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(Model.SelectedDataRegionType.ToString());
            }

            // The new view model is registered, and its first step is then read back through
            // ActiveViewModel. The result therefore depends on the manager making it active, and
            // it is null if no view model is active.
            _wizardManager.AddViewModel(viewModel);

            return _wizardManager.ActiveViewModel?.FirstStep;
        }

        private async Task<Dictionary<string, ISchemaField[]>> GetDataSetFieldsAsync()
        {
            // Fields are keyed by dataset name. Add throws on a duplicate name, and that lands in
            // the catch block just like a provider failure does. In either case an error is shown,
            // and the datasets read before the failure stay in the returned dictionary.
            var result = new Dictionary<string, ISchemaField[]>();
            try
            {
                foreach (var dataset in _settings.DataSets)
                {
                    var fields = await GetFieldsAsync(dataset, _settings.DataSource);
                    result.Add(dataset.DataSetName, fields);
                }
            }
            catch (Exception err)
            {
                (_wizardManager as AlertManager).ShowError(DataBindingWizardResources.GettingFieldsErrorTitle, DataBindingWizardResources.GettingFieldsError, err.Message);
            }

            return result;

        }

        private async Task<ISchemaField[]> GetFieldsAsync(DataSetNode dataset, DataSource dataSource)
        {

            // Object data sources use CustomFieldSchemaProvider; every other provider goes through
            // DataSetSchemaProvider with the settings, manager and parameters.
            if (dataSource.ConnectionProperties.DataProvider == DataSourceDescriptor.Object.Provider)
            {
                return await new CustomFieldSchemaProvider().GetFieldsAsync(dataset, dataSource);
            }
            else
            {
                return await new DataSetSchemaProvider(_settings, _wizardManager, _parameters).GetFieldsAsync(dataset, dataSource);
            }
        }
    }
}
