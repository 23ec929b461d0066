/*
 * Drives the table wizard as a fixed sequence of steps: field selection, grouping, an optional
 * column step and report colors. The wizard manager owns the current step. BeforeNextAsync copies
 * that step's result into Model once the manager's own checks pass, and TryGetNextStep builds the
 * following step from the current step's view model. Model is the only state carried between
 * steps, and the grouping step reads Model.ReportType when it is created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager.Step;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class TableWizardViewModel : IWizardViewModel
    {
        private IWizardManager _wizardManager;
        private readonly IDataWizardService _services;
        IWizardModel IWizardViewModel.Model => Model;

        public IStep<INotifyPropertyChanged> FirstStep { get; private set; }

        public TableWizardModel Model { get; }

        public TableWizardViewModel(
            IDataWizardService services,
            ReportItemWizardViewModelSettings settings)
        {
            _services = services;
            _wizardManager = _services.WizardManager;
            Model = new TableWizardModel();
            FirstStep = GetFirstStep(settings.DataSetFields);
        }

        public string GetFormTitle()
        {
            return DataBindingWizardResources.TableWizardTitle;
        }

        public void BeforeGoBack(IStep<INotifyPropertyChanged> step, IStep<INotifyPropertyChanged> currentStep)
        {
        }

        public async Task<bool> BeforeNextAsync()
        {
            // The manager's own check runs first. When it fails, nothing is saved, so Model keeps
            // only the results of earlier steps.
            if (!await _wizardManager.BeforeNextAsync())
            {
                return false;
            }

            SaveStepResult(Model, _wizardManager.CurrentStep);
            return true;
        }

        public bool TryGetNextStep(out IStep<INotifyPropertyChanged> nextStep)
        {
            nextStep = null;

            // Each call creates new step and view model objects from the current step's view
            // model, so moving forward again after going back builds the next step from the
            // current selections.
            if (_wizardManager.CurrentStep is TableFields tableFields)
            {
                nextStep = GetTableGroupingsStep(tableFields.ViewModel.SelectedFields);
            }
            else if (_wizardManager.CurrentStep is TableGrouping grouping)
            {
                // The columns step offers only fields that are not grouped. When every selected
                // field is used as a grouping it returns null, and the wizard goes straight to
                // colors. The alert manager is null when the wizard manager does not implement
                // IAlertManager.
                nextStep = GetTableColumnsStep(grouping.ViewModel, _wizardManager as IAlertManager);
                if (nextStep == null)
                {
                    nextStep = GetReportColorsStep(_services.ReportColorsProvider);
                }
            }
            else if (_wizardManager.CurrentStep is TableColumns)
            {
                nextStep = GetReportColorsStep(_services.ReportColorsProvider);
            }

            // The colors step matches none of the branches, so it has no successor and acts as the
            // last step.
            return nextStep != null;
        }

        private static void SaveStepResult(TableWizardModel model, IStep<INotifyPropertyChanged> step)
        {
            switch (step)
            {
                case TableColumns tableColumnsStep:
                    model.TableColumnsSettings = tableColumnsStep.TableColumnsSettings;
                    break;
                case TableGrouping tableGroupingStep:
                    model.TableGroupingsSettings = tableGroupingStep.TableGroupingsSettings;
                    break;
                case TableFields tableFieldsStep:
                    model.TableFieldsSettings = tableFieldsStep.FieldsSettingsModel;
                    break;
                case ReportColors reportColorsStep:
                    // When the columns step was skipped, its settings are still null here, so they
                    // are set to an empty column list before the styles are read.
                    if (model.TableColumnsSettings == null)
                    {
                        model.TableColumnsSettings = new ViewModels.Grouping.ColumnsSettings { Columns = new List<ViewModels.Grouping.ColumnSettings>() };
                    }
                    model.StylesRootNode = reportColorsStep.ViewModel.GetStyleRootNode();
                    break;
            }
        }

        private static TableFields GetFirstStep(
            Dictionary<DataBindingWizard.CommonTools.DataSetFieldsMapProvider.DataSetDescriptor, DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[]>
                dataSetFields)
        {
            var fieldsViewModel = new FieldsViewModel(dataSetFields);
            return new TableFields(fieldsViewModel);
        }

        private TableGrouping GetTableGroupingsStep(IReadOnlyCollection<DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> selectedFields)
        {
            var tableGroupingsViewModel = new ViewModels.Grouping.TableGroupingsViewModel(selectedFields, Model.ReportType);
            return new TableGrouping(tableGroupingsViewModel);
        }

        private static TableColumns GetTableColumnsStep(ViewModels.Grouping.TableGroupingsViewModel tableGroupingsViewModel, IAlertManager alertManager)
        {
            // A selected field is kept only if no grouping has a SourceFieldName equal to its
            // name, ignoring case; with no groupings, every field is kept. For example, selecting
            // Name, City and Amount with a grouping on city leaves Name and Amount.
            var tableColumnSelectedFields = tableGroupingsViewModel.SelectedFields
                .Where(x => tableGroupingsViewModel.Groupings?.Items == null ||
                            !tableGroupingsViewModel.Groupings.Items.Any(g => string.Equals(x.Name, g.SourceFieldName, StringComparison.InvariantCultureIgnoreCase)))
                .ToList();
            if (!tableColumnSelectedFields.Any())
            {
                return null;
            }

            var tableColumnsViewModel = new ViewModels.Grouping.TableColumnsViewModel(tableColumnSelectedFields, alertManager);

            return new TableColumns(tableColumnsViewModel);
        }

        private static ReportColors GetReportColorsStep(IReportColorsProvider reportColorsProvider)
        {
            var reportColorsViewModel = new ReportColorsViewModel(reportColorsProvider, ReportItemType.Table);
            return new ReportColors(reportColorsViewModel);
        }

        public void BeforeCancel(IStep<INotifyPropertyChanged> currentStep)
        {
        }
    }
}
