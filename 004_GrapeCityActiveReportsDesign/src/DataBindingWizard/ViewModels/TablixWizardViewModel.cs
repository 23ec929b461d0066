/*
 * Drives the tablix wizard through field selection, row grouping, column grouping, values and
 * report colors. BeforeNextAsync stores the current step's settings into Model once the wizard
 * manager accepts the step, and TryGetNextStep then builds the next step from the current step's
 * view model. The column grouping step also depends on the row groupings already saved in Model,
 * so a step's save has to happen before its successor is requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Tablix;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager.Step;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class TablixWizardViewModel : IWizardViewModel
    {
        private IWizardManager _wizardManager;
        private readonly IDataWizardService _services;
        IWizardModel IWizardViewModel.Model => Model;

        public IStep<INotifyPropertyChanged> FirstStep { get; private set; }

        public TablixWizardModel Model { get; }

        public TablixWizardViewModel(
            IDataWizardService services,
            ReportItemWizardViewModelSettings settings)
        {
            _services = services;
            _wizardManager = _services.WizardManager;
            Model = new TablixWizardModel();
            FirstStep = GetFirstStep(settings.DataSetFields);
        }

        public string GetFormTitle()
        {
            return DataBindingWizardResources.TablixWizardTitle;
        }

        public void BeforeGoBack(IStep<INotifyPropertyChanged> step, IStep<INotifyPropertyChanged> currentStep)
        {
        }

        public async Task<bool> BeforeNextAsync()
        {
            // If the manager rejects the step, false is returned and nothing is saved.
            if (!await _wizardManager.BeforeNextAsync())
            {
                return false;
            }

            return SaveStepResult();
        }

        public bool TryGetNextStep(out IStep<INotifyPropertyChanged> nextStep)
        {
            // The selected fields from the first step feed the row grouping step. The column
            // grouping step gets the row grouping view model's Fields, and the values step gets
            // the column grouping view model's Fields, so each step's field list comes from the
            // step before it. The row-groups flag reads Model.RowGroupingsSettings, which is set
            // only when BeforeNextAsync saves the row grouping step, so that save must come first.
            nextStep = _wizardManager.CurrentStep switch
            {
                // Получение следующего шага.
                TablixFields fieldsStep => GetTablixRowGroupingsStep(fieldsStep.ViewModel.SelectedFields),
                TablixRowGrouping rowGroupingsStep => GetTablixColumnGroupingsStep(rowGroupingsStep.ViewModel.Fields,
                    //Если нет групп строк, то не прокидывать Totals и Subtotals
                    Model.RowGroupingsSettings.Groupings.Any()),
                TablixColumnGrouping columnGroupingsSteps => GetTablixValuesStep(columnGroupingsSteps.ViewModel.Fields),
                TablixValues _ => GetReportColorsStep(_services.ReportColorsProvider),
                _ => null,
            };

            // After the colors step, the discard arm yields null, which ends the sequence.
            return nextStep != null;
        }

        private bool SaveStepResult()
        {
            // Only the current step's settings are written; the results of other steps stay as
            // saved earlier.
            switch (_wizardManager.CurrentStep)
            {
                // Сохранение настроек шага.
                case TablixRowGrouping rowGroupingsStep:
                    Model.RowGroupingsSettings = rowGroupingsStep.TablixRowGroupingsSettings;
                    break;
                case TablixColumnGrouping columnGroupingsStep:
                    Model.ColumnGroupingsSettings = columnGroupingsStep.TablixColumnGroupingsSettings;
                    break;
                case TablixValues valuesStep:
                    Model.ValuesSettings = valuesStep.TablixValuesSettingsModel;
                    break;
                case TablixFields fieldsStep:
                    Model.FieldsSettings = fieldsStep.FieldsSettingsModel;
                    break;
                case ReportColors reportColorsStep:
                    Model.StylesRootNode = reportColorsStep.ViewModel.GetStyleRootNode();
                    break;
            }

            // Saving has no failing path, so the result is true whenever the manager has accepted
            // the step.
            return true;
        }

        private static TablixFields GetFirstStep(
            Dictionary<DataBindingWizard.CommonTools.DataSetFieldsMapProvider.DataSetDescriptor, DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[]>
                dataSetFields)
        {
            var fieldsViewModel = new FieldsViewModel(dataSetFields);
            return new TablixFields(fieldsViewModel);
        }

        private static TablixValues GetTablixValuesStep(IEnumerable<ISchemaField> selectedFields)
        {
            var tablixValuesViewModel = new ViewModels.Grouping.TablixValues.TablixValuesViewModel(selectedFields);
            return new TablixValues(tablixValuesViewModel);
        }

        private TablixRowGrouping GetTablixRowGroupingsStep(IEnumerable<DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> selectedFields)
        {
            // The row grouping view model receives Model.ReportType as it is when the step is
            // built.
            var tablixGroupingsViewModel = new ViewModels.Grouping.TablixRowGroupingsViewModel(selectedFields, Model.ReportType);
            return new TablixRowGrouping(tablixGroupingsViewModel);
        }

        private TablixColumnGrouping GetTablixColumnGroupingsStep(IEnumerable<DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> selectedFields, bool existsRowGroups)
        {
            var tablixGroupingsViewModel = new ViewModels.Grouping.TablixColumnGroupingsViewModel(selectedFields, Model.ReportType);
            // existsRowGroups goes to the step itself rather than to the view model.
            return new TablixColumnGrouping(tablixGroupingsViewModel, existsRowGroups);
        }

        private static ReportColors GetReportColorsStep(IReportColorsProvider reportColorsProvider)
        {
            var reportColorsViewModel = new ReportColorsViewModel(reportColorsProvider, ReportItemType.Tablix);
            return new ReportColors(reportColorsViewModel);
        }

        public void BeforeCancel(IStep<INotifyPropertyChanged> currentStep)
        {
        }
    }
}
