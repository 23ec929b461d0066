/*
 * Runs the chart wizard as a chain of steps. The first step is a query step built from the data
 * set fields. Each time the user moves forward, BeforeNextAsync asks the wizard manager first and
 * then copies the current step's result into the shared ChartSettings Model. TryGetNextStep then
 * picks the next step from the type of the current step and from Model.PlotType. The plot type is
 * written only when the query step is saved, so that save has to happen before later steps are
 * chosen. The sequence ends after the colors step, where no next step is returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common;
using static GrapeCity.ActiveReports.Design.Win.Internal.WizardModel2;
using static GrapeCity.ActiveReports.Design.Win.Internal.WizardModel2.WizardSteps;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartWizard : IStepViewModel
    {
        /// <summary>
        /// Supplies CurrentStep, which both the save and the next-step choice switch on, and the
        /// first half of the BeforeNextAsync check.
        /// </summary>
        private readonly WizardManager _wizardManager;

        private readonly IWizardContext _services;

        public ChartWizard(IWizardContext services, ReportItemWizardSettings data)
        {
            _services = services;
            _wizardManager = _services.WizardManager;
            Model = new ChartSettings();

            // The wizard opens on the query step; later steps are created one at a time, only when
            // moving forward.
            FirstStep = GetFirstStep(data.DataSetFields);
        }

        IReportWizardModel IStepViewModel.Model => Model;
        public IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }

        public ChartSettings Model { get; }

        public string GetFormTitle()
        {
            return DataBindingWizardResources.ChartWizardTitle;
        }

        public void BeforeGoBack(IWizardStep<INotifyPropertyChanged> prevStep)
        {
        }

        public async Task<bool> BeforeNextAsync()
        {
            // The && short-circuits, so results are saved only if the manager's check passes.
            // SaveStepResult always returns true, so the manager's answer decides.
            return await _wizardManager.BeforeNextAsync() && SaveStepResult();
        }

        public bool TryGetNextStep(out IWizardStep<INotifyPropertyChanged> step)
        {
            // Picks the step after the current one. Both value-step types branch on plot type, and
            // gauge ranges and data groupings both lead to colors. A ReportColors step or any
            // unlisted step gives null, so the method returns false and the wizard has no further
            // step.
            step = _wizardManager.CurrentStep switch
            {
                ChartQuery chartQuery => CreateChartValuesStep(chartQuery),
                ChartValues<ChartValuesViewModel<ChartFieldValue>> chartValuesStep => GetChartSimpleValueStep(chartValuesStep),
                ChartValues<ChartValuesViewModel<ChartRangeValue>> chartValuesStep => GetChartStartEndValueStep(chartValuesStep),
                GaugeRanges => GetReportColorsStep(_services.ReportColorsProvider),
                ChartDataGroupings => GetReportColorsStep(_services.ReportColorsProvider),
                _ => null
            };
            return step != null;
        }

        /// <summary>
        /// Same routing as GetChartSimpleValueStep: Gauge goes to ranges, plot types that allow
        /// data groupings go to groupings, and the rest go straight to colors. For example, Gauge
        /// gives query, range values, gauge ranges, then colors.
        /// </summary>
        private IWizardStep<INotifyPropertyChanged> GetChartStartEndValueStep(ChartValues<ChartValuesViewModel<ChartRangeValue>> val)
        {
            if (Model.PlotType == DvChartTemplateType.Gauge)
            {
                return new GaugeRanges(new GaugeRangeCollectionModel(val.ViewModel.GetAllFields()));
            }

            if (ChartDataViewModel.IsAvailable(Model.PlotType))
            {
                return new ChartDataGroupings(new ChartDataViewModel(val.ViewModel.GetAllFields(), Model.PlotType, val.ViewModel.GetSelectedFields()));
            }

            return GetReportColorsStep(_services.ReportColorsProvider);
        }

        private IWizardStep<INotifyPropertyChanged> GetChartSimpleValueStep(ChartValues<ChartValuesViewModel<ChartFieldValue>> val)
        {
            if (Model.PlotType == DvChartTemplateType.Gauge)
            {
                return new GaugeRanges(new GaugeRangeCollectionModel(val.ViewModel.GetAllFields()));
            }

            if (ChartDataViewModel.IsAvailable(Model.PlotType))
            {
                return new ChartDataGroupings(new ChartDataViewModel(val.ViewModel.GetAllFields(), Model.PlotType, val.ViewModel.GetSelectedFields()));
            }

            return GetReportColorsStep(_services.ReportColorsProvider);
        }

        private bool SaveStepResult()
        {
            switch (_wizardManager.CurrentStep)
            {
                case ChartQuery chartQuery:
                    Model.DataSetName = chartQuery.ViewModel.SelectedQuery;
                    // If no plot type was selected, GetValueOrDefault stores the enum's default
                    // value rather than throwing.
                    Model.PlotType = chartQuery.ViewModel.SelectedPlotType.GetValueOrDefault();
                    break;
                case GaugeRanges ranges:
                    Model.ChartRangesSettings = new GaugeRangesContainer() { Ranges = ranges.ViewModel.CreateRangesSettings() };
                    break;
                case ChartValues<ChartValuesViewModel<ChartRangeValue>> startEndValue:
                    Model.ValuesSettings = new ChartValueSettings() { Values = startEndValue.ViewModel.CreateValueSettings() };
                    break;
                case ChartValues<ChartValuesViewModel<ChartFieldValue>> simpleValue:
                    Model.ValuesSettings = new ChartValueSettings() { Values = simpleValue.ViewModel.CreateValueSettings() };
                    break;
                case ChartDataGroupings dataGroupings:
                    // Categories and series are each stored as null when the chosen plot type does
                    // not offer them, so settings left over from an earlier pass are cleared.
                    Model.CategoriesSettings = dataGroupings.ViewModel.IsCategoriesAvailable ? dataGroupings.ViewModel.CategoriesViewModel.CreateCategoriesSettings() : null;
                    Model.SeriesSettings = dataGroupings.ViewModel.IsSeriesAvailable ? dataGroupings.ViewModel.SeriesViewModel.CreateSeriesSettings() : null;
                    break;
                case ReportColors colors:
                    Model.StylesRootNode = colors.ViewModel.GetStyleRootNode();
                    break;
            }
            return true;
        }

        private static ChartQuery GetFirstStep(Dictionary<string, ISchemaField[]> data)
        {
            return new ChartQuery(new ChartBindingModel(data));
        }

        /// <summary>
        /// Point3D, Bubble and Gauge get the range-value step. Every other plot type gets the
        /// single field-value step, and this choice decides which branch TryGetNextStep and
        /// SaveStepResult take later.
        /// </summary>
        private IWizardStep<INotifyPropertyChanged> CreateChartValuesStep(ChartQuery val)
        {
            switch (Model.PlotType)
            {
                case DvChartTemplateType.Point3D:
                case DvChartTemplateType.Bubble:
                case DvChartTemplateType.Gauge:
                    return new ChartValues<ChartValuesViewModel<ChartRangeValue>>(ChartViewModelFactory.Create<ChartValuesViewModel<ChartRangeValue>>(val.ViewModel.SelectedFields, val.ViewModel.SelectedPlotType.Value), Model.PlotType);
                default:
                    return new ChartValues<ChartValuesViewModel<ChartFieldValue>>(ChartViewModelFactory.Create<ChartValuesViewModel<ChartFieldValue>>(val.ViewModel.SelectedFields, val.ViewModel.SelectedPlotType.Value), Model.PlotType);
            }
        }

        /// <summary>
        /// Builds the theme preview for the final step. The renderer is given a render setup over
        /// the designer host and the current Model, so the preview reflects the settings chosen so
        /// far.
        /// </summary>
        private ReportColors GetReportColorsStep(IDataBindingWizardService provider)
        {
            var renderer = new ThemePreviewViewModel(provider, ReportItemType.Chart);
            // The cast with as gives null when the service provider has no IDesignerHost
            // registered.
            var modelManager = new ChartRenderSetup(_services.ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost, Model);
            renderer.ConfigureRenderer(modelManager);
            return new ReportColors(renderer);
        }
    }
}
