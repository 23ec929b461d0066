/*
 * Drives the chart data-binding wizard. It builds the first step from the data set fields. On each
 * Next, the wizard manager validates first, then the current step's results are copied into a
 * ChartWizardModel, and then the next step is picked from the current step's type and the saved
 * plot type. The path runs from query to values, then to gauge ranges or data groupings when the
 * plot type allows, then to report colors, after which no next step is offered. The model is
 * shared state: later steps and the colors preview read what earlier steps saved.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class ChartWizardViewModel
        : IWizardViewModel
    {
        private readonly IWizardManager _wizardManager;
        private readonly IDataWizardService _services;
        IWizardModel IWizardViewModel.Model => Model;
        public WizardManager.IStep<INotifyPropertyChanged> FirstStep { get; private set; }
        public ChartWizardModel Model { get; }

        public ChartWizardViewModel(IDataWizardService services, ReportItemWizardViewModelSettings settings)
        {
            _services = services;
            _wizardManager = _services.WizardManager;
            Model = new ChartWizardModel();
            FirstStep = GetFirstStep(settings.DataSetFields);
        }

        public string GetFormTitle() => DataBindingWizardResources.ChartWizardTitle;

        public void BeforeGoBack(WizardManager.IStep<INotifyPropertyChanged> step,
            WizardManager.IStep<INotifyPropertyChanged> currentStep)
        {

        }

        /// <summary>
        /// Returns false without saving when the wizard manager rejects the step. Otherwise the
        /// result is SaveStepResult's, which is true for every step.
        /// </summary>
        public async Task<bool> BeforeNextAsync()
        {
            if (!await _wizardManager.BeforeNextAsync())
                return false;
            return SaveStepResult();
        }

        /// <summary>
        /// Chooses by the runtime type of the current step. The branches read Model.PlotType, which
        /// is set only when a ChartQuery step is saved in BeforeNextAsync, so that step must be
        /// saved before this is asked. A ReportColors step or any unlisted step gives null, so the
        /// method returns false and the path ends.
        /// </summary>
        public bool TryGetNextStep(out WizardManager.IStep<INotifyPropertyChanged> nextStep)
        {
            switch (_wizardManager.CurrentStep)
            {
                case WizardManager.Step.ChartQuery chartQuery:
                    nextStep = CreateChartValuesStep(chartQuery);
                    break;
                case WizardManager.Step.ChartValues<ChartValuesViewModel<ChartSimpleValueViewModel>> simpleValuesStep:
                    nextStep = GetChartSimpleValueStep(simpleValuesStep);
                    break;
                case WizardManager.Step.ChartValues<ChartValuesViewModel<ChartStartEndValueViewModel>> startEndValuesStep:
                    nextStep = GetChartStartEndValueStep(startEndValuesStep);
                    break;
                // Ranges and groupings are both final data steps, so each leads straight to report
                // colors.
                case WizardManager.Step.GaugeRanges _ :
                    nextStep = GetReportColorsStep(_services.ReportColorsProvider);
                    break;
                case WizardManager.Step.ChartDataGroupings _ :
                    nextStep = GetReportColorsStep(_services.ReportColorsProvider);
                    break;
                default:
                    nextStep = null;
                    break;
            }

            return nextStep != null;
        }

        private WizardManager.IStep<INotifyPropertyChanged> GetChartStartEndValueStep(
            WizardManager.Step.ChartValues<ChartValuesViewModel<ChartStartEndValueViewModel>> startEndValuesStep)
        {
            // Gauge is checked before groupings, so a Gauge plot type always gets the ranges step,
            // built from every field of the values step.
            if (Model.PlotType == DvChartTemplateType.Gauge)
                return new WizardManager.Step.GaugeRanges(
                    new GaugeRangesViewModel(startEndValuesStep.ViewModel.GetAllFields()));

            if (ChartDataGroupingsViewModel.IsAvailable(Model.PlotType))
                return new WizardManager.Step.ChartDataGroupings(
                    new ChartDataGroupingsViewModel(startEndValuesStep.ViewModel.GetAllFields(),
                        Model.PlotType, startEndValuesStep.ViewModel.GetSelectedFields()));

            // Plot types that allow neither gauge ranges nor groupings go directly to the colors
            // step.
            return GetReportColorsStep(_services.ReportColorsProvider);
        }

        /// <summary>
        /// Same choice as GetChartStartEndValueStep, fed from the single-value step's fields and
        /// selection.
        /// </summary>
        private WizardManager.IStep<INotifyPropertyChanged> GetChartSimpleValueStep(
            WizardManager.Step.ChartValues<ChartValuesViewModel<ChartSimpleValueViewModel>> simpleValuesStep)
        {
            if (Model.PlotType == DvChartTemplateType.Gauge)
                return new WizardManager.Step.GaugeRanges(new GaugeRangesViewModel(simpleValuesStep.ViewModel.GetAllFields()));

            if (ChartDataGroupingsViewModel.IsAvailable(Model.PlotType))
                return new WizardManager.Step.ChartDataGroupings(
                    new ChartDataGroupingsViewModel(simpleValuesStep.ViewModel.GetAllFields(),
                        Model.PlotType, simpleValuesStep.ViewModel.GetSelectedFields()));

            return GetReportColorsStep(_services.ReportColorsProvider);
        }

        private bool SaveStepResult()
        {
            switch (_wizardManager.CurrentStep)
            {
                case WizardManager.Step.ChartQuery chartQuery:
                    Model.DataSetName = chartQuery.ViewModel.SelectedQuery.DataSetName;
                    // A null selected plot type is stored as the enum's default value.
                    Model.PlotType = chartQuery.ViewModel.SelectedPlotType.GetValueOrDefault();
                    break;
                case WizardManager.Step.GaugeRanges gaugeRanges:
                    // Each pass through a step replaces the earlier settings object instead of
                    // merging into it.
                    Model.ChartRangesSettings = new ChartRangesModel{Ranges = gaugeRanges.ViewModel.CreateRangesSettings()};
                    break;
                case WizardManager.Step.ChartValues<ChartValuesViewModel<ChartStartEndValueViewModel>> startEndValuesStep:
                    Model.ValuesSettings = new ChartValuesModel { Values = startEndValuesStep.ViewModel.CreateValueSettings() };
                    break;
                case WizardManager.Step.ChartValues<ChartValuesViewModel<ChartSimpleValueViewModel>> simpleValuesStep:
                    Model.ValuesSettings = new ChartValuesModel { Values = simpleValuesStep.ViewModel.CreateValueSettings() };
                    break;
                case WizardManager.Step.ChartDataGroupings _step:
                    // When categories or series are not available, the setting is set to null
                    // rather than left alone, so a value from an earlier pass through this step is
                    // dropped.
                    Model.CategoriesSettings = 
                        _step.ViewModel.IsCategoriesAvailable ? _step.ViewModel.CategoriesViewModel.CreateCategoriesSettings() : null;
                    Model.SeriesSettings =
                        _step.ViewModel.IsSeriesAvailable ? _step.ViewModel.SeriesViewModel.CreateSeriesSettings() : null;
                    break;
                case WizardManager.Step.ReportColors reportColors :
                    Model.StylesRootNode = reportColors.ViewModel.GetStyleRootNode();
                    break;
            }

            return true;
        }

        private static WizardManager.Step.ChartQuery
            GetFirstStep(Dictionary<CommonTools.DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> dataSetFields)
        {
            return new WizardManager.Step.ChartQuery(new ChartQueryViewModel(dataSetFields));
        }

        private WizardManager.IStep<INotifyPropertyChanged> CreateChartValuesStep(
            WizardManager.Step.ChartQuery step)
        {
            // The three range plot types need a start and an end value per item, so they get
            // start/end value view models. Every other plot type, Gauge included, gets
            // single-value view models. Both branches read SelectedPlotType.Value from the query
            // step.
            switch (Model.PlotType)
            {
                case DvChartTemplateType.RangeArea:
                case DvChartTemplateType.RangeBar:
                case DvChartTemplateType.RangeColumn:
                    return new WizardManager.Step.ChartValues<ChartValuesViewModel<ChartStartEndValueViewModel>>(
                        ChartValuesViewModelFactory.Create<ChartValuesViewModel<ChartStartEndValueViewModel>>(
                            step.ViewModel.SelectedFields, step.ViewModel.SelectedPlotType.Value), Model.PlotType);

                default:
                    return new WizardManager.Step.ChartValues<ChartValuesViewModel<ChartSimpleValueViewModel>>(
                        ChartValuesViewModelFactory.Create<ChartValuesViewModel<ChartSimpleValueViewModel>>(
                            step.ViewModel.SelectedFields, step.ViewModel.SelectedPlotType.Value), Model.PlotType);
            }
        }

        private WizardManager.Step.ReportColors GetReportColorsStep(IReportColorsProvider reportColorsProvider)
        {
            var reportColorsViewModel = new ReportColorsViewModel(reportColorsProvider, ReportItemType.Chart);
            // The designer host comes from the service provider through an "as" cast, so it is
            // null if the service is absent or of another type. The preview gets the Model itself,
            // so it reflects the settings saved by earlier steps.
            var wizardPreviewOptions = new WizardPreviewOptions(_services.ServiceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost, Model);
            reportColorsViewModel.ConfigureRenderer(wizardPreviewOptions, true);
            return new WizardManager.Step.ReportColors(reportColorsViewModel);
        }

        public void BeforeCancel(WizardManager.IStep<INotifyPropertyChanged> currentStep)
        {
        }
    }
}
