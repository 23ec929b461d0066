/*
 * Runs the AI-based data region wizard, which has at most two steps: an AI settings step that
 * collects field settings, and a selector where the user picks tables, tablixes and charts. With
 * the cache flag set, the settings step is skipped: field settings are built straight from the
 * first data set and the wizard opens on the selector. BeforeNextAsync lets the wizard manager
 * validate, then copies the current step's results into Model; TryGetNextStep advances only from
 * the settings step. Going back or cancelling while on the selector calls CancelSelector on it.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using static CommonTools.DataSetFieldsMapProvider;
    using Services.Builders.AIBasedBuilders;
    using ViewModels.DataRegion.AIBased;
    using ViewModels.DataRegion.Table;
    using DdrDesigner.Services.Infrastructure.ReportData;
    using static ViewModels.WizardManager.Step;
    using static ViewModels.WizardManager;

    internal class AIBasedWizardViewModel : IWizardViewModel
    {
        private readonly IWizardManager _wizardManager;
        private readonly IDataWizardService _services;
        private readonly ReportItemWizardViewModelSettings _settings;
        private readonly bool _useCache;

        IWizardModel IWizardViewModel.Model => Model;

        public IStep<INotifyPropertyChanged> FirstStep { get; private set; }

        public AIBasedViewModel Model { get; }

        public string GetFormTitle() => DataBindingWizardResources.AIBasedDataRegionsTitle;

        public AIBasedWizardViewModel(IDataWizardService services, ReportItemWizardViewModelSettings settings, bool useCache)
        {
            _useCache = useCache;
            _services = services;
            _wizardManager = _services.WizardManager;
            _settings = settings;
            this.Model = new AIBasedViewModel();
            // Must run before GetFirstStep, because the cached path opens on the selector, which
            // is built from Model.FieldsSettingsModel.
            if (_useCache)
                PrepareCacheWizardData(this.Model);
            this.FirstStep = this.GetFirstStep(settings.DataSetFields);
        }

        private void PrepareCacheWizardData(AIBasedViewModel model)
        {
            // Only the first entry of DataSetFields is used, and an empty dictionary makes First
            // throw InvalidOperationException. Each schema field becomes a FieldSettings with its
            // name and data type.
            model.FieldsSettingsModel = new FieldsSettingsModel
            {
                DataSetName = _settings.DataSetFields.First().Key.DataSetName,
                DataSourceName = _settings.DataSetFields.First().Key.DataSourceName,
                Fields = _settings.DataSetFields.First().Value
                    .Select(x => new FieldSettings { Type = x.DataType, SourceFieldName = x.Name }).ToList()
            };
        }

        private IStep<INotifyPropertyChanged> GetFirstStep(Dictionary<DataSetDescriptor, ISchemaField[]> dataSetFields)
        {
            if (_useCache)
                return CreateDataRegionSelectorStep();
            return new AISettings(new FieldsViewModel(dataSetFields));
        }

        public void BeforeGoBack(IStep<INotifyPropertyChanged> step, IStep<INotifyPropertyChanged> currentStep)
        {
            if (currentStep is AIDataRegionsSelector selector)
            {
                selector.CancelSelector();
            }

            return;
        }

        public async Task<bool> BeforeNextAsync()
        {
            var nextState = await _wizardManager.BeforeNextAsync();

            if (!nextState)
                return false;

            // Reached only when the manager allowed the move. Saving itself never refuses, so the
            // result here is always true.
            return SaveStepResult(this.Model, this._wizardManager.CurrentStep);
        }

        private bool SaveStepResult(AIBasedViewModel model, IStep<INotifyPropertyChanged> step)
        {
            switch (step)
            {
                case AISettings aiProps:
                    // The selector step created after AISettings reads this value from Model.
                    model.FieldsSettingsModel = aiProps.FieldsSettingsModel;
                    break;
                case AIDataRegionsSelector dataRegions:
                    model.SelectedTables = dataRegions.GetSelectedTables();
                    model.SelectedTablixes = dataRegions.GetSelectedTablixes();
                    model.SelectedCharts = dataRegions.GetSelectedCharts();
                    break;
            }
            return true;
        }

        public bool TryGetNextStep(out IStep<INotifyPropertyChanged> nextStep)
        {
            // Only the settings step has a successor; from the selector, or any other step, this
            // returns false with a null step.
            IStep<INotifyPropertyChanged> next = _wizardManager.CurrentStep switch
            {
                AISettings _ => CreateDataRegionSelectorStep(),
                _ => null
            };

            nextStep = next;

            return nextStep is not null;
        }

        private AIDataRegionsSelector CreateDataRegionSelectorStep()
        {
            var selectionSettings = new SelectionSettings(
                SelectionAction: () => _wizardManager?.FinishCmd?.Execute(FinishState.CommonFinish),
                IsSingleSelection: _settings.IsDndApiCall);

            // Page settings and report type are read from Model at the moment the step is created.
            IDataRegionSizeCalculator sizeCalculator = new DataRegionSizeCalculator(_settings.IsDndApiCall, this.Model.PageSettings, this.Model.ReportType);
            return new AIDataRegionsSelector(
                new AIDataRegionsSelectorPageViewModel(this.Model.FieldsSettingsModel, _services, selectionSettings, _useCache, sizeCalculator, null));
        }

        public void BeforeCancel(IStep<INotifyPropertyChanged> currentStep)
        {
            if (currentStep is AIDataRegionsSelector selector)
            {
                selector.CancelSelector();
            }

            return;
        }
    }
}
