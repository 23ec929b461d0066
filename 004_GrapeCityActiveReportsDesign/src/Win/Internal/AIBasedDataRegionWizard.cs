/*
 * Drives the AI-based data region wizard and keeps its choices in an AIDataRegionModel. Without
 * the cache it shows a field-settings step and then a region selector step. With the cache it
 * shows only the selector step, with field settings prefilled from the first data set. Navigation
 * hooks copy each finished step's output into the model, and leaving or cancelling on the selector
 * step calls CancelSelector. The selector reads Model.FieldsSettingsModel when it is built, so
 * that value must be filled before CreateDataRegionSelectorStep runs.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class AIBasedDataRegionWizard : WizardViewModelBase
    {
        private readonly WizardViewModelManager _wizardManager;
        private readonly WizardServices _services;
        private readonly ReportItemWizardSettings _settings;
        /// <summary>
        /// When true, the settings step is skipped and the field settings come straight from the
        /// wizard settings.
        /// </summary>
        private readonly bool _useCache;

        /// <summary>
        /// Explicit interface implementation that returns the same AIDataRegionModel as the public
        /// Model property, typed as DataRegionModel.
        /// </summary>
        DataRegionModel WizardViewModelBase.Model
        {
            get { return Model; }
        }

        public WizardManager.IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }
        public AIDataRegionModel Model { get; }

        public string GetFormTitle()
        {
            return DataBindingWizardResources.AIBasedDataRegionsTitle;
        }

        public AIBasedDataRegionWizard(WizardServices services, ReportItemWizardSettings settings, bool useCache)
        {
            _useCache = useCache;
            _services = services;
            _wizardManager = _services.WizardManager;
            _settings = settings;
            Model = new AIDataRegionModel();

            // This must run before GetFirstStep, because the selector step built there reads
            // Model.FieldsSettingsModel.
            if (_useCache)
            {
                PrepareCacheWizardData(Model);
            }

            FirstStep = GetFirstStep(settings.DataSetFields);
        }

        private void PrepareCacheWizardData(AIDataRegionModel model)
        {
            // Only the first entry of DataSetFields is used, and an empty dictionary makes First
            // throw. Fields is a deferred Select, so each enumeration builds new FieldSettings
            // objects.
            model.FieldsSettingsModel = new DataSetSettings()
            {
                DataSetName = _settings.DataSetFields.First().Key.DataSetName,
                DataSourceName = _settings.DataSetFields.First().Key.DataSourceName,
                Fields = _settings.DataSetFields.First().Value.Select(x =>
                    new FieldSettings()
                    {
                        Type = x.DataType,
                        SourceFieldName = x.Name
                    }
                )
            };
        }

        public void BeforeGoBack(WizardManager.IWizardStep<INotifyPropertyChanged> step, WizardManager.IWizardStep<INotifyPropertyChanged>? currentStep)
        {
            // Only the selector step needs cancelling when the user goes back from it; the step
            // being returned to is not used.
            if (currentStep is WizardManager.WizardSteps.AIDataRegionsSelector selector)
            {
                selector.CancelSelector();
            }
        }

        public async Task<bool> BeforeNextAsync()
        {
            // The manager's own check runs first. The current step's result is stored only if that
            // check passes; otherwise false is returned and nothing is saved.
            bool result = await _wizardManager.BeforeNextAsync();
            if (result)
            {
                return SaveStepResult(Model, _wizardManager.CurrentStep!);
            }
            return false;
        }

        /// <summary>
        /// AISettings supplies the field settings that the selector later reads, and the selector
        /// supplies the chosen tables, tablixes and charts. Other step types change nothing, and
        /// the method always returns true.
        /// </summary>
        private bool SaveStepResult(AIDataRegionModel model, WizardManager.IWizardStep<INotifyPropertyChanged> step)
        {
            switch (step)
            {
                case WizardManager.WizardSteps.AISettings settings:
                    model.FieldsSettingsModel = settings.FieldsSettingsModel;
                    break;
                case WizardManager.WizardSteps.AIDataRegionsSelector regionsSelector:
                    model.SelectedTables = regionsSelector.GetSelectedTables();
                    model.SelectedTablixes = regionsSelector.GetSelectedTablixes();
                    model.SelectedCharts = regionsSelector.GetSelectedCharts();
                    break;
            }
            return true;
        }

        private WizardManager.IWizardStep<INotifyPropertyChanged> GetFirstStep(Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields)
        {
            if (_useCache)
            {
                return CreateDataRegionSelectorStep();
            }
            else
            {
                return new WizardManager.WizardSteps.AISettings(new FieldSelectionModel(dataSetFields));
            }
        }


        public bool TryGetNextStep(out WizardManager.IWizardStep<INotifyPropertyChanged> nextStep)
        {
            // Only the AISettings step has a successor. On the selector or any other step,
            // nextStep is null and false is returned, ending this wizard's sequence.
            nextStep = _wizardManager.CurrentStep is WizardManager.WizardSteps.AISettings ? CreateDataRegionSelectorStep() : null!;
            return nextStep != null;
        }

        private WizardManager.WizardSteps.AIDataRegionsSelector CreateDataRegionSelectorStep()
        {
            // The callback runs the manager's FinishCmd with CommonFinish, so the selector can
            // finish the wizard itself. If the command is null, the null-conditional call skips
            // it.
            var selectorFilter = new SelectionSettings(() =>
            {
                ((ICommand)_wizardManager.FinishCmd)?.Execute(WizardManager.FinishState.CommonFinish);
            }, _settings.IsDndApiCall);
            var regionSize = new DataRegionSizer(_settings.IsDndApiCall, Model.PageSettings, Model.ReportType);
            return new WizardManager.WizardSteps.AIDataRegionsSelector(new DataRegionsSelectorModel(Model.FieldsSettingsModel, _services, selectorFilter, _useCache, regionSize, null));
        }

        public void BeforeCancel(WizardManager.IWizardStep<INotifyPropertyChanged> currentStep)
        {
            if (currentStep is WizardManager.WizardSteps.AIDataRegionsSelector selector)
            {
                selector.CancelSelector();
            }
        }
    }
}
