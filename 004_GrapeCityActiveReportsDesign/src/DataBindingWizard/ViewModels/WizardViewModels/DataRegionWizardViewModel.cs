/*
 * Drives the first level of the data region wizard: the user picks a data region type in
 * AddDataRegion, and the matching sub-wizard (table, tablix, chart, or AI-based with or without
 * cache) is created and added to the wizard manager, whose active view model then supplies the
 * next step. The settings object has two modes: ready-made data set fields, or the services, data
 * sets and data source needed to load them. In the second mode the fields are fetched once, during
 * the first BeforeNextAsync. The cached AI type is offered only for drag-and-drop calls with a
 * matching, non-empty AI cache.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using static CommonTools.DataSetFieldsMapProvider;
    using DataRegion;
    using DataRegion.DataRegion.Providers;
    using PageReportModel;
    using DdrDesigner.Services.Infrastructure.ReportData;
    using static ViewModels.WizardManager;
    using static ViewModels.WizardManager.Step;

    internal class DataRegionWizardViewModelSettings
    {
        private Dictionary<DataSetDescriptor, ISchemaField[]> _fields;
        public IReportWizardService ReportServices { get; }
        public DataSetModel[] DataSets { get; }
        public DataSourceModel DataSource { get; }
        public ViewModels.Common.IExpressionBuilder ExpressionBuilder { get; }
        /// <summary>
        /// True only in loading mode, and set false again as soon as DataSetFields is assigned. The
        /// fields are therefore fetched at most once, even if fetching failed.
        /// </summary>
        public bool NeedUpdate { get; private set; }
        public bool IsDndApiCall { get; private set; }

        public Dictionary<DataSetDescriptor, ISchemaField[]> DataSetFields
        {
            get => _fields;
            set
            {
                _fields = value;
                NeedUpdate = false;
            }
        }

        /// <summary>
        /// Ready-made mode: the fields are given, NeedUpdate stays false, and the report services,
        /// data sets, data source and expression builder stay null.
        /// </summary>
        public DataRegionWizardViewModelSettings(
            Dictionary<DataSetDescriptor, ISchemaField[]> dataSetFields, bool isDndApiCall = false)
        {
            _fields = dataSetFields;
            IsDndApiCall = isDndApiCall;
        }

        /// <summary>
        /// Loading mode: DataSetFields stays null until BeforeNextAsync loads it, and IsDndApiCall
        /// stays false.
        /// </summary>
        public DataRegionWizardViewModelSettings(IReportWizardService services, DataSetModel[] dataSets, DataSourceModel dataSource, ViewModels.Common.IExpressionBuilder expressionBuilder)
        {
            NeedUpdate = true;
            this.ReportServices = services;
            this.DataSets = dataSets;
            this.DataSource = dataSource;
            this.ExpressionBuilder = expressionBuilder;
        }
    }

    internal class DataRegionWizardViewModel : IWizardViewModel
    {
        private readonly DataRegionWizardViewModelSettings _settings;
        private readonly IWizardManager _wizardManager;
        private readonly IDataWizardService _services;
        private readonly IEnumerable<ParameterViewModel> _parameters;

        IWizardModel IWizardViewModel.Model => Model;

        public IStep<INotifyPropertyChanged> FirstStep { get; private set; }

        public DataRegionWizardModel Model { get; }

        public DataRegionWizardViewModel(IDataWizardService services, DataRegionWizardViewModelSettings settings, IEnumerable<ParameterViewModel> parameters)
        {
            _parameters = parameters;
            _services = services;
            _settings = settings;
            _wizardManager = _services.WizardManager;
            this.Model = new DataRegionWizardModel();
            var types = GetAllowedDataRegionTypes(services, settings);
            // In loading mode the type selector receives a null field map here, because loading
            // happens later.
            this.FirstStep = new AddDataRegion(_settings.DataSetFields, types, this._wizardManager.NextCmd);
        }

        private List<DataRegionType> GetAllowedDataRegionTypes(IDataWizardService services, DataRegionWizardViewModelSettings settings)
        {
            // Starts from every DataRegionType value and removes only CacheAIBased, when needed.
            var types = ((DataRegionType[])Enum.GetValues(typeof(DataRegionType))).ToList();

            // CacheAIBased stays only if all of these hold: a drag-and-drop call, a non-null and
            // non-empty AI cache, a field map, and at least one data set found in the cache by
            // GetExistingCacheDataSets. The short-circuit order keeps the cache and the field map
            // from being dereferenced when null. Settings built in loading mode never pass, since
            // IsDndApiCall is false there.
            if (!settings.IsDndApiCall || services.AIDataRegionsCache is null || services.AIDataRegionsCache.IsEmpty() ||
                settings.DataSetFields is null || !GetExistingCacheDataSets(settings.DataSetFields, services.AIDataRegionsCache).Any())
            {
                types.Remove(DataRegionType.CacheAIBased);
            }

            return types;
        }

        public string GetFormTitle() => DataBindingWizardResources.DataRegionWizardTitle;

        public void BeforeGoBack(IStep<INotifyPropertyChanged> step, IStep<INotifyPropertyChanged> currentStep)
        {
            // Going back discards the sub-wizard's model. If the current step is the type
            // selector, its saved choice is also reset to Table.
            this.Model.SubModel = null;
            this.ResetStepResult();
        }

        public async Task<bool> BeforeNextAsync()
        {
            var nextState = await _wizardManager.BeforeNextAsync();

            if (!nextState)
                return false;

            // Fields are loaded only after the manager accepts the step and before the result is
            // saved. Sub-wizards created later in SetSubWizard are passed this loaded map.
            if (_settings.NeedUpdate)
            {
                _settings.DataSetFields = await this.GetDataSetFieldsAsync();
            }

            return this.SaveStepResult();
        }

        public bool TryGetNextStep(out IStep<INotifyPropertyChanged> nextStep)
        {
            var next = _wizardManager.CurrentStep switch
            {
                AddDataRegion dataRegionSelector => this.SetSubWizard(dataRegionSelector.SelectedDataRegion),
                _ => null
            };

            nextStep = next;

            return nextStep is not null;
        }

        private bool SaveStepResult()
        {
            if (_wizardManager.CurrentStep is AddDataRegion dataRegionSelector)
            {
                this.Model.SelectedDataRegionType = dataRegionSelector.SelectedDataRegion;
            }

            return true;
        }

        private void ResetStepResult()
        {
            switch (_wizardManager.CurrentStep)
            {
                case AddDataRegion addDataRegion:
                    this.Model.SelectedDataRegionType = DataRegionType.Table;
                    break;
            }
        }

        private IStep<INotifyPropertyChanged> SetSubWizard(DataRegionType selectedDataRegionType)
        {
            // The two AI-based cases differ only in the last flag, which makes the sub-wizard
            // start from cached data. A value outside these cases throws
            // ArgumentOutOfRangeException.
            IWizardViewModel vm = selectedDataRegionType switch
            {
                DataRegionType.Table => WizardViewModelFactory.CreateTableWizardViewModel(_services, _settings.DataSetFields),
                DataRegionType.Tablix => WizardViewModelFactory.CreateTablixWizardViewModel(_services, _settings.DataSetFields),
                DataRegionType.Chart => WizardViewModelFactory.CreateChartWizardViewModel(_services, _settings.DataSetFields),

                DataRegionType.AIBased => WizardViewModelFactory.CreateAIBasedWizardViewModel(_services, _settings.DataSetFields, _settings.IsDndApiCall, false),
                DataRegionType.CacheAIBased => WizardViewModelFactory.CreateAIBasedWizardViewModel(_services, _settings.DataSetFields, _settings.IsDndApiCall, true),
                _ => throw new ArgumentOutOfRangeException(this.Model.SelectedDataRegionType.ToString())
            };

            // The sub-wizard is added to the manager first, and the next step is read back from
            // the manager's active view model. If there is none, the result is null and
            // TryGetNextStep reports no next step.
            _wizardManager.AddViewModel(vm);

            return _wizardManager.ActiveViewModel?.FirstStep;
        }

        private async Task<Dictionary<DataSetDescriptor, ISchemaField[]>> GetDataSetFieldsAsync()
        {
            // Any exception, including a duplicate descriptor in Add, stops the loop, shows an
            // error and returns the entries collected so far, possibly none. The caller's
            // assignment still clears NeedUpdate, so no retry happens.
            var dataSetCache = new Dictionary<DataSetDescriptor, ISchemaField[]>();

            try
            {
                foreach (var dataSet in _settings.DataSets)
                {
                    var queryFields =
                        (await GetFieldsAsync(dataSet, _settings.DataSource.ReportDataSource))
                        .Select(x => new SchemaField(x.Name, x.DataType))
                        .ToArray();

                    // Every data set is keyed under the single data source's name.
                    dataSetCache.Add(new DataSetDescriptor(dataSet.DataSetName, _settings.DataSource.DataSourceName), queryFields);
                }
            }
            catch (Exception ex)
            {
                ((IAlertManager)_wizardManager).ShowError(
                    DataBindingWizardResources.GettingFieldsErrorTitle,
                    DataBindingWizardResources.GettingFieldsError,
                    ex.Message);
            }

            return dataSetCache;
        }

        private async Task<DataSetFieldModel[]> GetFieldsAsync(DataSetModel dataset, PageReportModel.DataSource dataSource)
        {
            // Fields already on the data set are used as they are; only data sets without them are
            // queried through DefaultSchemaFieldsProvider.
            if (dataset.Fields is not null)
            {
                return dataset.Fields;
            }

            var provider = new DefaultSchemaFieldsProvider(_settings.ReportServices, _settings.ExpressionBuilder, _wizardManager, _parameters);
            return await provider.GetFieldsAsync(dataset, dataSource);
        }

        public void BeforeCancel(IStep<INotifyPropertyChanged> currentStep)
        {
            return;
        }

        /// <summary>
        /// An immutable name and type pair, used to turn loaded field models into ISchemaField
        /// values.
        /// </summary>
        protected class SchemaField : ISchemaField
        {
            public SchemaField(string name, Type dataType)
            {
                Name = name;
                DataType = dataType;
            }

            public string Name { get; }

            public Type DataType { get; }
        }
    }
}
